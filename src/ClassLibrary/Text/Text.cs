using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalneVan.HTML
{
    /// <summary>
    /// Text with named positions.
    /// </summary>
    public class Text
    {

        /// <summary>
        /// Root element. Open implementation. Possibility to create one object model with multiply Text obejcts.
        /// </summary>
        private Text tOwner;

        /// <summary>
        /// Element begin index.
        /// </summary>
        public readonly int IndexBeginSource;

        /// <summary>
        /// Element end index.
        /// </summary>
        public readonly int IndexEndSource;

        /// <summary>
        /// List of children elements.
        /// </summary>
        private SortedDictionary<int, Text> tList = new SortedDictionary<int, Text>();

        /// <summary>
        /// Name is like a condition how this element was created by Find().
        /// </summary>
        public readonly string FindName;

        /// <summary>
        /// Source text to found this element.
        /// </summary>
        private readonly string textBegin = string.Empty;

        /// <summary>
        /// Source text to found this element.
        /// </summary>
        private readonly string textEnd = string.Empty;

        /// <summary>
        /// Pre contents.
        /// </summary>
        public Text(string textSource)
        {
            // All searches run on the upper-case copy while their indexes are applied to
            // textSource, so the two must have the same length.
            this.textSource = textSource;
            textSourceUpper = textSource.ToUpper();

            IndexBeginSource = 0;
            IndexEndSource = textSource.Length;
        }

        /// <summary>
        /// Create.
        /// </summary>
        private Text(Text owner, int indexBeginSource, int indexEndSource, string textBegin, string textEnd, string findName)
        {
            IndexBeginSource = indexBeginSource;
            // IndexBeginSource before Owner, because the owner keeps its children sorted by it
            Owner = owner;
            IndexEndSource = indexEndSource;
            FindName = findName;

            // Found by
            this.textBegin = textBegin;
            this.textEnd = textEnd;
        }

        public Text Owner
        {
            get
            {
                return tOwner;
            }
            set
            {
                // Delete
                if (tOwner != null)
                {
                    // Children are keyed by IndexBeginSource, so removal must use the same begin
                    // index as the Add. Two children of one owner starting at the same index make
                    // Add throw.
                    tOwner.tList.Remove(IndexBeginSource);
                }
                // Set
                tOwner = value;
                // Add
                if (tOwner != null)
                {
                    tOwner.tList.Add(IndexBeginSource, this);
                }
            }
        }

        /// <summary>
        /// List of child nodes.
        /// </summary>
        public Text[] SelectList
        {
            get
            {
                // SortedDictionary yields children in ascending begin order, which is document
                // order.
                return tList.Values.ToArray();
            }
        }

        /// <summary>
        /// Recursive all child nodes.
        /// </summary>
        private void SelectListAll_(List<Text> result)
        {
            // Pre-order: a node comes before its own descendants.
            foreach (Text child in tList.Values)
            {
                result.Add(child);
                child.SelectListAll_(result);
            }
        }

        /// <summary>
        /// List of all items in this root.
        /// </summary>
        public Text[] SelectListAll
        {
            get
            {
                List<Text> result = new List<Text>();
                SelectListAll_(result);
                return result.ToArray();
            }
        }

        /// <summary>
        /// List of child nodes filtered by findName.
        /// </summary>
        public Text[] SelectListByName(string findName)
        {
            List<Text> result = new List<Text>();
            // Searches the whole subtree, not only the direct children.
            foreach (Text text in SelectListAll)
            {
                if (text.FindName == findName)
                {
                    result.Add(text);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Get root element.
        /// </summary>
        private Text GetRoot()
        {
            Text result = this;
            while (result.Owner != null)
            {
                result = result.Owner;
            }
            return result;
        }

        /// <summary>
        /// Source text with positon. Inside textbegin and textend. Html tags.
        /// </summary>
        public string TextSourceOuter
        {
            get
            {
                // Indexes always refer to the root text, whichever node owns this one.
                return textSourceGet().Substring(IndexBeginSource, IndexEndSource - IndexBeginSource);
            }
        }

        /// <summary>
        /// Source text with positon. Html content.
        /// </summary>
        public string TextSourceInner
        {
            get
            {
                // Example: begin "<title>" (7), end "</title>" (8), outer "<title>Hi</title>" at
                // 0..17 gives Substring(7, 2) = "Hi".
                return textSourceGet().Substring(IndexBeginSource + textBegin.Length, IndexEndSource - IndexBeginSource - textBegin.Length - textEnd.Length);
            }
        }

        /// <summary>
        /// Root text.
        /// </summary>
        private string textSourceGet()
        {
            return GetRoot().textSource;
        }

        /// <summary>
        /// Root text.
        /// </summary>
        private string textSourceUpperGet()
        {
            return GetRoot().textSourceUpper;
        }

        /// <summary>
        /// Copy of host text without children for easy search.
        /// </summary>
        private string HostTextNoChildren()
        {
            // Example: a node at 0..15 holding "<a><b>x</b></a>" with a child at 3..11 gives
            // "<A></A>", taken from 0..3 and 11..15.
            StringBuilder result = new StringBuilder();
            string host = textSourceUpperGet();
            int index = IndexBeginSource;
            foreach (Text child in tList.Values)
            {
                result.Append(host.Substring(index, child.IndexBeginSource - index));
                index = child.IndexEndSource;
            }
            result.Append(host.Substring(index, IndexEndSource - index));
            return result.ToString();
        }

        /// <summary>
        /// Result with position. Default behaviour.
        /// </summary>
        public string TextDestOuter
        {
            get
            {
                // A set textDest replaces the whole inner text including all children. The begin
                // and end markers are kept.
                if (textDest != null)
                {
                    return textBegin + textDest + textEnd;
                }

                // Otherwise the source is copied with every child replaced by its own result,
                // recursively.
                StringBuilder result = new StringBuilder();
                int index = IndexBeginSource;
                foreach (Text child in tList.Values)
                {
                    result.Append(textSourceGet().Substring(index, child.IndexBeginSource - index));
                    result.Append(child.TextDestOuter);
                    index = child.IndexEndSource;
                }
                result.Append(textSourceGet().Substring(index, IndexEndSource - index));
                return result.ToString();
            }
        }

        /// <summary>
        /// Result text. Default behaviour. Html content. Setter overrides default behaviour.
        /// </summary>
        public string TextDestInner
        {
            get
            {
                if (textDest != null)
                {
                    return textDest;
                }

                StringBuilder result = new StringBuilder();
                int index = IndexBeginSource + textBegin.Length;
                foreach (Text child in tList.Values)
                {
                    result.Append(textSourceGet().Substring(index, child.IndexBeginSource - index));
                    result.Append(child.TextDestOuter);
                    index = child.IndexEndSource;
                }
                result.Append(textSourceGet().Substring(index, IndexEndSource - index - textEnd.Length));
                return result.ToString();
            }
            set
            {
                textDest = value;
            }
        }

        /// <summary>
        /// Result on position.
        /// </summary>
        private string textDest;

        /// <summary>
        /// Find.
        /// </summary>
        public void Find(string textBegin, string textEnd, string findName)
        {
            string hostTextNoChildren = this.HostTextNoChildren();

            // Only text outside existing children is searched, so a region already claimed is not
            // matched again. The upper-case copy makes the match case-insensitive.
            int index = hostTextNoChildren.IndexOf(textBegin.ToUpper());
            if (index != -1)
            {
                // Found END
                int indexEnd = hostTextNoChildren.IndexOf(textEnd.ToUpper(), index + textBegin.Length);
                if (indexEnd != -1)
                {
                    indexEnd += textEnd.Length;

                    // Found SET
                    int indexAll = HostToRoot(index);
                    // Maps the last matched character, not the position after it, so a child
                    // starting right after the match does not push the end past itself.
                    int indexAllEnd = HostToRoot(indexEnd - 1) + 1;
                    // The new node takes over existing children inside its range, so it can
                    // enclose earlier finds.
                    AddoptChildren(new Text(this, indexAll, indexAllEnd, textBegin, textEnd, findName));

                    // Again: additional items
                    Find(textBegin, textEnd, findName);
                }
            }

            // Wild card "/"
            if (textBegin.Contains("/") || textEnd.Contains("/"))
            {
                // A slash in a pattern also matches a backslash. The search is repeated with "/"
                // replaced, and that pass has no slash, so it does not recurse further.
                textBegin = textBegin.Replace("/", "\\");
                textEnd = textEnd.Replace("/", "\\");
                // Again: additional items
                Find(textBegin, textEnd, findName);
            }

        }

        /// <summary>
        /// Find.
        /// </summary>
        public void Find(string textBegin, string textEnd, string findName, string selectListByName)
        {
            // The node list is taken before the searches run, so nodes created here are not
            // searched again.
            foreach (Text text in SelectListByName(selectListByName))
            {
                text.Find(textBegin, textEnd, findName);
            }
        }


        /// <summary>
        /// Converts host index to root index.
        /// </summary>
        private int HostToRoot(int index)
        {
            // Each child starting at or before the running index was cut out of the host text, so
            // its length is added back. Example: host begin 0, child 3..11 (length 8), host index
            // 4 maps to 12.
            index += this.IndexBeginSource;
            foreach (Text child in tList.Values)
            {
                if (child.IndexBeginSource <= index)
                {
                    index += (child.IndexEndSource - child.IndexBeginSource);
                }
            }
            return index;
        }

        /// <summary>
        /// Find.
        /// </summary>
        public void Find(string text, string findName)
        {
            string hostTextNoChildren = this.HostTextNoChildren();
            int index = hostTextNoChildren.IndexOf(text.ToUpper());
            if (index != -1)
            {
                int indexAll = HostToRoot(index);
                int indexAllEnd = HostToRoot(index + text.Length);
                AddoptChildren(new Text(this, indexAll, indexAllEnd, string.Empty, string.Empty, findName));

                // Again nested items
                this.Find(text, findName);
            }
        }

        /// <summary>
        /// Addopt child nodes of node by range.
        /// </summary>
        private void AddoptChildren(Text node)
        {
            // Iterates a copy because setting Owner removes the child from this tList.
            foreach (Text child in tList.Values.ToArray())
            {
                if (child != node)
                {
                    if (child.IndexBeginSource >= node.IndexBeginSource && child.IndexEndSource <= node.IndexEndSource)
                    {
                        child.Owner = node;
                    }
                }
            }
        }

        /// <summary>
        /// Index of rows starting at 0.
        /// </summary>
        public int RowIndex
        {
            get
            {
                int result = 0;
                string text = textSourceGet();
                // Counts '\n' before the begin, scanning from the start of the root text on every
                // call. Example: "a\nb\nc" with begin 4 gives 2.
                for (int i = 0; i < IndexBeginSource; i++)
                {
                    if (text[i] == '\n')
                    {
                        result++;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Reset for clone.
        /// </summary>
        private void ResetRecursive(Text node)
        {
            // Clears only the overrides. The source and the found nodes stay, so the tree can be
            // filled again.
            node.textDest = null;
            foreach (Text child in node.tList.Values)
            {
                ResetRecursive(child);
            }
        }

        /// <summary>
        /// Remove this clone of page.
        /// </summary>
        public void Reset()
        {
            ResetRecursive(this);
        }

        /// <summary>
        /// Upper case of texSource. For easy search.
        /// </summary>
        private readonly string textSourceUpper;

        /// <summary>
        /// Source text.
        /// </summary>
        private readonly string textSource;
    }
}
