/*
 * Parses SQLite date and time text against three families of layouts: time only, date with an
 * optional space-separated time, and date with 'T'. It reports which family and which entry
 * matched, so the function classes can write results back in that layout through GetFormat. It
 * also counts whole months or years between two dates and tests for null or DBNull.
 */
using System;
using System.Globalization;

namespace Devart.Data.SQLite
{
	internal static class DateTimeHelper
	{
		/// <summary>
		/// Rows are the format groups chosen by GetFormatGroup: 0 is time only, 1 is a date with a
		/// space-separated time, and 2 is a date with 'T'. Within a row, entries run from least to
		/// most precise and are tried in that order; the index of the match is what
		/// GetPrecisionFormat compares against.
		/// </summary>
		private static string[][] formats = new string[][]
		{
			new string[]
			{
				"HH:mm",
				"HH:mm:ss",
				"HH:mm:ss.F",
				"HH:mm:ss.FF",
				"HH:mm:ss.FFF",
				"HH:mm:ss.FFFF",
				"HH:mm:ss.FFFFF",
				"HH:mm:ss.FFFFFF",
				"HH:mm:ss.FFFFFFF"
			},
			new string[]
			{
				"yyyy-MM-dd",
				"yyyy-MM-dd HH:mm",
				"yyyy-MM-dd HH:mm:ss",
				"yyyy-MM-dd HH:mm:ss.F",
				"yyyy-MM-dd HH:mm:ss.FF",
				"yyyy-MM-dd HH:mm:ss.FFF",
				"yyyy-MM-dd HH:mm:ss.FFFF",
				"yyyy-MM-dd HH:mm:ss.FFFFF",
				"yyyy-MM-dd HH:mm:ss.FFFFFF",
				"yyyy-MM-dd HH:mm:ss.FFFFFFF"
			},
			new string[]
			{
				"yyyy-MM-ddTHH:mm",
				"yyyy-MM-ddTHH:mm:ss",
				"yyyy-MM-ddTHH:mm:ss.F",
				"yyyy-MM-ddTHH:mm:ss.FF",
				"yyyy-MM-ddTHH:mm:ss.FFF",
				"yyyy-MM-ddTHH:mm:ss.FFFF",
				"yyyy-MM-ddTHH:mm:ss.FFFFF",
				"yyyy-MM-ddTHH:mm:ss.FFFFFF",
				"yyyy-MM-ddTHH:mm:ss.FFFFFFF"
			}
		};

		/// <summary>
		/// There is one row per unit in GetFormat's order, from nanosecond down to hour. Each row
		/// holds, for groups 0, 1 and 2, the lowest index in formats that can show that unit. For
		/// example, row 3 (second) points at "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" and
		/// "yyyy-MM-ddTHH:mm:ss".
		/// </summary>
		private static int[][] precisionLimits = new int[][]
		{
			new int[] { 8, 9, 8 },
			new int[] { 7, 8, 7 },
			new int[] { 4, 5, 4 },
			new int[] { 1, 2, 1 },
			new int[] { 0, 1, 0 },
			new int[] { 0, 1, 0 }
		};

		public static DateTime ToDateTime(object value)
		{
			int formatGroup, formatIndex;
			return ParseDateTime(value, out formatGroup, out formatIndex);
		}

		public static DateTimeOffset ToDateTimeOffset(object value)
		{
			int formatGroup, formatIndex;
			return ParseDateTimeOffset(value, out formatGroup, out formatIndex);
		}

