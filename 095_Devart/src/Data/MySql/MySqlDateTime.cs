/*
 * Represents a MySQL-style date and time that can hold a zero year, month or day, such as
 * 0000-00-00, and a separate null state, neither of which System.DateTime can express. When the
 * components form a date that IsValidDate accepts, formatting, comparison, hashing and conversion
 * go through an equivalent DateTime. Otherwise a hand-written pattern formatter, a field-by-field
 * comparison and a component hash are used instead. Parsing tries DateTime.TryParse first and
 * falls back to ParseExact, a pattern-driven scanner that can shift the result by a parsed
 * time-zone offset through AddTimeSpan. XML serialization reads and writes text in one fixed
 * invariant pattern.
 */
using System;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Globalization;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Text;
using System.Xml;
using Devart.Common;
using Devart.Data.MySql.Devart.Data.MySql98838;

namespace Devart.Data.MySql
{
	/// <summary>
	/// A value type with seven date and time components plus a null flag. Month and day may be 0,
	/// because the constructor's lower bound is 0 for every component.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(MySqlDateTimeConverter))]
	internal struct MySqlDateTime : IComparable, INullable, IFormattable, IXmlSerializable, IConvertible
	{
		#region Fields

		/// <summary>
		/// The year is 0 to 9999 when set through a constructor. The Set methods below store values
		/// without any check.
		/// </summary>
		private int year;
		private int month;
		private int day;
		private int hour;
		private int minute;
		private int second;
		/// <summary>
		/// Millionths of a second, 0 to 999999. A DateTime tick is 100 ns, so every conversion to
		/// or from DateTime multiplies or divides by 10.
		/// </summary>
		private int microsecond;
		//whether this date is the null value
		private bool isNull;
		/// <summary>
		/// Message for input that does not match the pattern, thrown as a FormatException by
		/// ParseExact.
		/// </summary>
		private const string InvalidDateTimeMessage = "String was not recognized as a valid DateTime.";
		/// <summary>
		/// Message for a malformed pattern itself, such as "zz" or more than seven fraction
		/// letters.
		/// </summary>
		private const string InvalidFormatMessage = "Input string was not in a correct format.";
		/// <summary>
		/// Used by WriteXml and as the fallback pattern in ReadXml. FFFFFF drops trailing fraction
		/// zeros, and zzz writes or reads a "+hh:mm" offset.
		/// </summary>
		private static readonly string XmlFormat = "yyyy-MM-ddTHH:mm:ss.FFFFFFzzz";
		/// <summary>
		/// Indexed directly by month number, so entry 0 lets a zero month be looked up without an
		/// index error. February holds 28, and AddTimeSpan adds the leap day itself.
		/// </summary>
		private static readonly int[] DaysInMonth = new int[13] { 31, 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
		#endregion
		#region Static Members

		/// <summary>
		/// Only this value has isNull set to true. default(MySqlDateTime) leaves isNull false, so
		/// it is the zero date and not null.
		/// </summary>
		public static readonly MySqlDateTime NullValue = new MySqlDateTime(0, 0, 0, 0, 0, 0, 0, true);

		#endregion
		#region Constructors

		/// <summary>
		/// The microsecond count is the tick remainder within the second divided by 10. A remainder
		/// of 1234567 ticks gives 123456 µs, so the last tick digit is dropped. The DateTime Kind
		/// is not kept.
		/// </summary>
		public MySqlDateTime(DateTime val)
			: this(val.Year, val.Month, val.Day, val.Hour, val.Minute, val.Second, (int)((val.Ticks % (TimeSpan.TicksPerSecond)) / 10), false)
		{
		}

		public MySqlDateTime(int year, int month, int day)
			: this(year, month, day, 0, 0, 0, 0, false)
		{
		}

		public MySqlDateTime(int year, int month, int day, int hour, int minute, int second)
			: this(year, month, day, hour, minute, second, 0, false)
		{
		}

		public MySqlDateTime(int year, int month, int day, int hour, int minute, int second, int microSecond)
			: this(year, month, day, hour, minute, second, microSecond, false)
		{
		}

		/// <summary>
		/// The only constructor that can set isNull. Each component is checked against a fixed
		/// range, but the day is not checked against the month length, so 2023-02-31 constructs and
		/// only IsValidDate rejects it later.
		/// </summary>
		private MySqlDateTime(int year, int month, int day, int hour, int minute, int second, int microSecond, bool isNull)
		{
			if (year < 0 || year > 9999)
				throw new InvalidOperationException("Year is out of range.");

			if (month < 0 || month > 12)
				throw new InvalidOperationException("Month is out of range.");

			if (day < 0 || day > 31)
				throw new InvalidOperationException("Day is out of range.");

			if (hour < 0 || hour > 23)
				throw new InvalidOperationException("Hour is out of range.");

			if (minute < 0 || minute > 59)
				throw new InvalidOperationException("Minute is out of range.");

			if (second < 0 || second > 59)
				throw new InvalidOperationException("Second is out of range.");

			if (microSecond < 0 || microSecond > 999999)
				throw new InvalidOperationException("Microsecond is out of range.");

			this.year = year;
			this.month = month;
			this.day = day;
			this.hour = hour;
			this.minute = minute;
			this.second = second;
			this.microsecond = microSecond;
			this.isNull = isNull;
		}
		#endregion

		#region Properties

		public int GetYear()
		{
			return year;
		}

		/// <summary>
		/// Assigns the field directly, without the constructor's range checks. The same holds for
		/// every Set method below.
		/// </summary>
		public void SetYear(int value)
		{
			year = value;
		}

		public int GetMonth()
		{
			return month;
		}

		public void SetMonth(int value)
		{
			month = value;
		}

		public int GetDay()
		{
			return day;
		}

		public void SetDay(int value)
		{
			day = value;
		}

		public int GetHour()
		{
			return hour;
		}

		public void SetHour(int value)
		{
			hour = value;
		}

		public int GetMinute()
		{
			return minute;
		}

		public void SetMinute(int value)
		{
			minute = value;
		}

		public int GetSecond()
		{
			return second;
		}

		public void SetSecond(int value)
		{
			second = value;
		}

		public int GetMicrosecond()
		{
			return microsecond;
		}

		public void SetMicrosecond(int value)
		{
			microsecond = value;
		}

		/// <summary>
		/// This result picks between the DateTime-based and the component-based paths in
		/// GetDateTime, ToString, CompareTo2 and GetHashCode.
		/// </summary>
		public bool IsValidDate()
		{
			return !CollationHelper.IsInvalidDate(year, month, day);
		}

		/// <summary>
		/// Throws for any value IsValidDate rejects. Microseconds become ticks, so 250000 µs adds
		/// 2,500,000 ticks, or 0.25 s. The result has Kind Unspecified.
		/// </summary>
		public DateTime GetDateTime()
		{
			if (!IsValidDate())
				throw new InvalidCastException("Cannot convert MySqlDateTime value to System.DateTime.");

			return new DateTime(year, month, day, hour, minute, second).AddTicks(microsecond * 10);
		}

		public bool IsNull
		{
			get { return isNull; }
		}

		#endregion

		#region Conversions

		//from DateTime to MySqlDateTime
		public static MySqlDateTime FromDateTime(DateTime value)
		{
			return new MySqlDateTime(value);
		}

		//from MySqlDateTime to DateTime
		public static DateTime ToDateTimeOrMin(MySqlDateTime mydt)
		{
			// Returns DateTime.MinValue instead of throwing, which makes it the non-throwing
			// counterpart of GetDateTime.
			if (!mydt.IsValidDate())
				return DateTime.MinValue;

			return mydt.GetDateTime();
		}
		#endregion // Conversions

		#region ToString methods
		/// <summary>
		/// A null format ends up as "G" on both paths: DateTime treats null as "G", and Format
		/// replaces an empty format with "G".
		/// </summary>
		public override string ToString()
		{
			return ToString(null, DateTimeFormatInfo.CurrentInfo);
		}

		public string ToFormattedString(string format)
		{
			return ToString(format, DateTimeFormatInfo.CurrentInfo);
		}

		/// <summary>
		/// DateTimeFormatInfo.GetInstance falls back to the current culture's info when provider is
		/// null.
		/// </summary>
		public string ToString(IFormatProvider provider)
		{
			return ToString(null, DateTimeFormatInfo.GetInstance(provider));
		}

		/// <summary>
		/// Valid dates are formatted by DateTime. Other dates go to Format, which prints the raw
		/// components, so 2020-00-00 with "yyyy-MM-dd" gives "2020-00-00".
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (IsValidDate())
			{
				DateTime dt = new DateTime(year, month, day, hour, minute, second);
				dt = dt.AddTicks(microsecond * 10);
				return dt.ToString(format, formatProvider);
			}
			return Format(format, formatProvider, year, month, day, hour, minute, second, microsecond);
		}
		#endregion // ToString methods

