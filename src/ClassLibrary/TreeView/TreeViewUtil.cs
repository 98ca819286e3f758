/*
 * Adds drag-and-drop and click-to-edit behaviour to WPF TreeViews. Init stores one DragState per
 * TreeView in a static dictionary and hooks the mouse and drag events, and every handler looks its
 * state up there. Add builds items whose header holds an optional TreeItemIcon beside a
 * TreeItemLabel, and the label carries the caller's data object. A press records the point and
 * whether the item was already selected, a move past the system drag distance starts a Move drag
 * carrying the label, and Drop passes the source and target data to the drop handler. Releasing
 * the mouse over an editable item that was already selected opens a TreeItemEditor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ZalneVan.HTML
{
    /// <summary>
    /// Tree view util. Drag and Drop functionality.
    /// </summary>
    public static partial class TreeViewUtil
    {
        /// <summary>
        /// Drop target.
        /// </summary>
        public delegate void DropEventHandler(object dataSource, object dataDest);
        public delegate void EditEventHandler(object data, string text);

        /// <summary>
        /// Parameter. Dictionary is static. WeakReference not needed. TreeView stays in memory.
        /// </summary>
        private static Dictionary<TreeView, DragState> tTreeViewParameterDictionary;

        /// <summary>
        /// Parameter.
        /// </summary>
        private sealed class DragState
        {
            /// Drop event.
            public readonly DropEventHandler DropHandler;

            /// Edit event.
            public readonly EditEventHandler EditHandler;

            /// Potentially drag position.
            public System.Nullable<Point> StartPoint;

            /// Selected is necessary to manually edit a TreeViewItem.
            public bool WasSelected;

            /// <summary>
            /// The drop handler may be null, because Drop checks it before calling it.
            /// </summary>
            public DragState(DropEventHandler dropHandler, EditEventHandler editHandler)
            {
                this.DropHandler = dropHandler;
                this.EditHandler = editHandler;
            }
        }

        /// <summary>
        /// Init.
        /// </summary>
        public static void Init(TreeView treeView, DropEventHandler drop, EditEventHandler edit)
        {
            // Init once
            if (tTreeViewParameterDictionary == null)
            {
                // The dictionary is created on the first Init and is shared by every TreeView.
                // Entries are only replaced, never removed, so each registered TreeView stays
                // referenced.
                tTreeViewParameterDictionary = new Dictionary<TreeView, DragState>();
            }

            // Calling Init again on the same TreeView drops its old state and its items. Removing
            // the entry first keeps the Add below from throwing on a duplicate key.
            if (tTreeViewParameterDictionary.ContainsKey(treeView))
            {
                // Restart
                tTreeViewParameterDictionary.Remove(treeView);
                treeView.Items.Clear();
            }

            // Without AllowDrop the TreeView raises no DragOver or Drop events.
            treeView.AllowDrop = true;
            tTreeViewParameterDictionary.Add(treeView, new DragState(drop, edit));
            
            // The Preview variant runs in the tunnelling phase, so it sees the press before the
            // elements inside the item handle it. This lets WasSelected be read before the click
            // changes the selection.
            treeView.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(TreeView_MouseLeftButtonDown);
            treeView.MouseMove += new MouseEventHandler(TreeView_MouseMove);
            treeView.DragOver += TreeView_DragOver;
            treeView.Drop += TreeView_Drop;
            treeView.MouseLeftButtonUp += TreeView_MouseLeftButtonUp;
        }

        /// <summary>
        /// Create a TreeViewItem.
        /// </summary>
        public static TreeViewItem Add(ItemCollection itemCollection, string text, object data, bool isEdit, BitmapImage bitmapImage)
        {
            // The data object is kept both in Tag and in the label, and the drag and drop handlers
            // read it from the label.
            TreeViewItem item = new TreeViewItem();
            item.Tag = data;

            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;

            // The label keeps its item, data and editable flag, so every handler can work from the
            // label alone once a hit test finds it.
            TreeItemLabel treeItemLabel = new TreeItemLabel(item, text, data, isEdit);
            if (bitmapImage != null)
            {
                // The icon points back to its label, so EventSource can turn a hit on the image
                // into a hit on the label.
                TreeItemIcon treeItemIcon = new TreeItemIcon(treeItemLabel, bitmapImage);
                stackPanel.Children.Add(treeItemIcon);
            }

            stackPanel.Children.Add(treeItemLabel);

            item.Header = stackPanel;
            // The item goes at the end of the given collection: treeView.Items for a top-level
            // item, or a parent item's Items for a child.
            itemCollection.Add(item);
            return item;
        }

        /// <summary>
        /// Get element which triggered event from IInputElement.
        /// </summary>
        private static IInputElement EventSource(IInputElement sourceElement)
        {
            // Event is fired from Image member. Use TextBlock.
            if (sourceElement is TreeItemIcon)
            {
                // Any other hit, such as the StackPanel or the item's own chrome, is returned
                // unchanged. It then fails the TreeItemLabel tests, so it neither starts a drag
                // nor accepts a drop.
                TreeItemIcon treeItemIcon = (TreeItemIcon)sourceElement;
                sourceElement = treeItemIcon.Label;
            }
            return sourceElement;
        }

        /// <summary>
        /// Mouse left down on TreeView.
        /// </summary>
        private static void TreeView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeView treeView = (TreeView)sender;
            // The position is taken in TreeView coordinates, the same frame MouseMove uses for the
            // distance check and for hit testing the start point again.
            IInputElement sourceElement = treeView.InputHitTest(e.GetPosition(treeView));
            sourceElement = EventSource(sourceElement);
            if (sourceElement is TreeItemLabel)
            {
                TreeItemLabel treeItemLabel = (TreeItemLabel)sourceElement;
                tTreeViewParameterDictionary[treeView].StartPoint = e.GetPosition(treeView);
                // Selection is read before the click selects the item. On mouse up, a click on an
                // item that was already selected (edit) can then be told apart from a first click
                // (select only).
                tTreeViewParameterDictionary[treeView].WasSelected = treeItemLabel.Item.IsSelected;
            }
            else
            {
                // A press that misses every label cancels any pending drag and edit.
                tTreeViewParameterDictionary[treeView].StartPoint = null;
                tTreeViewParameterDictionary[treeView].WasSelected = false;
            }
        }

        /// <summary>
        /// Mouse move on TreeView.
        /// </summary>
        private static void TreeView_MouseMove(object sender, MouseEventArgs e)
        {
            TreeView treeView = (TreeView)sender;

            // Potentially drag
            Point? point = tTreeViewParameterDictionary[treeView].StartPoint;
            // StartPoint is null after a press off a label, once a drag has started, and after a
            // drop.
            if (point != null)
            {
                Point position = e.GetPosition(treeView);
                // For example, a press at (100,50) and a pointer now at (103,58) give a difference
                // of (-3,-8). With a vertical minimum of 4, |-8| > 4 and the drag starts.
                Vector difference = point.Value - position;
                // Yes start drag
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // A move with the left button released starts nothing and keeps StartPoint, so
                    // a later move with the button pressed can still start the drag.
                    if (Math.Abs(difference.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(difference.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        // Object to drag
                        IInputElement sourceElement = treeView.InputHitTest(point.Value);
                        sourceElement = EventSource(sourceElement);
                        if (sourceElement is TreeItemLabel)
                        {
                            TreeItemLabel treeItemLabelSource = (TreeItemLabel)sourceElement;
                            // DoDragDrop blocks until the drop or cancel. StartPoint is cleared
                            // first so that later moves can't start a second drag from the same
                            // press.
                            tTreeViewParameterDictionary[treeView].StartPoint = null;
                            // The label is both the drag source and the data, which DragOver and
                            // Drop recover with GetData(typeof(TreeItemLabel)). Only Move is
                            // allowed.
                            DragDrop.DoDragDrop(treeItemLabelSource, treeItemLabelSource, DragDropEffects.Move);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drag over TreeView. Cursor.
        /// </summary>
        private static void TreeView_DragOver(object sender, DragEventArgs e)
        {
            TreeView treeView = (TreeView)sender;

            IInputElement sourceElement = treeView.InputHitTest(e.GetPosition(treeView));
            sourceElement = EventSource(sourceElement);

            if (sourceElement is TreeItemLabel)
            {
                TreeItemLabel treeItemLabelDest = (TreeItemLabel)sourceElement;
                // GetData yields null when the dragged data holds no TreeItemLabel.
                TreeItemLabel treeItemLabelSource = (TreeItemLabel)e.Data.GetData(typeof(TreeItemLabel));

                // Over the dragged label itself, the effect is not set to Move.
                if (treeItemLabelSource != treeItemLabelDest)
                {
                    e.Effects = DragDropEffects.Move;
                    // The hovered item expands, so its children become reachable as drop targets
                    // during the drag.
                    treeItemLabelDest.Item.IsExpanded = true;
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Drop on TreeView.
        /// </summary>
        private static void TreeView_Drop(object sender, DragEventArgs e)
        {
            TreeView treeView = (TreeView)sender;
            // StartPoint is cleared so the finished drop leaves no pending drag.
            tTreeViewParameterDictionary[treeView].StartPoint = null;

            IInputElement sourceElement = treeView.InputHitTest(e.GetPosition(treeView));
            sourceElement = EventSource(sourceElement);

            if (sourceElement is TreeItemLabel)
            {
                TreeItemLabel treeItemLabelDest = (TreeItemLabel)sourceElement;
                TreeItemLabel treeItemLabelSource = (TreeItemLabel)e.Data.GetData(typeof(TreeItemLabel));

                // A drop of foreign data or onto the dragged label itself is ignored and stays
                // unhandled.
                if (treeItemLabelSource != null && treeItemLabelSource != treeItemLabelDest)
                {
                    DropEventHandler dropHandler = tTreeViewParameterDictionary[treeView].DropHandler;
                    if (dropHandler != null)
                    {
                        // The handler gets the two data objects only. Nothing here moves a
                        // TreeViewItem, so any change to the tree is up to the handler.
                        dropHandler(treeItemLabelSource.Data, treeItemLabelDest.Data);
                    }
                    e.Handled = true;
                }
            }
        }

        private static void TreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Manual Edit
            TreeView treeView = (TreeView)sender;
            IInputElement sourceElement = treeView.InputHitTest(e.GetPosition(treeView));
            sourceElement = EventSource(sourceElement);
            if (sourceElement is TreeItemLabel)
            {
                TreeItemLabel treeItemLabel = (TreeItemLabel)sourceElement;
                // Editing needs a release over an item that was already selected when the press
                // began: a first click selects the item, a second click on it opens the editor.
                // The flag is reset so one press opens at most one editor.
                if (tTreeViewParameterDictionary[treeView].WasSelected)
                {
                    tTreeViewParameterDictionary[treeView].WasSelected = false;
                    // Is edit
                    if (treeItemLabel.Item.IsSelected && treeItemLabel.IsEditable)
                    {
                        // Create and start edit textBox
                        new TreeItemEditor(treeItemLabel, treeView);
                    }
                }
            }
        }

        /// <summary>
        /// Cell of site map.
        /// </summary>
        private sealed class TreeItemLabel : TextBlock
        {
            /// <summary>
            /// TreeViewItem.
            /// </summary>
            public readonly TreeViewItem Item;

            /// <summary>
            /// Stored date to drag and drop.
            /// </summary>
            public readonly object Data;

            /// <summary>
            /// Is Editable.
            /// </summary>
            public readonly bool IsEditable;

            /// <summary>
            /// Cell.
            /// </summary>
            public TreeItemLabel(TreeViewItem treeViewItem, string text, object data, bool isEdit)
                : base()
            {
                // Handlers read IsSelected from Item and set IsExpanded on it.
                Item = treeViewItem;
                Data = data;
                IsEditable = isEdit;

                this.Text = text;
            }
        }

        /// <summary>
        /// Image.
        /// </summary>
        private sealed class TreeItemIcon : Image
        {
            /// <summary>
            /// TreeItemLabel.
            /// </summary>
            public readonly TreeItemLabel Label;

            /// <summary>
            /// Image.
            /// </summary>
            public TreeItemIcon(TreeItemLabel label, BitmapImage bitmapImage)
                : base()
            {
                // The back reference lets EventSource redirect hits on the image to this label.
                Label = label;
                this.Source = bitmapImage;
            }
        }

        /// <summary>
        /// Edit.
        /// </summary>
        private sealed partial class TreeItemEditor : TextBox
        {
            /// <summary>
            /// Editable node.
            /// </summary>
            public readonly TreeItemLabel Label;

            /// <summary>
            /// TreeView.
            /// </summary>
            public readonly TreeView TreeView;

            /// <summary>
            /// Double event of lost focus. Fix.
            /// </summary>
            private bool? IsEditClose;

            /// <summary>
            /// Edit.
            /// </summary>
            public TreeItemEditor(TreeItemLabel treeItemLabel, TreeView treeView)
                : base()
            {
                // Both fields are assigned before EditStart runs.
                Label = treeItemLabel;
                TreeView = treeView;
                // Start edit
                EditStart();
            }

            /// <summary>
            /// Lost focus. Edit mode is finish.
            /// </summary>
            protected override void OnLostFocus(RoutedEventArgs e)
            {
                // Leaving the box, for example by clicking elsewhere, ends the edit through the
                // same EditFinish as Escape and Return.
                this.EditFinish();
            }

            /// <summary>
            /// Keyboard event handling. Edit mode is finish.
            /// </summary>
            protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
            {
                // Escape and Return take the same path, and every other key does nothing in this
                // override.
                if (e.Key == Key.Escape)
                {
                    EditFinish();
                }
                if (e.Key == Key.Return)
                {
                    EditFinish();
                }
            }
        }
    }
}
