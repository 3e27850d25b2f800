using System;
using System.Data.SqlTypes;
using System.Globalization;

namespace Devart.Data.SQLite
{
  /// <summary>
  /// A date and time value as SQLite stores it: the moment, its offset from UTC, and the shape it
  /// was read in (a date, a time of day, or both), so that it is written back in the same shape.
  /// Null stands for a database NULL. The typed readers and the parameter binding use it.
  /// </summary>
  internal struct SQLiteDateTime : INullable, IComparable
  {
    /// <summary>Julian day number of 0001-01-01, the first day DateTime holds.</summary>
    private const int JulianDayOfMinValue = 1721426;

    /// <summary>
    /// Output formats. 3 is a date alone, 4 a date and time, 5 a UTC date and time, 10 a time of
    /// day; the others are the shorter forms in the same order as DateTimeHelper reads them.
    /// </summary>
    public static readonly string[] Formats = new string[]
    {
      "yyyy-MM-dd HH:mm",
      "yyyy-MM-dd HH:mm:ss",
      "yyyy-MM-ddTHH:mm:ss.FFFFFFF",
      "yyyy-MM-dd",
      "yyyy-MM-dd HH:mm:ss.FFFFFFF",
      "yyyy-MM-dd HH:mm:ss.FFFFFFFZ",
      "yyyy-MM-ddTHH:mm",
      "yyyy-MM-ddTHH:mm:ss",
      "HH:mm",
      "HH:mm:ss",
      "HH:mm:ss.FFFFFFF"
    };

    /// <summary>
    /// Formats used when a value is bound as a parameter: 3 a time span (time of day alone), 4 a
    /// date and time, 5 a date alone, 10 a time of day.
    /// </summary>
    public static readonly string[] TimeSpunFormats = new string[]
    {
      "HH:mm",
      "HH:mm:ss",
      "HH:mm:ss.FFF",
      "HH:mm:ss.FFFFFFF",
      "yyyy-MM-dd HH:mm:ss.FFFFFFF",
      "yyyy-MM-dd",
      "yyyy-MM-ddTHH:mm:ss.FFFFFFF",
      "yyyy-MM-dd HH:mm",
      "yyyy-MM-dd HH:mm:ss",
      "yyyy-MM-dd HH:mm:ss.FFF",
      "HH:mm:ss.FFFFFFF"
    };

    public static readonly SQLiteDateTime Null = new SQLiteDateTime();

    private enum Shape
    {
      DateTime,
      Date,
      Time
    }

    private readonly bool hasValue;
    private readonly DateTime value;
    private readonly TimeSpan offset;
    private readonly bool utc;
    private readonly Shape shape;

    public SQLiteDateTime(DateTime value)
      : this(value, value.Kind == DateTimeKind.Utc ? TimeSpan.Zero : TimeZoneInfo.Local.GetUtcOffset(value), value.Kind == DateTimeKind.Utc, ShapeOf(value))
    {
    }

    /// <summary>
    /// A value given as a Julian day number and the microseconds since that day's midnight.
    /// </summary>
    public SQLiteDateTime(int julianDays, long microseconds)
      : this(DateTime.MinValue.AddDays(julianDays - JulianDayOfMinValue).AddTicks(microseconds * (TimeSpan.TicksPerMillisecond / 1000)))
    {
    }

    private SQLiteDateTime(DateTime value, TimeSpan offset, bool utc, Shape shape)
    {
      hasValue = true;
      this.value = value;
      this.offset = offset;
      this.utc = utc;
      this.shape = shape;
    }

    private static Shape ShapeOf(DateTime value)
    {
      if (value.Date == DateTime.MinValue.Date && value.TimeOfDay != TimeSpan.Zero)
        return Shape.Time;
      if (value.TimeOfDay == TimeSpan.Zero)
        return Shape.Date;
      return Shape.DateTime;
    }

    public bool IsNull
    {
      get { return !hasValue; }
    }

    public DateTime Value
    {
      get
      {
        if (!hasValue)
          throw new SqlNullValueException();
        return value;
      }
    }