		/// <summary>
		/// Reports DateTime for every non-null value, even one whose components IsValidDate
		/// rejects.
		/// </summary>
		TypeCode IConvertible.GetTypeCode()
		{
			if (IsNull)
				return TypeCode.DBNull;

			return TypeCode.DateTime;
		}

		bool IConvertible.ToBoolean(IFormatProvider provider)
		{
			// This conversion, like the other numeric, boolean and char conversions below, always
			// throws. The message comes from the "InvalidCast_FromTo" resource, filled with the
			// type name and the member name.
			throw new InvalidCastException(string.Format(provider, ErrorMessages.GetString("InvalidCast_FromTo"), "MySqlDateTime", "ToBoolean"));
		}

		byte IConvertible.ToByte(IFormatProvider provider)
		{
			throw new InvalidCastException(string.Format(provider, ErrorMessages.GetString("InvalidCast_FromTo"), "MySqlDateTime", "ToByte"));
		}

		char IConvertible.ToChar(IFormatProvider provider)
		{
			throw new InvalidCastException(string.Format(provider, ErrorMessages.GetString("InvalidCast_FromTo"), "MySqlDateTime", "ToChar"));
		}

		DateTime IConvertible.ToDateTime(IFormatProvider provider)
		{
			// The provider is ignored. Invalid dates yield DateTime.MinValue rather than an
			// exception.
			return ToDateTimeOrMin(this);
		}

		decimal IConvertible.ToDecimal(IFormatProvider provider)
		{
			throw new InvalidCastException(string.Format(provider, ErrorMessages.GetString("InvalidCast_FromTo"), "MySqlDateTime", "ToDecimal"));
		}

		double IConvertible.ToDouble(IFormatProvider provider)
		{
			throw new InvalidCastException(string.Format(provider, ErrorMessages.GetString("InvalidCast_FromTo"), "MySqlDateTime", "ToDouble"));
		}

		short IConvertible.ToInt16(IFormatProvider provider)
		{
			throw new InvalidCastException(string.Format(provider, ErrorMessages.GetString("InvalidCast_FromTo"), "MySqlDateTime", "ToInt16"));
		}

		int IConvertible.ToInt32(IFormatProvider provider)
		{
			throw new InvalidCastException(string.Format(provider, ErrorMessages.GetString("InvalidCast_FromTo"), "MySqlDateTime", "ToInt32"));
		}

		long IConvertible.ToInt64(IFormatProvider provider)
		{
			throw new InvalidCastException(string.Format(provider, ErrorMessages.GetString("InvalidCast_FromTo"), "MySqlDateTime", "ToInt64"));
		}

		sbyte IConvertible.ToSByte(IFormatProvider provider)
		{
			throw new InvalidCastException(string.Format(provider, ErrorMessages.GetString("InvalidCast_FromTo"), "MySqlDateTime", "ToSByte"));
		}

		float IConvertible.ToSingle(IFormatProvider provider)
		{
			throw new InvalidCastException(string.Format(provider, ErrorMessages.GetString("InvalidCast_FromTo"), "MySqlDateTime", "ToSingle"));
		}

		string IConvertible.ToString(IFormatProvider provider)
		{
			return ToString(provider);
		}

