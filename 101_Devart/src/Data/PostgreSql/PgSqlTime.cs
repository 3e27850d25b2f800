/*
 * Holds a PostgreSQL time-of-day value as a count of microseconds since midnight, with an optional
 * offset from UTC and a flag for SQL null. Constructors check the fields or the total, and each
 * arithmetic method builds its result through the microsecond constructor, so results outside
 * 00:00 to 24:00 throw rather than wrap. Equality and ordering first shift zoned values by their
 * offset, and the Operator methods delegate to the named static methods. For text, ToPgFormat maps
 * a .NET culture time pattern to PostgreSQL-style tokens, ToFormattedString renders those tokens
 * and ParseExact reads them back. The XML members reuse ToString and Parse.
 */
using System;
using System.Data.SqlTypes;
using System.Text;
using System.Xml.Schema;
using System.Xml;
using System.Xml.Serialization;


namespace Devart.Data.PostgreSql
{
	#region PgSqlTime


	/// <summary>
	/// Represents a variable-precision time of day within the range of 00:00:00 to 24:00:00
	/// </summary>
	[Serializable]
	internal struct PgSqlTime : IComparable, INullable, IXmlSerializable
	{

		/// <summary>
		/// The smallest possible value of an PgSqlTime
		/// </summary>
		public static readonly PgSqlTime Zero = new PgSqlTime(0, 0, 0, 0);

		/// <summary>
		/// The largest possible value of an PgSqlTime 
		/// </summary>
		public static readonly PgSqlTime MaxValue = new PgSqlTime(24, 0, 0, 0);

		/// <summary>
		/// Represents a Null PgSqlTime
		/// </summary>
		public static readonly PgSqlTime Null = new PgSqlTime() { isNull = true };


		/// <summary>
		/// Time of day in microseconds since midnight, not .NET 100-ns ticks. The constructors keep
		/// it within 0 to 86,400,000,000, so 24:00:00 itself is allowed.
		/// </summary>
		private long ticks;
		/// <summary>
		/// Set for the Null instance and by ReadXml. When true, the other fields carry no meaning.
		/// </summary>
		private bool isNull;

		/// <summary>
		/// Offset from UTC. TimeSpan.MinValue marks "no time zone": HasTimeZone tests for it, and
		/// SetTimeZoneOffset accepts it without range validation.
		/// </summary>
		private TimeSpan tzd;


		#region Contructors
		/// <summary>
		/// Creates a PgSqlTime from time.
		/// </summary>
		/// <remarks>TimeSpan must be positive.</remarks>
		public PgSqlTime(TimeSpan value)
		{
			// Dividing 100-ns ticks by 10 truncates below one microsecond, so 1,234,567 ticks
			// becomes 123,456. A negative span or one over 24 hours makes the microsecond
			// constructor throw OverflowException.
			this = new PgSqlTime(value.Ticks / 10);
			SetTimeZoneOffset(TimeSpan.MinValue);
		}

		/// <summary>
		/// Creates a PgSqlTime from time with time zone.
		/// </summary>
		/// <remarks>TimeSpan must be positive.</remarks>
		public PgSqlTime(TimeSpan value, TimeSpan timeZone)
		{
			// Reuses the plain TimeSpan constructor for the range check, then attaches the offset,
			// which Validate limits to ±15:59.
			this = new PgSqlTime(value);
			SetTimeZoneOffset(timeZone);
		}

		/// <summary>
		/// Creates a PgSqlTime from time in Microseconds.
		/// </summary>
		/// <remarks>Time value must be positive.</remarks>
		public PgSqlTime(long timeMicroseconds)
		{
			// Assigned before the range check because a struct constructor must set every field
			// before it can throw or return normally.
			isNull = false;
			// The upper bound is exactly 24 × 3600 × 1,000,000, so 24:00:00.000000 is valid and
			// one microsecond more overflows.
			if (timeMicroseconds < 0 || timeMicroseconds > 86400000000L)
				throw new OverflowException("TimeTicks was either too large or too small for an PgSqlTime.");

			this.ticks = timeMicroseconds;
			// New values start without a time zone. The overloads that take one call
			// SetTimeZoneOffset afterwards.
			tzd = TimeSpan.MinValue;
		}

		/// <summary>
		/// Creates a PgSqlTime from time in Microseconds and time zone.
		/// </summary>
		/// <remarks>Time value must be positive.</remarks>
		public PgSqlTime(long timeMicroseconds, TimeSpan timeZone)
		{
			this = new PgSqlTime(timeMicroseconds);
			SetTimeZoneOffset(timeZone);
		}

		/// <summary>
		/// Creates a new PgSqlTime from specified hour, minute and second.
		/// </summary>
		public PgSqlTime(int hour, int minute, int second)
			: this(hour, minute, second, 0)
		{
		}

		/// <summary>
		/// Creates a new PgSqlTime from specified hour, minute, second and microsecond.
		/// </summary>
		public PgSqlTime(int hour, int minute, int second, int microsecond)
		{
			this.isNull = false;
			// Hour 24 is accepted only when all lower fields are zero, so 24:00:00 passes and
			// 24:00:01 throws. Other hours take minutes and seconds 0–59, with no leap second.
			// Field errors raise InvalidOperationException, while the microsecond constructor uses
			// OverflowException.
			if (hour < 0 || hour > 24)
				throw new InvalidOperationException("Hour is out of range.");
			if (hour == 24 && minute > 0)
				throw new InvalidOperationException("Minute is out of range.");
			if (hour == 24 && second > 0)
				throw new InvalidOperationException("Second is out of range.");
			if (hour == 24 && microsecond > 0)
				throw new InvalidOperationException("Microsecond is out of range.");
			if (minute < 0 || minute > 59)
				throw new InvalidOperationException("Minute is out of range.");
			if (second < 0 || second > 59)
				throw new InvalidOperationException("Second is out of range.");
			if (microsecond < 0 || microsecond > 999999)
				throw new InvalidOperationException("Microsecond is out of range.");

			// For 13:05:07.000250 this is ((13·60+5)·60+7)·1,000,000+250 = 47,107,000,250
			// microseconds.
			this.ticks = ToMicroseconds(hour, minute, second, microsecond);
			tzd = TimeSpan.MinValue;
		}

		/// <summary>
		/// Creates a new PgSqlTime from specified hour, minute, second, and time zone.
		/// </summary>
		public PgSqlTime(int hour, int minute, int second, TimeSpan timeZone)
			: this(hour, minute, second)
		{
			// Chains through the three-field constructor, so the microseconds are zero before the
			// offset is attached.
			SetTimeZoneOffset(timeZone);
		}

		/// <summary>
		/// Creates a new PgSqlTime from specified hour, minute, second, microsecond, and time zone.
		/// </summary>
		public PgSqlTime(int hour, int minute, int second, int microsecond, TimeSpan timeZone)
			: this(hour, minute, second, microsecond)
		{
			SetTimeZoneOffset(timeZone);
		}

		/// <summary>
		/// DateTime exposes only milliseconds. The sub-millisecond part is found by subtracting the
		/// whole-millisecond TimeSpan from TimeOfDay and dividing the leftover 100-ns ticks by 10.
		/// For 10:20:30.1234567 that gives 123 × 1000 + 4567 / 10 = 123,456 microseconds. The date
		/// part is dropped.
		/// </summary>
		internal PgSqlTime(DateTime value)
			: this(value.Hour, value.Minute, value.Second, value.Millisecond * 1000 + (int)((value.TimeOfDay - new TimeSpan(0, value.TimeOfDay.Hours, value.TimeOfDay.Minutes, value.TimeOfDay.Seconds, value.TimeOfDay.Milliseconds)).Ticks / 10))
		{
			SetTimeZoneOffset(TimeSpan.MinValue);
		}

		/// <summary>
		/// Takes the clock time from DateTime, not UTC, and stores Offset beside it, so 09:00 at
		/// +02:00 is kept as 09:00 with a +02:00 zone.
		/// </summary>
		internal PgSqlTime(DateTimeOffset value)
			: this(value.DateTime)
		{
			SetTimeZoneOffset(value.Offset);
		}

		#endregion


		#region Conversions


		#region .NET DateTimeOffset->PgSqlTime
		/// <summary>
		/// The From methods are thin wrappers over the matching constructors.
		/// </summary>
		static public PgSqlTime FromDateTimeOffset(DateTimeOffset x)
		{
			return new PgSqlTime(x);
		}

