/*
 * A one-way WPF value converter that turns a size held as a double into a short label, picking the
 * unit by threshold on powers of 1024; ConvertBack returns null, so bindings can only read through
 * it.
 */
using System;
using System.Windows.Data;


namespace DrariBex.SkyDrive.Converter
{
    public class FileSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double)
            {
                double size = (double)value;

                ///大于1G,保留一位小数
                if (size >= 1073741824)///1024*1024*1024
                {
                    return string.Format("{0} G ", Math.Round(size / 1073741824, 1));
                }
                else if (size >= 1048576 && size < 1073741824)///1024*1024
                {
                     return string.Format("{0} MB", Math.Round(size / 1048576, 1));
                
                }
                else if (size >= 1024 && size < 1048576)
                {
                    return string.Format("{0} KB", Math.Round(size / 1024.0, 1));
                }
                else if (size == 0)
                {
                    // Zero shows as a single space, so folders, whose size is forced to 0, show
                    // blank.
                    return " ";
                }
                else
                {
                    // Every other value below 1024, including fractions and negatives, is shown as
                    // 1 KB.
                    return "1 KB";//防止小于1方案
                }
            }
            // Values that are not a double fall back to their own ToString.
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
