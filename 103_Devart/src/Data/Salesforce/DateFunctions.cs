/*
 * Provides the date-part functions for the salesforce provider. A static table lists the supported
 * function names and the DbType each one returns; IsDateFunction and GetDbType look names up in it
 * without regard to case by upper-casing them first. RegisterDateFunctions registers one converter
 * per function with CallbackRegistry under the "salesforce" key. Each converter is a small
 * DateConverter subclass that extracts one part of a DateTime.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace Devart.Data.Salesforce
{
    /// <exclude/> 
    internal static class DateFunctions
    {
        /// <summary>
        /// Keys are stored in upper case, so every lookup must upper-case the name first. DAY_ONLY
        /// is the only entry typed Date; all the others are Int32.
        /// </summary>
        private static readonly Dictionary<string, DbType> TimeZoneIdDbType = new Dictionary<string, DbType>()
        {
            { "CALENDAR_MONTH", DbType.Int32 },
            { "CALENDAR_QUARTER", DbType.Int32 },
            { "CALENDAR_YEAR", DbType.Int32 },
            { "DAY_IN_MONTH", DbType.Int32 },
            { "DAY_IN_WEEK", DbType.Int32 },
            { "DAY_IN_YEAR", DbType.Int32 },
            { "DAY_ONLY", DbType.Date },
            { "FISCAL_MONTH", DbType.Int32 },
            { "FISCAL_QUARTER", DbType.Int32 },
            { "FISCAL_YEAR", DbType.Int32 },
            { "HOUR_IN_DAY", DbType.Int32 },
            { "WEEK_IN_MONTH", DbType.Int32 },
            { "WEEK_IN_YEAR", DbType.Int32 }
        };
        static bool initialized = false;
        /// <summary>
        /// The flag is set before any registration, so a second call returns without registering
        /// anything again.
        /// </summary>
        public static void RegisterDateFunctions()
        {
            if (initialized == false)
            {
                initialized = true;

                CallbackRegistry.RegisterConverter<int>("salesforce", "CALENDAR_YEAR", new YearExtractor());
                CallbackRegistry.RegisterConverter<int>("salesforce", "CALENDAR_MONTH", new MonthExtractor());
                CallbackRegistry.RegisterConverter<int>("salesforce", "CALENDAR_QUARTER", new QuarterExtractor());
                CallbackRegistry.RegisterConverter<int>("salesforce", "DAY_IN_MONTH", new DayOfMonthExtractor());
                CallbackRegistry.RegisterConverter<int>("salesforce", "DAY_IN_WEEK", new DayOfWeekExtractor());
                CallbackRegistry.RegisterConverter<int>("salesforce", "DAY_IN_YEAR", new DayOfYearExtractor());
                CallbackRegistry.RegisterConverter<DateTime>("salesforce", "DAY_ONLY", new DateOnlyExtractor());
                CallbackRegistry.RegisterConverter<int>("salesforce", "HOUR_IN_DAY", new HourExtractor());
                CallbackRegistry.RegisterConverter<int>("salesforce", "WEEK_IN_MONTH", new WeekOfMonthExtractor());
                CallbackRegistry.RegisterConverter<int>("salesforce", "WEEK_IN_YEAR", new WeekOfYearExtractor());
            }
        }

        /// <summary>
        /// Upper-cases the name with the current culture before the lookup, so "day_only" and
        /// "Day_Only" both match.
        /// </summary>
        internal static bool IsDateFunction(string name)
        {
            return TimeZoneIdDbType.ContainsKey(name.ToUpper());
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that is not in the table, so callers should test
        /// the name with IsDateFunction first.
        /// </summary>
        internal static DbType GetDbType(string name)
        {
            return TimeZoneIdDbType[name.ToUpper()];
        }

        private sealed class YearExtractor : DateConverter<int>
        {
            public override int ConvertDateTime(DateTime date) => date.Year;
        }

        private sealed class MonthExtractor : DateConverter<int>
        {
            public override int ConvertDateTime(DateTime date) => date.Month;
        }

        private sealed class QuarterExtractor : DateConverter<int>
        {
            public override int ConvertDateTime(DateTime date)
            {
                // first: 1 .. 3, second: 4 .. 6, third: 7 .. 9, fourth: 10 .. 12
                if (date.Month < 4) return 1;
                if (date.Month < 7) return 2;
                if (date.Month < 10) return 3;
                return 4;
            }
        }

        private sealed class DayOfMonthExtractor : DateConverter<int>
        {
            public override int ConvertDateTime(DateTime date) => date.Day;
        }

        /// <summary>
        /// DayOfWeek counts Sunday as 0, so adding 1 gives Sunday 1 through Saturday 7.
        /// </summary>
        private sealed class DayOfWeekExtractor : DateConverter<int>
        {
            public override int ConvertDateTime(DateTime date) => (int)date.DayOfWeek + 1;
        }

        private sealed class DayOfYearExtractor : DateConverter<int>
        {
            public override int ConvertDateTime(DateTime date) => date.DayOfYear;
        }

        private sealed class DateOnlyExtractor : DateConverter<DateTime>
        {
            /// <summary>
            /// Keeps the date, sets the time of day to midnight and preserves the input's Kind.
            /// </summary>
            public override DateTime ConvertDateTime(DateTime date) => date.Date;
        }

        private sealed class HourExtractor : DateConverter<int>
        {
            public override int ConvertDateTime(DateTime date) => date.Hour;
        }

        private sealed class WeekOfMonthExtractor : DateConverter<int>
        {
            /// <summary>
            /// Divides the day by 7 and rounds up. Days 1 to 7 give 1 and day 8 gives 2; day 31
            /// gives 4 plus 1 for the remainder, so 5.
            /// </summary>
            public override int ConvertDateTime(DateTime date) => date.Day / 7 + (date.Day % 7 > 0 ? 1 : 0);
        }

        private sealed class WeekOfYearExtractor : DateConverter<int>
        {
            /// <summary>
            /// Applies the same rounding up to the day of the year. Day 14 gives 2 and day 15 gives
            /// 3; days 365 and 366 both give 52 plus 1, so 53.
            /// </summary>
            public override int ConvertDateTime(DateTime date) => date.DayOfYear / 7 + (date.DayOfYear % 7 > 0 ? 1 : 0);
        }
    }
}
