/*
 * Modal crop window; its button sets DialogResult to true, which closes a window opened with
 * ShowDialog and makes that call return true.
 */
namespace ZalneVan.HTML {
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for WindowPhotoCrop.xaml
    /// </summary>
    public partial class WindowPhotoCrop : Window {
        public WindowPhotoCrop() {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = true;
        }
    }
}
