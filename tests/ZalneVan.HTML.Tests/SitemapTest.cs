/*
 * Tests how the navigation tree is built from page configurations: an owner makes a page a child,
 * and a missing, disabled or nonexistent owner sends the page back under the language node. Other
 * tests cover a folder name with URI-sensitive characters and an owner cycle of three pages.
 */
namespace ZalneVan.HTML.Tests {
    using System.IO;
    using System.Linq;
    using Xunit;

    public class SitemapTest {
        /// <summary>
        /// Three pages, Index, About and Contact, under a template with both placeholders; the
        /// caller disposes the returned website.
        /// </summary>
        private static TestWebsite Create() {
            TestWebsite test = new TestWebsite();
            test.Write("Template/Index.html", "<html><head><title>T</title></head><body>#Navigation# #Content#</body></html>");
            test.Write("Website/Index.html", "<html><head><title>Home</title></head><body>Home</body></html>");
            test.Write("Website/About/Index.html", "<html><head><title>About</title></head><body>About</body></html>");
            test.Write("Website/Contact/Index.html", "<html><head><title>Contact</title></head><body>Contact</body></html>");
            test.Load();
            return test;
        }

        private static Tree Node(Tree tree, PageConfiguration config) {
            // Single throws if the configuration has no node or appears in more than one.
            return tree.ListAll.Single(item => item.Value == config);
        }

        [Fact]
        public void DropOnPageMakesChildAndMissingOwnerGoesBackToLanguage() {
            using (TestWebsite test = Create()) {
                PageConfiguration home = test.Config("Index.html");
                PageConfiguration about = test.Config("About/Index.html");
                // Owners are given as relative file Uris of the owning page.
                about.FileRelativeOwner = home.FileRelative;

                Tree tree = test.Website.TreeConfiguration;
                Assert.Same(home, Node(tree, about).Owner.Value);
                // Home has no owner set, so its node hangs under a LanguageConfiguration.
                Assert.IsType<LanguageConfiguration>(Node(tree, home).Owner.Value);

                about.IsEnabled = true;
                tree = test.Website.TreePublish;
                // Only about is marked enabled here, and the publish tree holds no node for home,
                // so about goes back under the language.
                Assert.IsType<LanguageConfiguration>(Node(tree, about).Owner.Value);
                Assert.DoesNotContain(tree.ListAll, item => item.Value == home);

                // Once home is marked as not existing, it leaves the configuration tree and about
                // again falls back to the language.
                home.IsExist = false;
                tree = test.Website.TreeConfiguration;
                Assert.IsType<LanguageConfiguration>(Node(tree, about).Owner.Value);
                Assert.DoesNotContain(tree.ListAll, item => item.Value == home);
            }
        }

        [Fact]
        public void PageInAFolderNamedWithPlusAndHashIsFoundWithItsTitle() {
            using (TestWebsite test = new TestWebsite()) {
                test.Write("Template/Index.html", "<html><head></head><body>#Navigation# #Content#</body></html>");
                // The folder name holds '+', '#' and a space; Path.Combine keeps them out of Uri
                // parsing.
                Directory.CreateDirectory(Path.Combine(test.Folder.LocalPath, "Website", "C++ #1"));
                File.WriteAllText(Path.Combine(test.Folder.LocalPath, "Website", "C++ #1", "Index.html"), "<html><head></head><body>C++</body></html>");
                PageConfiguration config = test.Load().PageConfigurationList.Values.Single();
                Assert.True(test.Website.PageList.ContainsKey(config.FileAbsolute));
                // The title is the containing folder name that TestWebsite.Load assigns.
                Assert.Equal("C++ #1", config.NavigationTitle);
            }
        }

        [Fact]
        public void OwnerCycleHoldsEachPageOnce() {
            using (TestWebsite test = Create()) {
                PageConfiguration home = test.Config("Index.html");
                PageConfiguration about = test.Config("About/Index.html");
                PageConfiguration contact = test.Config("Contact/Index.html");
                home.FileRelativeOwner = about.FileRelative;
                about.FileRelativeOwner = contact.FileRelative;
                // Home, about and contact now own each other in a ring.
                contact.FileRelativeOwner = home.FileRelative;

                Tree tree = test.Website.TreeConfiguration;
                // Despite the cycle the tree has four nodes in all, and each page appears exactly
                // once.
                Assert.Equal(4, tree.ListAll.Length);
                foreach (PageConfiguration config in new[] { home, about, contact }) {
                    Assert.Single(tree.ListAll, item => item.Value == config);
                }
            }
        }
    }
}
