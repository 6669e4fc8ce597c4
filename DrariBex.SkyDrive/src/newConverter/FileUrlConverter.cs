/*
 * Value converter that returns null from both Convert and ConvertBack whatever it is given, so any
 * binding using it always receives null.
 */
using System;
using System.Windows.Data;

namespace DrariBex.SkyDrive.newConverter
{
    public class FileUrlConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
