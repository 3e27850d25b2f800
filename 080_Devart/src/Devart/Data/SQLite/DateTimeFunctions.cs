/*
 * Provide SQL date and time functions that work on text: each parses its inputs through
 * DateTimeHelper, computes with DateTime, DateTimeOffset or TimeSpan, and returns a string or a
 * number. The Add functions keep the layout the input matched (the format group and index from
 * ParseDateTime). They pass it with a unit name to DateTimeHelper.GetFormat, so the result is
 * written in that same layout, widened just enough to show the change. The Create functions build
 * values from parts and use fixed layouts. Null or DBNull input, and any exception while
 * converting or computing, give DBNull.
 */
using System;

namespace Devart.Data.SQLite
{
	internal class MillisecondFunction : TypedScalarFunction<object, object>
	{
		public MillisecondFunction() : base("Millisecond")
		{
		}

		protected override object InvokeTyped(object value, SQLiteConnection connection)
		{
			if (ValueHelper.IsNull(value))
				return DBNull.Value;
			try
			{
				// The millisecond is returned as text, not a number: "12:00:00.25" matches
				// "HH:mm:ss.FF" and yields "250".
				return DateTimeHelper.ToDateTime(value).Millisecond.ToString();
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class AddNanosecondsFunction : BinaryFunctionBase<object, object, object>
	{
		public AddNanosecondsFunction() : base("AddNanoseconds")
		{
		}

		protected override object Evaluate(object date, object amount, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(date) || DateTimeHelper.IsNull(amount))
				return DBNull.Value;
			try
			{
				// The amount goes through ValueHelper.ToInt64, which rounds fractions half to
				// even, so 1.5 counts as 2 and 2.5 also as 2; the same holds for every long amount
				// below.
				long nanoseconds = ValueHelper.ToInt64(amount);
				int formatGroup, formatIndex;
				DateTime result = DateTimeHelper.ParseDateTime(date, out formatGroup, out formatIndex);
				// A tick is 100 ns and integer division drops the remainder toward zero: 250 ns
				// adds 2 ticks, -150 ns subtracts 1, and 99 ns adds nothing.
				result = result.AddTicks(nanoseconds / 100L);
				// The nanosecond unit raises the output to seven fraction digits: input
				// "2020-01-02 10:00:00" (group 1, index 2) is written with "yyyy-MM-dd
				// HH:mm:ss.FFFFFFF".
				return result.ToString(DateTimeHelper.GetFormat(formatGroup, formatIndex, "nanosecond"));
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class AddMicrosecondsFunction : BinaryFunctionBase<object, object, object>
	{
		public AddMicrosecondsFunction() : base("AddMicroseconds")
		{
		}

		protected override object Evaluate(object date, object amount, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(date) || DateTimeHelper.IsNull(amount))
				return DBNull.Value;
			try
			{
				long microseconds = ValueHelper.ToInt64(amount);
				int formatGroup, formatIndex;
				DateTime result = DateTimeHelper.ParseDateTime(date, out formatGroup, out formatIndex);
				// One microsecond is ten ticks, so 3 microseconds adds 30 ticks; the output widens
				// to six fraction digits, e.g. "HH:mm:ss.FFFFFF" for a time-only input.
				result = result.AddTicks(microseconds * 10L);
				return result.ToString(DateTimeHelper.GetFormat(formatGroup, formatIndex, "microsecond"));
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class AddMillisecondsFunction : BinaryFunctionBase<object, object, object>
	{
		public AddMillisecondsFunction() : base("AddMilliseconds")
		{
		}

		protected override object Evaluate(object date, object amount, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(date) || DateTimeHelper.IsNull(amount))
				return DBNull.Value;
			try
			{
				long milliseconds = ValueHelper.ToInt64(amount);
				int formatGroup, formatIndex;
				DateTime result = DateTimeHelper.ParseDateTime(date, out formatGroup, out formatIndex);
				// The long is widened to double for DateTime.AddMilliseconds; the output keeps at
				// least three fraction digits, so a "2020-01-02" input comes back in "yyyy-MM-dd
				// HH:mm:ss.FFF".
				result = result.AddMilliseconds(milliseconds);
				return result.ToString(DateTimeHelper.GetFormat(formatGroup, formatIndex, "millisecond"));
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class AddSecondsFunction : BinaryFunctionBase<object, object, object>
	{
		public AddSecondsFunction() : base("AddSeconds")
		{
		}

		protected override object Evaluate(object date, object amount, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(date) || DateTimeHelper.IsNull(amount))
				return DBNull.Value;
			try
			{
				long seconds = ValueHelper.ToInt64(amount);
				int formatGroup, formatIndex;
				DateTime result = DateTimeHelper.ParseDateTime(date, out formatGroup, out formatIndex);
				result = result.AddSeconds(seconds);
				// Seconds need at least the "ss" field: "12:30" (group 0, index 0) is written back
				// with "HH:mm:ss".
				return result.ToString(DateTimeHelper.GetFormat(formatGroup, formatIndex, "second"));
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class AddMinutesFunction : BinaryFunctionBase<object, object, object>
	{
		public AddMinutesFunction() : base("AddMinutes")
		{
		}

		protected override object Evaluate(object date, object amount, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(date) || DateTimeHelper.IsNull(amount))
				return DBNull.Value;
			try
			{
				long minutes = ValueHelper.ToInt64(amount);
				int formatGroup, formatIndex;
				DateTime result = DateTimeHelper.ParseDateTime(date, out formatGroup, out formatIndex);
				// Minutes fit the shortest layouts, so a time-only input stays time-only: adding
				// 30 to "23:45" prints "00:15", because the output has no date part.
				result = result.AddMinutes(minutes);
				return result.ToString(DateTimeHelper.GetFormat(formatGroup, formatIndex, "minute"));
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class AddHoursFunction : BinaryFunctionBase<object, object, object>
	{
		public AddHoursFunction() : base("AddHours")
		{
		}

		protected override object Evaluate(object date, object amount, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(date) || DateTimeHelper.IsNull(amount))
				return DBNull.Value;
			try
			{
				long hours = ValueHelper.ToInt64(amount);
				int formatGroup, formatIndex;
				DateTime result = DateTimeHelper.ParseDateTime(date, out formatGroup, out formatIndex);
				result = result.AddHours(hours);
				// For the date-only input "2020-01-02" (group 1, index 0) the hour unit picks
				// "yyyy-MM-dd HH:mm", so adding 5 hours gives "2020-01-02 05:00".
				return result.ToString(DateTimeHelper.GetFormat(formatGroup, formatIndex, "hour"));
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class AddDaysFunction : BinaryFunctionBase<object, object, object>
	{
		public AddDaysFunction() : base("AddDays")
		{
		}

		protected override object Evaluate(object date, object amount, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(date) || DateTimeHelper.IsNull(amount))
				return DBNull.Value;
			try
			{
				long days = ValueHelper.ToInt64(amount);
				int formatGroup, formatIndex;
				DateTime result = DateTimeHelper.ParseDateTime(date, out formatGroup, out formatIndex);
				result = result.AddDays(days);
				// Day, month and year results keep the exact input layout, except a time-only
				// input (group 0), which gets "yyyy-MM-dd " in front so the changed date is
				// visible.
				return result.ToString(DateTimeHelper.GetFormat(formatGroup, formatIndex, "day"));
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class AddMonthsFunction : BinaryFunctionBase<object, object, object>
	{
		public AddMonthsFunction() : base("AddMonths")
		{
		}

		protected override object Evaluate(object date, object amount, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(date) || DateTimeHelper.IsNull(amount))
				return DBNull.Value;
			try
			{
				// DateTime.AddMonths takes an int, so the amount goes through ToInt32; a value
				// beyond the int range throws and yields DBNull.
				int months = ValueHelper.ToInt32(amount);
				int formatGroup, formatIndex;
				DateTime result = DateTimeHelper.ParseDateTime(date, out formatGroup, out formatIndex);
				// DateTime.AddMonths clamps to the end of the month: "2021-01-31" plus 1 gives
				// "2021-02-28".
				result = result.AddMonths(months);
				return result.ToString(DateTimeHelper.GetFormat(formatGroup, formatIndex, "month"));
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class AddYearsFunction : BinaryFunctionBase<object, object, object>
	{
		public AddYearsFunction() : base("AddYears")
		{
		}

		protected override object Evaluate(object date, object amount, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(date) || DateTimeHelper.IsNull(amount))
				return DBNull.Value;
			try
			{
				int years = ValueHelper.ToInt32(amount);
				int formatGroup, formatIndex;
				DateTime result = DateTimeHelper.ParseDateTime(date, out formatGroup, out formatIndex);
				// As with months, 2020-02-29 plus one year becomes 2021-02-28; "yaer" is the unit
				// string that DateTimeHelper.GetFormat matches for this case.
				result = result.AddYears(years);
				return result.ToString(DateTimeHelper.GetFormat(formatGroup, formatIndex, "yaer"));
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class CreateDateTimeFunction : SixArgumentFunctionBase<object, object, object, object, object, object, object>
	{
		public CreateDateTimeFunction() : base("CreateDateTime")
		{
		}

		protected override object Evaluate(object year, object month, object day, object hour, object minute, object second, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(year) || DateTimeHelper.IsNull(month) || DateTimeHelper.IsNull(day) ||
				DateTimeHelper.IsNull(hour) || DateTimeHelper.IsNull(minute) || DateTimeHelper.IsNull(second))
				return DBNull.Value;
			try
			{
				int yearValue = ValueHelper.ToInt32(year);
				int monthValue = ValueHelper.ToInt32(month);
				int dayValue = ValueHelper.ToInt32(day);
				int hourValue = ValueHelper.ToInt32(hour);
				int minuteValue = ValueHelper.ToInt32(minute);
				int secondValue = ValueHelper.ToInt32(second);
				// An out-of-range part, such as month 13 or February 30, makes the DateTime
				// constructor throw and gives DBNull; a valid result is always written as
				// "yyyy-MM-dd HH:mm:ss".
				return new DateTime(yearValue, monthValue, dayValue, hourValue, minuteValue, secondValue).ToString(DateTimeHelper.GetFormat(0, 0, "datetime"));
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class CreateDateTimeOffsetFunction : SevenArgumentFunctionBase<object, object, object, object, object, object, object, object>
	{
		public CreateDateTimeOffsetFunction() : base("CreateDateTimeOffset")
		{
		}

		protected override object Evaluate(object year, object month, object day, object hour, object minute, object second, object offsetMinutes, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(year) || DateTimeHelper.IsNull(month) || DateTimeHelper.IsNull(day) ||
				DateTimeHelper.IsNull(hour) || DateTimeHelper.IsNull(minute) || DateTimeHelper.IsNull(second) ||
				DateTimeHelper.IsNull(offsetMinutes))
				return DBNull.Value;
			try
			{
				int yearValue = ValueHelper.ToInt32(year);
				int monthValue = ValueHelper.ToInt32(month);
				int dayValue = ValueHelper.ToInt32(day);
				int hourValue = ValueHelper.ToInt32(hour);
				int minuteValue = ValueHelper.ToInt32(minute);
				int secondValue = ValueHelper.ToInt32(second);
				int offsetValue = ValueHelper.ToInt32(offsetMinutes);
				// The offset is in whole minutes, so 120 prints as "+02:00" in the "yyyy-MM-dd
				// HH:mm:ss zzz" layout; DateTimeOffset rejects offsets beyond 14 hours, which ends
				// in DBNull.
				return new DateTimeOffset(yearValue, monthValue, dayValue, hourValue, minuteValue, secondValue, new TimeSpan(0, offsetValue, 0)).ToString(DateTimeHelper.GetFormat(0, 0, "datetimeoffset"));
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class CreateTimeFunction : ThreeArgumentFunctionBase<object, object, object, object>
	{
		public CreateTimeFunction() : base("CreateTime")
		{
		}

		protected override object Evaluate(object hour, object minute, object second, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(hour) || DateTimeHelper.IsNull(minute) || DateTimeHelper.IsNull(second))
				return DBNull.Value;
			try
			{
				int hourValue = ValueHelper.ToInt32(hour);
				int minuteValue = ValueHelper.ToInt32(minute);
				int secondValue = ValueHelper.ToInt32(second);
				// The date part is fixed at 0001-01-01 and dropped by the "HH:mm:ss" layout; hour
				// 24 or minute 60 throws and gives DBNull.
				return new DateTime(1, 1, 1, hourValue, minuteValue, secondValue).ToString(DateTimeHelper.GetFormat(0, 0, "time"));
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class CurrentDateTimeOffsetFunction : NoArgumentFunctionBase<object>
	{
		public CurrentDateTimeOffsetFunction() : base("CurrentDateTimeOffset")
		{
		}

		protected override object Evaluate(SQLiteConnection connection)
		{
			try
			{
				// Uses the local clock and the local offset, written as "yyyy-MM-dd HH:mm:ss zzz";
				// there is no input to check for null.
				DateTimeOffset now = DateTimeOffset.Now;
				return now.ToString(DateTimeHelper.GetFormat(0, 0, "datetimeoffset"));
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class DateTimeIntervalFunction : BinaryFunctionBase<object, object, object>
	{
		public DateTimeIntervalFunction() : base("DateTimeInterval")
		{
		}

		protected override object Evaluate(object start, object end, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(start) || DateTimeHelper.IsNull(end))
				return DBNull.Value;
			try
			{
				DateTime startValue = DateTimeHelper.ToDateTime(start);
				DateTime endValue = DateTimeHelper.ToDateTime(end);
				// The result is end minus start, formatted by TimeSpan.ToString as
				// [-][d.]hh:mm:ss[.fffffff]: one day and two hours gives "1.02:00:00", and an end
				// before the start gives a leading minus.
				return (endValue - startValue).ToString();
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class DiffDaysFunction : BinaryFunctionBase<object, object, object>
	{
		public DiffDaysFunction() : base("DiffDays")
		{
		}

		protected override object Evaluate(object start, object end, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(start) || DateTimeHelper.IsNull(end))
				return DBNull.Value;
			try
			{
				DateTime startValue = DateTimeHelper.ToDateTime(start);
				DateTime endValue = DateTimeHelper.ToDateTime(end);
				// TotalDays is fractional and is truncated toward zero rather than rounded, so 1.9
				// days gives 1 and -1.9 days gives -1.
				return ValueHelper.ToInt32Mode((endValue - startValue).TotalDays, true);
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class DiffMonthsFunction : BinaryFunctionBase<object, object, object>
	{
		public DiffMonthsFunction() : base("DiffMonths")
		{
		}

		protected override object Evaluate(object start, object end, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(start) || DateTimeHelper.IsNull(end))
				return DBNull.Value;
			try
			{
				DateTime startValue = DateTimeHelper.ToDateTime(start);
				DateTime endValue = DateTimeHelper.ToDateTime(end);
				// Counts whole calendar months by day of month, ignoring the time of day:
				// 2020-01-31 to 2020-03-15 gives 1, and the reverse order gives -1.
				return DateTimeHelper.MonthsOrYearsBetween(startValue, endValue, false);
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class DiffYearsFunction : BinaryFunctionBase<object, object, object>
	{
		public DiffYearsFunction() : base("DiffYears")
		{
		}

		protected override object Evaluate(object start, object end, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(start) || DateTimeHelper.IsNull(end))
				return DBNull.Value;
			try
			{
				DateTime startValue = DateTimeHelper.ToDateTime(start);
				DateTime endValue = DateTimeHelper.ToDateTime(end);
				// Uses the same count reduced to whole years: 2019-06-15 to 2020-06-14 gives 0,
				// and 2019-06-15 to 2020-06-15 gives 1.
				return DateTimeHelper.MonthsOrYearsBetween(startValue, endValue, true);
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class GetTotalOffsetMinutesFunction : TypedScalarFunction<object, object>
	{
		public GetTotalOffsetMinutesFunction() : base("GetTotalOffsetMinutes")
		{
		}

		protected override object InvokeTyped(object value, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(value))
				return DBNull.Value;
			try
			{
				// A "+05:30" offset returns 330. Text that matches no layout followed by an offset
				// goes through Convert.ToDateTime with offset zero, so it returns 0 when that
				// conversion succeeds.
				return ValueHelper.ToInt32Mode(DateTimeHelper.ToDateTimeOffset(value).Offset.TotalMinutes, true);
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}

	internal class TruncateFunction2 : TypedScalarFunction<object, object>
	{
		public TruncateFunction2() : base("Truncate")
		{
		}

		protected override object InvokeTyped(object value, SQLiteConnection connection)
		{
			if (DateTimeHelper.IsNull(value))
				return DBNull.Value;
			try
			{
				// Under the name "Truncate" passed to its base, this drops the time of day and
				// writes only "yyyy-MM-dd", so "2020-01-02 13:45" becomes "2020-01-02".
				return DateTimeHelper.ToDateTime(value).Date.ToString(DateTimeHelper.GetFormat(0, 0, "date"));
			}
			catch
			{
				return DBNull.Value;
			}
		}
	}
}
