/*
 * Prefixes a value's ToString() with the name label for tooltips; a null value makes Convert
 * throw, and ConvertBack always returns null.
 */
using System;
using System.Windows.Data;

namespace DrariBex.SkyDrive.newConverter
{
    public class TooltipNameConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return String.Format("名称 : {0}", value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion

    }
}
