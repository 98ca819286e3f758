using System;
using System.Linq;
using System.IO;

namespace ZalneVan.HTML
{
    /// <summary>
    /// Html file with tags.
    /// </summary>
    public class Page
    {
        /// <summary>
        /// Source file. It is loaded once in the constructor and its text is parsed into Text.
        /// </summary>
        public readonly Uri File;
        /// <summary>
        /// File where page came from.
        /// </summary>
        public readonly Uri FilePublish;
        /// <summary>
        /// File relative path.
        /// </summary>
        public readonly Uri FileRelative;

        /// Html source code.
        public Text Text;

        /// <summary>
        /// Body language is text inside div span col-xx row-xx.
        /// </summary>
        public readonly string BodyLanguage;

        /// <summary>
        /// Content of html tag: head title.
        /// </summary>
        public readonly string HeadTitle;

        /// <summary>
        /// Html file.
        /// </summary>
        public Page(Uri file, Uri filePublish, Uri fileRelative, LanguageApi languageApi)
        {
            File = file;
            FilePublish = filePublish;
            FileRelative = fileRelative;

            // Each Find below removes what it matched from the text that later Finds search, so
            // the order of the calls decides which rule wins. Comments are taken out first so that
            // tags inside them are not matched.
            Text = new Text(Util.FileLoad(file));
            // Comments. !-- Comment -->
            Text.Find("<!--", "-->", "Comment");
            // Body <body>Content</body>. Found first, so that the head's Finds skip the body.
            Text.Find("<body>", "</body>", "Body");
            // Head <title>Title</title> <link ... /> <meta ... /> <script ...></script>
            Text.Find("<title>", "</title>", "HeadTitle");
            Text.Find("<link", ">", "HeadLink");
            Text.Find("<meta", ">", "HeadMeta");
            Text.Find("<script", "</script>", "HeadScript");
            // Aspx <%@ Page Language="C#" %>
            Text.Find("<%@", "%>", "Aspx");
            // XmlTag <img src="Imgs/x.png"/>
            Text.Find("<", ">", "XmlTag");
            // The body is a child of the root, so the root-level search above does not reach it.
            // This repeats the XmlTag search inside each Body node.
            Text.Find("<", ">", "XmlTag", "Body");
            // XmlTag partial <meta name="Navigation" content="Left" />
            Text.Find("<", ">", "XmlTagPartial", "XmlTag");

            // <span class="Span_0_0">Text</span>
            Text.Find("<", "\"_", "DivSpanRowSpanCol");
            Text.Find("\">", "\"_", "DivSpanRowSpanColBegin", "DivSpanRowSpanCol");
            Text.Find("_", "/", "DivSpanRowSpanColBegin", "DivSpanRowSpanCol");
            Text.Find("<span", "\">", "DivSpanRowSpanColBeginEnd", "XmlTag");
            Text.Find("<div", "\">", "DivSpanRowSpanColBeginEnd", "XmlTag");

            Text.Find("<body", "\">", "BodyBeginEnd", "XmlTag");
            Text.Find("<title", "/", "Title", "DivSpanRowSpanCol");
            // Content <title>Content</title>
            Text.Find(">", "</", "TitleContent");

            // BodyLanguage
            BodyLanguage = languageApi.Translate("BodyLanguage");
            // If there are several Title nodes, the last one in document order wins. With none,
            // the translated default stays.
            foreach (Text text in Text.SelectListByName("Title"))
            {
                BodyLanguage = text.TextSourceInner;
            }

            // HeadTitle
            HeadTitle = "Default title";
            // Same rule: the last HeadTitle wins, otherwise "Default title". TextSourceInner
            // strips the <title> and </title> markers.
            foreach (Text text in Text.SelectListByName("HeadTitle"))
            {
                HeadTitle = text.TextSourceInner;
            }
        }
    }
}
