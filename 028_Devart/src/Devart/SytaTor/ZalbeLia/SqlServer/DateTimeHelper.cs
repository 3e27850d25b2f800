/*
 * Formats the current local time as text for the SQL Server date and time types, using a fixed
 * pattern for each type name and the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Devart.Data.SqlServer;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public static class DateTimeHelper
	{
		private static Dictionary<string, string> supportedTypes;

		static DateTimeHelper()
		{
			// Keys match case-insensitively, so "DateTime" finds the datetime pattern; an unknown
			// or null key makes the indexer throw.
			supportedTypes = new Dictionary<string, string>(6, StringComparer.OrdinalIgnoreCase);
			supportedTypes.Add("time", "HH:mm:ss.fffffff");
			supportedTypes.Add("date", "yyyy-MM-dd");
			supportedTypes.Add("datetime", @"yyyy-MM-dd' 'HH:mm:ss.fff");
			supportedTypes.Add("datetime2", @"yyyy-MM-dd' 'HH:mm:ss.fffffff");
			supportedTypes.Add("smalldatetime", @"yyyy-MM-dd' 'HH:mm:ss");
			supportedTypes.Add("datetimeoffset", @"yyyy-MM-dd' 'HH:mm:ss.fffffff zzz");
		}

		public static string GetDateTimeFormat(string type)
		{
			return supportedTypes[type];
		}

		private static string Format(string format)
		{
			// Invariant culture keeps the separators fixed whatever the user's locale is.
			return DateTime.Now.ToString(format, CultureInfo.InvariantCulture.DateTimeFormat);
		}

		public static string GetNowDateTime(string type)
		{
			return Format(supportedTypes[type]);
		}
	
		/// <summary>
		/// Matches only "time" and "date" exactly and case-sensitively; any other value gets the
		/// date-and-time pattern to whole seconds.
		/// </summary>
		public static string GetNowDateTimeShort(string type)
		{
			string format = @"yyyy-MM-dd' 'HH:mm:ss";
			if (type == "time")
				format = @"HH:mm:ss";
			else if (type == "date")
				format = @"yyyy-MM-dd";
			return Format(format);
		}
	}
}
