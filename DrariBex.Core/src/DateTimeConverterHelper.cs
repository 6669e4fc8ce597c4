/*
 * Converts between DateTime, the local database time string and millisecond Unix timestamps. The
 * database format is zero-padded and fixed width from year down to milliseconds. Because of that,
 * comparing the strings orders them by time.
 */
using System;
using System.Globalization;

namespace DrariBex.Core
{
    /// <summary>
    /// 时间格式转换（本地数据库时间格式 yyyy-MM-dd HH:mm:ss.fff，按字符串排序即按时间排序）
    /// </summary>
    public class DateTimeConverterHelper
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 转为数据库时间格式
        /// </summary>
        public static string DataBaseTimeFormate(DateTime time)
        {
            // Invariant culture keeps the separators and digits fixed whatever the user's locale
            // is.
            return time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 消息上的时间字符串转为数据库时间格式
        /// </summary>
        public static string DateStringConvert(string time)
        {
            if (string.IsNullOrWhiteSpace(time))
            {
                // Null, empty or whitespace input comes back unchanged; any other text that does
                // not parse throws from Convert.ToDateTime.
                return time;
            }
            return DataBaseTimeFormate(Convert.ToDateTime(time));
        }

        /// <summary>
        /// 时间戳（1970年起的毫秒）
        /// </summary>
        public static long GetDateTimeTicks(DateTime time)
        {
            // Converts to UTC first, so a Local and a Utc value for the same instant give the same
            // number; a value of Unspecified kind is treated as local.
            return (long)(time.ToUniversalTime() - Epoch).TotalMilliseconds;
        }

        /// <summary>
        /// 毫秒时间戳转为显示时间（yyyy-MM-dd HH:mm）
        /// </summary>
        public static string GroupNoticeDtFormat(string milliseconds)
        {
            // Reverses GetDateTimeTicks and shows the result in local time; for example, "60000"
            // gives one minute after the epoch in local time, and non-numeric input throws.
            return Epoch.AddMilliseconds(Convert.ToDouble(milliseconds)).ToLocalTime().ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 带毫秒的时间字符串
        /// </summary>
        public static string DtWithMillSecs(DateTime time)
        {
            return time.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
    }
}