		//
		// PgSqlTime->DateTimeOffset
		//
		static public DateTimeOffset ToDateTimeOffset(PgSqlTime x)
		{

			// A null value cannot be converted and raises OverflowException. ToTimeSpan and
			// ToDateTime do the same.
			if (x.IsNull)
				throw new OverflowException("Value was either too large or too small for an TimeSpan.");

			// Scales the microseconds back to 100-ns ticks on the first day of the DateTimeOffset
			// range, paired with the stored offset. The DateTimeOffset constructor then applies
			// its own rules to that offset.
			return new DateTimeOffset(x.ticks * 10, x.GetTimeZoneOffset());
		}

		private static void Validate(TimeSpan timeZone)
		{
			long ticks = timeZone.Ticks;
			// 575,400,000,000 ticks is 57,540 seconds, or 15 hours 59 minutes, so offsets from
			// −15:59 to +15:59 inclusive pass.
			if (ticks < -575400000000L || ticks > 575400000000L)
				throw new ArgumentOutOfRangeException("timeZone",
					"Time zone displacement out of range.");
		}
		#endregion


		/// <summary>
		/// Performs no range check of its own. ParseExact relies on this when it combines raw
		/// parsed fields and leaves validation of the total to the microsecond constructor.
		/// </summary>
		internal static long ToMicroseconds(int hour, int minute, int second, int microsecond)
		{
			// The long multipliers keep the arithmetic in 64 bits; a full day in microseconds
			// would overflow int.
			return (((hour * 60L) + minute) * 60L + second) * 1000000L + microsecond;
		}


		#region .NET TimeSpan->PgSqlTime
		static public PgSqlTime FromTimeSpan(TimeSpan x)
		{
			return new PgSqlTime(x);
		}

		//
		// PgSqlTime->TimeSpan
		//
		static public TimeSpan ToTimeSpan(PgSqlTime x)
		{

			if (x.IsNull)
				throw new OverflowException("Value was either too large or too small for an TimeSpan.");

			// A zoned value is shifted from its own offset to this machine's UTC offset. For
			// example, 12:00 at +03:00 with a local offset of +01:00 gives 12:00 + (1 − 3) h =
			// 10:00. Because TimeSpan is not limited to one day, the result may fall below zero or
			// beyond 24 hours.
			if (x.HasTimeZone())
			{
				// The local offset is taken for the current instant, so the same value can convert
				// differently on either side of a daylight-saving change.
				TimeSpan localTimeZone = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now);
				return new TimeSpan(x.ticks * 10 + (localTimeZone.Ticks - x.GetTimeZoneOffset().Ticks));
			}
			else
				return new TimeSpan(x.ticks * 10);

		}
		#endregion



		#region .NET Interval->PgSqlTime
		static public PgSqlTime FromInterval(PgSqlInterval x)
		{

			if (x.IsNull)
				return Null;

			// Clamps before converting: whole days plus seconds at or past 24:00 yield MaxValue,
			// and a negative total yields Zero, instead of throwing. The in-range case adds
			// GetTotalSeconds to the days for the actual conversion.
			if ((double)((x.GetDays() * 86400L + x.GetSeconds()) * 1e6) > MaxValue.TotalMicroseconds())
				return MaxValue;

			if ((double)((x.GetDays() * 86400L + x.GetSeconds()) * 1e6) < Zero.TotalMicroseconds())
				return Zero;
			return new PgSqlTime((long)((x.GetDays() * 86400L + x.GetTotalSeconds()) * 1e6));
		}


		//
		// PgSqlTime->Interval
		//
		static public PgSqlInterval ToInterval(PgSqlTime x)
		{
			if (x.IsNull)
				return PgSqlInterval.Null;

			// Goes through ToTimeSpan, so a zoned value is first moved to the machine's local
			// offset.
			return new PgSqlInterval(ToTimeSpan(x));
		}
		#endregion


		#region .NET DateTime->PgSqlTime
		static public PgSqlTime FromDateTime(DateTime x)
		{
			return new PgSqlTime(x);
		}

		//
		// PgSqlTime->DateTime
		//
		static public DateTime ToDateTime(PgSqlTime x)
		{

			if (x.IsNull)
				throw new OverflowException("Value was either too large or too small for an TimeSpan.");

			// With a zone, the offset is added to the clock time on the first day of the DateTime
			// range, so 10:00 at +02:00 becomes 12:00. Without a zone, the clock time is used as
			// it is.
			if (x.HasTimeZone())
				return new DateTime(x.ticks * 10 + x.GetTimeZoneOffset().Ticks);
			else
				return new DateTime(x.ticks * 10);
		}
		#endregion

		#endregion


		#region Operators

		#region operator +
		/// <summary>
		/// The Operator methods below are named wrappers that delegate one-to-one to the arithmetic
		/// and comparison methods.
		/// </summary>
		static public PgSqlTime OperatorPlus(PgSqlTime x, PgSqlTime y)
		{
			return AddValues(x, y);
		}

		static public PgSqlTime OperatorPlusTimeSpan(PgSqlTime x, TimeSpan timeSpan)
		{
			return AddTimeSpan(x, timeSpan);
		}

		static public PgSqlTime OperatorPlusInterval(PgSqlTime x, PgSqlInterval y)
		{
			return AddInterval(x, y);
		}
		#endregion

		#region operator -
		static public PgSqlTime OperatorMinusTimeSpan(PgSqlTime x, TimeSpan timeSpan)
		{
			return SubtractTimeSpan(x, timeSpan);
		}

		static public PgSqlTime OperatorMinusInterval(PgSqlTime x, PgSqlInterval y)
		{
			return SubtractInterval(x, y);
		}

		static public PgSqlInterval OperatorMinus(PgSqlTime x, PgSqlTime y)
		{
			return Difference(x, y);
		}
		#endregion

		#region Comparison Operators

		static public bool OperatorGreaterThan(PgSqlTime x, PgSqlTime y)
		{
			return GreaterThan(x, y);
		}

		static public bool OperatorGreaterThanOrEqual(PgSqlTime x, PgSqlTime y)
		{
			return GreaterThanOrEqual(x, y);
		}

		static public bool OperatorEqual(PgSqlTime x, PgSqlTime y)
		{
			return Equal(x, y);
		}

		static public bool OperatorNotEqual(PgSqlTime x, PgSqlTime y)
		{
			return NotEqual(x, y);
		}

		static public bool OperatorLessThan(PgSqlTime x, PgSqlTime y)
		{
			return LessThan(x, y);
		}

		static public bool OperatorLessThanOrEqual(PgSqlTime x, PgSqlTime y)
		{
			return LessThanOrEqual(x, y);
		}
		#endregion

		#endregion


		#region Arithmetic
		/// <summary>
		/// Performs addition of PgSqlTime and <see cref="TimeSpan"/> values and returns result as the PgSqlTime.
		/// </summary>
		/// <param name="pgTime"></param>
		/// <param name="timeSpan"></param>
		public static PgSqlTime AddTimeSpan(PgSqlTime pgTime, TimeSpan timeSpan)
		{
			if (pgTime.IsNull)
				return Null;

			// The span is first reduced modulo one day (8.64e11 ticks), keeping its sign, then
			// converted to microseconds; 10:00 plus 1 day 2 hours gives 12:00. The sum itself does
			// not wrap, so 23:00 plus 2 hours reaches 25:00 and throws OverflowException. The
			// result keeps pgTime's offset, or its lack of one.
			return new PgSqlTime((long)(pgTime.TotalMicroseconds() + timeSpan.Ticks % 8.64e11 / 10.0), pgTime.GetTimeZoneOffset());
		}

		/// <summary>
		/// Performs addition of PgSqlTime and <see cref="PgSqlInterval"/> values and returns result as the PgSqlTime.
		/// </summary>
		/// <param name="pgTime"></param>
		/// <param name="y"></param>
		public static PgSqlTime AddInterval(PgSqlTime pgTime, PgSqlInterval y)
		{
			if (pgTime.IsNull || y.IsNull)
				return Null;

			// Unlike AddTimeSpan, the interval is not reduced modulo a day. Any interval longer
			// than the time left until 24:00 makes the constructor throw.
			return new PgSqlTime((long)(pgTime.TotalMicroseconds() + y.GetTotalSeconds() * 1e6), pgTime.GetTimeZoneOffset());
		}

		/// <summary>
		/// Performs addition of two PgSqlTime and returns result as the PgSqlTime.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public static PgSqlTime AddValues(PgSqlTime x, PgSqlTime y)
		{
			if (x.IsNull || y.IsNull)
				return Null;

			// Adds the two clock times as raw microseconds, so 10:00 + 03:30 is 13:30. y's offset
			// is ignored and x's is kept.
			return new PgSqlTime(x.TotalMicroseconds() + y.TotalMicroseconds(), x.GetTimeZoneOffset());
		}

