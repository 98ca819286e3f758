using System.Collections.Generic;
using System.Linq;

namespace ZalneVan.HTML
{
    /// <summary>
    /// Tree structure with dictionary.
    /// </summary>
    public class Tree
    {
        /// <summary>
        /// Owner node.
        /// </summary>
        public readonly Tree Owner;

        /// <summary>
        /// Key is path to node.
        /// </summary>
        public readonly object Key;

        /// <summary>
        /// Value.
        /// </summary>
        public readonly object Value;

        /// <summary>
        /// List of children.
        /// </summary>
        public List<Tree> List = new List<Tree>();

        /// <summary>
        /// Dictionary.
        /// </summary>
        private Dictionary<object, Tree> tDictionary;

        /// <summary>
        /// Root.
        /// </summary>
        public Tree()
        {
            // Only the root holds a dictionary; child nodes reach it through GetRoot.
            this.tDictionary = new Dictionary<object, Tree>();
        }

        /// <summary>
        /// Children.
        /// </summary>
        public Tree(Tree owner, object key, object value)
        {
            this.Owner = owner;
            this.Key = key;
            this.Value = value;

            // Owner must not be null. Keys are unique across the whole tree, not per owner; a
            // duplicate or null key throws here, before the node joins its owner's list.
            this.GetRoot().tDictionary.Add(key, this);
            this.Owner.List.Add(this);
        }

        /// <summary>
        /// List of all nodes.
        /// </summary>
        private void ListAll_(List<Tree> listAll)
        {
            // Depth-first preorder walk; the node itself is not included, only its descendants.
            foreach (Tree node in this.List)
            {
                listAll.Add(node);
                node.ListAll_(listAll);
            }
        }

        /// <summary>
        /// List of all nodes.
        /// </summary>
        public Tree[] ListAll
        {
            get
            {
                List<Tree> result = new List<Tree>();
                this.ListAll_(result);
                return result.ToArray();
            }
        }

        /// <summary>
        /// Level of node in relation to root.
        /// </summary>
        public int Level
        {
            get
            {
                int result = 0;
                Tree node = this;
                // The root is level 0; a child of the root is level 1.
                while (node.Owner != null)
                {
                    result++;
                    node = node.Owner;
                }
                return result;
            }
        }

        /// <summary>
        /// Node of root.
        /// </summary>
        private Tree GetRoot()
        {
            Tree node = this;
            while (node.Owner != null)
            {
                node = node.Owner;
            }
            return node;
        }

        /// <summary>
        /// Root contains key.
        /// </summary>
        public bool ContainsKey(object key)
        {
            // Looks up the whole tree, not just this node's subtree.
            return this.GetRoot().tDictionary.ContainsKey(key);
        }
    }
}
