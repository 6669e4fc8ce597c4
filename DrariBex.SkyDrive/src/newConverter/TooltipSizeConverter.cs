/*
 * Turns a byte count into the size tooltip text, scaling it to GB, MB or KB with one decimal
 * place; any value that is not a double yields the label followed by nothing.
 */
using System;
using System.Windows.Data;

namespace DrariBex.SkyDrive.newConverter
{
    public class TooltipSizeConverter : IValueConverter
    {
        private const double IByte = 1024;

        /// <summary>
        /// 1048576 is 1024 × 1024; IK × MByte gives the 1073741824-byte GB threshold.
        /// </summary>
        private const double MByte = 1048576;

        private const double IK = 1024;

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = null;
            if (value is double)
            {
                double filesize = (double)value;

                // Examples: 1536 gives "1.5 KB" and 5000000 gives "4.8 MB"; exactly 0 gives "0"
                // with no unit, and anything between 0 and 1024, or below 0, shows "1 KB".
                if (filesize >= (IK * MByte))
                {
                    str = String.Format("{0} GB", Math.Round(filesize / (IK * MByte), 1));
                }
                else if (filesize >= MByte && filesize < (IK * MByte))
                {
                    str = String.Format("{0} MB", Math.Round(filesize / MByte, 1));
                }
                else if (filesize >= IByte && filesize < MByte)
                {
                    str = String.Format("{0} KB", Math.Round(filesize / IByte, 1));
                }
                else if (filesize == 0)
                {
                    str = "0";
                }
                else
                {
                    str = "1 KB";
                }
            }

            return "大小 : " + str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
