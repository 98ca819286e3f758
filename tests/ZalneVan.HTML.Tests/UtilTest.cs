/*
 * Checks that ContainingFolder returns the name of the folder directly holding a file Uri.
 */
namespace ZalneVan.HTML.Tests {
    using System;
    using Xunit;

    public class UtilTest {
        [Fact]
        public void ContainingFolderIsTheNameOfTheFolderHoldingTheFile() {
            Assert.Equal("www.test.com", Util.ContainingFolder(new Uri("file:///C:/Temp/www.test.com/Configuration.html")));
            Assert.Equal("About", Util.ContainingFolder(new Uri("file:///C:/Temp/www.test.com/Website/About/Index.html")));
        }
    }
}
