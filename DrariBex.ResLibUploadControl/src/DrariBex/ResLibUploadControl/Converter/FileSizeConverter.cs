/*
 * Converts a byte count bound from the view into a short size label, choosing GB, MB, KB or bytes
 * by magnitude; the conversion is one-way only.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace DrariBex.ResLibUploadControl.Converter
{
    public class FileSizeConverter:IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must already be a boxed double.
            double len = (double)value;
            // Each threshold is a strict "greater than", so exactly 1024 prints as "1024B", and
            // 1,572,864 prints as "1.5MB".
            if (len > 1024 * 1024 * 1024)//G
            {
                return Math.Round((len / (1024 * 1024 * 1024)), 1).ToString() + "G";
            }
            else if (len > 1024 * 1024)//MB
            {
                return Math.Round((len / (1024 * 1024)), 1).ToString() + "MB";
            }
            else if (len > 1024)//KB
            {
                // KB values are rounded to whole numbers, while G and MB keep one decimal place.
                return Math.Round((len / 1024), 0).ToString() + "KB";
            }
            else
            {
                return len.ToString() + "B";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
