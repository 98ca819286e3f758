/*
 * Holds the one shared application state: the open Website, the main window and a lazily created
 * LanguageApi, reached through the static Instance. The menu commands New, Open, Close and Build
 * change Website and then call Update, which sets the window title, menu, tab control and tree
 * view from it. New creates a complete website folder from embedded resources before opening and
 * building it. WindowMain must be assigned before any command runs, since Update writes to it.
 */
namespace ZalneVan.HTML {
    using System;
    using System.Reflection;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Linq;
    using System.Drawing;

    /// <summary>
    /// Static instance of my application
    /// </summary>
    public class ApplicationX {
        private LanguageApi languageApi;
        /// <summary>
        /// Null while no website is open; Close sets it back to null and Build does nothing then.
        /// </summary>
        public Website Website;

        /// <summary>
        /// My current application for the static methods
        /// </summary>
        private static ApplicationX instance;

        /// <summary>
        /// Instance of my window for static access, for example YourApplication.Instance.WindowMain
        /// </summary>
        public WindowMain WindowMain;

        /// <summary>
        /// The dll that this core module is currently ran from
        /// </summary>
        public static Assembly Assembly {
            get {
                return typeof(ApplicationX).Assembly;
            }
        }

        /// <summary>
        /// Loads the readme resource, puts the folder given by Util.ContainingFolder of the
        /// configuration file in place of "#www#", and writes it as Readme.html in the site folder.
        /// </summary>
        static void CreateReadme(Uri folder, Uri configurationFile) {
            // Create file Readme.html
            string configurationFolder = Util.ContainingFolder(configurationFile);
            string text = Util.ResourceTextLoad(Assembly, "Resource.NewWebsiteReadme.html");
            text = text.Replace("#www#", configurationFolder);
            Util.ResourceTextSave(text, new Uri(folder, "Readme.html"));
        }

        public void New() {
            bool isCreate = ApplicationUtil.Information("To create a new website select an empty folder. For example: 'C:\\Temp\\www.test.com'", true);
            if (isCreate) {
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.ShowDialog();
                // An empty SelectedPath means no folder was picked, so nothing is created.
                if (dialog.SelectedPath != "") {
                    // The backslash makes the Uri a folder, so the relative resolutions in
                    // ApplicationUtil land inside it rather than beside it.
                    Uri folder = new Uri(dialog.SelectedPath + "\\");
                    // Only an empty folder is used, so the generated structure cannot overwrite
                    // existing files.
                    if (!Util.IsFolderEmpty(folder)) {
                        // Folder is not empty
                        ApplicationUtil.Error("Folder is not empty! ('{0}')", folder.LocalPath);
                        return;
                    } else {
                        // Folder is empty
                        // Create files
                        Uri configurationFile = ApplicationUtil.ConfigurationFile(folder);
                        Uri websiteFolder = ApplicationUtil.WebsiteFolder(configurationFile);
                        Uri templateFolder = ApplicationUtil.TemplateFolder(configurationFile);
                        Uri publishFolder = ApplicationUtil.PublishFolder(configurationFile);
                        Uri privateFolder = ApplicationUtil.PrivateFolder(configurationFile);
                        ApplicationUtil.CreateConfigurationFile(configurationFile);
                        ApplicationUtil.CreateFolder(websiteFolder);
                        ApplicationUtil.CreateFolder(templateFolder);
                        ApplicationUtil.CreateFolder(publishFolder);
                        ApplicationUtil.CreateFolder(privateFolder);
                        // Unpackage default template
                        Util.PackageExtract(Assembly, "Resource.NewWebsiteTemplateDefault.xml", templateFolder);
                        // Create readme
                        CreateReadme(folder, configurationFile);
                        // Create default website
                        Util.ResourceExtract(Assembly, "Resource.NewWebsiteIndex.html", new Uri(websiteFolder, "Index.html"));
                        // Done
                        ApplicationUtil.Information(LanguageApi.Translate("Website is created!"));
                        // Open website folder
                        Open(folder);
                        // Build calls Update(true) again and opens the start page; the languages
                        // are expanded afterwards because that update rebuilt the tree view.
                        Build();
                        ApplicationUtil.TreeViewLanguageExpand(WindowMain.treeView);
                        Util.ProcessStart(Util.FileToString(new Uri(folder, "Readme.html")));
                    }
                }
            }
        }

