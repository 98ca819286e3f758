/*
 * Sets up a website in a fresh temporary folder and loads it in memory for tests. The constructor
 * creates the configuration file and the Website, Template and Publish folders; Write adds files;
 * Load must come after the writes. Load builds a Page for each page file, reads the template,
 * updates the language configurations, and then makes one PageConfiguration per page, which Config
 * looks up by relative path.
 */
namespace ZalneVan.HTML.Tests {
    using System;
    using System.IO;

    /// <summary>
    /// A website in a temporary folder, loaded as PageListUpdate and PageConfigurationListUpdate do (both need ApplicationX, which Mono can't load).
    /// </summary>
    public sealed class TestWebsite : IDisposable {
        public readonly Uri Folder;
        public readonly Uri ConfigurationFile;
        public Website Website;

        public TestWebsite() {
            // The trailing "/" makes relative Uris resolve inside the folder rather than beside
            // it.
            Folder = new Uri(new Uri(Path.Combine(Path.GetTempPath(), "ZalneVanTest" + Guid.NewGuid().ToString("N")) + "/").AbsoluteUri);
            Directory.CreateDirectory(Folder.LocalPath);
            ConfigurationFile = ApplicationUtil.ConfigurationFile(Folder);
            ApplicationUtil.CreateConfigurationFile(ConfigurationFile);
            ApplicationUtil.CreateFolder(ApplicationUtil.WebsiteFolder(ConfigurationFile));
            ApplicationUtil.CreateFolder(ApplicationUtil.TemplateFolder(ConfigurationFile));
            ApplicationUtil.CreateFolder(ApplicationUtil.PublishFolder(ConfigurationFile));
        }

        public void Write(string fileRelative, string text) {
            string file = new Uri(Folder, fileRelative).LocalPath;
            // Parent folders are created first, so a path such as Website/About/Index.html can be
            // written in one call.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        public Website Load() {
            // Each call replaces Website with a new instance built from the files on disk.
            Website = new Website(ConfigurationFile);
            Uri websiteFolder = ApplicationUtil.WebsiteFolder(ConfigurationFile);
            Uri publishFolder = ApplicationUtil.PublishFolder(ConfigurationFile);
            foreach (Uri file in ApplicationUtil.PageFileList(websiteFolder)) {
                // A relative Uri such as About/Index.html gives both the page's publish path and
                // its configuration key.
                Uri fileRelative = websiteFolder.MakeRelativeUri(file);
                Website.PageList.Add(file, new Page(file, new Uri(publishFolder, fileRelative), fileRelative, new LanguageApi()));
            }
            Website.PageTemplate = new PageTemplate(ApplicationUtil.TemplateFile(ConfigurationFile));
            Website.LanguageConfigurationListUpdate();
            foreach (Page page in Website.PageList.Values) {
                // The new configuration is not stored here; Config later finds it in
                // Website.PageConfigurationList.
                PageConfiguration config = new PageConfiguration(Website, page.FileRelative);
                config.IsExist = true;
                // The title is the name of the folder holding the file, e.g. "About" for
                // About/Index.html and "Website" for the root Index.html.
                config.NavigationTitle = Util.ContainingFolder(config.FileAbsolute);
            }
            return Website;
        }

        public PageConfiguration Config(string fileRelative) {
            // The indexer throws if no page has that relative path.
            return Website.PageConfigurationList[new Uri(fileRelative, UriKind.Relative)];
        }

        public void Dispose() {
            // The recursive delete removes everything the test wrote.
            Directory.Delete(Folder.LocalPath, true);
        }
    }
}
