/*
 * Formats a byte count for display, dividing by powers of 1024 and rounding to one decimal to
 * choose a GB, MB or KB string; ConvertBack returns null, so the binding only flows one way.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace MeldeVel.Converter
{
    public class AppSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            string app_size = value.ToString();

            double d_Appsize = 0;
            // A failed parse leaves the value at 0, so non-numeric text shows as nothing.
            double.TryParse(app_size, out d_Appsize);

            if (d_Appsize >= 1024 * 1024 * 1024)
            {
                return string.Format("{0} GB", Math.Round(d_Appsize / (1024 * 1024 * 1024) ,1));
            }
            else if (d_Appsize >= 1024 * 1024 && d_Appsize < 1024 * 1024 * 1024)
            {
                // For example, 5000000 bytes gives 5000000 / 1048576 ≈ 4.77, shown as "4.8 MB".
                return string.Format("{0} MB", Math.Round(d_Appsize / (1024 * 1024) ,1));
            }
            else if (d_Appsize >= 1024 && d_Appsize < 1024 * 1024)
            {
                return string.Format("{0} KB", Math.Round(d_Appsize / (1024), 1));

            }
            else if (d_Appsize == 0 )
            {
                return null ;

            }
            // Anything above 0 but below 1024, and any negative value, shows as "1 KB".
            return "1 KB";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
