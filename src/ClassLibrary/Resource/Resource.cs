/*
 * Fetches the WPF application resource whose key is the enum member's name, such as
 * "ImageLanguage", cast to BitmapImage.
 */
using System.Windows.Media.Imaging;
using System.Windows;

namespace ZalneVan.HTML
{
    public static class Resource
    {
        public enum ImageEnum
        {
            ImageLanguage,
            ImageFile
        }

        public static BitmapImage BitmapImage(ImageEnum imageMode)
        {
            return (BitmapImage)Application.Current.FindResource(imageMode.ToString());
        }
    }
}