		/// <summary>
		/// Performs subtraction of PgSqlTime and <see cref="TimeSpan"/> values and returns result as the PgSqlTime.
		/// </summary>
		/// <param name="pgTime"></param>
		/// <param name="timeSpan"></param>
		public static PgSqlTime SubtractTimeSpan(PgSqlTime pgTime, TimeSpan timeSpan)
		{
			if (pgTime.IsNull)
				return Null;

			// Mirrors AddTimeSpan: the span is reduced below one day and subtracted. A result
			// before 00:00 throws OverflowException, as with 01:00 minus 2 hours.
			return new PgSqlTime((long)(pgTime.TotalMicroseconds() - timeSpan.Ticks % 8.64e11 / 10.0), pgTime.GetTimeZoneOffset());
		}

		/// <summary>
		/// Performs subtraction of PgSqlTime and <see cref="PgSqlInterval"/> values and returns result as the PgSqlTime.
		/// </summary>
		/// <param name="pgTime"></param>
		/// <param name="y"></param>
		public static PgSqlTime SubtractInterval(PgSqlTime pgTime, PgSqlInterval y)
		{
			if (pgTime.IsNull || y.IsNull)
				return Null;

			// The interval is not reduced modulo a day. A result below 00:00 or past 24:00 throws.
			return new PgSqlTime((long)(pgTime.TotalMicroseconds() - y.GetTotalSeconds() * 1e6), pgTime.GetTimeZoneOffset());
		}

		/// <summary>
		/// Performs subtraction of two PgSqlTime and returns result as the PgSqlInterval.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public static PgSqlInterval Difference(PgSqlTime x, PgSqlTime y)
		{
			if (x.IsNull || y.IsNull)
				return PgSqlInterval.Null;

			// Both sides go through ToTimeSpan, so when both carry zones the machine's offset
			// cancels and the interval reflects the UTC difference. For example, 12:00 at +02:00
			// minus 09:00 at +00:00 gives 1 hour.
			return new PgSqlInterval(ToTimeSpan(x) - ToTimeSpan(y));
		}

		#endregion


		#region Comparison
		/// <summary>
		/// Returns true if <paramref name="x"/> is greater than or equal to <paramref name="y"/>.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public static bool GreaterThanOrEqual(PgSqlTime x, PgSqlTime y)
		{
			if (Equal(x, y))
				return true;
			// Built from Equal and GreaterThan, so null ordering follows LessThan.
			return GreaterThan(x, y);
		}

		/// <summary>
		/// Determines whether <paramref name="x"/> and <paramref name="y"/> are equal.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public static bool Equal(PgSqlTime x, PgSqlTime y)
		{
			// Two nulls are equal, and a null never equals a value.
			if (x.IsNull && y.IsNull)
				return true;
			if (x.IsNull || y.IsNull)
				return false;

			// A zoned value is moved to UTC by subtracting its offset converted to microseconds,
			// so 12:00 at +02:00 equals 11:00 at +01:00. Values without a zone are compared by
			// clock time alone.
			long xTicks = x.ticks;
			if (x.HasTimeZone())
				xTicks -= x.tzd.Ticks / 10;
			long yTicks = y.ticks;
			if (y.HasTimeZone())
				yTicks -= y.tzd.Ticks / 10;

			return xTicks == yTicks;
		}
		/// <summary>
		/// Determines whether <paramref name="x"/> and <paramref name="y"/> are not equal.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public static bool NotEqual(PgSqlTime x, PgSqlTime y)
		{
			return !Equal(x, y);
		}

		/// <summary>
		/// Determines whether <paramref name="x"/> is greater than <paramref name="y"/>.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public static bool GreaterThan(PgSqlTime x, PgSqlTime y)
		{
			if (Equal(x, y))
				return false;
			// Defined as neither equal nor less, so it takes LessThan's ordering, nulls included.
			return !LessThan(x, y);
		}

		/// <summary>
		/// Determines whether <paramref name="x"/> is less than or equal to <paramref name="y"/>.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public static bool LessThanOrEqual(PgSqlTime x, PgSqlTime y)
		{
			// Equal is checked first, so two nulls count as less-or-equal.
			if (Equal(x, y))
				return true;
			return LessThan(x, y);
		}

		/// <summary>
		/// Determines whether <paramref name="x"/> is less than <paramref name="y"/>.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public static bool LessThan(PgSqlTime x, PgSqlTime y)
		{
			if (Equal(x, y))
				return false;

			// Null sorts below every non-null value. Two nulls were already handled by Equal.
			if (x.IsNull)
				return !y.IsNull;
			else if (y.IsNull) return false;

			// Uses the same UTC shift as Equal, so ordering agrees with equality. For example,
			// 01:00 at +02:00 (−1 h after the shift) is less than 00:30 without a zone.
			long xTicks = x.ticks;
			if (x.HasTimeZone())
				xTicks -= x.tzd.Ticks / 10;
			long yTicks = y.ticks;
			if (y.HasTimeZone())
				yTicks -= y.tzd.Ticks / 10;

			return xTicks < yTicks;
		}
		#endregion


		#region IComparable Members


		/// <summary>
		/// Only PgSqlTime arguments are accepted. A null reference or any other type throws
		/// InvalidOperationException.
		/// </summary>
		public int CompareTo(object value)
		{
			if (value is PgSqlTime)
				return Compare((PgSqlTime)value);

			throw new InvalidOperationException("Wrong value type.");
		}

		/// <summary>
		/// Compares this instance with a specified PgSqlTime and 
		/// indicates whether this instance is greater than, 
		/// less than, or equal to the specified PgSqlTime.
		/// </summary>
		/// <param name="value"></param>
		public int Compare(PgSqlTime value)
		{
			// Returns 0, 1 or −1 by asking Equal and then GreaterThan, so two nulls compare as 0
			// and a null compares below any value.
			if (Equal(this, value))
				return 0;
			if (GreaterThan(this, value))
				return 1;
			return -1;
		}

		#endregion


		#region ToString/Parsing

		public override bool Equals(object value)
		{
			// A null reference or DBNull counts as equal only to a Null PgSqlTime. Objects of any
			// other type are never equal.
			if (value == null || value is DBNull)
				return this.IsNull;
			if (!(value is PgSqlTime))
				return false;
			return Equal(this, (PgSqlTime)value);
		}

		public override int GetHashCode()
		{
			// Hashes the stored clock time through ToClampedTimeSpan. Every null hashes to 0.
			if (!isNull)
				return ToClampedTimeSpan().GetHashCode();
			else
				return 0;
		}

		public override string ToString()
		{
			// Translates the culture's long time pattern to PostgreSQL-style tokens, adding a zone
			// token when this value has an offset, and renders the result with ToFormattedString.
			return ToFormattedString(ToPgFormat(System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern, HasTimeZone()));
		}

		/// <summary>
		/// Turns a .NET custom time pattern into the tokens that ToFormattedString and ParseExact
		/// understand. With ':' as the culture's separator, 'HH:mm:ss' becomes 'HH24:MI:SS.US' and
		/// 'h:mm:ss tt' becomes 'fmHH12:MI:SS.US AM'. When utc is set and the pattern has no 'z',
		/// 'TZ' is appended.
		/// </summary>
		static internal string ToPgFormat(string format, bool utc)
		{
			string result = "";
			int formatPos = 0;
			bool gmt = false;

			// Five spaces of padding let each case peek at s[formatPos] after advancing without
			// reading past the end. The loop itself still stops at format.Length.
			string s = format + "     ";

			while (formatPos < format.Length)
			{
				char c = s[formatPos];
				switch (c)
				{
					// Both 't' and 'tt' map to the meridian token AM, which renders as AM or PM
					// depending on the hour.
					case 't':
						formatPos++;
						if (s[formatPos] == 't')
							formatPos++;
						result += "AM";
						break;
					// A single letter means no leading zero, so it becomes the fill-mode form
					// prefixed with fm. A doubled letter keeps the two-digit token. 'H' and 'm'
					// follow the same rule.
					case 'h':
						formatPos++;
						if (s[formatPos] == 'h')
						{
							formatPos++;
							result += "HH12";
						}
						else
							result += "fmHH12";
						break;
					case 'H':
						formatPos++;
						if (s[formatPos] == 'H')
						{
							formatPos++;
							result += "HH24";
						}
						else
							result += "fmHH24";
						break;
					case 'm':
						formatPos++;
						if (s[formatPos] == 'm')
						{
							formatPos++;
							result += "MI";
						}
						else
							result += "fmMI";
						break;
					case 's':
						formatPos++;
						string us;
						// Microseconds are appended to the seconds only when the pattern has no
						// 'f' anywhere, so a pattern that specifies its own fractional digits does
						// not get a second fraction.
						if (s.IndexOf('f') < 0)
							us = ".US";
						else us = "";
						if (s[formatPos] == 's')
						{
							formatPos++;
							result += "SS" + us;
						}
						else result += "fmSS" + us;
						break;
					// 'F' followed by up to seven 'f' letters becomes 'US' plus a count, so 'Fff'
					// gives 'US3'. A lowercase 'f' on its own falls to the default case and is
					// copied.
					case 'F':
						formatPos++;
						int uss = 1;
						for (; s[formatPos] == 'f' && uss <= 7; formatPos++, uss++)
						{ }

						result += "US" + uss.ToString();

						break;
					// Any 'z' marks the pattern as zoned, which suppresses the trailing TZ. 'zz'
					// gives 'TZH:TZM' and a single 'z' gives 'TZH'.
					case 'z':
						formatPos++;
						gmt = true;
						if (s[formatPos] == 'z')
							if (s[formatPos] == 'z')
							{
								formatPos++;
								result += "TZH:TZM";
							}
							else result += "TZH";
						else result += "TZH";
						break;
					case '\'':
						result += c;
						formatPos++;
						break;
					case '\"':
						int oldpos1 = formatPos; formatPos++;
						formatPos = s.IndexOf(s[oldpos1], formatPos);
						if (formatPos < 0)
						{
							formatPos += oldpos1 + 1;
							result += s.Substring(oldpos1, formatPos - oldpos1);
						}
						else
						{
							formatPos = format.Length;
							result = result + s.Substring(oldpos1, formatPos - oldpos1) + "\"";
						}
						break;
					// The separator comes from the current culture, so the translated pattern
					// depends on the thread's culture just as the source pattern does.
					case ':':
						formatPos++;
						result += System.Globalization.DateTimeFormatInfo.CurrentInfo.TimeSeparator;
						break;
					default:
						result += c;
						formatPos++;
						break;
				}
			}
			// The appended TZ renders as a full ±HH[:MM] offset in ToFormattedString.
			if (!gmt & utc)
				result += "TZ";

			return result;
		}