        /// <summary>
        /// ValidateFolder only shows a message, so a folder with missing parts is still loaded;
        /// Update(true) then reads the pages from disk.
        /// </summary>
        public void Open(Uri folder) {
            // Validate folders
            ApplicationUtil.ValidateFolder(folder);
            Uri configurationFile = ApplicationUtil.ConfigurationFile(folder);
            Website = new Website(configurationFile);
            Update(true);
            ApplicationUtil.TreeViewLanguageExpand(WindowMain.treeView);
        }

        /// <summary>
        /// Menu file - Open
        /// </summary>
        public void Open() {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = LanguageApi.Translate("Select website to open. For example: C:\\Temp\\www.test.com");
            dialog.ShowNewFolderButton = false;
            dialog.ShowDialog();
            if (dialog.SelectedPath != "") {
                Uri folder = new Uri(dialog.SelectedPath + "\\");
                Open(folder);
            }
        }

        /// <summary>
        /// Clearing Website and calling Update(false) hides the tabs and disables Close without
        /// touching the disk.
        /// </summary>
        public void Close() {
            if (Website != null) {
                Website = null;
                Update(false);
            }
        }


        public void Build() {
            if (Website != null) {
                Website.Build();
            }
        }

        public LanguageApi LanguageApi {
            get {
                // Created on first use and reused after that.
                if (languageApi == null) { languageApi = new LanguageApi(); }
                return languageApi;
            }
        }

        public static ApplicationX Instance {
            get {
                // Created on first access and reused after, so every caller shares one Website and
                // one window.
                if (instance == null) { instance = new ApplicationX(); }
                return instance;
            }
        }

        /// <summary>
        /// With isDisk true the page list is read from disk first; with false, as after a tree
        /// edit, only the in-memory lists and the tree are refreshed. Language and page
        /// configurations follow the page list because both are derived from it, and the tree view
        /// comes last because it reads them.
        /// </summary>
        public void Update(bool isDisk) {
            if (Website == null) {
                WindowMain.Title = "sitebuilder.example";
            } else {
                WindowMain.Title = "ZalneVan - " + Util.ContainingFolder(Website.ConfigurationFile);
            }
            if (Website == null) {
                WindowMain.MenuItemClose.IsEnabled = false;
            } else {
                WindowMain.MenuItemClose.IsEnabled = true;
            }
            if (Website == null) {
                WindowMain.tabControl.Visibility = Visibility.Collapsed;
            } else {
                WindowMain.tabControl.Visibility = Visibility.Visible;
            }

            if (Website != null) {
                if (isDisk) {
                    Website.PageListUpdate();
                }
                Website.LanguageConfigurationListUpdate();
                Website.PageConfigurationListUpdate();
                Website.TreeViewUpdate(WindowMain.treeView);
            }
        }

        /// <summary>
        /// After the user confirms, a bitmap must be on the clipboard; the folder passed to
        /// Util.Windows7Screenshot is the open site's Website folder, or the desktop when no site
        /// is open. Without a bitmap only a warning is shown.
        /// </summary>
        public void Windows7Screenshot() {
            string text = LanguageApi.Translate("MessageBox.Windows7Screenshot.Text");
            string caption = LanguageApi.Translate("MessageBox.Windows7Screenshot.Title");
            if (System.Windows.Forms.MessageBox.Show(text, caption, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.OK) {
                System.Drawing.Image image = System.Windows.Forms.Clipboard.GetImage();
                if (image is System.Drawing.Bitmap) {
                    string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                    if (Website != null) {
                        folder = Util.FolderToString(ApplicationUtil.WebsiteFolder(Website.ConfigurationFile));
                    }
                    Util.Windows7Screenshot(folder);
                } else {
                    text = LanguageApi.Translate("MessageBox.Windows7Screenshot.NoClipboard");
                    System.Windows.Forms.MessageBox.Show(text, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Uses the Website folder when a site is open, otherwise the desktop folder.
        /// </summary>
        public void PhotoCrop() {
            Uri folder = Util.FolderDesktop();
            if (Website != null) {
                folder = ApplicationUtil.WebsiteFolder(Website.ConfigurationFile);
            }
            ApplicationUtil.PhotoCrop(folder);
        }
    }
}