		/// <summary>
		/// Returns the boxed value itself when the target is this struct, object or an interface it
		/// implements. Enum and other object-code targets throw. Everything else goes to
		/// Convert.ChangeType, which calls back into this IConvertible implementation:
		/// typeof(string) reaches ToString, and typeof(int) reaches ToInt32, which throws.
		/// </summary>
		object IConvertible.ToType(Type conversionType, IFormatProvider provider)
		{
			if (conversionType != null) {
				if (conversionType.IsInstanceOfType(this))
					return this;

				if (conversionType.IsEnum || Type.GetTypeCode(conversionType) == TypeCode.Object)
					throw new InvalidCastException(string.Format(provider, ErrorMessages.GetString("InvalidCast_FromTo"), "MySqlDateTime", conversionType.Name));
			}

			return System.Convert.ChangeType(this, conversionType, provider);
		}

		ushort IConvertible.ToUInt16(IFormatProvider provider)
		{
			throw new InvalidCastException(string.Format(provider, ErrorMessages.GetString("InvalidCast_FromTo"), "MySqlDateTime", "ToUInt16"));
		}

		uint IConvertible.ToUInt32(IFormatProvider provider)
		{
			throw new InvalidCastException(string.Format(provider, ErrorMessages.GetString("InvalidCast_FromTo"), "MySqlDateTime", "ToUInt32"));
		}

		ulong IConvertible.ToUInt64(IFormatProvider provider)
		{
			throw new InvalidCastException(string.Format(provider, ErrorMessages.GetString("InvalidCast_FromTo"), "MySqlDateTime", "ToUInt64"));
		}

		#region Comparison methods
		/// <summary>
		/// A DateTime is wrapped first, which drops any sub-microsecond ticks. Any other object,
		/// including null and DBNull, returns 1.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is DateTime)
				return CompareTo2(new MySqlDateTime((DateTime)obj));

			if (obj is MySqlDateTime)
				return CompareTo2((MySqlDateTime)obj);

			return 1;
		}

		/// <summary>
		/// Null sorts below every non-null value, and two nulls are equal. When both dates are
		/// valid, DateTime decides. Otherwise components are compared in order from year to
		/// microsecond, so 2020-00-00 against 2020-01-15 stops at the month with 0 &lt; 1 and
		/// returns -1.
		/// </summary>
		public int CompareTo2(MySqlDateTime value)
		{
			if (IsNull)
			{
				if (value.IsNull)
					return 0;

				return -1; //null is less than any value
			}

			if (value.IsNull)
				return 1; //any value is greater than null

			if (IsValidDate() && value.IsValidDate())
				return GetDateTime().CompareTo( value.GetDateTime() );

			// Reached whenever either side is invalid. This path returns exactly -1, 0 or 1, which
			// the IsGreater and IsLess methods test for.
			if (GetYear() < value.GetYear())
				return -1;

			if (GetYear() > value.GetYear())
				return 1;

			if (GetMonth() < value.GetMonth())
				return -1;

			if (GetMonth() > value.GetMonth())
				return 1;

			if (GetDay() < value.GetDay())
				return -1;

			if (GetDay() > value.GetDay())
				return 1;

			if (GetHour() < value.GetHour())
				return -1;

			if (GetHour() > value.GetHour())
				return 1;

			if (GetMinute() < value.GetMinute())
				return -1;

			if (GetMinute() > value.GetMinute())
				return 1;

			if (GetSecond() < value.GetSecond())
				return -1;

			if (GetSecond() > value.GetSecond())
				return 1;

			if (GetMicrosecond() < value.GetMicrosecond())
				return -1;

			if (GetMicrosecond() > value.GetMicrosecond())
				return 1;

			return 0;
		}

		/// <summary>
		/// DBNull equals only the null value. A DateTime equals this value when it names the same
		/// moment to the microsecond, because CompareTo wraps it before comparing.
		/// </summary>
		public override bool Equals(object value)
		{
			if (value is DBNull)
				return IsNull;

			return CompareTo(value) == 0;
		}

		/// <summary>
		/// A valid date hashes like its DateTime, matching Equals, which treats both as equal.
		/// Invalid dates fall back to a hash built from the components.
		/// </summary>
		public override int GetHashCode()
		{
			if (IsNull)
				return 0;

			if (IsValidDate())
				return GetDateTime().GetHashCode();

			return GetStorageHashCode();
		}
		#endregion

		#region IXmlSerializable members
		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		/// <summary>
		/// When CollationHelper.ReadNull reports a null element, only isNull is set. Otherwise the
		/// element text is parsed like any string and each component is copied in.
		/// </summary>
		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			if (CollationHelper.ReadNull(reader))
			{
				isNull = true;
				return;
			}

			// DateTime.TryParse runs first; XmlFormat is used only if it rejects the text, as it
			// does for a zero month or day.
			MySqlDateTime v = ParseWithFallback(reader.ReadElementString(), XmlFormat, DateTimeFormatInfo.InvariantInfo);

			year = v.GetYear();
			month = v.GetMonth();
			day = v.GetDay();
			hour = v.GetHour();
			minute = v.GetMinute();
			second = v.GetSecond();
			microsecond = v.GetMicrosecond();
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			if (IsNull)
			{
				CollationHelper.WriteNull(writer);
				return;
			}

