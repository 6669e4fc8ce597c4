/*
 * Marks dates that have history: every instance shares one static list of dates, which Update
 * replaces. Convert returns the string "HaveHistory" when the bound date is in that list, and null
 * otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Collections.Generic;
using System.Windows;

namespace DrariBex.Contacts.Converter
{
    public class CalendarConverter : IValueConverter
    {
        public static List<DateTime> dict;

        static CalendarConverter()
        {
            dict = new List<DateTime>();
        }

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string map = null;
            for (int i = 0; i < dict.Count; i++)
            {
                // The unboxing cast needs a boxed DateTime, so null or any other type throws here.
                if (dict[i] == (DateTime)value)
                {
                    map= "HaveHistory";
                }
            }
            return map;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public static void Update(List<DateTime> MIList)
        {
            dict.Clear();
            // Update keeps a reference to the caller's list rather than a copy, so later changes
            // to MIList are seen by Convert.
            dict = MIList;
        }
        #endregion
    }
}
