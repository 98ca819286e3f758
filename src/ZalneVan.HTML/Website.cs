/*
 * Keeps a site's pages read from disk, keyed by absolute path, together with page configurations
 * keyed by relative path and language configurations keyed by language. The update methods keep
 * the configurations in step with the pages: new ones are created, and ones no longer backed by a
 * page are kept but flagged with IsExist false. Tree builds a language-then-owner hierarchy from
 * them, which fills the tree view and drives the build. Tree-view drops and edits change
 * configurations and then refresh through ApplicationX.
 */
namespace ZalneVan.HTML {
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    public class Website {
        public readonly Uri ConfigurationFile;
        public PageTemplate PageTemplate;
        public Dictionary<Uri, Page> PageList = new Dictionary<Uri, Page>();
        public Dictionary<Uri, PageConfiguration> PageConfigurationList = new Dictionary<Uri, PageConfiguration>();
        public Dictionary<string, LanguageConfiguration> LanguageConfigurationList = new Dictionary<string, LanguageConfiguration>();

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="configurationFile">For example: new Website(new Uri("C:\\Temp\\www.test.com\\Configuration.html"));</param>
		public Website(Uri configurationFile) {
            this.ConfigurationFile = configurationFile;
        }

        /// <summary>
        /// Each distinct body language, in the order its first page appears in PageList.
        /// </summary>
        public List<string> BodyLanguageList {
            get {
                List<string> result = new List<string>();
                foreach (Page page in PageList.Values) {
                    if (!result.Contains(page.BodyLanguage)) { result.Add(page.BodyLanguage); }
                }
                return result;
            }
        }

        public int LanguageConfigurationListCount {
            get {
                int result = 0;
                foreach (LanguageConfiguration config in LanguageConfigurationList.Values) {
                    if (config.IsExist) {
                        result++;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Updates list of pages
        /// </summary>
        public void PageListUpdate() {
            // PageTemplate is cleared before the scan and set again only after all pages load, so
            // it stays null if loading a page throws.
            PageList.Clear();
            this.PageTemplate = null;
            Uri websiteFolder = ApplicationUtil.WebsiteFolder(ConfigurationFile);
            Uri publishFolder = ApplicationUtil.PublishFolder(ConfigurationFile);
            Uri[] fileList = ApplicationUtil.PageFileList(websiteFolder);
            foreach (Uri file in fileList) {
                // Example: Website/a/x.html gives the relative path a/x.html and the publish file
                // Publish/a/x.html.
                Uri fileRelative = websiteFolder.MakeRelativeUri(file);
                Uri filePublish = new Uri(publishFolder, fileRelative);
                this.PageList.Add(file, new Page(file, filePublish, fileRelative, ApplicationX.Instance.LanguageApi));
            }
            this.PageTemplate = new PageTemplate(ApplicationUtil.TemplateFile(ConfigurationFile));
        }

        /// <summary>
        /// Configurations are never removed, only flagged, so a page's title, owner and enabled
        /// state come back when a deleted page reappears.
        /// </summary>
        public void PageConfigurationListUpdate() {
            // Keep PageList and PageConfigurationListSynchronized

            // List Create. Add if new page is added to website
            foreach (Page page in PageList.Values) {
                if (!PageConfigurationList.ContainsKey(page.FileRelative)) {
                    new PageConfiguration(this, page.FileRelative);
                    Util.Assert(PageConfigurationList.ContainsKey(page.FileRelative));
                }
            }
            // List Update. Exist attribute if page deleted from website
            foreach (PageConfiguration config in PageConfigurationList.Values) {
                // PageList is keyed by absolute path, hence the lookup through FileAbsolute.
                if (PageList.ContainsKey(config.FileAbsolute)) {
                    config.IsExist = true;
                } else {
                    config.IsExist = false;
                }
            }
            // List Update. NavigationTitle.
            foreach (PageConfiguration config in PageConfigurationList.Values) {
                // Only unset titles get a default, so titles the user edited are kept. The default
                // is Util.ContainingFolder of the page's path, replaced by the translated "Home"
                // for a page directly in the Website folder or when that name is empty.
                if (config.NavigationTitle == null) {
                    Uri file = config.Page.File;
                    string navigationTitle = Util.ContainingFolder(config.FileAbsolute);
                    if (new Uri(file, ".") == ApplicationUtil.WebsiteFolder(this.ConfigurationFile)) {
                        navigationTitle = ApplicationX.Instance.LanguageApi.Translate("Home");
                    }
                    if (navigationTitle == "") {
                        navigationTitle = ApplicationX.Instance.LanguageApi.Translate("Home");
                    }
                    config.NavigationTitle = navigationTitle;
                }
            }
        }

        /// <summary>
        /// Same pattern as for pages: each language found in the page bodies gets a configuration,
        /// and IsExist follows whether any page still uses it.
        /// </summary>
        public void LanguageConfigurationListUpdate() {
            List<string> languageList = BodyLanguageList;
            // Add
            foreach (string language in languageList) {
                if (!LanguageConfigurationList.ContainsKey(language)) {
                    // Create
                    new LanguageConfiguration(this, language);
                    Util.Assert(LanguageConfigurationList.ContainsKey(language));
                }
            }
            // Chech if language list has changed
            foreach (LanguageConfiguration config in LanguageConfigurationList.Values) {
                if (languageList.Contains(config.Language)) {
                    config.IsExist = true;
                } else {
                    config.IsExist = false;
                }
            }
        }

        /// <summary>
        /// Reads the disk again first so the build sees current files, builds from the
        /// configuration tree, and then opens the start page found in it, if any.
        /// </summary>
        public void Build() {
            ApplicationX.Instance.Update(true);
            ApplicationUtil.Build(ConfigurationFile, PageTemplate, TreeConfiguration);
            Uri startFile = ApplicationUtil.StartFile(TreeConfiguration);
            if (startFile != null) {
                Util.ProcessStart(Util.FileToString(startFile));
            }
        }

        /// <summary>
        /// Add to lanugage group
        /// </summary>
        private void TreeConfigurationAdd(Tree tree, PageConfiguration pageConfiguration) {
            // Language node
            Tree languageNode = tree;
            // The page goes under the language node matching its body language, which Tree adds
            // before any page; the assert checks one was found.
            foreach (Tree tree1 in tree.List) {
                if (tree1.Value is LanguageConfiguration) {
                    LanguageConfiguration languageConfiguration = (LanguageConfiguration)tree1.Value;
                    if (languageConfiguration.Language == pageConfiguration.Page.BodyLanguage) {
                        languageNode = tree1;
                    }
                }
            }
            Util.Assert(tree != languageNode);
            // Page in language node
            Tree pageParentNode = languageNode;
            // The parent is the node of the page's direct owner when that owner is already
            // anywhere in the tree, otherwise the language node; Tree adds owners first so they
            // can be found here.
            foreach (Tree tree1 in tree.ListAll) {
                if (tree1.Value is PageConfiguration) {
                    PageConfiguration pc = (PageConfiguration)tree1.Value;
                    if (pc.FileRelative == pageConfiguration.FileRelativeOwner) {
                        pageParentNode = tree1;
                    }
                }
            }
            // Add
            if (!tree.ContainsKey(ApplicationUtil.TreeKey(pageConfiguration))) {
                new Tree(pageParentNode, ApplicationUtil.TreeKey(pageConfiguration), pageConfiguration);
            }
        }

        /// <summary>
        /// Builds a root with one node per existing language, then one per included page, owners
        /// first. With isConfiguration true every existing page is included; with false only
        /// enabled pages and enabled owners, so a page whose direct owner is left out goes directly
        /// under its language. The count and duplicate checks assert that each included item
        /// produced exactly one node.
        /// </summary>
        private Tree Tree(bool isConfiguration) {
            Tree result = new Tree();

            int pageAndConfigurationCount = 0;
            foreach (LanguageConfiguration languageConfiguration in this.LanguageConfigurationList.Values) {
               if (languageConfiguration.IsExist) {           // Skip languages that dont exist anymore.
                   pageAndConfigurationCount++;
                   new Tree(result, ApplicationUtil.TreeKey(languageConfiguration), languageConfiguration);
                }
            }
            foreach (PageConfiguration pageConfiguration in this.PageConfigurationList.Values) {
                bool isAdd = true;
                if (!pageConfiguration.IsExist) { isAdd = false; }
                if (!pageConfiguration.IsEnabled && !isConfiguration) { isAdd = false; }
                if (isAdd) {
                    pageAndConfigurationCount++;
                    foreach (PageConfiguration ownerPageConfiguration in pageConfiguration.OwnerList) {
                        if (ownerPageConfiguration.IsEnabled || isConfiguration) { TreeConfigurationAdd(result, ownerPageConfiguration); }
                    }
                    TreeConfigurationAdd(result, pageConfiguration);
                }
            }
            Util.Assert(pageAndConfigurationCount == result.ListAll.Length);

            // Check Duplicate
            List<object> errorList = new List<object>();
            foreach (Tree tree in result.ListAll) {
                Util.Assert(errorList.Contains(tree.Value) == false);
                errorList.Add(tree.Value);
            }

            return result;
        }

        /// <summary>
        /// Each access builds a new tree from the current configurations; Website.Build reads it
        /// twice.
        /// </summary>
        public Tree TreeConfiguration {
            get {
                return this.Tree(true);
            }
        }

        public Tree TreePublish {
            get {
                return this.Tree(false);
            }
        }

        /// <summary>
        /// Adds one item per child node, recursively: languages with a translated read-only label,
        /// pages with their editable navigation title.
        /// </summary>
        private void TreeViewUpdate(Tree tree, ItemCollection itemCollection) {
            foreach (Tree tree1 in tree.List) {
                string text = "None";
                object data = null;
                bool isEdit = false;
                BitmapImage image = null;
                if (tree1.Value is LanguageConfiguration) {
                    LanguageConfiguration config = (LanguageConfiguration)tree1.Value;
                    text = string.Format("{0} ({1})", ApplicationX.Instance.LanguageApi.Translate("Language"), config.Language) ;
                    data = config;
                    isEdit = false;
                    image = Resource.BitmapImage(Resource.ImageEnum.ImageLanguage);
                }
                if (tree1.Value is PageConfiguration) {
                    PageConfiguration config = (PageConfiguration)tree1.Value;
                    text = config.NavigationTitle;
                    data = config;
                    isEdit = true;
                    image = Resource.BitmapImage(Resource.ImageEnum.ImageFile);
                }
                TreeViewItem item = TreeViewUtil.Add(itemCollection, text, data, isEdit, image);
                TreeViewUpdate(tree1, item.Items);
            }
        }

        /// <summary>
        /// Clears the view and refills it from the configuration tree, so disabled pages are shown
        /// too.
        /// </summary>
        public void TreeViewUpdate(TreeView treeView) {
            treeView.Items.Clear();
            TreeViewUtil.Init(treeView, this.TreeViewDrop, this.TreeViewEdit);
            TreeViewUpdate(TreeConfiguration, treeView.Items);
        }

        /// <summary>
        /// Dropping a page on a page makes the target its owner, and dropping it on a language
        /// clears the owner; the tree is then rebuilt from memory, with cyclic owner chains cut by
        /// OwnerList.
        /// </summary>
        private void TreeViewDrop(object dataSource, object dataDest) {
            if (dataSource is PageConfiguration) {
                PageConfiguration pageConfigSource = (PageConfiguration)dataSource;
                if (dataDest is PageConfiguration) {
                    PageConfiguration pageConfigDest = (PageConfiguration)dataDest;
                    pageConfigSource.FileRelativeOwner = pageConfigDest.FileRelative;
                }
                if (dataDest is LanguageConfiguration) {
                    pageConfigSource.FileRelativeOwner = null;
                }
            }
            ApplicationX.Instance.Update(false);
        }

        /// <summary>
        /// A rename sets the page's navigation title, which the next build uses for its navigation
        /// links; Update(false) refreshes the tree.
        /// </summary>
        private void TreeViewEdit(object data, string text) {
            if (data is PageConfiguration) {
                PageConfiguration pageConfig = (PageConfiguration)data;
                pageConfig.NavigationTitle = text;
            }
            ApplicationX.Instance.Update(false);
        }
    }
}
