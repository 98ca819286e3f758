/*
 * Code-behind for the main window. The constructor registers the window with the ApplicationX
 * singleton, selects the third tab and runs a first Update(false). Menu and button handlers pass
 * their work to that singleton. The New, Open, Build and Reload handlers catch exceptions and show
 * the message in an error box, while the other handlers let exceptions propagate.
 */
using System;
using System.Windows.Controls;

namespace ZalneVan.HTML {
    public partial class WindowMain {
        public WindowMain() {
            InitializeComponent();

            // The window is registered first, so later code that reaches it through
            // ApplicationX.Instance.WindowMain finds this instance, as buttonReload_Click does.
            ApplicationX.Instance.WindowMain = this;
            // SelectedIndex is zero-based, so 2 selects the third tab.
            tabControl.SelectedIndex = 2;

            ApplicationX.Instance.Update(false);
        }

        private void Drop2(object dataSource, object dataDest) {
        }

        private void Edit(object data, string text) {
        }

        private void MenuItemNew_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                ApplicationX.Instance.New();
            } catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        private void MenuItemOpen_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                ApplicationX.Instance.Open();
            } catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        private void button2_Click(object sender, System.Windows.RoutedEventArgs e) {
            Uri uri = new Uri(ApplicationUtil.Folder + "../../../www.zalnevan.com/");
            ApplicationX.Instance.Open(uri);
        }

        private void MenuItemWindows7Screenshot_Click(object sender, System.Windows.RoutedEventArgs e) {
            ApplicationX.Instance.Windows7Screenshot();
        }

        private void MenuItemPhotoCrop_Click(object sender, System.Windows.RoutedEventArgs e) {
            ApplicationX.Instance.PhotoCrop();
        }

        private void MenuItem_Click(object sender, System.Windows.RoutedEventArgs e) { }

        private void MenuItem_Click_1(object sender, System.Windows.RoutedEventArgs e) { }

        private void MenuItem_CloseClick(object sender, System.Windows.RoutedEventArgs e) {
            ApplicationX.Instance.Close();
        }


        private void MenuItem_Click_About(object sender, System.Windows.RoutedEventArgs e) {
            WindowAbout windowAbout = new WindowAbout();
            // Show is modeless, so each click opens another about window.
            windowAbout.Show();
        }

        private void buttonBuild_Click_1(object sender, System.Windows.RoutedEventArgs e) {
            try {
                ApplicationX.Instance.Build();
            } catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        private void MenuItemExitClick(object sender, System.Windows.RoutedEventArgs e) {
            // This closes only this window, unlike MenuItem_CloseClick, which calls
            // ApplicationX.Instance.Close().
            Close();
        }

        /// <summary>Online help</summary>
        private void menuItemOnlineHelp_Click(object sender, System.Windows.RoutedEventArgs e) {
            Util.ProcessStart("http://www.ZalneVan.com");
        }

        private void buttonPackage_Click(object sender, System.Windows.RoutedEventArgs e) {
            ApplicationUtil.PackageTemplate();
        }

        private void buttonReload_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // Startup calls Update(false), while reload calls Update(true). After that, the
                // language nodes of the tree view are expanded through the registered window.
                ApplicationX.Instance.Update(true);

                ApplicationUtil.TreeViewLanguageExpand(ApplicationX.Instance.WindowMain.treeView);
            } catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }
    }
}
