/*
 * Lets a tree item's label be edited in place: EditStart puts this text box into the label's
 * StackPanel slot, and EditFinish puts the label back and passes the label's data and the typed
 * text to the edit handler registered for the tree view.
 */
using System.Windows.Controls;

namespace ZalneVan.HTML
{
    public static partial class TreeViewUtil
    {
        /// <summary>
        /// Edit.
        /// </summary>
        private sealed partial class TreeItemEditor
        {
            /// <summary>
            /// Replaces label with this text box.
            /// </summary>
            private void EditStart()
            {
                // The cast throws if the label's parent is not a StackPanel.
                StackPanel stackPanel = (StackPanel)Label.Parent;
                int index = stackPanel.Children.IndexOf(Label);
                stackPanel.Children.RemoveAt(index);
                // Inserting at the label's old index keeps the item in the same position among its
                // siblings.
                stackPanel.Children.Insert(index, this);
                this.Text = Label.Text;
                // Focus and SelectAll wait for Loaded, when the box is in the visual tree.
                this.Loaded += delegate { Focus(); SelectAll(); };
            }

            /// <summary>
            /// Puts label back and hands text to edit event.
            /// </summary>
            private void EditFinish()
            {
                if (IsEditClose == true)
                {
                    return;
                }
                // The flag is set before the swap, so any later call returns at the guard and
                // leaves the panel alone.
                IsEditClose = true;
                StackPanel stackPanel = (StackPanel)this.Parent;
                int index = stackPanel.Children.IndexOf(this);
                stackPanel.Children.RemoveAt(index);
                stackPanel.Children.Insert(index, Label);
                EditEventHandler editHandler = tTreeViewParameterDictionary[TreeView].EditHandler;
                if (editHandler != null)
                {
                    // The label's own text is not changed here; only the handler receives the new
                    // text.
                    editHandler(Label.Data, this.Text);
                }
            }
        }
    }
}