		public static DateTime ParseDateTime(object value, out int formatGroup, out int formatIndex)
		{
			formatIndex = 0;
			formatGroup = 0;
			string text = value as string;
			if (text == null)
				return Convert.ToDateTime(value);
			if (text.Trim().ToLower() == "now")
				return DateTime.Now;
			// Text containing none of ':', '-' or 'T' gives group -1, so the indexing below
			// throws; the calling function classes catch that and return DBNull.
			formatGroup = GetFormatGroup(text);
			for (int i = 0; i < formats[formatGroup].Length; i++)
			{
				try
				{
					// Set before each attempt, so on success it names the layout that matched; if
					// every layout fails, it is left at the last index tried.
					formatIndex = i;
					return DateTime.ParseExact(text, formats[formatGroup][i], CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
				}
				catch
				{
				}
			}
			return Convert.ToDateTime(value);
		}

		public static DateTimeOffset ParseDateTimeOffset(object value, out int formatGroup, out int formatIndex)
		{
			formatIndex = 0;
			formatGroup = 0;
			string text = value as string;
			if (text == null)
				return new DateTimeOffset(Convert.ToDateTime(value), new TimeSpan(0, 0, 0));
			if (text.Trim().ToLower() == "now")
				return DateTimeOffset.Now;
			formatGroup = GetFormatGroup(text);
			for (int i = 0; i < formats[formatGroup].Length; i++)
			{
				try
				{
					formatIndex = i;
					// Each layout is tried with " zzz" appended, so only text ending in an offset
					// such as "+02:00" parses here; anything else falls through to
					// Convert.ToDateTime with a zero offset.
					return DateTimeOffset.ParseExact(text, formats[formatGroup][i] + " zzz", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
				}
				catch
				{
				}
			}
			return new DateTimeOffset(Convert.ToDateTime(value), new TimeSpan(0, 0, 0));
		}

		public static string GetFormat(int formatGroup, int formatIndex, string unit)
		{
			switch (unit)
			{
				case "nanosecond":
					return GetPrecisionFormat(formatGroup, formatIndex, precisionLimits[0]);
				case "microsecond":
					return GetPrecisionFormat(formatGroup, formatIndex, precisionLimits[1]);
				case "millisecond":
					return GetPrecisionFormat(formatGroup, formatIndex, precisionLimits[2]);
				case "second":
					return GetPrecisionFormat(formatGroup, formatIndex, precisionLimits[3]);
				case "minute":
					return GetPrecisionFormat(formatGroup, formatIndex, precisionLimits[4]);
				case "hour":
					return GetPrecisionFormat(formatGroup, formatIndex, precisionLimits[5]);
				case "day":
				case "month":
				case "yaer":
					if (formatGroup == 0)
						return string.Format("{0} {1}", formats[1][0], formats[formatGroup][formatIndex]);
					return formats[formatGroup][formatIndex];
				case "time":
					return formats[0][1];
				case "date":
					return formats[1][0];
				case "datetime":
					return formats[1][2];
				case "datetimeoffset":
					return formats[1][2] + " zzz";
				default:
					return string.Empty;
			}
		}

		public static int MonthsOrYearsBetween(DateTime first, DateTime second, bool years)
		{
			int sign = 1;
			DateTime start, end;
			switch (DateTime.Compare(first, second))
			{
				case 0:
					return 0;
				case 1:
					start = second;
					end = first;
					sign = -1;
					break;
				case -1:
					start = first;
					end = second;
					break;
				default:
					return -1;
			}
			// Both counts start one short and are raised once the month, then the day of month,
			// has been reached: 2019-11-20 to 2020-02-20 gives yearCount 0 and monthCount -10 + 1
			// + 12 = 3.
			int yearCount = end.Year - start.Year - 1;
			int monthCount = end.Month - start.Month - 1;
			int dayCount = end.Day - start.Day;
			if (dayCount >= 0)
				monthCount++;
			if (monthCount < 0)
				monthCount += 12;
			else
				yearCount++;
			if (years)
				return sign * yearCount;
			return sign * (yearCount * 12 + monthCount);
		}

		public static bool IsNull(object value)
		{
			return value == null || Convert.IsDBNull(value);
		}

		private static int GetFormatGroup(string text)
		{
			int group = -1;
			if (text.IndexOf(':') != -1)
				group++;
			if (text.IndexOf('-') != -1)
			{
				group++;
				if (group < 1)
					group++;
			}
			if (text.IndexOf('T') != -1)
				group++;
			return group;
		}

		private static string GetPrecisionFormat(int formatGroup, int formatIndex, int[] limits)
		{
			switch (formatGroup)
			{
				case 0:
				case 1:
				case 2:
					// An index already above the unit's limit is kept, so a more precise input
					// layout is never shortened; otherwise the layout at the limit is used.
					if (formatIndex > limits[formatGroup])
						return formats[formatGroup][formatIndex];
					return formats[formatGroup][limits[formatGroup]];
				default:
					return string.Empty;
			}
		}
	}
}
