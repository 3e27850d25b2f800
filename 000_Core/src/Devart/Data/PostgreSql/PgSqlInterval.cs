using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// A PostgreSQL interval: months, days and the seconds of its time part, kept apart as the server
  /// keeps them (a month is not a fixed number of days). It reads and writes the server's default
  /// text form ("1 year 2 mons 3 days 04:05:06.5", "-1 days +02:03:00", "infinity"); a TimeSpan
  /// counts a month as 30 days.
  /// </summary>
  [Serializable]
  internal struct PgSqlInterval
  {
    public static readonly PgSqlInterval Null = new PgSqlInterval { isNull = true };
    public static readonly PgSqlInterval MaxValue = new PgSqlInterval(0, 0, double.PositiveInfinity);
    public static readonly PgSqlInterval MinValue = new PgSqlInterval(0, 0, double.NegativeInfinity);

    private static readonly Regex PartRegex = new Regex(
      @"(?<time>[+-]?\d+:\d{1,2}(:\d{1,2}(\.\d+)?)?)|(?<num>[+-]?\d+(\.\d+)?)\s*(?<unit>[a-z]+)|(?<ago>ago)|(?<at>@)",
      RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    private int months;
    private int days;
    private double seconds;
    private bool isNull;

    /// <summary>An interval of months, days and seconds (the time part, with its fraction).</summary>
    public PgSqlInterval(int months, int days, double seconds)
    {
      this.months = months;
      this.days = days;
      this.seconds = seconds;
      isNull = false;
    }

    public PgSqlInterval(int years, int months, int days, int hours, int minutes, int seconds, double milliseconds)
      : this(years * 12 + months, days, hours * 3600.0 + minutes * 60.0 + seconds + milliseconds / 1000.0)
    {
    }

    public PgSqlInterval(TimeSpan value)
      : this(0, value.Days, (value - TimeSpan.FromDays(value.Days)).Ticks / (double)TimeSpan.TicksPerSecond)
    {
    }

    public bool IsNull
    {
      get { return isNull; }
    }

    public int GetTotalMonths()
    {
      return months;
    }

    public int GetTotalDays()
    {
      return days;
    }

    public int GetDays()
    {
      return days;
    }

    /// <summary>The whole seconds of the time part.</summary>
    public long GetSeconds()
    {
      return (long)Math.Truncate(seconds);
    }

    /// <summary>The seconds of the time part, with their fraction.</summary>
    public double GetTotalSeconds()
    {
      return seconds;
    }

    public static TimeSpan ToTimeSpan(PgSqlInterval x)
    {
      if (double.IsPositiveInfinity(x.seconds))
        return TimeSpan.MaxValue;
      if (double.IsNegativeInfinity(x.seconds))
        return TimeSpan.MinValue;
      return TimeSpan.FromDays(x.months * 30L + x.days) + TimeSpan.FromTicks((long)Math.Round(x.seconds * TimeSpan.TicksPerSecond));
    }

    public static PgSqlInterval Parse(string value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      string text = value.Trim();
      if (string.Equals(text, "infinity", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "+infinity", StringComparison.OrdinalIgnoreCase))
        return MaxValue;
      if (string.Equals(text, "-infinity", StringComparison.OrdinalIgnoreCase))
        return MinValue;
      double monthCount = 0, dayCount = 0, secondCount = 0;
      bool ago = false;
      int position = 0;
      foreach (Match match in PartRegex.Matches(text))
      {
        if (text.Substring(position, match.Index - position).Trim().Length > 0)
          throw new FormatException("Wrong format value: " + value);
        position = match.Index + match.Length;
        if (match.Groups["ago"].Success)
          ago = true;
        else if (match.Groups["time"].Success)
          secondCount += ParseTime(match.Groups["time"].Value);
        else if (match.Groups["num"].Success)
        {
          double number = double.Parse(match.Groups["num"].Value, NumberStyles.Float, CultureInfo.InvariantCulture);
          string unit = match.Groups["unit"].Value.ToLowerInvariant();
          if (unit.StartsWith("y"))
            monthCount += number * 12;
          else if (unit.StartsWith("mon"))
            monthCount += number;
          else if (unit.StartsWith("w"))
            dayCount += number * 7;
          else if (unit.StartsWith("d"))
            dayCount += number;
          else if (unit.StartsWith("h"))
            secondCount += number * 3600;
          else if (unit.StartsWith("m"))
            secondCount += number * 60;
          else if (unit.StartsWith("s"))
            secondCount += number;
          else
            throw new FormatException("Wrong format value: " + value);
        }
      }
      if (position == 0 || text.Substring(position).Trim().Length > 0)
        throw new FormatException("Wrong format value: " + value);
      int wholeMonths = (int)Math.Truncate(monthCount);
      dayCount += (monthCount - wholeMonths) * 30;
      int wholeDays = (int)Math.Truncate(dayCount);
      secondCount += (dayCount - wholeDays) * 86400;
      int sign = ago ? -1 : 1;
      return new PgSqlInterval(sign * wholeMonths, sign * wholeDays, sign * secondCount);
    }

    private static double ParseTime(string text)
    {
      bool negative = text.StartsWith("-");
      string[] parts = text.TrimStart('+', '-').Split(':');
      double result = int.Parse(parts[0], CultureInfo.InvariantCulture) * 3600.0 + int.Parse(parts[1], CultureInfo.InvariantCulture) * 60.0;
      if (parts.Length > 2)
        result += double.Parse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture);
      return negative ? -result : result;
    }

    public override string ToString()
    {
      if (isNull)
        return string.Empty;
      if (double.IsPositiveInfinity(seconds))
        return "infinity";
      if (double.IsNegativeInfinity(seconds))
        return "-infinity";
      StringBuilder text = new StringBuilder();
      int years = months / 12, restMonths = months % 12;
      AppendPart(text, years, "year", "years");
      AppendPart(text, restMonths, "mon", "mons");
      AppendPart(text, days, "day", "days");
      if (seconds != 0 || text.Length == 0)
      {
        bool negative = seconds < 0;
        long micro = (long)Math.Round(Math.Abs(seconds) * 1000000);
        long whole = micro / 1000000, fraction = micro % 1000000;
        if (text.Length > 0)
          text.Append(' ');
        if (negative)
          text.Append('-');
        else if (text.Length > 0 && (months < 0 || days < 0))
          text.Append('+');
        text.AppendFormat(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", whole / 3600, whole / 60 % 60, whole % 60);
        if (fraction != 0)
          text.Append('.').Append(fraction.ToString("000000", CultureInfo.InvariantCulture).TrimEnd('0'));
      }
      return text.ToString();
    }

    private static void AppendPart(StringBuilder text, int count, string one, string many)
    {
      if (count == 0)
        return;
      if (text.Length > 0)
        text.Append(' ');
      text.Append(count.ToString(CultureInfo.InvariantCulture)).Append(' ').Append(count == 1 ? one : many);
    }

    public override bool Equals(object obj)
    {
      return obj is PgSqlInterval && (((PgSqlInterval)obj).isNull ? isNull : !isNull && ((PgSqlInterval)obj).months == months && ((PgSqlInterval)obj).days == days && ((PgSqlInterval)obj).seconds == seconds);
    }

    public override int GetHashCode()
    {
      return isNull ? 0 : months ^ days ^ seconds.GetHashCode();
    }
  }
}
