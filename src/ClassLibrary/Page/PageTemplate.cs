using System;
using System.IO;

namespace ZalneVan.HTML
{
    /// <summary>
    /// Html template.
    /// </summary>
    public class PageTemplate
    {
        public readonly Uri File;

        /// Html source code.
        public readonly Text Text;

        /// <summary>
        /// Html file.
        /// </summary>
        public PageTemplate(Uri file)
        {
            File = file;

            // Comments go first so that markup inside them is not found by the later searches.
            Text = new Text(Util.FileLoad(File));
            // Comments. !-- Comment -->
            Text.Find("<!--", "-->", "Comment");

            // Head <title>Title</title> <link href="Style.css" /> <img src="x.png" /> url(x.png). Before Head, which adopts those in it.
            Text.Find("<title>", "</title>", "HeadTitle");
            Text.Find("href=\"", "\"", "Href");
            Text.Find("src=\"", "\"", "Src");
            Text.Find("url(", ")", "Url");
            Text.Find("<head>", "</head>", "Head");

            // LanguageResource <img src="HTML.ImageLanguage.png" />
            Text.Find("<img", "/", "LanguageResourceBegin");

            // Page <a File="Navigation\Index.page.html">Page</a>
            Text.Find("<a ", "/", "PageBegin");
            // Searches the whole remaining root text, not only the PageBegin nodes.
            Text.Find("=\"", "\"", "FileName");

            // XmlTag <img src="Imgs/x.png"/>
            Text.Find("<", ">", "XmlTag");
            // Scoped to the XmlTag nodes just found, so only the inside of each tag is searched.
            Text.Find("<", ">", "XmlTagPartial", "XmlTag");

            // <tr class="Row_0" col-0> <tr class="Span_0_0">col-1</tr>
            Text.Find("<", "\"_", "DivSpanRowSpanCol");
            Text.Find("\">", "\"_", "DivSpanRowSpanColBegin", "DivSpanRowSpanCol");
            Text.Find("_", "/", "DivSpanRowSpanColBegin", "DivSpanRowSpanCol");
        }
    }
}
