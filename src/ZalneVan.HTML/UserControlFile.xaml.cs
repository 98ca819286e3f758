/*
 * A user control that holds a File URI and shows or hides its edit column: the edit button removes
 * columnDefinitionEdit from the grid, and the help button puts it back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ZalneVan.HTML {
    public partial class UserControlFile : UserControl {
        public UserControlFile() {
            InitializeComponent();
        }

        private void buttonOpen_Click(object sender, RoutedEventArgs e) {
        }

        private Uri file;
        public Uri File {
            get { return file; }
            set { file = value; }
        }

        private void buttonEdit_Click(object sender, RoutedEventArgs e) {
            grid.ColumnDefinitions.Remove(columnDefinitionEdit);
        }

        private void buttonHelp_Click(object sender, RoutedEventArgs e) {
            // The Contains check stops repeated help clicks from adding the same column twice.
            if (!grid.ColumnDefinitions.Contains(columnDefinitionEdit)) { grid.ColumnDefinitions.Add(columnDefinitionEdit); }
        }
    }
}
