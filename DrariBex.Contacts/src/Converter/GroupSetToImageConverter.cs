/*
 * Picks one of two images packed in the DrariBex.Common assembly from a group setting value: 0
 * gives groupSet1.png and every other integer gives groupSet.png. Each call builds a new
 * BitmapImage, and ConvertBack returns null, so the binding works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace DrariBex.Contacts.Converter
{
    /// <summary>
    /// 根据群设置状态，加载对应的图片资源
    /// </summary>
    public class GroupSetToImageConverter : IValueConverter
    {        
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast needs a boxed int; null or any other type throws here.
            if ((int)value == 0)
            {
                BitmapImage bImage = new BitmapImage();
                bImage.BeginInit();
                bImage.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Group/groupSet1.png", UriKind.RelativeOrAbsolute);
                bImage.EndInit();
                return bImage;
            }
            else
            {
                BitmapImage bImage = new BitmapImage();
                bImage.BeginInit();
                bImage.UriSource = new Uri("/DrariBex.Common;component/CustomResources/Group/groupSet.png", UriKind.RelativeOrAbsolute);
                bImage.EndInit();
                return bImage;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
