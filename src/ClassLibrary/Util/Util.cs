/*
 * File and folder helpers that work with file URIs and local paths. Text files are read and
 * written with Encoding.Default, and XCopy mirrors a folder tree, skipping files whose size and
 * last write time already match. Package writes a whole folder into one XML file: each Dir and
 * File element has a Data attribute holding the unescaped relative path, and file bodies are
 * stored as base64. PackageExtract reads such a file or embedded resource back, creating every
 * folder before writing any file. Resource names get the assembly name as a prefix, and Assert
 * backs the checks by throwing a plain Exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace ZalneVan.HTML
{
    /// <summary>
    /// Utility.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// True if no private field of Tree contains the marker in its name.
        /// </summary>
        public static bool IsOf
        {
            get
            {
                bool result = true;
                // Only non-public instance fields are checked. With Tree as shown, the only such
                // field is tDictionary, so the result is true.
                FieldInfo[] field = typeof(Tree).GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (FieldInfo c in field)
                {
                    if (c.Name.Contains("Data"))
                    {
                        result = false;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Program version.
        /// </summary>
        public static string Version
        {
            get
            {
                return typeof(Util).Assembly.GetName().Version.ToString();
            }
        }    

        /// <summary>
        /// Folder.
        /// </summary>
        public static Uri FolderDesktop()
        {
            // The URI is built from a local path, so it has no trailing slash. Resolving a
            // relative URI against it replaces "Desktop" instead of going below it.
            return new Uri(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
        }

        /// <summary>
        /// Screen print Windows 7. Snipping tool.
        /// </summary>
        public static void Windows7Screenshot(string folder)
        {
            // Image in clipboard
            Image image = Clipboard.GetImage();
            // Clipboard.GetImage returns null when the clipboard holds no image, and then nothing
            // happens.
            if (image is Bitmap)
            {
                // Bitmap
                Bitmap bitmap = (Bitmap)image;
                // The marks are drawn straight into the clipboard bitmap in Color.Pink.
                // MakeTransparent later turns every pixel of exactly that colour transparent,
                // including any such pixel in the screenshot itself.
                Graphics graphics = Graphics.FromImage(bitmap);
                Pen pen = new Pen(Color.Pink, 1);

                // Markup
                graphics.DrawLine(pen, 0, 0, 4, 0);
                // Top-left trace: row 0 runs from x 0 to 4, row 1 to 2, row 2 to 1, and rows 3 and
                // 4 cover only x 0, a small staircase cut out of the corner.
                graphics.DrawLine(pen, 0, 1, 2, 1);
                graphics.DrawLine(pen, 0, 2, 1, 2);
                bitmap.SetPixel(0, 3, pen.Color);
                bitmap.SetPixel(0, 4, pen.Color);

                // The bottom-left corner repeats the pattern counted up from row Height-1. With a
                // height of 100 that is rows 99, 98 and 97, then single pixels at 96 and 95.
                graphics.DrawLine(pen, 0, bitmap.Height - 1, 4, bitmap.Height - 1);
                graphics.DrawLine(pen, 0, bitmap.Height - 1 - 1, 2, bitmap.Height - 1 - 1);
                graphics.DrawLine(pen, 0, bitmap.Height - 2 - 1, 1, bitmap.Height - 2 - 1);
                bitmap.SetPixel(0, bitmap.Height - 3 - 1, pen.Color);
                bitmap.SetPixel(0, bitmap.Height - 4 - 1, pen.Color);

                // The two right corners mirror the pattern leftwards from column Width-1.
                graphics.DrawLine(pen, bitmap.Width - 1, 0, bitmap.Width - 1 - 4, 0);
                graphics.DrawLine(pen, bitmap.Width - 1, 1, bitmap.Width - 1 - 2, 1);
                graphics.DrawLine(pen, bitmap.Width - 1, 2, bitmap.Width - 1 - 1, 2);
                bitmap.SetPixel(bitmap.Width - 1, 3, pen.Color);
                bitmap.SetPixel(bitmap.Width - 1, 4, pen.Color);

                graphics.DrawLine(pen, bitmap.Width - 1, bitmap.Height - 1, bitmap.Width - 1 - 4, bitmap.Height - 1);
                graphics.DrawLine(pen, bitmap.Width - 1, bitmap.Height - 1 - 1, bitmap.Width - 1 - 2, bitmap.Height - 1 - 1);
                graphics.DrawLine(pen, bitmap.Width - 1, bitmap.Height - 2 - 1, bitmap.Width - 1 - 1, bitmap.Height - 2 - 1);
                bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 3 - 1, pen.Color);
                bitmap.SetPixel(bitmap.Width - 1, bitmap.Height - 4 - 1, pen.Color);

                // Transparent
                bitmap.MakeTransparent(Color.Pink);

                // Save file
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "PNG|*.png";
                dialog.FileName = "x.png";
                dialog.InitialDirectory = folder.Replace("file:///", string.Empty);
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The file is written only if the user confirms the dialog. Cancelling
                    // discards the marked bitmap.
                    bitmap.Save(dialog.FileName, ImageFormat.Png);
                }
            }
        }

        /// <summary>
        /// The file's containing folder.
        /// </summary>
        public static string ContainingFolder(Uri file)
        {
            return Util.FolderToString(new Uri(file, "..").MakeRelativeUri(new Uri(file, "."))).Replace("file:///", null).TrimEnd('/');
        }

        /// <summary>
        /// Loads file into string.
        /// </summary>
        public static string FileLoad(Uri file)
        {
            // The StreamReader still switches encoding when the file starts with a byte order
            // mark.
            StreamReader streamReader = new StreamReader(file.LocalPath, Encoding.Default);
            string result = streamReader.ReadToEnd();
            streamReader.Close();
            return result;
        }

        /// <summary>
        /// Saves file from string.
        /// </summary>
        public static void FileSave(Uri file, string value)
        {
            // Any existing file is overwritten (append is false), using the same Encoding.Default
            // as FileLoad.
            StreamWriter streamWriter = new StreamWriter(file.LocalPath, false, Encoding.Default);
            streamWriter.Write(value);
            streamWriter.Close();
        }

        /// <summary>
        /// Copy folder.
        /// </summary>
        public static void XCopy(Uri sourceFolder, Uri destFolder, List<Uri> sourceFileNotCopyList)
        {
            DirectoryInfo sourceDirectoryInfo = new DirectoryInfo(sourceFolder.LocalPath);

            // Copy folder
            foreach (DirectoryInfo sourceSubFolder in sourceDirectoryInfo.GetDirectories("*", SearchOption.AllDirectories))
            {
                Uri destSubFolder = sourceFolder.MakeRelativeUri(new Uri(sourceSubFolder.FullName));
                destSubFolder = new Uri(destFolder, destSubFolder);
                // Folders are created before any file is copied, so every destination folder
                // exists. CreateDirectory also makes missing parents and leaves existing folders
                // alone. With no subfolders, destFolder itself must already exist.
                Directory.CreateDirectory(destSubFolder.LocalPath);
            }

            // Copy file
            foreach (FileInfo sourceSubFile in sourceDirectoryInfo.GetFiles("*", SearchOption.AllDirectories))
            {
                Uri source = new Uri(sourceSubFile.FullName);
                if (!sourceFileNotCopyList.Contains(source))
                {
                    Uri dest = new Uri(destFolder, sourceFolder.MakeRelativeUri(new Uri(sourceSubFile.FullName)));
                    bool isCopy = true;
                    if (File.Exists(dest.LocalPath))
                    {
                        FileInfo fileInfoExists = new FileInfo(dest.LocalPath);
                        // Equal length and equal last write time count as unchanged, and the copy
                        // is skipped. Any other existing file is overwritten.
                        if (fileInfoExists.Length == sourceSubFile.Length && fileInfoExists.LastWriteTime == sourceSubFile.LastWriteTime)
                        {
                            isCopy = false;
                        }
                    }
                    if (isCopy)
                    {
                        File.Copy(source.LocalPath, dest.LocalPath, true);
                    }
                }
            }
        }

        /// <summary>
        /// Copy folder.
        /// </summary>
        public static void XCopy(Uri sourceFolder, Uri destFolder)
        {
            // Nothing is excluded.
            XCopy(sourceFolder, destFolder, new List<Uri>());
        }

        /// <summary>
        /// Creates one big XML file with complete folder.
        /// </summary>
        public static void Package(Uri sourceFolder, Uri destFile)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.AppendChild(xmlDocument.CreateElement("Packet"));

            DirectoryInfo directoryInfo = new DirectoryInfo(sourceFolder.LocalPath);

            // Every subfolder gets its own Dir element, so empty folders survive a round trip
            // through PackageExtract.
            foreach (DirectoryInfo sourceFolderSub in directoryInfo.GetDirectories("*", SearchOption.AllDirectories))
            {
                XmlElement xmlElementDir = (XmlElement)xmlDocument["Packet"].AppendChild(xmlDocument.CreateElement("Dir"));
                // MakeRelativeUri escapes the path, and unescaping stores "My Site/img" instead of
                // "My%20Site/img".
                xmlElementDir.Attributes.Append(xmlDocument.CreateAttribute("Data")).Value = Util.FileToString(sourceFolder.MakeRelativeUri(new Uri(sourceFolderSub.FullName)));
            }

            foreach (FileInfo fileInfo in directoryInfo.GetFiles("*", SearchOption.AllDirectories))
            {
                // Each file is read whole and stored as base64, four characters for every three
                // bytes, so the XML is roughly a third larger than the folder's contents.
                XmlElement xmlElementFile = (XmlElement)xmlDocument["Packet"].AppendChild(xmlDocument.CreateElement("File"));
                xmlElementFile.Attributes.Append(xmlDocument.CreateAttribute("Data")).Value = Util.FileToString(sourceFolder.MakeRelativeUri(new Uri(fileInfo.FullName)));
                // Base64 binary string
                xmlElementFile.InnerText = Convert.ToBase64String(File.ReadAllBytes(fileInfo.FullName));
            }

            // Save XML document
            xmlDocument.Save(destFile.LocalPath);
        }

        /// <summary>
        /// Copy from XML to folder.
        /// </summary>
        /// <param name="destFolder">Destination. Example: file:///C:/undo/Demo/</param>
        private static void PackageExtract_(XmlDocument xmlDocument, Uri destFolder)
        {
            // Create folder
            foreach (XmlElement xmlElement in xmlDocument["Packet"].SelectNodes("Dir"))
            {
                // All Dir entries are created before any File entry is written, so nested files
                // have their folder.
                string destFolderSub = PackagePath(destFolder, xmlElement.Attributes["Data"].Value);
                Directory.CreateDirectory(destFolderSub);
            }

            // Create file
            foreach (XmlElement xmlElement in xmlDocument["Packet"].SelectNodes("File"))
            {
                string destFile = PackagePath(destFolder, xmlElement.Attributes["Data"].Value);
                // An existing file at the target is overwritten with the decoded bytes.
                File.WriteAllBytes(destFile, Convert.FromBase64String(xmlElement.InnerText));
            }
        }

        /// <summary>
        /// Local path of a package entry. Entry has to stay inside destFolder.
        /// </summary>
        private static string PackagePath(Uri destFolder, string relative)
        {
            string folder = Path.GetFullPath(new Uri(destFolder, ".").LocalPath);
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                folder += Path.DirectorySeparatorChar;
            }
            string result = Path.GetFullPath(Path.Combine(folder, relative));
            Assert(result.StartsWith(folder, StringComparison.OrdinalIgnoreCase));
            return result;
        }

        /// <summary>
        /// Copy from XML to folder.
        /// </summary>
        /// <param name="sourceFile">Local file. Expample: file:///C:/undo/Demo.packet.xml</param>
        /// <param name="destFolder">Destination. Example: file:///C:/undo/Demo/</param>
        public static void PackageExtract(Uri sourceFile, Uri destFolder)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, Load fetches no external DTDs or entities.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(sourceFile.LocalPath);
            PackageExtract_(xmlDocument, destFolder);
        }

        /// <summary>
        /// Copy from embedded XML to folder.
        /// </summary>
        /// <param name="sourceEmbeddedResource">Name of resource: Edu.Ninject.Web.Site.Demo.packet.xml.</param>
        /// <param name="destFolder">Destination. Example: file:///C:/undo/Demo/</param>
        public static void PackageExtract(Assembly assembly, string sourceEmbeddedResource, Uri destFolder)
        {
            Stream stream = EmbeddedResourceStreamFind(assembly, sourceEmbeddedResource);

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(stream);
            PackageExtract_(xmlDocument, destFolder);
        }

        /// <summary>
        /// Find EmbeddedResource by name.
        /// </summary>
        private static Stream EmbeddedResourceStreamFind(Assembly assembly, string resourceName)
        {
            // Example: Demo.Website1.Default.aspx
            Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + "." + resourceName);
            // GetManifestResourceStream returns null when no resource has the prefixed name, and
            // the stream is passed on as is.
            return stream;
        }

        /// <summary>
        /// Copies embedded resource to file on disk.
        /// </summary>
        public static void ResourceExtract(Assembly assembly, string sourceEmbeddedResource, Uri destFile)
        {
            Stream sourceStream = EmbeddedResourceStreamFind(assembly, sourceEmbeddedResource);
            
            BinaryReader sourceBinaryReader = new BinaryReader(sourceStream);
            // ReadBytes takes an int count, so the stream length has to fit in one.
            Assert(sourceStream.Length < int.MaxValue);
            Byte[] sourceData = sourceBinaryReader.ReadBytes((int)sourceStream.Length);
            sourceStream.Close();

            // File.Create overwrites an existing file.
            Stream destStream = File.Create(destFile.LocalPath);
            BinaryWriter destBinaryWriter = new BinaryWriter(destStream);
            destBinaryWriter.Write(sourceData);
            destStream.Close();
        }

        /// <summary>
        /// Load text from embedded resource.
        /// </summary>
        public static string ResourceTextLoad(Assembly assembly, string sourceEmbeddedResource)
        {
            Stream sourceStream = EmbeddedResourceStreamFind(assembly, sourceEmbeddedResource);
            // StreamReader reads as UTF-8 by default and detects a byte order mark, while
            // ResourceTextSave writes with Encoding.Default.
            StreamReader stream = new StreamReader(sourceStream);
            string result = stream.ReadToEnd();
            sourceStream.Close();
            return result;
        }

        /// <summary>
        /// Save text to file from embedded resource.
        /// </summary>
        public static void ResourceTextSave(string text, Uri destFile)
        {
            // An existing destFile is overwritten.
            StreamWriter stream = new StreamWriter(destFile.LocalPath, false, Encoding.Default);
            stream.Write(text);
            stream.Close();
        }

        /// <summary>
        /// Exeption handling. Assert is cheap.
        /// </summary>
        public static void Assert(bool isAssert)
        {
            if (!isAssert)
            {
                // Every failed check throws the same plain Exception with the message "Assert".
                throw new Exception("Assert");
            }
        }

        /// <summary>
        /// Check if folder is empty.
        /// </summary>
        public static bool IsFolderEmpty(Uri folder)
        {
            DirectoryInfo direcotryInfo = new DirectoryInfo(folder.LocalPath);
            // Only the top level is inspected, so a folder holding one empty subfolder does not
            // count as empty.
            if (direcotryInfo.GetFiles().Length == 0 && direcotryInfo.GetDirectories().Length == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Open process by command.
        /// </summary>
        public static void ProcessStart(string cmd)
        {
            // The whole string is passed as the file name to start.
            Process.Start(cmd);
        }

        /// <summary>
        /// Url decoded original string.
        /// </summary>
        public static string FileToString(Uri uri)
        {
            // OriginalString keeps a relative URI as it was given, and unescaping turns
            // "My%20Site/a.html" into "My Site/a.html".
            string result = uri.OriginalString;
            result = Uri.UnescapeDataString(result);
            return result;
        }

        /// <summary>
        /// Url decoded original string.
        /// </summary>
        public static string FolderToString(Uri uri)
        {
            string result = uri.OriginalString;
            result = Uri.UnescapeDataString(result);
            return result;
        }
    }
}