		/// <summary>
		/// Converts PgSqlTime value to the string representation by using the specified format.
		/// </summary>
		/// <param name="format">A format string.</param>
		public string ToFormattedString(string format)
		{
			// A null value and an empty or null format both render as an empty string.
			if (IsNull)
				return string.Empty;
			if (format == null || format == string.Empty)
				return string.Empty;

			// Six spaces of padding let the lookaheads of up to three characters run past the last
			// real character. The default case copies the padding to the output, and the last line
			// cuts it off again.
			format += "      ";

			int hour24, minute, second, microsecond;
			this.ToTime(out hour24, out minute, out second, out microsecond);

			string result = "";
			bool moveNext = false;
			int formatPos = 0;
			bool recognized = false;
			StringBuilder output = new StringBuilder("");
			// Without a stored offset, the zone tokens print the ServerTimeZone offset for the
			// current moment.
			TimeSpan tz = this.HasTimeZone() ? this.GetTimeZoneOffset() : ServerTimeZone.GetOffsetFor(DateTime.Now);

			while (formatPos < format.Length)
			{
				recognized = false;
				result = "";

				char c = format[formatPos];
				switch (c)
				{
					#region Meridian indicator
					// AM, A.M. and their lowercase forms print the marker chosen by the hour, so
					// the token "AM" prints "PM" after noon. A letter that does not start a token
					// is copied.
					case 'A':
					case 'a':
						recognized = true;
						formatPos++;
						if (format[formatPos - 1] == 'A' && format[formatPos] == 'M')
						{
							formatPos++;
							if (hour24 < 12) result = "AM";
							else result = "PM";
						}
						else if (format[formatPos - 1] == 'A' && format.Substring(formatPos, 3) == ".M.")
						{
							formatPos += 3;
							if (hour24 < 12) result = "A.M.";
							else result = "P.M.";
						}
						else if (format[formatPos - 1] == 'a' && format[formatPos] == 'm')
						{
							formatPos++;
							if (hour24 < 12) result = "am";
							else result = "pm";
						}
						else if (format[formatPos - 1] == 'a' && format.Substring(formatPos, 3) == ".m.")
						{
							formatPos += 3;
							if (hour24 < 12) result = "a.m.";
							else result = "p.m.";
						}
						else
						{
							c = format[formatPos - 1];
							result = c.ToString();
							recognized = false;
						}
						break;
					#endregion
					#region Fill Mode
					// FM sets moveNext so that the next non-empty piece of output loses its
					// leading zeros. FX is accepted and ignored. Neither one emits text.
					case 'f':
					case 'F':
						formatPos++;
						recognized = false;
						if (format[formatPos - 1] == 'F' && format[formatPos] == 'M' ||
							format[formatPos - 1] == 'f' && format[formatPos] == 'm')
						{
							formatPos++;
							moveNext = true;
						}
						else if (format[formatPos - 1] == 'F' && format[formatPos] == 'X' ||
							   format[formatPos - 1] == 'f' && format[formatPos] == 'x')
						{ formatPos++; }
						else
						{
							c = format[formatPos - 1];
							result = c.ToString();
						}
						break;
					#endregion
					#region Time of day (1-12)/(0-23)
					case 'h':
					case 'H':
						formatPos++;
						recognized = true;
						if (format[formatPos - 1] == 'H' && format[formatPos] == 'H' ||
							format[formatPos - 1] == 'h' && format[formatPos] == 'h')
						{
							formatPos++;
							// HH24 prints 00–24. HH12 and a bare HH print the 12-hour clock
							// through ((hour + 11) % 12) + 1, which maps 0 to 12 and 13 to 1.
							if (format.Substring(formatPos, 2) == "24")
							{
								formatPos += 2;
								result = hour24.ToString("00");
							}
							else if (format.Substring(formatPos, 2) == "12")
							{
								formatPos += 2;
								result = (((hour24 + 11) % 12) + 1).ToString("00");
							}
							else //(12h)
								result = (((hour24 + 11) % 12) + 1).ToString("00");
						}
						else
						{
							c = format[formatPos - 1];
							result = c.ToString();
							recognized = false;
						}
						break;
					#endregion
					#region Minute (0-59)/Milisecond (000-999)
					case 'm':
					case 'M':
						formatPos++;
						recognized = true;
						if (format[formatPos - 1] == 'M' && format[formatPos] == 'I' ||
							 format[formatPos - 1] == 'm' && format[formatPos] == 'i')
						{
							formatPos++;
							result = minute.ToString("00");
						}
						else if (format[formatPos - 1] == 'M' && format[formatPos] == 'S' ||
							   format[formatPos - 1] == 'm' && format[formatPos] == 's')
						{
							formatPos++;
							// MS prints milliseconds as three digits by dropping the last three
							// microsecond digits, so 123,456 µs prints 123.
							result = (microsecond / 1000).ToString("000");
						}
						else
						{
							c = format[formatPos - 1];
							result = c.ToString();
							recognized = false;
						}
						break;
					#endregion
					#region Meridian indicator
					case 'p':
					case 'P':
						formatPos++;
						recognized = true;
						// The P tokens behave like the A tokens: the printed marker depends only
						// on the hour, not on which letter the token starts with.
						if (format[formatPos - 1] == 'P' && format[formatPos] == 'M')
						{
							formatPos++;
							if (hour24 < 12) result = "AM";
							else result = "PM";
						}
						else if (format[formatPos - 1] == 'p' && format[formatPos] == 'm')
						{
							formatPos++;
							if (hour24 < 12) result = "am";
							else result = "pm";
						}
						else if (format[formatPos - 1] == 'P' && format.Substring(formatPos, 3) == ".M.")
						{
							formatPos += 3;
							if (hour24 < 12) result = "A.M.";
							else result = "P.M.";
						}
						else if (format[formatPos - 1] == 'p' && format.Substring(formatPos, 3) == ".m.")
						{
							formatPos += 3;
							if (hour24 < 12) result = "a.m.";
							else result = "p.m.";
						}
						else
						{
							c = format[formatPos - 1];
							result = c.ToString();
							recognized = false;
						}
						break;
					#endregion
					#region Second(0-60)/Seconds past midnight(0-86399)
					case 's':
					case 'S':
						formatPos++;
						recognized = true;
						// SSSS prints seconds past midnight padded to five digits, so 01:00:05
						// prints 03605. It is tested before SS so that the longer token wins.
						if (format[formatPos - 1] == 'S' && format.Substring(formatPos, 3) == "SSS" ||
							format[formatPos - 1] == 's' && format.Substring(formatPos, 3) == "sss")
						{
							formatPos += 3;
							result = (((hour24 * 60) + minute) * 60 + second).ToString("00000");
						}
						else if (format[formatPos - 1] == 'S' && format[formatPos] == 'S' ||
							   format[formatPos - 1] == 's' && format[formatPos] == 's')
						{
							formatPos++;
							result = second.ToString("00");
						}
						else
						{
							c = format[formatPos - 1];
							result = c.ToString();
							recognized = false;
						}
						break;
					#endregion
					#region Time zone
					case 'T':
					case 't':
						formatPos++;
						recognized = true;
						if (format[formatPos - 1] == 'T' && format.Substring(formatPos, 2) == "ZH" ||
							format[formatPos - 1] == 't' && format.Substring(formatPos, 2) == "zh")
						{
							formatPos += 2;
							// The sign comes from the hours, or from the minutes when the hours
							// are zero, so −00:30 prints "-00".
							if (tz.Hours < 0 || (tz.Hours == 0 && tz.Minutes < 0))
								result = "-";
							else result = "+";
							result += Math.Abs(tz.Hours).ToString("00");
						}
						else if (format[formatPos - 1] == 'T' && format.Substring(formatPos, 2) == "ZM" ||
							format[formatPos - 1] == 't' && format.Substring(formatPos, 2) == "zm")
						{
							formatPos += 2;
							// result is still empty here, so TZM prints only the absolute minutes
							// with no sign.
							result += Math.Abs(tz.Minutes).ToString("00");
						}
						else if (format[formatPos - 1] == 'T' && format.Substring(formatPos, 1) == "Z" ||
								format[formatPos - 1] == 't' && format.Substring(formatPos, 1) == "z")
						{
							formatPos++;
							// TZ prints ±HH, adds :MM only for a nonzero minute part, and adds :SS
							// only when the minutes are nonzero too. So +05:30 prints "+05:30" and
							// +02:00 prints "+02".
							if (tz.Hours < 0 || (tz.Hours == 0 && tz.Minutes < 0))
								result = "-";
							else result = "+";
							result += Math.Abs(tz.Hours).ToString("00");
							if (tz.Minutes != 0)
							{
								result += ":" + Math.Abs(tz.Minutes).ToString("00");
								if (tz.Seconds != 0)
									result += ":" + Math.Abs(tz.Seconds).ToString("00");
							}
						}
						else
						{
							c = format[formatPos - 1];
							result = c.ToString();
							recognized = false;
						}
						break;
					#endregion
					#region Decimal separator
					case 'x':
					case 'X':
						formatPos++;
						recognized = true;
						// X prints the current culture's number decimal separator.
						result = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
						break;
					#endregion
					#region Text
					// Text between double quotes is copied without the quotes, and the closing
					// quote is skipped.
					case '"':
						formatPos++;
						for (; formatPos < format.Length && format[formatPos] != '"'; formatPos++)
						{
							result += format[formatPos];
						}
						formatPos++;
						break;
					#endregion
					#region Microseconds
					case 'U':
					case 'u':
						formatPos++;
						recognized = true;
						if (format[formatPos - 1] == 'U' && format[formatPos] == 'S' ||
							format[formatPos - 1] == 'u' && format[formatPos] == 's')
						{
							formatPos++;
							// US prints all six microsecond digits with leading zeros.
							result = microsecond.ToString("000000");
						}
						else
						{
							c = format[formatPos - 1];
							result = c.ToString();
							recognized = false;
						}
						break;
					#endregion
					// Any other character, including the padding spaces, is copied as it is.
					default:
						c = format[formatPos];
						result = c.ToString();
						recognized = false;
						formatPos++;
						break;
				}

				// The suffixes TH, th and SP after a recognized token are skipped and produce no
				// text.
				if (recognized)
					if (format.Substring(formatPos, 2) == "TH" ||
					   format.Substring(formatPos, 2) == "th" ||
					   format.Substring(formatPos, 2) == "SP") formatPos += 2;

				// Fill mode strips leading zeros but keeps a leading sign, and leaves a lone "0"
				// when every digit was zero. So FMHH24 at 07:00 prints "7" and FMTZH at +00:00
				// prints "+0".
				if (moveNext && result != "")
				{
					string sign = "";
					if (result[0] == '+' || result[0] == '-')
					{
						sign = result[0].ToString();
						result = result.Substring(1, result.Length - 1);
					}
					result = result.TrimStart('0');
					if (result == string.Empty) result = "0";
					result = sign + result;
					moveNext = false;
				}

				output.Append(result);
			}

			// Drops the six padding characters that the default case copied to the end of the
			// output.
			return output.ToString().Substring(0, output.ToString().Length - 6);
		}

