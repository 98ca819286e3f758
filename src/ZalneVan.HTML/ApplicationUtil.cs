/*
 * Static helpers that the application and Website call for folder layout, message boxes,
 * status-bar progress and the publish build. Every site path is derived from the location of
 * Configuration.html, so New, Open, ValidateFolder and Build agree on the Website, Template,
 * Publish and Private folders beside it. Build copies Website and Template into Publish. BuildPage
 * then merges each page into the shared template, rewriting its links, head, title, body and
 * navigation before saving it in Publish. Progress and messages reach the UI through
 * ApplicationX.Instance, so its WindowMain and LanguageApi must be usable first.
 */
namespace ZalneVan.HTML {
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Xml;
    using System.Text;

    public static class ApplicationUtil {

        /// <summary>
        /// Shows the crop window modally; the call returns only after that window closes.
        /// </summary>
        public static void PhotoCrop(System.Drawing.Image image) {
            WindowPhotoCrop windowPhotoCrop = new WindowPhotoCrop();
            windowPhotoCrop.ShowDialog();
        }

        public static void PhotoCrop(Uri folder) {
            System.Drawing.Image image = new Bitmap(100, 100);

            PhotoCrop(image);
        }


        /// <summary>
        /// Only top-level items are visited, which are the language nodes that
        /// Website.TreeViewUpdate adds, so nested page items keep their current expanded state.
        /// </summary>
        public static void TreeViewLanguageExpand(TreeView treeView) {
            // Expand all Language
            foreach (TreeViewItem item in treeView.Items) {
                if (item.Tag is LanguageConfiguration) {
                    item.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Returns the translation of the key "VersionX" from the shared LanguageApi.
        /// </summary>
        public static string About() {
            return ApplicationX.Instance.LanguageApi.Translate("VersionX");
        }

        public static Uri StartFile(Tree treeConfiguration) {
            Uri result = null;
            foreach (Tree tree in treeConfiguration.ListAll) {
                if (tree.Value is PageConfiguration) {
                    PageConfiguration pageConfiguration = (PageConfiguration)tree.Value;
                    string text = Util.FileToString(pageConfiguration.FileAbsolute).ToUpper();
                    foreach (string item in ApplicationUtil.PageFileExtensionList()) {
                        string findIt = "index." + item;
                        findIt = findIt.ToUpper();
                        if (text.EndsWith(findIt)) {
                            result = pageConfiguration.Page.FilePublish;
                            break;
                        }
                    }
                    // The inner break only leaves the extension loop, so this second break stops
                    // the page walk at the first match.
                    if (result != null) { break; }
                }
            }
            return result;
        }

        /// <summary>
        /// Folder of the running application.
        /// </summary>
        public static Uri Folder {
            // Resolving "." against the assembly's CodeBase drops the file name, giving its folder
            // with a trailing slash.
            get {
                return new Uri(new Uri(Assembly.GetExecutingAssembly().CodeBase), ".");
            }
        }

        /// <summary>
        /// Language and page keys carry different prefixes, so a language node and a page node can
        /// never share a key in a Tree; for language "en" the key is "Language=en;".
        /// </summary>
        public static string TreeKey(LanguageConfiguration languageConfiguration) {
            return string.Format("Language={0};", languageConfiguration.Language);
        }

        public static string TreeKey(PageConfiguration pageConfiguration) {
            return string.Format("Page={0};", Util.FileToString(pageConfiguration.FileRelative));
        }

        public static WindowMain WindowMain {
            get {
                return ApplicationX.Instance.WindowMain;
            }
        }

        #region Progress

        /// <summary>
        /// DoEvents lets WPF render the new status text and the running bar before the caller
        /// starts its long synchronous work on the UI thread.
        /// </summary>
        public static void ProgressBegin(string text) {
            WindowMain.statusBarItemProgress.Content = text;
            WindowMain.progressBar.IsIndeterminate = true;
            DoEvents();
        }

        /// <summary>
        /// Pushes a nested dispatcher frame and queues a Background-priority callback that ends it;
        /// PushFrame returns only once the dispatcher has reached that callback, after handling
        /// queued work of higher priority such as rendering and input.
        /// </summary>
        private static void DoEvents() {
            // Does a DoEvents() operation
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate(object parameter) {
                DispatcherFrame f = parameter as DispatcherFrame;
                f.Continue = false;
                return null;
            }), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Restores the bar to an empty, determinate 0 to 100 range and clears the status text;
        /// Build calls this from a finally block so the bar stops even when building throws.
        /// </summary>
        public static void ProgressEnd() {
            WindowMain.statusBarItemProgress.Content = null;
            WindowMain.progressBar.Value = 0;
            WindowMain.progressBar.Maximum = 100;
            WindowMain.progressBar.IsIndeterminate = false;
            WindowMain.UpdateLayout();
        }


        #endregion // Progress

        /// <summary>
        /// Package template
        /// </summary>
        public static void PackageTemplate() {
            // Goes two folders up from the folder of the running assembly to the template sources
            // and writes the package to a sibling Resource folder. New later extracts the embedded
            // "Resource.NewWebsiteTemplateDefault.xml", which is why the message asks for a
            // rebuild before a new package takes effect.
            Uri folderTemplate = new Uri(new Uri(Assembly.GetExecutingAssembly().CodeBase), "../../NewWebsiteTemplateDefault/");
            Uri fileResource = new Uri(folderTemplate, "../Resource/NewWebsiteTemplateDefault.xml");
            Util.Package(folderTemplate, fileResource);
            // Open resource file
            System.Windows.Forms.MessageBox.Show("Template has been packaged. Rebuild solution.");
            Util.ProcessStart(fileResource.LocalPath);
        }

        /// <summary>
        /// Format of configuration file
        /// </summary>
        public static Uri ConfigurationFile(Uri folder) {
            return new Uri(folder, "Configuration.html");
        }

        /// <summary>
        /// Root website folder. For example: C:\Temp\www.test.com\Website
        /// </summary>
        public static Uri WebsiteFolder(Uri configurationFile) {
            // Resolving "." against the configuration file gives its folder, and the trailing
            // slash on "Website/" keeps later relative resolution and MakeRelativeUri treating the
            // result as a folder; the Template, Publish and Private helpers below follow the same
            // pattern.
            return new Uri(new Uri(configurationFile, "."), "Website/");
        }

        public static Uri TemplateFolder(Uri configurationFile) {
            return new Uri(new Uri(configurationFile, "."), "Template/");
        }

        public static Uri PublishFolder(Uri configurationFile) {
            return new Uri(new Uri(configurationFile, "."), "Publish/");
        }

        public static Uri PrivateFolder(Uri configurationFile) {
            return new Uri(new Uri(configurationFile, "."), "Private/");
        }

        /// <summary>
        /// The template page is fixed to Template/Index.html; Build leaves this file out when
        /// copying Template to Publish.
        /// </summary>
        public static Uri TemplateFile(Uri configurationFile) {
            return new Uri(new Uri(configurationFile, "."), "Template/Index.html");
        }

        /// <summary>
        /// Show error MessageBox
        /// </summary>
        /// <param name="text">Text to show</param>
        /// <param name="paramList">Parameter for text</param>
        public static void Error(string text, params object[] paramList) {
            // The untranslated text with its placeholders is the translation key, so translation
            // must happen before string.Format fills in the parameters.
            text = ApplicationX.Instance.LanguageApi.Translate(text);
            text = string.Format(text, paramList);
            string caption = ApplicationX.Instance.LanguageApi.Translate("Error");
            System.Windows.Forms.MessageBox.Show(text, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        /// <summary>
        /// Show information MessageBox.
        /// </summary>
        /// <param name="text">Text to show</param>
        public static bool Information(string text, bool isCancel, params object[] paramList) {
            // Returns true only when the user picks OK; with isCancel false the box shows just an
            // OK button.
            text = ApplicationX.Instance.LanguageApi.Translate(text);
            text = string.Format(text, paramList);
            string caption = ApplicationX.Instance.LanguageApi.Translate("Information");
            System.Windows.Forms.MessageBoxButtons messageBoxButtons = System.Windows.Forms.MessageBoxButtons.OK;
            if (isCancel) {
                messageBoxButtons = System.Windows.Forms.MessageBoxButtons.OKCancel;
            }
            return System.Windows.Forms.MessageBox.Show(text, caption, messageBoxButtons, System.Windows.Forms.MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.OK;
        }

        public static void Information(string text) {
            Information(text, false);
        }

        /// <summary>
        /// Create empty configuration file
        /// </summary>
        public static void CreateConfigurationFile(Uri configurationFile) {
            // Writes a minimal html document with empty head and body, replacing any file already
            // at that path.
            XmlDocument xml = new XmlDocument();
            xml.AppendChild(xml.CreateElement("html"));
            xml["html"].AppendChild(xml.CreateElement("head"));
            xml["html"].AppendChild(xml.CreateElement("body"));
            xml.Save(configurationFile.LocalPath);
        }

        public static void CreateFolder(Uri folder) {
            Directory.CreateDirectory(folder.LocalPath);
        }

        /// <summary>
        /// A new array is built on each call, so a caller changing it cannot affect later callers;
        /// this order sets the order of PageFileList results and of the StartFile checks.
        /// </summary>
        public static string[] PageFileExtensionList() {
            return (new List<string> {
            "html",
            "htm",
            "php",
            "aspx",
            "asp",
            "cfm",
            }).ToArray();
        }

        /// <summary>
        /// Returns absolute Uris of all page files in the folder and its subfolders, grouped by
        /// extension in the order of PageFileExtensionList.
        /// </summary>
        public static Uri[] PageFileList(Uri websiteFolder) {
            List<Uri> result = new List<Uri>();
            DirectoryInfo directory = new DirectoryInfo(websiteFolder.LocalPath);
            foreach (string extension in PageFileExtensionList()) {
                // On Windows a three-letter pattern such as "*.htm" also matches longer extensions
                // like ".html", so the exact Extension check below stops a file from being added
                // once for "htm" and again for "html". That check is case-sensitive, so a file
                // named Index.HTML is not listed.
                FileInfo[] fileList = directory.GetFiles("*." + extension, SearchOption.AllDirectories);
                foreach (FileInfo info in fileList) {
                    if (info.Extension == "." + extension) {
                        result.Add(new Uri(info.FullName));
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Validates folder. Error message if not.
        /// </summary>
        public static void ValidateFolder(Uri folder) {
            string text = string.Format("Folder is not a valid ZalneVan webite location! {0} ({1})", "{0}", folder.LocalPath);
            // Folder
            Uri configurationFile = ApplicationUtil.ConfigurationFile(folder);
            if (!System.IO.File.Exists(configurationFile.LocalPath)) {
                Error(text, "File: 'Configuration.html' does not exist!");
                return;
            }
            Uri websiteFolder = ApplicationUtil.WebsiteFolder(configurationFile);
            if (!System.IO.Directory.Exists(websiteFolder.LocalPath)) {
                Error(text, "Folder: 'Website' does not exist!");
                return;
            }
            Uri templateFolder = ApplicationUtil.TemplateFolder(configurationFile);
            if (!System.IO.Directory.Exists(templateFolder.LocalPath)) {
                Error(text, "Folder: 'Template' does not exist!");
                return;
            }
            Uri publishFolder = ApplicationUtil.PublishFolder(configurationFile);
            if (!System.IO.Directory.Exists(publishFolder.LocalPath)) {
                Error(text, "Folder: 'Publish' does not exist!");
                return;
            }
        }

        /// <summary>
        /// Appends nested ul/li lists of page links for the page nodes below treePublish, depth
        /// first. The ul tag opens only at the first page child, so a node without page children,
        /// such as the root whose children are languages, adds no list of its own. Each link is
        /// relative to the folder of the page being built: from Publish/a/x.html to
        /// Publish/b/y.html it is "../b/y.html".
        /// </summary>
        public static void BuildNavigation(Page page, Tree treePublish, StringBuilder result) {
            bool firstItem = false;
            foreach (Tree tree in treePublish.List) {
                if (tree.Value is PageConfiguration) {
                    if (firstItem == false) {
                        firstItem = true;
                        result.Append("<ul>");
                    }
                    PageConfiguration pageConfiguration = (PageConfiguration)tree.Value;
                    result.Append("<li>");
                    Uri fileRelativeToPage = new Uri(page.FilePublish, ".").MakeRelativeUri(pageConfiguration.Page.FilePublish);
                    result.Append(string.Format("<a href=\"{0}\">{1}</a>", Util.FileToString(fileRelativeToPage), pageConfiguration.NavigationTitle));
                    result.Append("</li>");
                }
                // The recursion runs for language nodes too, so each language's pages get their
                // own top-level list.
                BuildNavigation(page, tree, result);
            }
            if (firstItem) {
                result.Append("</ul>");
            }
        }

        /// <summary>
        /// Returns the whole list markup for one page, or an empty string when the tree holds no
        /// page nodes.
        /// </summary>
        public static string BuildNavigation(Page page, Tree treePublish) {
            StringBuilder result = new StringBuilder();
            BuildNavigation(page, treePublish, result);
            return result.ToString();
        }

        /// <summary>
        /// Copies every HeadLink, HeadMeta and HeadScript element of the page, outer text and one
        /// per tab-indented line, onto the end of each template Head element. Because it appends to
        /// the current dest text, the result depends on pageTemplate.Text.Reset() having run in
        /// BuildPage before each page.
        /// </summary>
        public static void BuildHead(PageTemplate pageTemplate, Page page) {
            // Build head - template
            StringBuilder head = new StringBuilder();
            // Union also drops an element that more than one of the three selections returns.
            foreach (Text text in page.Text.SelectListByName("HeadLink").Union(page.Text.SelectListByName("HeadMeta")).Union(page.Text.SelectListByName("HeadScript"))) {
                head.Append("\t");
                head.Append(text.TextSourceOuter);
                head.Append("\r\n");
            }
            foreach (Text text in pageTemplate.Text.SelectListByName("Head")) {
                text.TextDestInner = text.TextDestInner + head.ToString();
            }
        }

        /// <summary>
        /// The last HeadTitle in the template is the default and the last one in the page, if any,
        /// overrides it; every template HeadTitle then gets that text. A page without a HeadTitle
        /// keeps the template's title.
        /// </summary>
        private static void BuildHeadTitle(PageTemplate pageTemplate, Page page) {
            string find = null;
            // Search HeadTitle in template
            foreach (Text text in pageTemplate.Text.SelectListByName("HeadTitle")) {
                find = text.TextSourceInner;
            }
            // Search HeadTitle in page
            foreach (Text text in page.Text.SelectListByName("HeadTitle")) {
                find = text.TextSourceInner;
            }
            // Replace in template
            foreach (Text text in pageTemplate.Text.SelectListByName("HeadTitle")) {
                text.TextDestInner = find;
            }
        }

        /// <summary>
        /// Prepends each Aspx element of the page, outer text, to the publish text, so with several
        /// of them the last one found ends up first.
        /// </summary>
        private static void BuildPageAspx(ref string textPublish, Page page) {
            foreach (Text text in page.Text.SelectListByName("Aspx")) {
                textPublish = text.TextSourceOuter + "\r\n" + textPublish;
            }
        }

        /// <summary>
        /// Build all pages
        /// </summary>
        private static void BuildPage(Uri configurationFile, PageTemplate pageTemplate, Tree treePublish) {
            // treePublish here is whatever tree the caller passes; Website.Build passes its
            // configuration tree, so every existing page is written.
            Uri websiteFolder = ApplicationUtil.WebsiteFolder(configurationFile);
            Uri templateFolder = ApplicationUtil.TemplateFolder(configurationFile);
            Uri publishFolder = ApplicationUtil.PublishFolder(configurationFile);

            foreach (Tree tree in treePublish.ListAll) {
                if (tree.Value is PageConfiguration) {
                    PageConfiguration pageConfiguration = (PageConfiguration)tree.Value;
                    Page page = pageConfiguration.Page;
                    // All pages are merged into the same PageTemplate object, so its text is reset
                    // before each page and every dest value is set again.
                    pageTemplate.Text.Reset();

                    // Modify href from template to page
                    foreach (Text text in pageTemplate.Text.SelectListByName("Url").Union(pageTemplate.Text.SelectListByName("Href")).Union(pageTemplate.Text.SelectListByName("Src"))) {
                        // Traced for a template link "css/site.css" and page Website/a/page.html:
                        // Template/css/site.css, then css/site.css relative to Template, then
                        // Website/css/site.css, then "../css/site.css" relative to the page. Build
                        // copies Website and Template into Publish with the same layout, so the
                        // link also resolves from Publish/a/page.html.
                        Uri fileTemplate = new Uri(pageTemplate.File, text.TextSourceInner);             // Absolute path
                        Uri fileRelativeToTemplate = templateFolder.MakeRelativeUri(fileTemplate);      // Relative path
                        Uri fileWebsite = new Uri(websiteFolder, fileRelativeToTemplate);               // Absolute path
                        Uri dest = page.File.MakeRelativeUri(fileWebsite);                             // Relative path
                        text.TextDestInner = Util.FileToString(dest);
                    }

                    // Title and head are set before TextDestOuter is read, because that read takes
                    // the whole template text as it stands.
                    BuildHeadTitle(pageTemplate, page);
                    BuildHead(pageTemplate, page);
                    string textPublish = pageTemplate.Text.TextDestOuter;

                    // Replace Body
                    foreach (Text text in page.Text.SelectListByName("Body")) {
                        string textPage = text.TextSourceInner;

                        // This runs inside the Body loop, so the Aspx blocks are prepended only
                        // when the page has a Body element, once per Body element.
                        BuildPageAspx(ref textPublish, page);
                        // The template's "#Content#" marker receives the page body's inner text; a
                        // page without Body leaves the marker in place.
                        textPublish = textPublish.Replace("#Content#", textPage);
                    }

                    // Replace Navigation
                    textPublish = textPublish.Replace("#Navigation#", ApplicationUtil.BuildNavigation(page, treePublish));

                    Util.FileSave(page.FilePublish, textPublish);
                }
            }
        }

        /// <summary>
        /// Order matters: Website files go to Publish first, then Template files except
        /// Template/Index.html, and only then BuildPage writes the merged pages over the page files
        /// copied in the first step. Each ProgressBegin shows and renders its status text before
        /// that step starts.
        /// </summary>
        public static void Build(Uri configurationFile, PageTemplate pageTemplate, Tree treePublish) {
            Uri websiteFolder = ApplicationUtil.WebsiteFolder(configurationFile);
            Uri publishFolder = ApplicationUtil.PublishFolder(configurationFile);
            Uri templateFolder = ApplicationUtil.TemplateFolder(configurationFile);
            Uri templateFile = ApplicationUtil.TemplateFile(configurationFile);
            try {
                ProgressBegin("Copy files from folder Website to folder Publish");
                Util.XCopy(websiteFolder, publishFolder);
                ProgressBegin("Copy files from folder Template to folder Publish");
                Util.XCopy(templateFolder, publishFolder, new List<Uri> { templateFile });
                ProgressBegin("Merge folder Template to folder Publish");
                BuildPage(configurationFile, pageTemplate, treePublish);
            } finally {
                ProgressEnd();
            }
        }
    }
}
