/*
 * Builds a small website in a temporary folder and publishes it the way ApplicationUtil.Build
 * does, then checks the published HTML. The Build helper copies the website and template folders
 * into Publish and then reaches the private BuildPage through reflection. The test also parses a
 * separate template to check how its image and link tags are split into text items.
 */
namespace ZalneVan.HTML.Tests {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Xunit;

    public class BuildTest {
        /// <summary>
        /// ApplicationUtil.Build without its WPF progress bar: the two copies, then its private BuildPage.
        /// </summary>
        private static void Build(Website website) {
            Uri configurationFile = website.ConfigurationFile;
            Uri publishFolder = ApplicationUtil.PublishFolder(configurationFile);
            Util.XCopy(ApplicationUtil.WebsiteFolder(configurationFile), publishFolder);
            // The second copy passes the template file in a list to XCopy, so it is handled apart
            // from the rest of the template folder.
            Util.XCopy(ApplicationUtil.TemplateFolder(configurationFile), publishFolder, new List<Uri> { ApplicationUtil.TemplateFile(configurationFile) });
            // GetMethod returns null if BuildPage is renamed or made public, and Invoke then
            // throws.
            MethodInfo buildPage = typeof(ApplicationUtil).GetMethod("BuildPage", BindingFlags.NonPublic | BindingFlags.Static);
            // The arguments must match BuildPage's parameter order: configuration file, template,
            // configuration tree.
            buildPage.Invoke(null, new object[] { configurationFile, website.PageTemplate, website.TreeConfiguration });
        }

        [Fact]
        public void BuildMergesEachPageIntoTheTemplate() {
            using (TestWebsite test = new TestWebsite()) {
                // #Navigation# and #Content# mark where BuildPage puts the menu and each page's
                // body.
                test.Write("Template/Index.html", "<html><head><title>T</title><link href=\"Style.css\" rel=\"stylesheet\" /></head><body>#Navigation# #Content#</body></html>");
                test.Write("Template/Style.css", "body { }");
                test.Write("Website/Index.html", "<html><head><title>Home page</title><meta name=\"description\" content=\"Home\" /></head><body><h1>Hello</h1></body></html>");
                test.Write("Website/About/Index.html", "<html><head><title>About us</title></head><body><p>About</p></body></html>");
                // Contact has an empty head, so its published page keeps the template's title "T",
                // as checked below.
                test.Write("Website/Contact/Index.html", "<html><head></head><body>Contact</body></html>");
                Website website = test.Load();
                // Single throws unless exactly one page has the relative path Index.html.
                Page homePage = website.PageList.Values.Single(page => page.FileRelative.OriginalString == "Index.html");
                Assert.Equal("Home page", homePage.HeadTitle);
                Assert.Contains(homePage.Text.SelectListByName("XmlTag"), text => text.TextSourceOuter == "<h1>");
                test.Write("Template/Link.html", "<img src=\"HTML.ImageLanguage.png\" /><a File=\"Navigation\\Index.page.html\">Page</a>");
                PageTemplate link = new PageTemplate(new Uri(test.Folder, "Template/Link.html"));
                // The captured source stops before the tag's closing '>'.
                Assert.Equal("<img src=\"HTML.ImageLanguage.png\" /", link.Text.SelectListByName("LanguageResourceBegin").Single().TextSourceOuter);
                // For a File link the captured source runs through the text up to the "</" of the
                // end tag.
                Assert.Equal("<a File=\"Navigation\\Index.page.html\">Page</", link.Text.SelectListByName("PageBegin").Single().TextSourceOuter);
                Build(website);

                string about = File.ReadAllText(new Uri(test.Folder, "Publish/About/Index.html").LocalPath);
                Assert.Contains("<title>About us</title>", about);
                // About sits one folder down, so the template's Style.css link is rewritten as
                // ../Style.css.
                Assert.Contains("<link href=\"../Style.css\" rel=\"stylesheet\" />", about);
                Assert.Contains("<body><ul><li><a href=\"", about);
                Assert.Contains("<li><a href=\"../Index.html\">", about);
                // The space between the two placeholders survives: the navigation list, a space,
                // then the page body.
                Assert.EndsWith("</ul> <p>About</p></body></html>", about);
                string home = File.ReadAllText(new Uri(test.Folder, "Publish/Index.html").LocalPath);
                Assert.Contains("<title>Home page</title>", home);
                // The page's own head element (the meta tag) is placed after the template's head
                // content, with a tab before it and CRLF before </head>.
                Assert.Contains("<link href=\"Style.css\" rel=\"stylesheet\" />\t<meta name=\"description\" content=\"Home\" />\r\n</head>", home);
                Assert.Contains("<li><a href=\"About/Index.html\">", home);
                Assert.EndsWith("</ul> <h1>Hello</h1></body></html>", home);
                Assert.True(File.Exists(new Uri(test.Folder, "Publish/Style.css").LocalPath));
                Assert.Contains("<title>T</title>", File.ReadAllText(new Uri(test.Folder, "Publish/Contact/Index.html").LocalPath));
                Uri startFile = ApplicationUtil.StartFile(website.TreeConfiguration);
                // The start file must lie under Publish and be an Index.html page.
                Assert.StartsWith(new Uri(test.Folder, "Publish/").LocalPath, startFile.LocalPath);
                Assert.EndsWith("Index.html", startFile.LocalPath);
            }
        }
    }
}
