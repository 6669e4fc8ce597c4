/*
 * Formats a bound message count for display by wrapping its text in parentheses, so 5 becomes
 * "(5)"; converting back always yields null.
 */
using System;
using System.Windows.Data;

namespace DrariBex.SysMenu.Converter
{
    public class MsgCountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.Format("({0})", value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
