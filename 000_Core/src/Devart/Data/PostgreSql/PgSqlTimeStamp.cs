using System;
using System.Globalization;
using System.Text;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// A PostgreSQL date, timestamp or timestamp with time zone: a day of the proleptic Gregorian
  /// calendar (before Christ too, which DateTime cannot hold) and the microseconds of that day, or
  /// one of the infinities; a value with a zone keeps its offset from UTC. It reads and writes the
  /// server's text forms through formats made of the server's template patterns (YYYY, MM, DD,
  /// HH24, MI, SS, MS, US, TZ, TZH, TZM, BC/AD); the binary reader builds it from the days or
  /// seconds after 2000-01-01 (AddDays, AddSeconds under their short names a and d).
  /// </summary>
  [Serializable]
  internal struct PgSqlTimeStamp : IComparable
  {
    private const long MicrosecondsPerDay = 86400000000L;
    /// <summary>Days from 0001-01-01 to 2000-01-01, where the server counts its dates from.</summary>
    private const long BaseDayNumber = 730119;

    private enum Kind : byte { Null, Finite, NegativeInfinity, PositiveInfinity }

    public static readonly PgSqlTimeStamp Null = new PgSqlTimeStamp();
    public static readonly PgSqlTimeStamp Empty = Null;
    public static readonly PgSqlTimeStamp NegativeInfinity = new PgSqlTimeStamp { kind = Kind.NegativeInfinity };
    public static readonly PgSqlTimeStamp PositiveInfinity = new PgSqlTimeStamp { kind = Kind.PositiveInfinity };
    /// <summary>The earliest day the server holds (4713-11-24 BC, the first Julian day).</summary>
    public static readonly PgSqlTimeStamp MinValue = FromDayNumber(DayNumber(-4712, 11, 24), 0);
    public static readonly PgSqlTimeStamp Epoch = new PgSqlTimeStamp(1970, 1, 1);
    internal static readonly PgSqlTimeStamp ddb = Null;
    internal static readonly PgSqlTimeStamp dcz = NegativeInfinity;
    internal static readonly PgSqlTimeStamp dcy = PositiveInfinity;
    internal static readonly PgSqlTimeStamp dcw = NegativeInfinity;
    internal static readonly PgSqlTimeStamp dcx = PositiveInfinity;

    private Kind kind;
    /// <summary>Days from 0001-01-01 (negative before it; year 0 is 1 BC).</summary>
    private long dayNumber;
    private long microseconds;
    private bool isDate;
    private bool isTimeStampTZ;
    private bool hasTimeZone;
    private int offsetSeconds;

    public PgSqlTimeStamp(int year, int month, int day)
      : this(year, month, day, 0, 0, 0, 0)
    {
    }

    public PgSqlTimeStamp(int year, int month, int day, int hour, int minute, int second, int microsecond)
    {
      if (month < 1 || month > 12 || day < 1 || day > DaysInMonth(year, month) || hour < 0 || hour > 23 || minute < 0 || minute > 59 || second < 0 || second > 60 || microsecond < 0 || microsecond > 999999)
        throw new ArgumentOutOfRangeException(null, "The date or time is out of range.");
      kind = Kind.Finite;
      dayNumber = DayNumber(year, month, day);
      microseconds = ((hour * 60L + minute) * 60L + second) * 1000000L + microsecond;
      isDate = isTimeStampTZ = hasTimeZone = false;
      offsetSeconds = 0;
    }

    public PgSqlTimeStamp(DateTime value)
      : this()
    {
      kind = Kind.Finite;
      dayNumber = value.Ticks / TimeSpan.TicksPerDay;
      microseconds = value.Ticks % TimeSpan.TicksPerDay / 10;
    }

    /// <summary>A value with a zone, given as "+HH[:MM[:SS]]" or "-HH[:MM[:SS]]".</summary>
    public PgSqlTimeStamp(DateTime value, string offset)
      : this(value)
    {
      hasTimeZone = true;
      offsetSeconds = ParseOffset(offset);
    }

    public static PgSqlTimeStamp FromDateTime(DateTime value)
    {
      return new PgSqlTimeStamp(value);
    }

    private static PgSqlTimeStamp FromDayNumber(long days, long micro)
    {
      PgSqlTimeStamp result = new PgSqlTimeStamp();
      result.kind = Kind.Finite;
      result.dayNumber = days;
      result.microseconds = micro;
      return result;
    }

    #region Calendar

    /// <summary>Day number of a day of the proleptic Gregorian calendar (astronomical year: 0 is 1 BC).</summary>
    private static long DayNumber(long year, int month, int day)
    {
      long y = month <= 2 ? year - 1 : year;
      long era = (y >= 0 ? y : y - 399) / 400;
      long yearOfEra = y - era * 400;
      long dayOfYear = (153 * (month + (month > 2 ? -3 : 9)) + 2) / 5 + day - 1;
      long dayOfEra = yearOfEra * 365 + yearOfEra / 4 - yearOfEra / 100 + dayOfYear;
      return era * 146097 + dayOfEra - 719468 + 719162;
    }

    private static void FromDayNumber(long days, out long year, out int month, out int day)
    {
      long z = days - 719162 + 719468;
      long era = (z >= 0 ? z : z - 146096) / 146097;
      long dayOfEra = z - era * 146097;
      long yearOfEra = (dayOfEra - dayOfEra / 1460 + dayOfEra / 36524 - dayOfEra / 146096) / 365;
      long dayOfYear = dayOfEra - (365 * yearOfEra + yearOfEra / 4 - yearOfEra / 100);
      long mp = (5 * dayOfYear + 2) / 153;
      day = (int)(dayOfYear - (153 * mp + 2) / 5 + 1);
      month = (int)(mp < 10 ? mp + 3 : mp - 9);
      year = yearOfEra + era * 400 + (month <= 2 ? 1 : 0);
    }

    private static int DaysInMonth(long year, int month)
    {
      if (month == 2)
        return year % 4 == 0 && (year % 100 != 0 || year % 400 == 0) ? 29 : 28;
      return month == 4 || month == 6 || month == 9 || month == 11 ? 30 : 31;
    }

    private long AstronomicalYear()
    {
      long year;
      int month, day;
      FromDayNumber(dayNumber, out year, out month, out day);
      return year;
    }

    #endregion

    #region Parts

    public bool IsNull
    {
      get { return kind == Kind.Null; }
    }

    public bool IsFinite()
    {
      return kind == Kind.Finite;
    }

    public bool HasTimeZone
    {
      get { return hasTimeZone; }
    }

    /// <summary>The year as written with its era: 1 BC is year 1 with IsBC.</summary>
    public int GetYear()
    {
      long year = AstronomicalYear();
      return (int)(year <= 0 ? 1 - year : year);
    }

    public bool IsBC()
    {
      return kind == Kind.Finite && AstronomicalYear() <= 0;
    }

    public int GetMonth()
    {
      long year;
      int month, day;
      FromDayNumber(dayNumber, out year, out month, out day);
      return month;
    }

    public int GetDay()
    {
      long year;
      int month, day;
      FromDayNumber(dayNumber, out year, out month, out day);
      return day;
    }

    public int GetHour()
    {
      return (int)(microseconds / 3600000000L);
    }

    public int GetMinute()
    {
      return (int)(microseconds / 60000000L % 60);
    }

    public int GetSecond()
    {
      return (int)(microseconds / 1000000L % 60);
    }

    public int GetMicrosecond()
    {
      return (int)(microseconds % 1000000L);
    }

    /// <summary>Days from 0001-01-01.</summary>
    public int GetTotalDays()
    {
      return (int)dayNumber;
    }

    /// <summary>Microseconds of the day.</summary>
    public long GetFraction()
    {
      return microseconds;
    }

    /// <summary>The time of day.</summary>
    public TimeSpan GetTime()
    {
      return new TimeSpan(microseconds * 10L);
    }

    public TimeSpan GetTimeZoneOffset()
    {
      return TimeSpan.FromSeconds(offsetSeconds);
    }

    /// <summary>The value as a DateTime: DateTime.MinValue before year 1, DateTime.MaxValue after 9999 and for the infinities.</summary>
    public DateTime GetDateTime()
    {
      if (kind == Kind.NegativeInfinity || kind == Kind.Finite && dayNumber < 0)
        return DateTime.MinValue;
      if (kind == Kind.PositiveInfinity || kind == Kind.Finite && dayNumber > DateTime.MaxValue.Ticks / TimeSpan.TicksPerDay)
        return DateTime.MaxValue;
      if (kind == Kind.Null)
        return DateTime.MinValue;
      return new DateTime(dayNumber * TimeSpan.TicksPerDay + microseconds * 10);
    }

    public DateTime GetUnderlyingValue()
    {
      return GetDateTime();
    }

    public DateTime Value
    {
      get { return GetDateTime(); }
    }

    internal DateTime c()
    {
      return GetDateTime();
    }

    internal int e()
    {
      return GetMonth();
    }

    internal int f()
    {
      return GetDay();
    }

    internal int i()
    {
      return GetHour();
    }

    internal int j()
    {
      return GetMinute();
    }

    internal int k()
    {
      return GetSecond();
    }

    internal int l()
    {
      return GetMicrosecond();
    }

    public void SetAsDate(bool value)
    {
      isDate = value;
    }

    public void SetAsTimeStampTZ(bool value)
    {
      isTimeStampTZ = value;
    }

    internal void a(bool timeStampTZ)
    {
      SetAsTimeStampTZ(timeStampTZ);
    }

    #endregion

    #region Arithmetic

    public PgSqlTimeStamp AddDays(long days)
    {
      if (kind != Kind.Finite)
        return this;
      PgSqlTimeStamp result = this;
      result.dayNumber += days;
      return result;
    }

    public PgSqlTimeStamp AddSeconds(double seconds)
    {
      if (kind != Kind.Finite)
        return this;
      long total = microseconds + (long)Math.Round(seconds * 1000000.0);
      long days = total >= 0 ? total / MicrosecondsPerDay : (total - MicrosecondsPerDay + 1) / MicrosecondsPerDay;
      PgSqlTimeStamp result = this;
      result.dayNumber += days;
      result.microseconds = total - days * MicrosecondsPerDay;
      return result;
    }

    internal PgSqlTimeStamp a(int days)
    {
      return AddDays(days);
    }

    internal PgSqlTimeStamp d(double seconds)
    {
      return AddSeconds(seconds);
    }

    #endregion

    #region Comparison

    /// <summary>The instant the value stands for in UTC microseconds (a value without zone as given); the infinities at the ends.</summary>
    private decimal Instant()
    {
      if (kind == Kind.NegativeInfinity)
        return decimal.MinValue;
      if (kind == Kind.PositiveInfinity)
        return decimal.MaxValue;
      return (decimal)dayNumber * MicrosecondsPerDay + microseconds - (hasTimeZone ? offsetSeconds * 1000000m : 0m);
    }

    public static bool AreEqual(PgSqlTimeStamp x, PgSqlTimeStamp y)
    {
      if (x.kind == Kind.Null || y.kind == Kind.Null)
        return x.kind == y.kind;
      return x.Instant() == y.Instant();
    }

    public int CompareTo(object obj)
    {
      if (!(obj is PgSqlTimeStamp))
        throw new ArgumentException("The value is not a PgSqlTimeStamp.", "obj");
      PgSqlTimeStamp other = (PgSqlTimeStamp)obj;
      if (kind == Kind.Null || other.kind == Kind.Null)
        return (kind == Kind.Null ? 0 : 1) - (other.kind == Kind.Null ? 0 : 1);
      return Instant().CompareTo(other.Instant());
    }

    public static bool operator ==(PgSqlTimeStamp x, PgSqlTimeStamp y)
    {
      return AreEqual(x, y);
    }

    public static bool operator !=(PgSqlTimeStamp x, PgSqlTimeStamp y)
    {
      return !AreEqual(x, y);
    }

    public static bool operator <(PgSqlTimeStamp x, PgSqlTimeStamp y)
    {
      return x.CompareTo(y) < 0;
    }

    public static bool operator >(PgSqlTimeStamp x, PgSqlTimeStamp y)
    {
      return x.CompareTo(y) > 0;
    }

    public static bool operator <=(PgSqlTimeStamp x, PgSqlTimeStamp y)
    {
      return x.CompareTo(y) <= 0;
    }

    public static bool operator >=(PgSqlTimeStamp x, PgSqlTimeStamp y)
    {
      return x.CompareTo(y) >= 0;
    }

    public override bool Equals(object obj)
    {
      return obj is PgSqlTimeStamp && AreEqual(this, (PgSqlTimeStamp)obj);
    }

    public override int GetHashCode()
    {
      return kind == Kind.Null ? 0 : Instant().GetHashCode();
    }

    #endregion

    #region Text

    /// <summary>Seconds of a zone offset "+HH[:MM[:SS]]", "-HHMM" or "Z"/"UTC" (0).</summary>
    public static int ParseOffset(string value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      string text = value.Trim();
      if (text.Length == 0 || string.Equals(text, "Z", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "UTC", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "GMT", StringComparison.OrdinalIgnoreCase))
        return 0;
      int sign = 1;
      if (text[0] == '+' || text[0] == '-')
      {
        sign = text[0] == '-' ? -1 : 1;
        text = text.Substring(1);
      }
      string[] parts = text.IndexOf(':') >= 0 ? text.Split(':') : SplitDigits(text);
      int seconds = 0, factor = 3600;
      foreach (string part in parts)
      {
        seconds += int.Parse(part, NumberStyles.None, CultureInfo.InvariantCulture) * factor;
        factor /= 60;
      }
      return sign * seconds;
    }

    private static string[] SplitDigits(string text)
    {
      string[] parts = new string[(text.Length + 1) / 2];
      for (int i = 0; i < parts.Length; i++)
        parts[i] = text.Substring(i * 2, Math.Min(2, text.Length - i * 2));
      return parts;
    }

    /// <summary>Seconds of a session's time zone setting that names an offset ("+03", "-05:30"); a zone name gives 0.</summary>
    internal static int a(string timeZone)
    {
      string text = timeZone.Trim();
      if (text.Length > 0 && (text[0] == '+' || text[0] == '-' || char.IsDigit(text[0])))
        return ParseOffset(text);
      return 0;
    }

    private static readonly string[] Patterns = { "HH24", "HH12", "YYYY", "TZH", "TZM", "B.C.", "A.D.", "HH", "MI", "SS", "MS", "US", "MM", "DD", "YY", "TZ", "BC", "AD", "AM", "PM" };

    private static string PatternAt(string format, int position)
    {
      foreach (string pattern in Patterns)
        if (string.Compare(format, position, pattern, 0, pattern.Length, StringComparison.OrdinalIgnoreCase) == 0)
          return pattern;
      return null;
    }

    /// <summary>The value in a format of the server's template patterns (for example "YYYY-MM-DD HH24:MI:SS.US BC").</summary>
    public string Format(string format)
    {
      if (kind == Kind.Null)
        return string.Empty;
      if (kind != Kind.Finite)
        return kind == Kind.PositiveInfinity ? "infinity" : "-infinity";
      StringBuilder text = new StringBuilder();
      int position = 0;
      while (position < format.Length)
      {
        string pattern = PatternAt(format, position);
        if (pattern == null)
        {
          text.Append(format[position++]);
          continue;
        }
        position += pattern.Length;
        int offsetMinutes = Math.Abs(offsetSeconds) / 60;
        switch (pattern)
        {
          case "YYYY": text.Append(GetYear().ToString("0000", CultureInfo.InvariantCulture)); break;
          case "YY": text.Append((GetYear() % 100).ToString("00", CultureInfo.InvariantCulture)); break;
          case "MM": text.Append(GetMonth().ToString("00", CultureInfo.InvariantCulture)); break;
          case "DD": text.Append(GetDay().ToString("00", CultureInfo.InvariantCulture)); break;
          case "HH24": text.Append(GetHour().ToString("00", CultureInfo.InvariantCulture)); break;
          case "HH12":
          case "HH": text.Append(((GetHour() + 11) % 12 + 1).ToString("00", CultureInfo.InvariantCulture)); break;
          case "MI": text.Append(GetMinute().ToString("00", CultureInfo.InvariantCulture)); break;
          case "SS": text.Append(GetSecond().ToString("00", CultureInfo.InvariantCulture)); break;
          case "MS": text.Append((GetMicrosecond() / 1000).ToString("000", CultureInfo.InvariantCulture)); break;
          case "US": text.Append(GetMicrosecond().ToString("000000", CultureInfo.InvariantCulture)); break;
          case "TZH": text.Append(offsetSeconds < 0 ? '-' : '+').Append((offsetMinutes / 60).ToString("00", CultureInfo.InvariantCulture)); break;
          case "TZM": text.Append((offsetMinutes % 60).ToString("00", CultureInfo.InvariantCulture)); break;
          case "TZ":
            text.Append(offsetSeconds < 0 ? '-' : '+').Append((offsetMinutes / 60).ToString("00", CultureInfo.InvariantCulture));
            if (offsetMinutes % 60 != 0)
              text.Append(':').Append((offsetMinutes % 60).ToString("00", CultureInfo.InvariantCulture));
            break;
          case "AM":
          case "PM": text.Append(GetHour() < 12 ? "AM" : "PM"); break;
          default: text.Append(IsBC() ? "BC" : "AD"); break;
        }
      }
      return text.ToString();
    }

    public override string ToString()
    {
      if (kind != Kind.Finite)
        return Format(string.Empty);
      string format = isDate ? "YYYY-MM-DD" : "YYYY-MM-DD HH24:MI:SS" + (GetMicrosecond() != 0 ? ".US" : "") + (hasTimeZone ? "TZ" : "");
      string result = Format(format);
      if (!isDate && GetMicrosecond() != 0)
        result = TrimFraction(result);
      return IsBC() ? result + " BC" : result;
    }

    private static string TrimFraction(string text)
    {
      int dot = text.LastIndexOf('.');
      int end = dot + 1;
      while (end < text.Length && char.IsDigit(text[end]))
        end++;
      string digits = text.Substring(dot + 1, end - dot - 1).TrimEnd('0');
      return text.Substring(0, dot + 1) + digits + text.Substring(end);
    }

    /// <summary>
    /// The server's pattern for a .NET date and time pattern (for example "M/d/yyyy" gives
    /// "MM/DD/YYYY"); utc adds the zone.
    /// </summary>
    public static string DateTimeFormatToString(string pattern, bool utc)
    {
      StringBuilder result = new StringBuilder();
      int position = 0;
      while (position < pattern.Length)
      {
        char ch = pattern[position];
        int count = 1;
        while (position + count < pattern.Length && pattern[position + count] == ch)
          count++;
        position += count;
        switch (ch)
        {
          case 'y': result.Append(count <= 2 ? "YY" : "YYYY"); break;
          case 'M': result.Append("MM"); break;
          case 'd': result.Append("DD"); break;
          case 'H': result.Append("HH24"); break;
          case 'h': result.Append("HH12"); break;
          case 'm': result.Append("MI"); break;
          case 's': result.Append("SS"); break;
          case 'f':
          case 'F': result.Append(count <= 3 ? "MS" : "US"); break;
          case 't': result.Append("AM"); break;
          case 'z': result.Append("TZ"); break;
          case '\'':
          case '"': break;
          default: result.Append(ch, count); break;
        }
      }
      if (utc && result.ToString().IndexOf("TZ", StringComparison.Ordinal) < 0)
        result.Append("TZ");
      return result.ToString();
    }

    /// <summary>Reads a value in the given format of the server's template patterns; a zone, fraction or era missing from the end of the text may be left out.</summary>
    public static PgSqlTimeStamp ParseExact(string value, string format)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      string text = value.Trim();
      PgSqlTimeStamp special;
      if (TryParseSpecial(text, out special))
        return special;
      long year = 2000;
      int month = 1, day = 1, hour = 0, minute = 0, second = 0, micro = 0, offset = 0;
      bool bc = false, pm = false, twelve = false, zone = false, dateOnly = true;
      int position = 0, formatPosition = 0;
      while (formatPosition < format.Length)
      {
        string pattern = PatternAt(format, formatPosition);
        if (pattern == null)
        {
          char literal = format[formatPosition++];
          if (position < text.Length && (text[position] == literal || char.IsWhiteSpace(literal) && (text[position] == 'T' || char.IsWhiteSpace(text[position]))))
            position++;
          continue;
        }
        formatPosition += pattern.Length;
        if (position >= text.Length)
        {
          if (pattern == "US" || pattern == "MS" || pattern == "TZ" || pattern == "TZH" || pattern == "TZM" || pattern == "BC" || pattern == "AD" || pattern == "B.C." || pattern == "A.D.")
            continue;
          throw new FormatException("Wrong format value: " + value);
        }
        switch (pattern)
        {
          case "YYYY": year = ReadDigits(text, ref position, 1, 9, value); break;
          case "YY": year = 2000 + ReadDigits(text, ref position, 1, 2, value); break;
          case "MM": month = (int)ReadDigits(text, ref position, 1, 2, value); break;
          case "DD": day = (int)ReadDigits(text, ref position, 1, 2, value); break;
          case "HH24": hour = (int)ReadDigits(text, ref position, 1, 2, value); dateOnly = false; break;
          case "HH12":
          case "HH": hour = (int)ReadDigits(text, ref position, 1, 2, value); twelve = true; dateOnly = false; break;
          case "MI": minute = (int)ReadDigits(text, ref position, 1, 2, value); break;
          case "SS": second = (int)ReadDigits(text, ref position, 1, 2, value); break;
          case "MS":
          case "US":
            {
              if (!char.IsDigit(text[position]))
                break;
              int start = position;
              long digits = ReadDigits(text, ref position, 1, 6, value);
              micro = (int)(digits * (long)Math.Pow(10, 6 - (position - start)));
              break;
            }
          case "TZ":
          case "TZH":
            {
              int start = position;
              if (text[position] == '+' || text[position] == '-')
                position++;
              while (position < text.Length && (char.IsDigit(text[position]) || pattern == "TZ" && text[position] == ':'))
                position++;
              if (position == start)
              {
                if (string.Compare(text, position, "UTC", 0, 3, StringComparison.OrdinalIgnoreCase) == 0)
                  position += 3;
                else if (text[position] == 'Z' || text[position] == 'z')
                  position++;
                else
                  break;
              }
              offset = ParseOffset(text.Substring(start, position - start));
              zone = true;
              break;
            }
          case "TZM":
            offset += Math.Sign(offset == 0 ? 1 : offset) * (int)ReadDigits(text, ref position, 1, 2, value) * 60;
            break;
          case "AM":
          case "PM":
            if (string.Compare(text, position, "PM", 0, 2, StringComparison.OrdinalIgnoreCase) == 0)
              pm = true;
            position += 2;
            break;
          default:
            {
              while (position < text.Length && char.IsWhiteSpace(text[position]))
                position++;
              string rest = text.Substring(position).ToUpperInvariant();
              if (rest.StartsWith("BC") || rest.StartsWith("B.C."))
                bc = true;
              else if (!rest.StartsWith("AD") && !rest.StartsWith("A.D."))
                throw new FormatException("Wrong format value: " + value);
              position += rest.StartsWith("B.C.") || rest.StartsWith("A.D.") ? 4 : 2;
              break;
            }
        }
      }
      if (text.Substring(Math.Min(position, text.Length)).Trim().Length > 0)
        throw new FormatException("Wrong format value: " + value);
      if (twelve)
        hour = hour % 12 + (pm ? 12 : 0);
      if (bc)
        year = 1 - year;
      PgSqlTimeStamp result;
      try
      {
        result = FromParts(year, month, day, hour, minute, second, micro);
      }
      catch (ArgumentOutOfRangeException)
      {
        throw new FormatException("Wrong format value: " + value);
      }
      result.isDate = dateOnly && format.IndexOf("HH", StringComparison.OrdinalIgnoreCase) < 0;
      if (zone)
      {
        result.hasTimeZone = true;
        result.offsetSeconds = offset;
      }
      return result;
    }

    private static PgSqlTimeStamp FromParts(long year, int month, int day, int hour, int minute, int second, int micro)
    {
      if (month < 1 || month > 12 || day < 1 || day > DaysInMonth(year, month) || hour > 24 || minute > 59 || second > 60)
        throw new ArgumentOutOfRangeException(null, "The date or time is out of range.");
      return FromDayNumber(DayNumber(year, month, day), ((hour * 60L + minute) * 60L + second) * 1000000L + micro).AddSeconds(0);
    }

    private static long ReadDigits(string text, ref int position, int min, int max, string value)
    {
      int start = position;
      while (position < text.Length && position - start < max && char.IsDigit(text[position]))
        position++;
      if (position - start < min)
        throw new FormatException("Wrong format value: " + value);
      return long.Parse(text.Substring(start, position - start), NumberStyles.None, CultureInfo.InvariantCulture);
    }

    private static bool TryParseSpecial(string text, out PgSqlTimeStamp result)
    {
      result = Null;
      if (string.Equals(text, "infinity", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "+infinity", StringComparison.OrdinalIgnoreCase))
        result = PositiveInfinity;
      else if (string.Equals(text, "-infinity", StringComparison.OrdinalIgnoreCase))
        result = NegativeInfinity;
      else if (string.Equals(text, "epoch", StringComparison.OrdinalIgnoreCase))
        result = Epoch;
      else
        return false;
      return true;
    }

    /// <summary>Reads the server's ISO form: a date, optionally a time with fraction and zone, optionally BC.</summary>
    public static PgSqlTimeStamp Parse(string value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      string text = value.Trim();
      PgSqlTimeStamp special;
      if (TryParseSpecial(text, out special))
        return special;
      bool hasTime = text.IndexOf(':') >= 0;
      return ParseExact(text, hasTime ? "YYYY-MM-DD HH24:MI:SS.USTZ BC" : "YYYY-MM-DD BC");
    }

    /// <summary>Reads the server's ISO form; withTimeZone asks for a zone, and a text without one fails.</summary>
    public static PgSqlTimeStamp Parse(string value, bool withTimeZone)
    {
      PgSqlTimeStamp result = Parse(value);
      if (withTimeZone && result.IsFinite() && !result.hasTimeZone)
        throw new FormatException("The value has no time zone: " + value);
      if (withTimeZone)
        result.isTimeStampTZ = true;
      return result;
    }

    #endregion
  }
}
