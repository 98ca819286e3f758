/*
 * An about window that shows the ApplicationUtil.About() text, then several blank lines and the
 * Util.IsOf value; OK closes it.
 */
using System.Windows;

namespace ZalneVan.HTML {
    public partial class WindowAbout {
        public WindowAbout() {
            InitializeComponent();

            textBox.Text = ApplicationUtil.About();
            textBox.Text += "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n" +
                "IsOf=" + Util.IsOf;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