    public TimeSpan TimeOfDay
    {
      get { return Value.TimeOfDay; }
    }

    /// <summary>The time-of-day part, for values of SQLite's Time type.</summary>
    public TimeSpan Time
    {
      get { return TimeOfDay; }
    }

    public DateTime ToDateTime()
    {
      return Value;
    }

    public long GetTicks()
    {
      return Value.Ticks;
    }

    public TimeSpan GetTicksOffset()
    {
      return offset;
    }

    public bool IsDate()
    {
      return hasValue && shape == Shape.Date;
    }

    public bool IsDateOnly()
    {
      return IsDate();
    }

    public bool IsTimeSpan()
    {
      return hasValue && shape == Shape.Time;
    }

    public bool IsUtc()
    {
      return hasValue && utc;
    }

    /// <summary>
    /// Reads the text forms DateTimeHelper reads (a date, a time of day, or both, with a space or
    /// 'T' between them), with an optional trailing 'Z' (UTC) or "+hh:mm"/"-hh:mm" offset.
    /// </summary>
    public static SQLiteDateTime Parse(string text)
    {
      if (text == null)
        return Null;
      string body = text.Trim();
      bool isUtc = false;
      TimeSpan zone = TimeSpan.Zero;
      bool hasZone = false;
      if (body.EndsWith("Z", StringComparison.OrdinalIgnoreCase))
      {
        isUtc = true;
        hasZone = true;
        body = body.Substring(0, body.Length - 1).TrimEnd();
      }
      else
      {
        int sign = Math.Max(body.LastIndexOf('+'), body.LastIndexOf('-'));
        if (sign > 0 && body.IndexOf(':') >= 0 && sign > body.IndexOf(':') && body.Length - sign == 6)
        {
          zone = TimeSpan.ParseExact(body.Substring(sign + 1), "hh\\:mm", CultureInfo.InvariantCulture);
          if (body[sign] == '-')
            zone = zone.Negate();
          hasZone = true;
          body = body.Substring(0, sign).TrimEnd();
        }
      }
      int formatGroup, formatIndex;
      DateTime parsed;
      try
      {
        parsed = DateTimeHelper.ParseDateTime(body, out formatGroup, out formatIndex);
      }
      catch (IndexOutOfRangeException)
      {
        throw new FormatException(text);
      }
      Shape kind;
      if (formatGroup == 0)
      {
        parsed = DateTime.MinValue + parsed.TimeOfDay;
        kind = Shape.Time;
      }
      else if (formatGroup == 1 && formatIndex == 0)
        kind = Shape.Date;
      else
        kind = Shape.DateTime;
      if (!hasZone)
        zone = TimeZoneInfo.Local.GetUtcOffset(parsed);
      return new SQLiteDateTime(isUtc ? DateTime.SpecifyKind(parsed, DateTimeKind.Utc) : parsed, zone, isUtc, kind);
    }

    public static SQLiteDateTime FromString(string text)
    {
      return Parse(text);
    }

    public string ToString(string format)
    {
      if (!hasValue)
        return string.Empty;
      return value.ToString(format, CultureInfo.InvariantCulture);
    }

    public override string ToString()
    {
      if (!hasValue)
        return string.Empty;
      switch (shape)
      {
        case Shape.Date:
          return ToString(Formats[3]);
        case Shape.Time:
          return ToString(Formats[10]);
        default:
          return ToString(utc ? Formats[5] : Formats[4]);
      }
    }

    public int CompareTo(object obj)
    {
      if (!(obj is SQLiteDateTime))
        throw new ArgumentException("obj");
      SQLiteDateTime other = (SQLiteDateTime)obj;
      if (!hasValue)
        return other.hasValue ? -1 : 0;
      if (!other.hasValue)
        return 1;
      return value.CompareTo(other.value);
    }

    public override bool Equals(object obj)
    {
      return obj is SQLiteDateTime && CompareTo(obj) == 0;
    }

    public override int GetHashCode()
    {
      return hasValue ? value.GetHashCode() : 0;
    }
  }
}
