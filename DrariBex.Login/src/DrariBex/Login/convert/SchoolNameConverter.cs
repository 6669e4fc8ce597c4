/*
 * Joins a school name and a training name for a multi-binding. The school is returned alone when
 * the training value is null or blank; otherwise the training name is appended in parentheses.
 */
using System;
using System.Windows.Data;
using System.Windows;


namespace DrariBex.Login.convert
{
    /// <summary>
    /// 学校名称转换器
    /// </summary>
    public class SchoolNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Fewer than two bound values gives null.
            if (values != null && values.Length > 1)
            {
                string schoolName = values[0] == null ? null : values[0].ToString();
                string trainName = null;
                if (values[1] != null)
                {
                    trainName = values[1].ToString();
                }
                if (string.IsNullOrWhiteSpace(trainName))
                {
                    return schoolName;
                }

                // For example, "A" and "B" give "A(B)". A null school with training "B" gives
                // "(B)".
                return string.Format("{0}({1})", schoolName, trainName);
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: returns null.
            return null;
        }
    }
}
