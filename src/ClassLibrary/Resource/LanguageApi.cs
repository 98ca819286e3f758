/*
 * Maps fixed text keys to display strings. A key with no match comes back unchanged, and only the
 * LanguageX key depends on Current.
 */
using System;
using System.Windows;

namespace ZalneVan.HTML
{
    /// <summary>
    /// Translation of texts.
    /// </summary>
    public class LanguageApi
    {
        public enum LanguageEnum
        {
            English,
            German
        }

        /// <summary>
        /// Starts as English, the enum's zero value, until it is set.
        /// </summary>
        public LanguageEnum Current;

        /// <summary>
        /// Translate text.
        /// </summary>
        public string Translate(string text)
        {
            // A key with no match falls through as is, so Page's Translate("BodyLanguage") returns
            // "BodyLanguage".
            string result = text;

            if (text == "VersionX") result = string.Format("HTML {0}", Util.Version);
            if (text == "LanguageX") 
            { 
                result = "English"; 
                if (Current == LanguageEnum.German) result = "deutsch"; 
            }
            if (text == "FileX") result = "File:";
            if (text == "ImageX") result = "Image:";
            if (text == "VisibleX") result = "Visible:";
            if (text == "MessageBox.Windows7Screenshot.Text") result = "Save the image copied to the clipboard (for example with the Snipping Tool) as a PNG file?";
            if (text == "MessageBox.Windows7Screenshot.Title") result = "Windows 7 Screenshot";
            if (text == "MessageBox.Windows7Screenshot.NoClipboard") result = "The clipboard holds no image.";

            return result;
        }
    }
}