			// The text is produced by the same ToString used for display, but with the fixed
			// pattern and invariant culture, so ReadXml can parse it back.
			writer.WriteString(ToString(XmlFormat, DateTimeFormatInfo.InvariantInfo));
		}
		#endregion

		#region ConvertFromString methods
		public static MySqlDateTime Parse(string s)
		{
			return ParseWithFallback(s, null, CultureInfo.CurrentCulture);
		}

		public static MySqlDateTime ParseWithProvider(string s, IFormatProvider provider)
		{
			return ParseWithFallback(s, null, provider);
		}

		/// <summary>
		/// The platform parser is tried first. Zero or partial dates that it rejects fall back to
		/// the given format, or to the fixed pattern "yyyy-MM-dd HH:mm:ss" when none is given.
		/// </summary>
		public static MySqlDateTime ParseWithFallback(string s, string format, IFormatProvider provider)
		{
			// The initial value is overwritten by TryParse in every case.
			DateTime result = DateTime.MaxValue;
			// For text that carries an offset, DateTime.TryParse with DateTimeStyles.None adjusts
			// to local time. On the ParseExact path, the offset is instead added to the
			// components.
			if (DateTime.TryParse(s, provider, DateTimeStyles.None, out result))
				return new MySqlDateTime(result);

			// The format passed on is never empty, so the culture-pattern default inside
			// ParseExact is not reached from here.
			return ParseExact(s, string.IsNullOrEmpty(format) ? "yyyy-MM-dd HH:mm:ss" : format, provider);
		}
		#endregion // ConvertFromString methods

		#region Operators
		public static bool IsEqual(MySqlDateTime x, MySqlDateTime y)
		{
			return x.CompareTo2(y) == 0;
		}

		public static bool IsNotEqual(MySqlDateTime x, MySqlDateTime y)
		{
			return x.CompareTo2(y) != 0;
		}

		public static bool IsGreater(MySqlDateTime x, MySqlDateTime y)
		{
			// Tests for exactly 1, not for any positive number.
			return x.CompareTo2(y) == 1;
		}

		public static bool IsGreaterOrEqual(MySqlDateTime x, MySqlDateTime y)
		{
			int result = x.CompareTo2(y);
			return result == 0 || result == 1;
		}

		public static bool IsLess(MySqlDateTime x, MySqlDateTime y)
		{
			return x.CompareTo2(y) == -1;
		}

		public static bool IsLessOrEqual(MySqlDateTime x, MySqlDateTime y)
		{
			int result = x.CompareTo2(y);
			return result == 0 || result == -1;
		}
		#endregion // Operators

		/// <summary>
		/// Adds a time-of-day offset of at most ±5 days to the components, leaving microseconds
		/// alone. Each TimeSpan part is within ±59 or ±23, so at most one carry happens per unit.
		/// For example, 23:30 plus 01:45 gives minutes 75 → 15 with one carry, then hours 25 → 1
		/// with dayAdjust 1.
		/// </summary>
		private void AddTimeSpan(TimeSpan value)
		{
			// adjust the seconds, minutes, and hours
			int seconds = value.Seconds + second;
			int minutes = value.Minutes + minute;
			int hours = value.Hours + hour;
			// store the days away for processing by the date
			int dayAdjust = value.Days;
			if (seconds > 59) {
				seconds = seconds % 60;
				minutes++;
			}
			if (seconds < 0) {
				seconds = seconds + 60;
				minutes--;
			}
			if (minutes > 59) {
				minutes = minutes % 60;
				hours++;
			}
			if (minutes < 0) {
				minutes = minutes + 60;
				hours--;
			}
			if (hours > 23) {
				hours = hours % 24;
				dayAdjust++;
			}
			if (hours < 0) {
				hours = hours + 24;
				dayAdjust--;
			}
			if (dayAdjust > 5 || dayAdjust < -5) {
				throw new Exception("Time zone offset must be less the 5 days");
			}

			// do the date portion
			int day = this.day;
			// Work is done on local copies, and the fields are assigned only after the year check.
			// A throw therefore leaves the value unchanged.
			int month = this.month;
			int year = this.year;

			// get the days in the month
			int daysInMonth = DaysInMonth[month];

			// adjust for leap year
			if (month == 2) {
				if ((year > 0) && DateTime.IsLeapYear(year))
					daysInMonth++;
			}

			// adjust days
			if (dayAdjust > 0) {
				// A day already past the month end restarts in the next month at dayAdjust.
				// Otherwise, 30 June plus 2 days gives month 7 and day 2 - (30 - 30) = 2.
				if (day > daysInMonth) {
					month++;
					day = dayAdjust;
				}
				else if ((day + dayAdjust) > daysInMonth) {
					month++;
					day = (dayAdjust - (daysInMonth - day));
				}
				else
					day += dayAdjust;

				// do we need to adjust the year?
				if (month == 13) {
					// 31 December plus one day reaches month 13, which rolls over to 1 January of
					// the next year.
					year++;
					month = 1;
				}
			}
			else if (dayAdjust < 0) {
				// make sure we are not at the first of the month
				if (day == 0)
					day++;

				// A zero day is first treated as 1. Then 1 May minus 1 day gives day 0, which
				// moves to April with day 30 + 0 = 30. Year 0 stepping back to -1 is rejected by
				// the check below.
				day = day + dayAdjust;
				if (day < 1) {
					month--;
					if (month < 1) {
						year--;
						month = 12;
					}

					daysInMonth = DaysInMonth[month];
					day = daysInMonth + day;
				}
			}

			// make sure the date is valid
			if (year < 0 || year > 9999)
				throw new InvalidOperationException("Year is out of range.");

			// set the values
			this.second = seconds;
			this.minute = minutes;
			this.hour = hours;
			this.day = day;
			this.month = month;
			this.year = year;
		}

		/// <summary>
		/// Walks the pattern and the input together, with fIndex in the format and index in s. Each
		/// run of a pattern letter consumes a maximal run of digits, or of letters for names and
		/// designators, whatever the run length, so "MM" accepts "1" or "123". Fields absent from
		/// the pattern stay 0, so "0000-00-00 00:00:00" gives a zero date. Range errors caught only
		/// by the final constructor surface as InvalidOperationException, not FormatException.
		/// </summary>
		private static MySqlDateTime ParseExact(string s, string format, IFormatProvider provider)
		{
			// these are the values to return
			int iYear = 0;
			int iMonth = 0;
			int iDay = 0;
			int iHour = 0;
			int iMinute = 0;
			int iSecond = 0;
			int iMicrosecond = 0;
			// used for AM/PM
			bool isPM = false;
			// This culture-based default applies only to direct callers that pass an empty format.
			DateTimeFormatInfo dfi = DateTimeFormatInfo.GetInstance(provider);
			if (String.IsNullOrEmpty(format))
				format = dfi.ShortDatePattern + " " + dfi.LongTimePattern;

			string sVal;

			format = format.Trim();
			s = s.Trim();
			// spin thru the string we want to parse...index into the source string            
			int index = 0;
			// index through the format
			int fIndex = 0;
			// store the length of a piece of the pattern when we read an integer
			int pLength;
			// used for holding a tokken from a pattern
			byte z;
			// indicates if we are using 24 hour time
			bool hour24 = true;
			// for milliseconds - need to see if they exist
			bool fSeconds = false;
			// TimeZone will hold the change to the current time that is specified
			TimeSpan timeZone = new TimeSpan(0);
			// grab the next character from the format
			while (fIndex < format.Length) {
				char c = format[fIndex];
				switch (c) {
					case 'y' :
						z = 1;
						// z counts the letters in the run, and fIndex ends on the first different
						// character.
						while (++fIndex < format.Length && format[fIndex] == 'y')
							z++;

						pLength = index;

						while (index < s.Length && Char.IsDigit(s[index]))
							index++;
						sVal = s.Substring(pLength, index - pLength);
						if (sVal.Length == 0 || sVal.Length == 0)
							throw new FormatException(InvalidDateTimeMessage);

						iYear = Int32.Parse(sVal);

						// With y or yy the value must be below 100. Only yy is widened by the
						// calendar, so "5" under y stays year 5.
						if (z < 3) //y or yy
						{
							if (iYear >= 100)
								throw new FormatException(InvalidDateTimeMessage);

							if (z == 2)
								iYear = TwoDigitYearToYear(iYear, dfi.Calendar);
						}
						else if (iYear < 100 && iYear > 9999)
							throw new FormatException(InvalidDateTimeMessage);

						break;

					case 'M' :
						z = 1;
						while (++fIndex < format.Length && format[fIndex] == 'M')
							z++;
						// next value is always a number
						pLength = index;
						// parse an object that is only numbers
						if (z < 3) {
							while (index < s.Length && Char.IsDigit(s[index]))
								index++;
							sVal = s.Substring(pLength, index - pLength);

							if (sVal.Length == 0)
								throw new FormatException(InvalidDateTimeMessage);

							iMonth = Int32.Parse(sVal);
						}
						else {
							while (index < s.Length && Char.IsLetter(s[index]))
								index++;
							sVal = s.Substring(pLength, index - pLength);

							if (sVal.Length == 0)
								throw new FormatException(InvalidDateTimeMessage);

							// MMM matches abbreviated names and MMMM or longer matches full names,
							// ignoring case. If no name matches, iMonth keeps its previous value.
							string[] monthNames = z == 3 ? dfi.AbbreviatedMonthNames : dfi.MonthNames;
							for (int i = 0; i < monthNames.Length; i++) {
								if (String.Compare(monthNames[i], sVal, StringComparison.OrdinalIgnoreCase) == 0) {
									iMonth = i + 1;
									break;
								}
							}
						}
						break;
					// day
					case 'd' :
						z = 1;
						while (++fIndex < format.Length && format[fIndex] == 'd')
							z++;
						pLength = index;
						// parse an object that is only numbers
						if (z < 3) {
							while (index < s.Length && Char.IsDigit(s[index]))
								index++;
							sVal = s.Substring(pLength, index - pLength);

							if (sVal.Length == 0)
								throw new FormatException(InvalidDateTimeMessage);

							iDay = Int32.Parse(sVal);
						}
						else {
							while (index < s.Length && Char.IsLetter(s[index]))
								index++;
							sVal = s.Substring(pLength, index - pLength);

							if (sVal.Length == 0)
								throw new FormatException(InvalidDateTimeMessage);

							// The day-name letters are consumed so scanning can continue; iDay is
							// set only by the numeric d and dd forms.
							string[] dayNames = z == 3 ? dfi.AbbreviatedDayNames : dfi.DayNames;
							for (int i = 0; i < dayNames.Length; i++) {
								if (String.Compare(dayNames[i], sVal, StringComparison.OrdinalIgnoreCase) == 0)
									break;
							}
						}
						break;

					case 'H' :
					case 'h' :
						// The case of the first letter picks 24-hour or 12-hour reading, and the
						// run may mix h and H. A 12-hour value above 12 is rejected.
						hour24 = format[fIndex] == 'H';
						z = 1;
						while (++fIndex < format.Length && (format[fIndex] == 'h' || format[fIndex] == 'H'))
							z++;
						pLength = index;

						while (index < s.Length && Char.IsDigit(s[index]))
							index++;
						sVal = s.Substring(pLength, index - pLength);

						if (sVal.Length == 0)
							throw new FormatException(InvalidDateTimeMessage);

						iHour = Int32.Parse(sVal);
						if (hour24 && iHour > 23)
							throw new FormatException(InvalidDateTimeMessage);

						if (!hour24 && iHour > 12)
							throw new FormatException(InvalidDateTimeMessage);
						break;
					// minutes
					case 'm' :
						z = 1;
						while (++fIndex < format.Length && format[fIndex] == 'm')
							z++;

						pLength = index;

						while (index < s.Length && Char.IsDigit(s[index]))
							index++;
						sVal = s.Substring(pLength, index - pLength);

						if (sVal.Length == 0)
							throw new FormatException(InvalidDateTimeMessage);

						iMinute = Int32.Parse(sVal);
						if (iMinute > 59)
							throw new FormatException(InvalidDateTimeMessage);
						break;
					// seconds
					case 's' :
						z = 1;
						while (++fIndex < format.Length && format[fIndex] == 's')
							z++;
						pLength = index;

						while (index < s.Length && Char.IsDigit(s[index]))
							index++;
						sVal = s.Substring(pLength, index - pLength);

						if (sVal.Length == 0)
							throw new FormatException(InvalidDateTimeMessage);

						iSecond = Int32.Parse(sVal);
						if (iSecond > 59)
							throw new FormatException(InvalidDateTimeMessage);
						break;
					// fractions
					case 'F' :
					case 'f' :
						// With 'f' the exact digit count is required. With 'F' fewer digits are
						// allowed. Extra digits are cut to the pattern length and to at most six,
						// then the value is padded to six. For example, "12" with "ff" gives
						// 120000 µs.
						fSeconds = format[fIndex] == 'f';
						z = 1;
						while (++fIndex < format.Length && (format[fIndex] == 'f' || format[fIndex] == 'F'))
							z++;
						// Eight or more fraction letters make the pattern itself invalid.
						if (z > 7)
							throw new FormatException(InvalidFormatMessage);

						pLength = index;

						while (index < s.Length && Char.IsDigit(s[index]))
							index++;
						sVal = s.Substring(pLength, index - pLength);

						if (sVal.Length < z && fSeconds)
							throw new FormatException(InvalidDateTimeMessage);

						if (sVal.Length > Math.Min((int)z, 6))
							sVal = sVal.Substring(0, Math.Min((int)z, 6));

						// Padding to six places, "5" becomes "500000". Cutting, "1234567" under
						// "fffffff" becomes "123456".
						if (sVal.Length < 6)
							sVal = sVal + 0.ToString(string.Format("D{0}", 6 - sVal.Length));

						iMicrosecond = Int32.Parse(sVal);
						break;
					// time zone
					case 'z' :
						z = 1;
						while (++fIndex < format.Length && format[fIndex] == 'z')
							z++;
						// Only "zzz" is accepted. If the input has no sign at this point, nothing
						// is consumed and the offset stays zero.
						if (z != 3)
							throw new FormatException(InvalidFormatMessage);

						if (index < s.Length && (s[index] == '+' || s[index] == '-')) {
							bool tzNegative = s[index] == '-';
							// start at index + 1 and move to the first time != number
							pLength = index = index + 1;

							while (index < s.Length && Char.IsDigit(s[index]))
								index++;
							sVal = s.Substring(pLength, index - pLength);

							// Offset hours take one to three digits, with optional ":mm". "+05:30"
							// gives 5 h 30 min, and "-08" gives -8 h.
							if (sVal.Length == 0 || sVal.Length > 3)
								throw new FormatException(InvalidDateTimeMessage);

							int iTzHour = Int32.Parse(sVal);
							int iTzMinute = 0;
							if (index < s.Length && s[index] == ':') {
								if (++index >= s.Length)
									throw new FormatException(InvalidDateTimeMessage);

								pLength = index;

								while (index < s.Length && Char.IsDigit(s[index]))
									index++;
								sVal = s.Substring(pLength, index - pLength);

								if (sVal.Length == 0 || sVal.Length > 3)
									throw new FormatException(InvalidDateTimeMessage);

								iTzMinute = Int32.Parse(sVal);
								if (iTzMinute > 59)
									throw new FormatException(InvalidDateTimeMessage);
							}

							timeZone = new TimeSpan(iTzHour, iTzMinute, 0);
							if (tzNegative)
								timeZone = timeZone.Negate();
						}
						break;
					// AM/PM
					case 't' :
						z = 1;
						while (++fIndex < format.Length && format[fIndex] == 't')
							z++;

						pLength = index;

						while (index < s.Length && Char.IsLetter(s[index]))
							index++;
						sVal = s.Substring(pLength, index - pLength);

						if (sVal.Length == 0)
							throw new FormatException(InvalidDateTimeMessage);

						// Both designators are compared with the culture's AM and PM strings,
						// ignoring case. Any other letters throw.
						if (String.Compare(dfi.AMDesignator, sVal, StringComparison.OrdinalIgnoreCase) == 0)
							isPM = false;
						else if (String.Compare(dfi.PMDesignator, sVal, StringComparison.OrdinalIgnoreCase) == 0)
							isPM = true;
						else
							throw new FormatException(InvalidDateTimeMessage);
						break;
					case '\\' :
						if (++fIndex >= format.Length)
							throw new FormatException(InvalidFormatMessage);

						// The escaped pattern character must appear unchanged at the current input
						// position.
						if (s[index++] != format[fIndex])
							throw new FormatException(InvalidDateTimeMessage);

						fIndex++;
						break;
					case '"' :
					case '\'' :
						// Characters between matching quotes must match the input one by one, and
						// a backslash inside them escapes the next character. An unterminated
						// quote is a pattern error.
						while (++fIndex < format.Length && format[fIndex] != c) {
							if (format[fIndex] == '\\' && ++fIndex >= format.Length)
								throw new FormatException(InvalidFormatMessage);

							if (index >= s.Length || s[index] != format[fIndex])
								throw new FormatException(InvalidDateTimeMessage);

							index++;
						}
						if (fIndex >= format.Length)
							throw new FormatException(InvalidFormatMessage);

						fIndex++;
						break;
					// Any other pattern character, such as a separator, must appear unchanged in
					// the input, except a '.' before an 'F' fraction, which may be absent.
					default :
						// With XmlFormat's "ss.FFFFFF", input ending "…:12" skips the '.' here,
						// and then F reads zero digits, giving 0 µs.
						if (format[fIndex] == '.' && fIndex + 1 < format.Length && format[fIndex + 1] == 'F' && (index >= s.Length || s[index] != '.')) {
							fIndex++;
							break;
						}
						if (index >= s.Length || s[index] != format[fIndex])
							throw new FormatException(InvalidDateTimeMessage);

						fIndex++;
						index++;
						break;
				}
			}

			// adust if we have an AM/PM
			if (!hour24 && iHour > 0) {
				// 12 am is 00:00 and 12 pm is 12:00
				if (iHour == 12 && !isPM)
					iHour = 0;
				else if (iHour < 12 & isPM)
					iHour += 12;
			}

			// return the date
			MySqlDateTime result = new MySqlDateTime(iYear, iMonth, iDay, iHour, iMinute, iSecond, iMicrosecond);
			// The offset is applied after construction, so "2020-01-01 23:30:00+01:00" under a
			// matching pattern becomes 2020-01-02 00:30:00.
			if (timeZone != TimeSpan.Zero)
				result.AddTimeSpan(timeZone);

			return result;
		}	// end ParseExact()

		/// <summary>
		/// Renders the raw components for dates IsValidDate rejects. A single-letter format is
		/// first expanded to the culture's pattern, and then each pattern run is written out.
		/// </summary>
		private static string Format(string format, IFormatProvider provider, int iYear, int iMonth, int iDay, int iHour, int iMinute, int iSecond, int iMicrosecond)
		{
			DateTimeFormatInfo dfi = DateTimeFormatInfo.GetInstance(provider);
			if (string.IsNullOrEmpty(format))
				format = "G";

			// MMMM uses genitive month names except under the year-month formats Y and y.
			bool useGenitive = true;

			if (format.Length == 1) {
				switch (format[0]) {
					// Short Date
					case 'd':
						format = dfi.ShortDatePattern;
						break;
					// Long Date
					case 'D':
						format = dfi.LongDatePattern;
						break;
					// Long Date and Short Time
					case 'f':
						format = dfi.LongDatePattern + " " + dfi.ShortTimePattern;
						break;
					// Long Date and Long Time
					case 'F':
						format = dfi.FullDateTimePattern;
						break;
					// Short Date and Short Time
					case 'g':
						format = dfi.ShortDatePattern + " " + dfi.ShortTimePattern;
						break;
					// Short Date and Long Time
					case 'G':
						format = dfi.ShortDatePattern + " " + dfi.LongTimePattern;
						break;
					// Month Day
					case 'M':
						format = dfi.MonthDayPattern;
						break;
					// Month Day
					case 'm':
						format = dfi.MonthDayPattern;
						break;
					// Round trip
					case 'O':
						// K writes nothing in the loop below, so this pattern ends at the seven
						// fraction digits.
						format = @"yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK";
						break;
					// Round trip
					case 'o':
						format = @"yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK";
						break;
					// RFC 1123
					case 'R':
						format = dfi.RFC1123Pattern;
						break;
					// RFC 1123
					case 'r':
						format = dfi.RFC1123Pattern;
						break;
					// Sortable (ISO8601)
					case 's':
						format = dfi.SortableDateTimePattern;
						break;
					// Short Time
					case 't':
						format = dfi.ShortTimePattern;
						break;
					// Long Time
					case 'T':
						format = dfi.LongTimePattern;
						break;
					// Universal sortable
					case 'u':
						format = dfi.UniversalSortableDateTimePattern;
						break;
					// Universal full date/time
					case 'U':
						format = dfi.FullDateTimePattern;
						break;
					// Year Month
					case 'Y':
						format = dfi.YearMonthPattern;
						useGenitive = false;
						break;
					// Year Month
					case 'y':
						format = dfi.YearMonthPattern;
						useGenitive = false;
						break;

					default:
						// Any other single-letter format is rejected.
						throw new FormatException(InvalidFormatMessage);
				}
			}

			StringBuilder sb = new StringBuilder();
			int repCount = 0;
			// iterate over the pattern & build it
			int i = 0;
			// Each case moves i to the last character of its run, and the shared i++ at the bottom
			// steps past it.
			while (i < format.Length) {
				char c = format[i];
				switch (c) {
					// escape characters
					case '%' :
						// '%', 'K' and 'g' write nothing.
						break;
					case 'K':
						break;
					case 'g' :
						break;
					case 'd' :
						// first see how many chars in a row are the same         
						repCount = GetRepeatCount(format, i, format[i]);
						// d writes the day unpadded and dd pads it to two digits. Three or more
						// d's write nothing, since no day name is derived.
						i += (repCount - 1);
						// take some of the guesswork out if we only
						// have a day
						if (repCount == 1)
							sb.Append(String.Format("{0}", iDay));
						else if (repCount == 2)
							sb.Append(String.Format("{0:00}", iDay));
						break;
					// hour
					case 'h':
						repCount = GetRepeatCount(format, i, format[i]);
						i += (repCount - 1);
						// Converts to 12-hour time, so hour 0 prints as 12 and hour 13 as 1.
						int iHourTemp = iHour%12;
						if (iHourTemp == 0)
							iHourTemp = 12;
						if (repCount == 1)
							sb.Append(String.Format("{0}", iHourTemp));
						else
							sb.Append(String.Format("{0:00}", iHourTemp));
						break;
					// hour 24
					case 'H':
						repCount = GetRepeatCount(format, i, format[i]);
						i += (repCount - 1);
						if (repCount == 1)
							sb.Append(String.Format("{0}", iHour));
						else
							sb.Append(String.Format("{0:00}", iHour));
						break;
					// it is minute and not month - m = minute, M month
					case 'm':
						repCount = GetRepeatCount(format, i, format[i]);
						i += (repCount - 1);
						if (repCount == 1)
							sb.Append(String.Format("{0}", iMinute));
						else
							sb.Append(String.Format("{0:00}", iMinute));
						break;
					case 'M':
						repCount = GetRepeatCount(format, i, format[i]);
						i += (repCount - 1);
						if (repCount == 1)
							sb.Append(String.Format("{0}", iMonth));
						else if (repCount == 2)
							sb.Append(String.Format("{0:00}", iMonth));
						else if (repCount == 3) {
							// Months outside 1 to 12, including 0, print no name at all.
							string sMonthTemp = (iMonth < 1 || iMonth > 12) ? "" : dfi.AbbreviatedMonthNames[iMonth - 1];
							sb.Append(sMonthTemp);
						}
						else {
							string sMonthTemp = (iMonth < 1 || iMonth > 12) ? "" : (useGenitive ? dfi.MonthGenitiveNames[iMonth - 1] : dfi.MonthNames[iMonth - 1]);
							sb.Append(sMonthTemp);
						}
						break;

					case 's':
						repCount = GetRepeatCount(format, i, format[i]);
						i += (repCount - 1);
						if (repCount == 1)
							sb.Append(String.Format("{0}", iSecond));
						else
							sb.Append(String.Format("{0:00}", iSecond));
						break;

					case 't':
						repCount = GetRepeatCount(format, i, format[i]);
						i += (repCount - 1);
						// A single t writes the first character of the designator, and tt or
						// longer writes all of it. Hours below 12 count as AM.
						if (repCount == 1) {
							if (iHour < 12) {
								if (dfi.AMDesignator.Length >= 1)
									sb.Append(dfi.AMDesignator[0]);
							}
							else {
								if (dfi.PMDesignator.Length >= 1)
									sb.Append(dfi.PMDesignator[0]);
							}
						}
						else
							sb.Append(iHour < 12 ? dfi.AMDesignator : dfi.PMDesignator);
						break;

					case 'y':
						repCount = GetRepeatCount(format, i, format[i]);
						i += (repCount - 1);
						// Keeps the last two digits: 2019 gives 19, then 19. Three or more y's
						// print the full year padded to that width, up to five digits.
						int lastTwo = iYear - (iYear / 1000) * 1000;
						lastTwo = lastTwo - (lastTwo / 100) * 100;
						if (repCount == 1)
							sb.Append(String.Format("{0}", lastTwo));
						else if (repCount == 2)
							sb.Append(String.Format("{0:00}", lastTwo));
						else if (repCount == 3)
							sb.Append(String.Format("{0:000}", iYear));
						else if (repCount == 4)
							sb.Append(String.Format("{0:0000}", iYear));
						else
							sb.Append(String.Format("{0:00000}", iYear));
						break;
					// formatted Microseconds
					case 'F':
					case 'f':
						repCount = GetRepeatCount(format, i, format[i]);
						// F drops trailing zeros, while f keeps the exact digit count.
						Convert(iMicrosecond, repCount, c == 'F', sb);
						i += (repCount - 1);
						break;
					// formatted Timezone
					case 'z':
						repCount = GetRepeatCount(format, i, format[i]);
						// The local-zone offset is looked up for a DateTime built from the
						// components, with zero parts replaced by 1.
						Convert(Convert(iYear, iMonth, iDay, iHour, iMinute, iSecond, iMicrosecond), repCount, sb);
						i += (repCount - 1);
						break;
					// get the literal
					case '\"':
					case '\'':
						// ReadLiteral returns the characters consumed including both quotes, and 1
						// is subtracted because of the i++ below.
						i += ReadLiteral(format, i, sb) - 1;
						break;
					// need to read the next character
					case '\\':
						// end of the string?
						if (format.Length <= ++i)
							break; // skip processing

						// A trailing backslash writes nothing, because the check above breaks out
						// first.
						sb.Append(format[i]);
						break;
					default:
						// Separators and any other unrecognized characters are copied unchanged.
						sb.Append(format[i]);
						break;
				}
				i++;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Counts how many times c repeats from pos inclusive, so "yyyy-MM" at pos 0 gives 4.
		/// </summary>
		private static int GetRepeatCount(string format, int pos, char c)
		{
			int digitCount = 1;
			while (++pos < format.Length && format[pos] == c) {
				digitCount++;
			}
			return digitCount;
		}

		private static void Convert(DateTime value, int repCount, StringBuilder sb)
		{
			// The offset comes from the machine's current time zone at the given moment. z gives
			// "+5", zz gives "+05", and zzz gives "+05:30".
			TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(value);
			if (offset >= TimeSpan.Zero)
				sb.Append('+');
			else {
				sb.Append('-');
				offset = offset.Negate();
			}

			if (repCount <= 1)
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:0}", offset.Hours);
			else {
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:00}", offset.Hours);
				if (repCount >= 3)
					sb.AppendFormat(CultureInfo.InvariantCulture, ":{0:00}", offset.Minutes);
			}
		}

		private static void Convert(int microSecond, int repCount, bool removeNulls, StringBuilder sb)
		{
			if (repCount > 7)
				throw new FormatException(InvalidFormatMessage);

			//x1 becomes 1000001
			microSecond = microSecond + 1000000;
			string ms = microSecond.ToString();
			// The first repCount digits are kept, so fff gives "004". Seven f's keep all six and
			// append "0" below, because this type has no seventh digit.
			ms = ms.Substring(1, (repCount == 7 ? 6 : repCount));

			if (removeNulls)
				ms = ms.TrimEnd('0');
			else if (repCount == 7)
				ms += "0";

			// If F trimmed everything and the text so far ends with '.', the dot is removed too.
			// "ss.FFF" with 0 µs therefore ends "05" and not "05.".
			if (ms == string.Empty && sb.Length > 1 && sb[sb.Length - 1] == '.') {
				sb.Remove(sb.Length - 1, 1);
				return;
			}

			sb.Append(ms);
		}

		/// <summary>
		/// Copies the characters between a quote and its matching quote, honoring backslash
		/// escapes, and throws if the closing quote is missing. For "'T'" it appends T and returns
		/// 3.
		/// </summary>
		private static int ReadLiteral(string format, int pos, StringBuilder sb)
		{
			// add in the literal...record where we are and go throug the
			// string until we find that character again
			int startPos = pos;
			char c = format[pos++];
			bool final = false;
			while (pos < format.Length) {
				char d = format[pos++];
				if (d == c) {
					final = true;
					break;
				}
				else if (d == '\\') {
					// end of the string
					if (pos >= format.Length)
						throw new FormatException(InvalidFormatMessage);

					sb.Append(format[pos++]);
				}
				else
					sb.Append(d);
			}
			if (!final)
				throw new FormatException(InvalidFormatMessage);

			return (pos - startPos);
		}

		private static int TwoDigitYearToYear(int twoDigitYear, Calendar calendar)
		{
			if (twoDigitYear < 0 && twoDigitYear > 99)
				throw new ArgumentException("Invalid  two-digit year parameter value.", "twoDigitYear");

			int iCurrentYear = 0;

			// The last two digits of the calendar's TwoDigitYearMax mark the cutoff.
			int iLastTwo = calendar.TwoDigitYearMax % 1000 % 100;
			//first thousand + first hundred
			iCurrentYear = calendar.TwoDigitYearMax - iLastTwo + twoDigitYear;
			// With a cutoff of 2029, 15 maps to 2029 - 29 + 15 = 2015, and 45 maps to 2045 - 100 =
			// 1945.
			if (twoDigitYear > iLastTwo)
				iCurrentYear -= 100;

			return iCurrentYear;
		}

		/// <summary>
		/// Used by the 'z' case in Format to get a DateTime for the offset lookup. Zero year, month
		/// and day become 1, so 2020-00-00 becomes 2020-01-01, and the day is capped at the table
		/// length for its month.
		/// </summary>
		private static DateTime Convert(int iYear, int iMonth, int iDay, int iHour, int iMinute, int iSecond, int iMicrosecond)
		{
			if (iYear == 0)
				iYear = 1;

			if (iMonth == 0)
				iMonth = 1;

			if (iDay == 0)
				iDay = 1;

			if (iDay > DaysInMonth[iMonth])
				iDay = DaysInMonth[iMonth];

			// Microseconds are divided down to whole milliseconds for the DateTime constructor.
			return new DateTime(iYear, iMonth, iDay, iHour, iMinute, iSecond, iMicrosecond / 1000);
		}

		private int GetStorageHashCode()
		{
			long tmpTicks = hour * 60 * 60 * 1000000
				+ minute * 60 * 1000000 + second * 1000000 + microsecond;
			// Packs the date as yyyymmdd, so 2020-00-00 gives 20200000.
			int tmpDate = (year * 10000) + (month * 100) + day;
			// The two halves of the time value are combined with XOR, and then the packed date is
			// mixed in.
			return ((int)(tmpTicks) ^ (int)(tmpTicks >> 32)) ^ tmpDate;
		}
	}
}
