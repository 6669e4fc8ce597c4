/*
 * Maps a bool to an online or offline status image, building a new BitmapImage from a pack URI on
 * every call; ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace MeldeVel.Converter
{
    public class IsOnlineToSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool; a null or any other type makes this cast throw.
            if ((bool)value)
            {
                BitmapImage bi = new BitmapImage();
                // UriSource has to be set between BeginInit and EndInit for the image to load from
                // it.
                bi.BeginInit();
                bi.UriSource = new Uri("/DrariBex.Common;component/CustomResources/MainWindow/xmppOnline.png", UriKind.RelativeOrAbsolute);
                bi.EndInit();
                return bi;
            }
            else
            {
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = new Uri("/DrariBex.Common;component/CustomResources/MainWindow/xmppOffline.png", UriKind.RelativeOrAbsolute);
                bi.EndInit();
                return bi;

            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
