namespace ZalneVan.HTML.Tests {
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Xunit;

    public class NewWebsiteTest : IDisposable {
        /// <summary>
        /// As on Windows, where a folder's Uri combined with a name gives a "file:///" original string.
        /// </summary>
        private readonly Uri folder = new Uri(new Uri(Path.Combine(Path.GetTempPath(), "ZalneVanTest" + Guid.NewGuid().ToString("N"), "www.test.com") + "/").AbsoluteUri);

        public NewWebsiteTest() {
            // xUnit builds a new instance for each test, so each test gets a fresh folder.
            Directory.CreateDirectory(folder.LocalPath);
        }

        public void Dispose() {
            Directory.Delete(new Uri(folder, "..").LocalPath, true);
        }

        private string[] Entries(Uri root) {
            // Strips the root path from each entry to give paths relative to root, sorted so that
            // two trees can be compared as arrays.
            return Directory.GetFileSystemEntries(root.LocalPath, "*", SearchOption.AllDirectories).Select(item => item.Substring(root.LocalPath.Length)).OrderBy(item => item).ToArray();
        }

        /// <summary>
        /// The steps of ApplicationX.New, with the app's assembly.
        /// </summary>
        [Fact]
        public void NewMakesAWebsiteFromTheEmbeddedResources() {
            Assembly assembly = typeof(Website).Assembly;
            // The folder must start empty; after creation it must not be.
            Assert.True(Util.IsFolderEmpty(folder));
            Uri configurationFile = ApplicationUtil.ConfigurationFile(folder);
            Uri websiteFolder = ApplicationUtil.WebsiteFolder(configurationFile);
            Uri templateFolder = ApplicationUtil.TemplateFolder(configurationFile);
            ApplicationUtil.CreateConfigurationFile(configurationFile);
            ApplicationUtil.CreateFolder(websiteFolder);
            ApplicationUtil.CreateFolder(templateFolder);
            ApplicationUtil.CreateFolder(ApplicationUtil.PublishFolder(configurationFile));
            ApplicationUtil.CreateFolder(ApplicationUtil.PrivateFolder(configurationFile));
            Util.PackageExtract(assembly, "Resource.NewWebsiteTemplateDefault.xml", templateFolder);
            string text = Util.ResourceTextLoad(assembly, "Resource.NewWebsiteReadme.html");
            Util.ResourceTextSave(text.Replace("#www#", Util.ContainingFolder(configurationFile)), new Uri(folder, "Readme.html"));
            Util.ResourceExtract(assembly, "Resource.NewWebsiteIndex.html", new Uri(websiteFolder, "Index.html"));

            Assert.False(Util.IsFolderEmpty(folder));
            // Exactly eight entries; Publish and Private stay empty, and Readme.html sits beside
            // Configuration.html.
            Assert.Equal(new[] { "Configuration.html", "Private", "Publish", "Readme.html", "Template", "Template/Index.html", "Website", "Website/Index.html" }, Entries(folder));
            string template = File.ReadAllText(ApplicationUtil.TemplateFile(configurationFile).LocalPath);
            Assert.Contains("#Navigation#", template);
            Assert.Contains("#Content#", template);
            string readme = File.ReadAllText(new Uri(folder, "Readme.html").LocalPath);
            Assert.Contains("www.test.com", readme);
            Assert.DoesNotContain("#www#", readme);
            // The extracted Index.html must match the resource text exactly.
            Assert.Equal(Util.ResourceTextLoad(assembly, "Resource.NewWebsiteIndex.html"), File.ReadAllText(new Uri(websiteFolder, "Index.html").LocalPath));
        }

        [Fact]
        public void PackageThenPackageExtractGivesBackTheFolder() {
            Uri source = new Uri(folder, "Source/");
            Uri dest = new Uri(folder, "Dest/");
            // An empty folder checks that folders with no files survive the round trip.
            Directory.CreateDirectory(new Uri(source, "Empty/").LocalPath);
            Directory.CreateDirectory(new Uri(source, "Sub/").LocalPath);
            File.WriteAllText(new Uri(source, "Index.html").LocalPath, "<html>#Content#</html>");
            // Bytes 0 and 255 check that binary content comes back unchanged.
            File.WriteAllBytes(new Uri(source, "Sub/Image.png").LocalPath, new byte[] { 0, 1, 2, 255 });
            // Path.Combine is used here because a Uri would read "#1.html" as a fragment; the '+',
            // space and '#' in the name must survive packaging.
            File.WriteAllText(Path.Combine(source.LocalPath, "Sub", "C++ #1.html"), "C++");
            Uri package = new Uri(folder, "Package.xml");

            Util.Package(source, package);
            Util.PackageExtract(package, dest);

            Assert.Equal(Entries(source), Entries(dest));
            foreach (string file in Directory.GetFiles(source.LocalPath, "*", SearchOption.AllDirectories)) {
                // Each source file's relative part is appended to the destination path to find its
                // copy.
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(dest.LocalPath + file.Substring(source.LocalPath.Length)));
            }
        }

        [Fact]
        public void PackageExtractRefusesAnEntryOutsideTheFolder() {
            Uri dest = new Uri(folder, "Dest/");
            Directory.CreateDirectory(dest.LocalPath);
            Uri package = new Uri(folder, "Package.xml");
            // The entry's Data path "../x.html" leads one level above dest.
            File.WriteAllText(package.LocalPath, "<Packet><File Data=\"../x.html\">eA==</File></Packet>");

            // Extraction must throw and write nothing, neither beside dest nor inside it.
            Assert.ThrowsAny<Exception>(() => Util.PackageExtract(package, dest));
            Assert.False(File.Exists(new Uri(folder, "x.html").LocalPath));
            Assert.True(Util.IsFolderEmpty(dest));
        }
    }
}
