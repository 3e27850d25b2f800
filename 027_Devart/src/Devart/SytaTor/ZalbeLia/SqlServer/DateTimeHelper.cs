/*
 * Maps SQL Server date and time type names to invariant-culture format strings and formats the
 * current local time with them. Type names are looked up case-insensitively, and an unknown name
 * makes the dictionary indexer throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    internal static class DateTimeHelper
    {
        #region Fields

        private static Dictionary<string, string> formats;

        #endregion

        #region Constructors

        static DateTimeHelper()
        {
            formats = new Dictionary<string, string>(6, StringComparer.OrdinalIgnoreCase);
            formats["time"] = "HH:mm:ss.fffffff";
            formats["date"] = "yyyy-MM-dd";
            // The quoted ' ' is a literal space between the date and the time parts. The "fff"
            // suffix keeps three fractional digits of the second.
            formats["datetime"] = "yyyy-MM-dd' 'HH:mm:ss.fff";
            formats["datetime2"] = "yyyy-MM-dd' 'HH:mm:ss.fffffff";
            formats["smalldatetime"] = "yyyy-MM-dd' 'HH:mm:ss";
            formats["datetimeoffset"] = "yyyy-MM-dd' 'HH:mm:ss.fffffff zzz";
        }

        #endregion

        #region Methods

        public static string GetDateTimeFormat(string type)
        {
            return formats[type];
        }

        private static string NowToString(string format)
        {
            return DateTime.Now.ToString(format, CultureInfo.InvariantCulture.DateTimeFormat);
        }

        public static string GetNowDateTime(string type)
        {
            return NowToString(formats[type]);
        }

        public static string GetNowDateTimeShort(string type)
        {
            // Unlike the dictionary lookup, these comparisons are case-sensitive. Any name other
            // than "time" or "date" gets a date and time with no fractional seconds.
            string format = "yyyy-MM-dd' 'HH:mm:ss";
            if (type == "time")
                format = "HH:mm:ss";
            else if (type == "date")
                format = "yyyy-MM-dd";

            return NowToString(format);
        }

        #endregion
    }

}
