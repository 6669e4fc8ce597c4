/*
 * Builds the modification-time tooltip from a value counted in milliseconds since 1970-01-01.
 */
using System;
using System.Windows.Data;

namespace DrariBex.SkyDrive.newConverter
{
    public class TooltipDateConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double or this cast throws; zero or negative yields an
            // empty tooltip.
            double dbdate = (double)value;
            if (dbdate <= 0)
            {
                return "";
            }

            DateTime dt = new DateTime(1970, 1, 1).AddMilliseconds(dbdate);
            // No time-zone conversion is applied and fields are not zero-padded, so 3600000 ms
            // shows as "1970/1/1 1:0:0".
            string strdate = String.Format("{0}/{1}/{2} {3}:{4}:{5}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);

            return "修改时间 : " + strdate;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
