using System;
using System.Globalization;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The server's INTERVAL DAY TO SECOND, which no file holds: written from its callers
  /// (OracleBinaryConverter's ReadTimeSpan/WriteTimeSpan, Data's serializer, the value readers, the
  /// direct-path loader): days, hours, minutes, seconds and nanoseconds, each signed alike.
  /// </summary>
  internal struct DecimalValue
  {
    private readonly int days, hours, minutes, seconds, nanoseconds;

    public DecimalValue(int days, int hours, int minutes, int seconds, int nanoseconds)
    {
      this.days = days;
      this.hours = hours;
      this.minutes = minutes;
      this.seconds = seconds;
      this.nanoseconds = nanoseconds;
    }

    public DecimalValue(TimeSpan value)
      : this(value.Days, value.Hours, value.Minutes, value.Seconds, (int)(value.Ticks % TimeSpan.TicksPerSecond) * 100)
    {
    }

    /// <summary>A count of days, with its fraction.</summary>
    public DecimalValue(double totalDays) : this(TimeSpan.FromTicks((long)Math.Round(totalDays * TimeSpan.TicksPerDay)))
    {
    }

    public static DecimalValue Parse(string text)
    {
      return new DecimalValue(TimeSpan.Parse(text, CultureInfo.InvariantCulture));
    }

    public int GetDays() { return days; }
    public int GetHours() { return hours; }
    public int GetMinutes() { return minutes; }
    public int GetSeconds() { return seconds; }
    public int GetNanoseconds() { return nanoseconds; }

    public TimeSpan ToTimeSpan()
    {
      return new TimeSpan(days, hours, minutes, seconds).Add(TimeSpan.FromTicks(nanoseconds / 100));
    }

    public override string ToString()
    {
      return ToTimeSpan().ToString();
    }
  }
}