		/// <summary>
		/// Converts the specified string representation of a time to its 
		/// PgSqlTime equivalent.
		/// </summary>
		/// <param name="value">A string that contains a time value.</param>
		public static PgSqlTime Parse(string value)
		{
			// Uses the culture's long pattern without a zone token, the same pattern ToString uses
			// for values without an offset.
			return ParseExact(value, ToPgFormat(System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern, false));
		}

		/// <summary>
		/// Converts the specified string representation of a time to its 
		/// PgSqlTime equivalent.
		/// </summary>
		/// <param name="value">A string that contains a time value.</param>
		/// <param name="utc">Specifies whether time value is utc.</param>
		public static PgSqlTime ParseWithTimeZone(string value, bool utc)
		{
			// With utc set, TZ is appended to the pattern, so the input must carry a signed offset
			// after the time.
			return ParseExact(value, ToPgFormat(System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern, utc));
		}

		/// <summary>
		/// Converts the specified string representation of a time to its 
		/// PgSqlTime equivalent.
		/// </summary>
		/// <param name="value">A string that contains a time value.</param>
		/// <param name="format">A format string.</param>
		public static PgSqlTime ParseExact(string value, string format)
		{
			// A null reference, an empty string or the word NULL in any letter case yields the
			// Null value.
			if (value == null || value == string.Empty || value.ToUpper() == "NULL")
				return Null;

			// Two leading spaces keep the FM lookbehinds, up to six characters back, within range.
			// The 24 trailing spaces let lookaheads and fixed-width reads run past the real text.
			// Both strings get the same padding, so the end test can compare positions against
			// Length − 25.
			value = "  " + value + "                        ";
			format = "  " + format + "                        ";

			// am true means the hour is already on a 24-hour clock. The 12-hour tokens clear it so
			// that a PM marker adds 12 after the loop.
			bool am = true;
			// Each field starts at MaxValue to mean "not seen". The defaults after the loop depend
			// on this, and so do MS and US when deciding whether to add to an earlier fraction.
			int hour = Int32.MaxValue;
			int minute = Int32.MaxValue;
			int second = Int32.MaxValue;
			long microsecond = Int64.MaxValue;
			int seconds = Int32.MaxValue;
			string meridianIndicator = "";
			int mins = Int32.MaxValue;
			int hours = Int32.MaxValue;
			int gmtPlus = Int32.MaxValue;
			int formatPos = 2, valuePos = 2;
			int length = 0;
			bool recognized;
			bool local;
			string stringMicrosecond;
			int ms;
			while (formatPos < format.Length)
			{
				recognized = false;

				switch (format[formatPos])
				{
					#region Meridian indicator
					case 'a':
					case 'A':
						formatPos++;
						recognized = true;
						if (format[formatPos - 1] == 'A' && format[formatPos] == 'M')
						{
							formatPos++;
							// The marker is read as a fixed-width slice and must match the letter
							// case and dotted style of the token.
							meridianIndicator = value.Substring(valuePos, 2);
							valuePos += 2;
							if (meridianIndicator != "AM" && meridianIndicator != "PM")
								throw new FormatException("AM || PM required.");
							break;
						}

						if (format[formatPos - 1] == 'A' && format.Substring(formatPos, 3) == ".M.")
						{
							formatPos += 3;
							meridianIndicator = value.Substring(valuePos, 4);
							valuePos += 4;
							if (meridianIndicator != "A.M." && meridianIndicator != "P.M.")
								throw new FormatException("A.M. || P.M. required.");
							break;
						}
						if (format[formatPos - 1] == 'a' && format[formatPos] == 'm')
						{
							formatPos++;
							meridianIndicator = value.Substring(valuePos, 2);
							valuePos += 2;
							if (meridianIndicator != "am" && meridianIndicator != "pm")
								throw new FormatException("am || pm required.");
							break;
						}
						if (format[formatPos - 1] == 'a' && format.Substring(formatPos, 3) == ".m.")
						{
							formatPos += 3;
							meridianIndicator = value.Substring(valuePos, 4);
							valuePos += 4;
							if (meridianIndicator != "a.m." && meridianIndicator != "p.m.")
								throw new FormatException("a.m. || p.m. required.");
							break;
						}
						if (value[valuePos] != format[formatPos])
							throw new FormatException("Time format not recognized.");
						recognized = false;
						valuePos++;
						break;
					#endregion
					#region Fill Mode
					case 'f':
					case 'F':
						formatPos++;
						recognized = false;
						// FM and FX are consumed without reading the value. Fill mode instead
						// appears as the "FM" lookbehinds in each numeric case.
						if (format[formatPos - 1] == 'F' && format[formatPos] == 'M' ||
							format[formatPos - 1] == 'f' && format[formatPos] == 'm')
						{ formatPos++; }
						else if (format[formatPos - 1] == 'F' && format[formatPos] == 'X' ||
							   format[formatPos - 1] == 'f' && format[formatPos] == 'x')
						{ formatPos++; }
						else
						{
							if (value[valuePos] != format[formatPos])
								throw new FormatException("Time format not recognized.");
							recognized = false;
							valuePos++;
						}
						break;
					#endregion
					#region Time of day (1-12)/(0-23)
					case 'h':
					case 'H':
						formatPos++;
						recognized = true;
						if (format[formatPos - 1] == 'H' && format[formatPos] == 'H' ||
							format[formatPos - 1] == 'h' && format[formatPos] == 'h')
						{
							formatPos++;
							// HH24 takes up to two digits as a 24-hour value. When FM directly
							// precedes the token, a leading '0' alone is read as hour 0, so
							// "FMHH24" with "0:15" gives hour 0.
							if (format.Substring(formatPos, 2) == "24")
							{
								am = true;
								formatPos += 2;
								// for case FM
								if (format.Substring(formatPos - 6, 2) == "FM" ||
									format.Substring(formatPos - 6, 2) == "fm")
									if (value[valuePos] == '0')
									{
										valuePos++;
										hour = 0;
										break;
									}
								length = 0;
								// Digits are read greedily, at most two. If there are none,
								// FormatException is thrown. The value is not range-checked here;
								// that is left to the final constructor.
								for (; char.IsDigit(value[valuePos]) && length < 2; valuePos++, length++) { };
								if (length == 0)
									throw new FormatException("Time format not recognized.");

								hour = Int32.Parse(value.Substring(valuePos - length, length));
							}
							else if (format.Substring(formatPos, 2) == "12")
							{
								formatPos += 2;
								// HH12 and plain HH mark the hour as 12-hour, so "03" followed by
								// a PM marker becomes 15.
								am = false;
								// for case FM
								if (format.Substring(formatPos - 6, 2) == "FM" ||
									format.Substring(formatPos - 6, 2) == "fm")
									if (value[valuePos] == '0')
									{
										valuePos++;
										hour = 0;
										break;
									}
								length = 0;
								for (; char.IsDigit(value[valuePos]) && length < 2; valuePos++, length++) { };
								if (length == 0)
									throw new FormatException("Time format not recognized.");

								hour = Int32.Parse(value.Substring(valuePos - length, length));
							}
							else //(12h)
							{
								// Plain HH is two letters shorter than HH12, so its FM lookbehind
								// is four characters back instead of six.
								am = false;
								// for case FM
								if (format.Substring(formatPos - 4, 2) == "FM" ||
									format.Substring(formatPos - 4, 2) == "fm")
									if (value[valuePos] == '0')
									{
										valuePos++;
										hour = 0;
										break;
									}
								length = 0;
								for (; char.IsDigit(value[valuePos]) && length < 2; valuePos++, length++) { };
								if (length == 0)
									throw new FormatException("Time format not recognized.");

								hour = Int32.Parse(value.Substring(valuePos - length, length));
							}
						}
						else
						{
							if (value[valuePos] != format[formatPos])
								throw new FormatException("Time format not recognized.");
							recognized = false;
							valuePos++;
						}
						break;
					#endregion
					#region Minute (0-59)/Milisecond (000-999)
					case 'm':
					case 'M':
						formatPos++;
						recognized = true;
						if (format[formatPos - 1] == 'M' && format[formatPos] == 'I' ||
							 format[formatPos - 1] == 'm' && format[formatPos] == 'i')
						{
							// The four-character lookbehind finds an FM placed directly before MI.
							formatPos++;
							// for case FM
							if (format.Substring(formatPos - 4, 2) == "FM" ||
								format.Substring(formatPos - 4, 2) == "fm")
								if (value[valuePos] == '0')
								{
									valuePos++;
									minute = 0;
									break;
								}
							length = 0;
							for (; char.IsDigit(value[valuePos]) && length < 2; valuePos++, length++) { };
							if (length == 0)
								throw new FormatException("Time format not recognized.");
							minute = Int32.Parse(value.Substring(valuePos - length, length));
						}
						else if (format[formatPos - 1] == 'M' && format[formatPos] == 'S' ||
							   format[formatPos - 1] == 'm' && format[formatPos] == 's')
						{
							formatPos++;
							// for case FM
							if (format.Substring(formatPos - 4, 2) == "FM" ||
								format.Substring(formatPos - 4, 2) == "fm")
								if (value[valuePos] == '0')
								{
									valuePos++;
									if (microsecond == Int64.MaxValue)
										microsecond = 0;
									break;
								}
							length = 0;
							// MS reads up to three digits as milliseconds and multiplies by 1000,
							// so "250" gives 250,000 µs. If US was parsed earlier, the two are
							// summed.
							for (; char.IsDigit(value[valuePos]) && length < 3; valuePos++, length++) { };
							if (length == 0)
								throw new FormatException("Time format not recognized.");
							// from millisecond to timeTicks (microsecond)
							if (microsecond == Int64.MaxValue)
								microsecond = Int64.Parse(value.Substring(valuePos - length, length)) * 1000;
							else microsecond += Int64.Parse(value.Substring(valuePos - length, length)) * 1000;
						}
						else
						{
							if (value[valuePos] != format[formatPos])
								throw new FormatException("Time format not recognized.");
							recognized = false;
							valuePos++;
						}
						break;
					#endregion
					#region Meridian indicator
					case 'p':
					case 'P':
						formatPos++;
						recognized = true;
						if (format[formatPos - 1] == 'P' && format[formatPos] == 'M')
						{
							formatPos++;
							// The P marker tokens are parsed exactly like the A ones and set the
							// same meridianIndicator.
							meridianIndicator = value.Substring(valuePos, 2);
							valuePos += 2;
							if (meridianIndicator != "AM" && meridianIndicator != "PM")
								throw new FormatException("AM || PM required.");
							break;
						}
						if (format[formatPos - 1] == 'p' && format[formatPos] == 'm')
						{
							formatPos++;
							meridianIndicator = value.Substring(valuePos, 2);
							valuePos += 2;
							if (meridianIndicator != "am" && meridianIndicator != "pm")
								throw new FormatException("AM || PM required.");
							break;
						}
						if (format[formatPos - 1] == 'P' && format.Substring(formatPos, 3) == ".M.")
						{
							formatPos += 3;
							meridianIndicator = value.Substring(valuePos, 4);
							valuePos += 4;
							if (meridianIndicator != "A.M." && meridianIndicator != "P.M.")
								throw new FormatException("AM || PM required.");
							break;
						}
						if (format[formatPos - 1] == 'p' && format.Substring(formatPos, 3) == ".m.")
						{
							formatPos += 3;
							meridianIndicator = value.Substring(valuePos, 4);
							valuePos += 4;
							if (meridianIndicator != "a.m." && meridianIndicator != "p.m.")
								throw new FormatException("AM || PM required.");
							break;
						}
						if (value[valuePos] != format[formatPos])
							throw new FormatException("Time format not recognized.");
						recognized = false;
						valuePos++;
						break;
					#endregion
					#region Second(0-60)/Seconds past midnight(0-86399)
					case 's':
					case 'S':
						formatPos++;
						recognized = true;
						// SSSS reads up to five digits of seconds past midnight. After the loop it
						// overrides any hour, minute or second tokens.
						if (format[formatPos - 1] == 'S' && format.Substring(formatPos, 3) == "SSS" ||
							format[formatPos - 1] == 's' && format.Substring(formatPos, 3) == "sss")
						{
							formatPos += 3;
							// for case FM
							if (format.Substring(formatPos - 6, 2) == "FM" ||
								format.Substring(formatPos - 6, 2) == "fm")
								if (value[valuePos] == '0')
								{
									valuePos++;
									seconds = 0;
									break;
								}
							length = 0;
							for (; char.IsDigit(value[valuePos]) && length < 5; valuePos++, length++) { };
							if (length == 0)
								throw new FormatException("Time format not recognized.");
							seconds = Int32.Parse(value.Substring(valuePos - length, length));
						}
						else if (format[formatPos - 1] == 'S' && format[formatPos] == 'S' ||
							   format[formatPos - 1] == 's' && format[formatPos] == 's')
						{
							formatPos++;
							// for case FM
							if (format.Substring(formatPos - 4, 2) == "FM" ||
								format.Substring(formatPos - 4, 2) == "fm")
								if (value[valuePos] == '0')
								{
									valuePos++;
									second = 0;
									break;
								}
							length = 0;
							// SS reads up to two digits, or a single '0' in fill mode.
							for (; char.IsDigit(value[valuePos]) && length < 2; valuePos++, length++) { };
							if (length == 0)
								throw new FormatException("Time format not recognized.");
							second = Int32.Parse(value.Substring(valuePos - length, length));
						}
						else
						{
							if (value[valuePos] != format[formatPos])
								throw new FormatException("Time format not recognized.");
							recognized = false;
							valuePos++;
						}
						break;
					#endregion
					#region Time zone
					case 'T':
					case 't':
						formatPos++;
						recognized = true;
						if (format[formatPos - 1] == 'T' && format.Substring(formatPos, 2) == "ZH" ||
							format[formatPos - 1] == 't' && format.Substring(formatPos, 2) == "zh")
						{
							// TZH skips spaces, requires an explicit sign and reads up to two hour
							// digits, negated for '-', so "-05" gives gmtPlus −5.
							formatPos += 2;
							local = false;
							for (; value[valuePos] == ' ' && valuePos < value.Length - 1; valuePos++) { }
							if (value[valuePos] != '-' && value[valuePos] != '+')
								throw new FormatException("Timezone format not recognized.");
							if (value[valuePos] == '-') local = true;
							valuePos++;
							// for case FM
							if (format.Substring(formatPos - 5, 2) == "FM" ||
								format.Substring(formatPos - 5, 2) == "fm")
								if (value[valuePos] == '0')
								{
									valuePos++;
									gmtPlus = 0;
									break;
								}
							length = 0;
							for (; char.IsDigit(value[valuePos]) && length < 2; valuePos++, length++) { };
							if (length == 0)
								throw new FormatException("Time format not recognized.");
							gmtPlus = Int32.Parse(value.Substring(valuePos - length, length));
							if (local) gmtPlus = -gmtPlus;
						}
						else if (format[formatPos - 1] == 'T' && format.Substring(formatPos, 2) == "ZM" ||
							format[formatPos - 1] == 't' && format.Substring(formatPos, 2) == "zm")
						{
							// TZM reads unsigned minutes. They take the sign of gmtPlus when the
							// offset is built.
							formatPos += 2;
							// for case FM
							if (format.Substring(formatPos - 5, 2) == "FM" ||
								format.Substring(formatPos - 5, 2) == "fm")
								if (value[valuePos] == '0')
								{
									valuePos++;
									mins = 0;
									break;
								}
							length = 0;
							for (; char.IsDigit(value[valuePos]) && length < 2; valuePos++, length++) { };
							if (length == 0)
								throw new FormatException("Time format not recognized.");
							mins = Int32.Parse(value.Substring(valuePos - length, length));
						}
						else if (format[formatPos - 1] == 'T' && format.Substring(formatPos, 1) == "Z" ||
								format[formatPos - 1] == 't' && format.Substring(formatPos, 1) == "z")
						{
							// TZ reads ±HH, then minutes either after ':' or directly following,
							// then an optional ':SS'. So "+05:30" gives gmtPlus 5 and mins 30, and
							// "-0330" gives −3 and 30.
							formatPos++;
							local = false;
							for (; value[valuePos] == ' ' && valuePos < value.Length - 1; valuePos++) { }
							if (value[valuePos] != '-' && value[valuePos] != '+')
								throw new FormatException("Timezone format not recognized.");
							if (value[valuePos] == '-') local = true;
							valuePos++;
							if (format.Substring(formatPos - 4, 2) == "FM" ||
								format.Substring(formatPos - 4, 2) == "fm")
								if (value[valuePos] == '0')
								{
									valuePos++;
									gmtPlus = 0;
									break;
								}
							length = 0;
							for (; char.IsDigit(value[valuePos]) && length < 2; valuePos++, length++) { };
							if (length == 0)
								throw new FormatException("Time format not recognized.");
							gmtPlus = Int32.Parse(value.Substring(valuePos - length, length));
							if (local) gmtPlus = -gmtPlus;
							if (value[valuePos] == ':' || char.IsDigit(value[valuePos]))
							{
								if (value[valuePos] == ':') valuePos++;
								length = 0;
								for (; char.IsDigit(value[valuePos]) && length < 2; valuePos++, length++) { };
								if (length == 0)
									throw new FormatException("Time format not recognized.");
								mins = Int32.Parse(value.Substring(valuePos - length, length));
							}
							if (value[valuePos] == ':')
							{
								valuePos++;
								length = 0;
								for (; char.IsDigit(value[valuePos]) && length < 2; valuePos++, length++) { };
								if (length == 0)
									throw new FormatException("Time format not recognized.");
								// This third component is stored in hours and later becomes the
								// seconds argument of the offset TimeSpan.
								hours = Int32.Parse(value.Substring(valuePos - length, length));
							}
						}
						else
						{
							if (value[valuePos] != format[formatPos])
								throw new FormatException("Time format not recognized.");
							recognized = false;
							valuePos++;
						}
						break;
					#endregion
					#region Decimal separator
					case 'x':
					case 'X':
						formatPos++;
						recognized = true;
						// X must match the culture's decimal separator, and only one character of
						// the value is compared.
						string ch = value.Substring(valuePos, 1);
						if (ch != System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
							throw new FormatException("Time format not recognized.");
						valuePos++;
						break;
					#endregion
					#region Text
					// Quoted text must appear in the value with its quotes and identical
					// characters in between.
					case '"':
						if (value[valuePos] != '"')
							throw new FormatException("Time format not recognized.");
						formatPos++;
						valuePos++;
						for (; formatPos < format.Length && (format[formatPos] != '"' && valuePos < value.Length);
							 valuePos++, formatPos++)
						{
							if (value[valuePos] != format[formatPos])
								throw new FormatException("Time format not recognized.");
						}
						if (valuePos == value.Length && formatPos < format.Length)
							throw new FormatException("Time format not recognized.");

						if (valuePos < value.Length && value[valuePos] != '"')
							throw new FormatException("Time format not recognized.");
						formatPos++;
						valuePos++;
						break;
					#endregion
					#region Microseconds
					case 'U':
					case 'u':
						formatPos++;
						recognized = true;
						if (format[formatPos - 1] == 'U' && format[formatPos] == 'S' ||
							format[formatPos - 1] == 'u' && format[formatPos] == 's')
						{
							formatPos++;
							// for case FM
							if (format.Substring(formatPos - 6, 2) == "FM" ||
								format.Substring(formatPos - 6, 2) == "fm")
								if (value[valuePos] == '0')
								{
									valuePos++;
									if (microsecond == Int64.MaxValue)
										microsecond = 0;
									break;
								}

							length = 0;
							// US reads up to six digits as a fraction of a second and right-pads
							// them with zeros, so "5" is 500,000 and "123456" is 123,456. An MS
							// value read earlier is added to it.
							for (; char.IsDigit(value[valuePos]) && length < 6; valuePos++, length++) { };
							if (length == 0)
								throw new FormatException("Time format not recognized.");
							stringMicrosecond = value.Substring(valuePos - length, length);
							for (ms = length; ms < 6; ms++)
								stringMicrosecond += "0";

							if (microsecond == Int64.MaxValue)
								microsecond = Int64.Parse(stringMicrosecond);
							else microsecond += Int32.Parse(stringMicrosecond);
						}
						else
						{
							if (value[valuePos] != format[formatPos])
								throw new FormatException("Time format not recognized.");
							recognized = false;
							valuePos++;
						}
						break;
					#endregion
					// Literal characters, including the padding spaces, must match one for one.
					default:
						if (value[valuePos] != format[formatPos])
							throw new FormatException("Time format not recognized.");
						recognized = false;
						valuePos++;
						formatPos++;
						break;
				}
				if (recognized)
					if (format.Substring(formatPos, 2) == "TH" ||
						format.Substring(formatPos, 2) == "th" ||
						format.Substring(formatPos, 2) == "SP")
						formatPos += 2;
				// When both positions are inside the trailing padding, all input has been consumed
				// and parsing stops. If only one string has reached its padding, value and format
				// disagree and FormatException is thrown.
				if (valuePos > value.Length - 25 && formatPos > format.Length - 25)
					break;
				if (valuePos > value.Length - 25 && formatPos < format.Length - 25 ||
					valuePos < value.Length - 25 && formatPos > format.Length - 25)
					throw new FormatException("Time format not recognized.");
			}

			// Seconds past midnight take precedence, so 3,725 gives 01:02:05. am is set so that no
			// meridian shift applies.
			if (seconds != Int32.MaxValue)
			{
				if (seconds < 0 || seconds > 24 * 3600 - 1)
					throw new System.Exception("Total seconds must be between 0 && 86399.");
				hour = seconds / 3600;
				minute = (seconds / 60) % 60;
				second = seconds % 60;
				am = true; 
			}

			// If there was no hour token, am is still true, so the hour defaults to 0.
			if (hour == Int32.MaxValue)
				if (am) hour = 0;
				else hour = 1;
			// Only a 12-hour token enables the PM shift. With HH24, a PM marker is read but has no
			// effect.
			if (!am)
				if (meridianIndicator == "PM" ||
					meridianIndicator == "pm" ||
					meridianIndicator == "P.M." ||
					meridianIndicator == "p.m.") hour += 12;
			// Missing minutes, seconds and microseconds default to zero.
			if (minute == Int32.MaxValue) minute = 0;
			if (second == Int32.MaxValue) second = 0;
			if (microsecond == Int64.MaxValue) microsecond = 0;
			TimeSpan tzd = TimeSpan.MinValue;
			// The offset is built from hours, minutes and seconds, with minutes and seconds given
			// the sign of gmtPlus, so "-03:30" becomes −3 h −30 min. With no zone token, tzd stays
			// MinValue, meaning no zone.
			if (gmtPlus != Int32.MaxValue)
				if (gmtPlus < 0)
					tzd = new TimeSpan(gmtPlus,
						 (mins != Int32.MaxValue ? -1 * Math.Abs(mins) : 0),
						 (hours != Int32.MaxValue ? -1 * Math.Abs(hours) : 0));
				else
					tzd = new TimeSpan(gmtPlus,
						 (mins != Int32.MaxValue ? Math.Abs(mins) : 0),
						 (hours != Int32.MaxValue ? Math.Abs(hours) : 0));

			// The fields are combined without individual range checks beyond the digit limits, so
			// minute 75 adds 1 h 15 min. Only the total is validated, by the microsecond
			// constructor, and the offset by Validate.
			return new PgSqlTime(PgSqlTime.ToMicroseconds(hour, minute, second, (int)microsecond), tzd);
		}

		#endregion


		/// <summary> 
		/// Adds the fractional number of hours to the current PgSqlTime. 
		///</summary> 
		/// <param name="hours">The double fractional time which is going to be added.</param> 
		public PgSqlTime AddHours(double hours)
		{
			// The hours are reduced modulo 24 in decimal arithmetic and then scaled to
			// microseconds, so AddHours(25.5) adds 1.5 h. A sum outside 0–24 h throws, and the
			// offset is kept.
			return new PgSqlTime(this.ticks + (long)(System.Convert.ToDecimal(hours) % 24 * 3600000000L), this.GetTimeZoneOffset());
		}

		/// <summary> 
		/// Adds the fractional number of minutes to the current PgSqlTime. 
		///</summary> 
		/// <param name="minutes">The double fractional time which is going to be added.</param> 
		public PgSqlTime AddMinutes(double minutes)
		{
			// Minutes are reduced modulo 1440, one day, so AddMinutes(1500) adds 60 minutes.
			return new PgSqlTime(this.ticks + (long)(System.Convert.ToDecimal(minutes) % 1440 * 60000000L), this.GetTimeZoneOffset());
		}

		/// <summary> 
		/// Adds the fractional number of seconds to the current PgSqlTime. 
		///</summary> 
		/// <param name="seconds">The double fractional time which is going to be added.</param> 
		public PgSqlTime AddSeconds(double seconds)
		{
			// Seconds are reduced modulo 86,400, one day, before scaling, keeping their sign.
			return new PgSqlTime(this.ticks + (long)(System.Convert.ToDecimal(seconds) % 86400 * 1000000L), this.GetTimeZoneOffset());
		}

		/// <summary> 
		/// Adds the time to the current PgSqlTime. 
		///</summary> 
		/// <param name="microseconds">The time in microseconds which is going to be added.</param> 
		public PgSqlTime AddMicroseconds(long microseconds)
		{
			// The microseconds are reduced modulo one day with their sign kept, so
			// AddMicroseconds(−1) at 00:00 goes below zero and throws.
			return new PgSqlTime(this.ticks + microseconds % 86400000000L, this.GetTimeZoneOffset());
		}

		#region Properties
		/// <summary>
		/// Gets a value indicating whether the PgSqlTime is null.
		/// </summary>
		public bool IsNull
		{
			get
			{
				return isNull;
			}
		}

		/// <summary>
		/// Splits the microsecond count by successive division: 47,107,000,250 gives 13, 5, 7 and
		/// 250, and 24:00:00 gives hour 24 with zero parts.
		/// </summary>
		private void ToTime(out int hour24, out int minute, out int second, out int microSecond)
		{
			long ticks = this.ticks;
			hour24 = (int)(ticks / 3600000000L);
			ticks -= hour24 * 3600000000L;
			minute = (int)(ticks / 60000000L);
			ticks -= minute * 60000000L;
			second = (int)(ticks / 1000000L);

			microSecond = (int)(ticks - second * 1000000L);
		}

		/// <summary>
		/// Gets the TimeSpan value of this instance.
		/// </summary>
		/// <remarks>TimeSpan must be positive.</remarks>
		public TimeSpan ToClampedTimeSpan()
		{
			// Scales microseconds back to 100-ns ticks. The clamping branches only matter outside
			// the constructors' range, since a full day is far inside TimeSpan's limits.
			long ticks = this.ticks * 10;
			if (ticks >= TimeSpan.MaxValue.Ticks)
				return TimeSpan.MaxValue;
			if (ticks <= TimeSpan.MinValue.Ticks)
				return TimeSpan.MinValue;
			return new TimeSpan(ticks);
		}

		/// <summary>
		/// Gets a hour part of the PgSqlTime value.
		/// </summary>
		public int Hour()
		{
			// Hour, Minute, Second and Microsecond each call ToTime and return one part of the raw
			// clock time, ignoring any offset.
			int hour24, minute, second, microSecond;
			this.ToTime(out hour24, out minute, out second, out microSecond);
			return hour24;
		}

		/// <summary>
		/// Gets a minute part of the PgSqlTime value.
		/// </summary>
		public int Minute()
		{
			int hour24, minute, second, microSecond;
			this.ToTime(out hour24, out minute, out second, out microSecond);
			return minute;
		}
		/// <summary>
		/// Gets a second part of the PgSqlTime value.
		/// </summary>
		public int Second()
		{
			int hour24, minute, second, microSecond;
			this.ToTime(out hour24, out minute, out second, out microSecond);
			return second;
		}

		/// <summary>
		/// Gets a microsecond part of the PgSqlTime value.
		/// </summary>
		public int Microsecond()
		{
			int hour24, minute, second, microSecond;
			this.ToTime(out hour24, out minute, out second, out microSecond);
			return microSecond;
		}

		/// <summary>
		/// Gets the time of day in microseconds.
		/// </summary>
		public long TotalMicroseconds()
		{
			// Returns the raw clock time, not adjusted by the offset.
			return this.ticks;
		}

		/// <summary>
		/// Gets true if the time zone offset is set.
		/// </summary>
		public bool HasTimeZone()
		{
			// A default-constructed value has a zero offset, not MinValue, so only the
			// constructors and SetTimeZoneOffset produce the "no zone" marker.
			return this.tzd != TimeSpan.MinValue;
		}

		/// <summary>
		/// Gets a time zone offset from UTC.
		/// </summary>
		public TimeSpan GetTimeZoneOffset()
		{
			return this.tzd;
		}

		/// <summary>
		/// Sets a time zone offset from UTC.
		/// </summary>
		public void SetTimeZoneOffset(TimeSpan value)
		{
			// MinValue clears the zone without validation. Any other offset must pass Validate;
			// otherwise ArgumentOutOfRangeException is thrown and the old offset stays.
			if (value != TimeSpan.MinValue)
				Validate(value);
			this.tzd = value;
		}
		#endregion

		#region IXmlSerializable Members

		XmlSchema IXmlSerializable.GetSchema()
		{
			// IXmlSerializable allows a null schema here.
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader r)
		{
			// ReadXml fills this struct in place, so each field is copied from the parsed value.
			// An XML null marker only sets isNull.
			if (PgSqlUtils.ReadNullValueFromXml(r))
			{
				isNull = true;
				return;
			}
			// Parses with the culture's long pattern without a zone token.
			PgSqlTime value = Parse(r.ReadElementString());
			this.ticks = value.ticks;
			this.isNull = value.isNull;
			this.tzd = value.tzd;
		}

		void IXmlSerializable.WriteXml(XmlWriter w)
		{
			// A null value is written as the null marker. Otherwise the text comes from ToString
			// under the current culture, which ReadXml reads back through Parse.
			if (IsNull)
				PgSqlUtils.WriteNullValueToXml(w);
			else
				w.WriteString(this.ToString());
		}

		#endregion
	}

	#endregion
}
