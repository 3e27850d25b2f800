/*
 * Maps SQL Server date and time type names to format strings and renders the current local time in
 * them with the invariant culture, so digits and separators don't follow the user's locale.
 */
namespace o9CP
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.CompilerServices;

    internal static class DateTimeFormats
    {
        /// <summary>
        /// Keys ignore case, so "DateTime2" finds the datetime2 entry; the indexer throws
        /// KeyNotFoundException for any name not added below.
        /// </summary>
        private static Dictionary<string, string> formats = new Dictionary<string, string>(6, StringComparer.OrdinalIgnoreCase);

        static DateTimeFormats()
        {
            formats["time"] = "HH:mm:ss.fffffff";
            formats["date"] = "yyyy-MM-dd";
            formats["datetime"] = "yyyy-MM-dd' 'HH:mm:ss.fff";
            formats["datetime2"] = "yyyy-MM-dd' 'HH:mm:ss.fffffff";
            formats["smalldatetime"] = "yyyy-MM-dd' 'HH:mm:ss";
            formats["datetimeoffset"] = "yyyy-MM-dd' 'HH:mm:ss.fffffff zzz";
        }

        public static string GetFormat(string s)
        {
            return formats[s];
        }

        private static string FormatNow(string dateFormat)
        {
            return DateTime.Now.ToString(dateFormat, CultureInfo.InvariantCulture.DateTimeFormat);
        }

        public static string GetCurrentValue(string dataType)
        {
            return FormatNow(formats[dataType]);
        }

        public static string GetCurrentValueWithoutFractions(string dataType)
        {
            string dateFormat = "yyyy-MM-dd' 'HH:mm:ss";
            // Compares case-sensitively, unlike the dictionary, and every other name, known or
            // not, gets the date-time form without fractions.
            if (dataType == "time")
            {
                dateFormat = "HH:mm:ss";
            }
            else if (dataType == "date")
            {
                dateFormat = "yyyy-MM-dd";
            }
            return FormatNow(dateFormat);
        }
    }
}
