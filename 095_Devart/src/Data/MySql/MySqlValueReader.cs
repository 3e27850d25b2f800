/*
 * Converts raw MySQL column bytes into .NET and provider values, choosing each conversion from the
 * column's MySqlFieldType, fixed per instance, and from the inherited TargetType. GetInstance
 * hands out one shared reader per combination of column type, code page, signedness and global
 * options, kept in a static Hashtable. Typed getters dispatch on the column type or the target
 * DbType: they read binary protocol layouts through ByteReader, parse text through the base
 * ParseInt32/ParseInt64 helpers or parseTime, or fall back to the ValueConverter base. GetValue is
 * the general entry point; it wraps each column kind in its own provider type and treats an offset
 * of -1 as SQL NULL.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using Devart.Common;
using Devart.Data.MySql.Devart.Data.MySql98838;

namespace Devart.Data.MySql
{
  #region MySqlValueReader

  internal partial class MySqlValueReader : ValueConverter
  {
    /// <summary>
    /// Column type set when the reader is built; most getters branch on it before they look at
    /// TargetType, so one reader never serves two column types.
    /// </summary>
    private readonly MySqlFieldType _dataType;

    /// <summary>
    /// A TimeSpan or DateTime tick is 100 ns, so one microsecond is 10 ticks; the larger units
    /// below are built from it so that parseTime's parts can be summed into a single tick count.
    /// </summary>
    private const long TicksPerMicrosecond = 10L;
    private const long TicksPerMillisecond = TicksPerMicrosecond * 1000L;  // 10,000
    private const long TicksPerSecond = TicksPerMillisecond * 1000L;       // 10,000,000
    private const long TicksPerMinute = TicksPerSecond * 60L;              // 600,000,000
    private const long TicksPerHour = TicksPerMinute * 60L;                // 36,000,000,000
    /// <summary>
    /// Digits of a full microsecond fraction; parseTime scales shorter fractions up to this width.
    /// </summary>
    private const int MicrosecondDigits = 6;

    /// <summary>
    /// True only when the target type is one CollationHelper reports as a union type and the global
    /// MySqlOptions.UnionTypes switch is on; GetUnsignedValue uses it to route unsigned and sbyte
    /// targets to the typed getters here.
    /// </summary>
    private bool IsUnion
    {
      get { return CollationHelper.IsUnionType(GetTargetType()) && MySqlOptions.UnionTypes; }
    }

    /// <summary>
    /// Returns a cached reader for the given type, signedness and encoding; the cache key is the
    /// hash of a string, so equal inputs share one instance.
    /// </summary>
    public static MySqlValueReader GetInstance(MySqlFieldType dataType, bool signed, Encoding stringEncoding)
    {
      int codePage = stringEncoding.CodePage;
      string strCodePage = codePage.ToString();
      // Concatenates type name, code page and signedness, so two encodings that share a code page
      // map to the same entry.
      string key = dataType.ToString() + strCodePage + signed;
      // Reference comparison with the static Encoding.UTF8 instance; any other UTF-8 Encoding
      // object gives false and so gets its own cache entry.
      bool PropUTF8AnsiString = (object)stringEncoding == (object)Encoding.UTF8 && dataType != MySqlFieldType.Binary && dataType != MySqlFieldType.VarBinary;

      // The global BinaryAsString option is part of the key, so flipping it later makes new
      // lookups miss and create fresh readers while old ones stay cached.
      int hash = (key + PropUTF8AnsiString + MySqlOptions.BinaryAsString).GetHashCode();

      // The first lookup takes no lock, so a reader that is already cached is returned without
      // locking.
      MySqlValueReader res = (MySqlValueReader)_UniConverters[hash];
      if (res == null)
      {
        lock (_UniConverters)
        {
          // Second lookup under the lock: two threads can both miss above, and without this check
          // both would call Add with the same key, which Hashtable rejects with an exception.
          res = (MySqlValueReader)_UniConverters[hash];
          if (res == null)
          {
            res = new MySqlValueReader(dataType, signed, stringEncoding);
            _UniConverters.Add(hash, res);
            return res;
          }
        }
      }

      return res;
    }

    /// <summary>
    /// Maps a column type to its natural DbType; any type not listed falls through to AnsiString.
    /// </summary>
    internal static DbType MapDbType(MySqlFieldType dataType)
    {
      switch (dataType)
      {
        case MySqlFieldType.Decimal:
        case MySqlFieldType.NewDecimal:
          return DbType.Decimal;
        case MySqlFieldType.String:
        case MySqlFieldType.VarString:
        case MySqlFieldType.Json:
          return DbType.AnsiString;

        case MySqlFieldType.Text:
          return DbType.AnsiString;
        case MySqlFieldType.Set:
          return DbType.String;

        // Bit and Boolean columns map to Binary, so integer reads of them go through the
        // byte-accumulating branch of GetInt64.
        case MySqlFieldType.Bit:
        case MySqlFieldType.TinyBlob:
        case MySqlFieldType.MediumBlob:
        case MySqlFieldType.LongBlob:
        case MySqlFieldType.Blob:
        case MySqlFieldType.Geometry:
        case MySqlFieldType.Boolean:
          return DbType.Binary;

        case MySqlFieldType.VarBinary:
        case MySqlFieldType.Binary:
          // Depends on the global option at the time of the call, not at the time a reader was
          // created.
          return MySqlOptions.BinaryAsString ? DbType.AnsiString : DbType.Binary;
        case MySqlFieldType.Guid:
          return DbType.Guid;

        case MySqlFieldType.Null:
          return DbType.String;
        case MySqlFieldType.Tiny:
        case MySqlFieldType.TinyBoolean:
          return DbType.SByte;
        case MySqlFieldType.UTiny:
          return DbType.Byte;
        case MySqlFieldType.Short:
          return DbType.Int16;
        case MySqlFieldType.UShort:
          return DbType.UInt16;
        // UInt24 fits in 24 bits and so maps to the signed Int32 rather than UInt32.
        case MySqlFieldType.Int24:
        case MySqlFieldType.Long:
        case MySqlFieldType.UInt24:
          return DbType.Int32;
        case MySqlFieldType.ULong:
          return DbType.UInt32;
        case MySqlFieldType.LongLong:
          return DbType.Int64;
        case MySqlFieldType.ULongLong:
          return DbType.UInt64;
        case MySqlFieldType.Float:
          return DbType.Single;
        case MySqlFieldType.Double:
          return DbType.Double;
        case MySqlFieldType.TimeStamp:
        case MySqlFieldType.PreparedTimeStamp:
          return DbType.DateTime;
        case MySqlFieldType.Date:
        case MySqlFieldType.PreparedDate:
          return DbType.Date;
        case MySqlFieldType.Time:
        case MySqlFieldType.PreparedTime:
          return DbType.Time;
        case MySqlFieldType.DateTime:
        case MySqlFieldType.PreparedDateTime:
          return DbType.DateTime;
        // A year column is read as a 16-bit integer, not as a date.
        case MySqlFieldType.Year:
          return DbType.Int16;
        case MySqlFieldType.NewDate:
          return DbType.Date;
        case MySqlFieldType.Enum:
          return DbType.Int32;
      }

      return DbType.AnsiString;
    }

    // Converters

    public MySqlString ReadMySqlString(byte[] buffer, int offset, int length)
    {
      // Decodes through this class's GetString, so Geometry values lose their first four bytes
      // here as well.
      return new MySqlString(GetString(buffer, offset, length));
    }

    public MySqlBlob ReadMySqlBlob(byte[] buffer, int offset, int length)
    {
      return new MySqlBlob(base.GetBytes(buffer, offset, length));
    }

    /// <summary>
    /// Turns a column into a bool according to its column type: numerics compare with zero, binary
    /// uses its first byte, date, time, floating, JSON and geometry types throw, and every other
    /// type is treated as text.
    /// </summary>
    public override bool GetBoolean(byte[] buffer, int offset, int length)
    {
      switch (_dataType)
      {
        case MySqlFieldType.Decimal:
        case MySqlFieldType.NewDecimal:
        case MySqlFieldType.ULongLong:
          // Decimal and unsigned 64-bit values go through GetDecimal so that values past
          // long.MaxValue still compare correctly with zero.
          return GetDecimal(buffer, offset, length) != decimal.Zero;

        case MySqlFieldType.Tiny:
        case MySqlFieldType.TinyBoolean:
        case MySqlFieldType.Short:
        case MySqlFieldType.Year:
          return GetInt16(buffer, offset, length) != 0;
        case MySqlFieldType.Int24:
        case MySqlFieldType.Long:
        case MySqlFieldType.UShort:
          return GetInt32(buffer, offset, length) != 0;
        case MySqlFieldType.UTiny:
          // UTiny uses an unsigned byte read, so a stored 255 is seen as non-zero rather than as a
          // negative value.
          return GetUInt8(buffer, offset, length) != 0;

        case MySqlFieldType.UInt24:
        case MySqlFieldType.ULong:
        case MySqlFieldType.LongLong:
        case MySqlFieldType.Bit:
        case MySqlFieldType.Boolean:
          return GetInt64(buffer, offset, length) != 0;

        case MySqlFieldType.Binary:
        case MySqlFieldType.VarBinary:
          // Only the first byte of a binary value decides the result; an empty value gives
          // false.
          return length > 0 && ConvertToByteArray(buffer, offset, length)[0] != 0;

        case MySqlFieldType.Float:
        case MySqlFieldType.Double:
        case MySqlFieldType.TimeStamp:
        case MySqlFieldType.Date:
        case MySqlFieldType.Time:
        case MySqlFieldType.DateTime:
        case MySqlFieldType.NewDate:
        case MySqlFieldType.Json:
        case MySqlFieldType.Geometry:
        case MySqlFieldType.PreparedTimeStamp:
        case MySqlFieldType.PreparedDate:
        case MySqlFieldType.PreparedTime:
        case MySqlFieldType.PreparedDateTime:
          throw new ArgumentException(ErrorMessages.GetString("CannotConvert"));

        default:
          // Text is normalized through SqlStringHelper.Normalize before matching, so only the
          // exact tokens below are accepted; an empty string is false, and any other text, such as
          // "2", throws ArgumentException.
          string data = SqlStringHelper.Normalize(GetString(buffer, offset, length));
          switch (data)
          {
            case "1":
            case "t":
            case "y":
            case "yes":
            case "true":
              return true;

            case "":
            case "0":
            case "f":
            case "n":
            case "no":
            case "false":
              return false;
          }
          
          throw new ArgumentException(ErrorMessages.GetString("CannotConvert"));
      }
    }

    /// <summary>
    /// Builds a DateTime from three layouts: a fixed 36-byte prepared structure, TIME values set on
    /// the first day of year 1, or a text or binary date chosen by TargetType.
    /// </summary>
    public override DateTime GetDateTime(byte[] buffer, int offset, int length)
    {
      if (_dataType == MySqlFieldType.PreparedDate || _dataType == MySqlFieldType.PreparedDateTime || _dataType == MySqlFieldType.PreparedTimeStamp)
      {
        // The 36-byte structure holds seven 32-bit fields at offsets 0, 4 … 24, read as year,
        // month, day, hour, minute, second and millisecond; any other length throws.
        if (length == 36)
          return new DateTime((int)ByteReader.ReadUInt32(buffer, offset), (int)ByteReader.ReadUInt32(buffer, offset + 4), (int)ByteReader.ReadUInt32(buffer, offset + 8), (int)ByteReader.ReadUInt32(buffer, offset + 12), (int)ByteReader.ReadUInt32(buffer, offset + 16), (int)ByteReader.ReadUInt32(buffer, offset + 20), (int)ByteReader.ReadUInt32(buffer, offset + 24));
        throw new InvalidOperationException(string.Format(ErrorMessages.GetString("ConvertFailed"), GetDataTypeName(), typeof(DateTime)));
      }

      if (_dataType == MySqlFieldType.Time || _dataType == MySqlFieldType.PreparedTime)
      {
        TimeSpan res = GetTimeSpan(buffer, offset, length);
        // Days in the TimeSpan are dropped and only the time of day is kept, so a span of 1 day
        // 02:00 becomes 02:00 on the first day of year 1.
        return new DateTime(1, 1, 1, res.Hours, res.Minutes, res.Seconds, res.Milliseconds);
      }

      switch (TargetType)
      {
        case DbType.AnsiString:
        case DbType.AnsiStringFixedLength:
          // Text dates go through ParseDateTimeValue, and MySqlDateTime.ToDateTimeOrMin makes the
          // result a CLR DateTime.
          return MySqlDateTime.ToDateTimeOrMin(ParseDateTimeValue(buffer, offset, length));

        case DbType.Date:
        case DbType.DateTime:
          // Binary date lengths: 4 bytes hold a 16-bit year plus month and day bytes, 7 add hour,
          // minute and second, and 11 add a 32-bit microsecond count.
          switch (length)
          {
            case 4:
              return new DateTime((int)ByteReader.ReadInt16(buffer, offset), (int)buffer[offset + 2], (int)buffer[offset + 3]);
            case 7:
              return new DateTime((int)ByteReader.ReadInt16(buffer, offset), (int)buffer[offset + 2], (int)buffer[offset + 3], (int)buffer[offset + 4], (int)buffer[offset + 5], (int)buffer[offset + 6]);
            case 11:
              // The DateTime constructor takes milliseconds, so microseconds are divided by 1000
              // and the remainder is lost: 123456 µs gives 123 ms.
              return new DateTime((int)ByteReader.ReadInt16(buffer, offset), (int)buffer[offset + 2], (int)buffer[offset + 3], (int)buffer[offset + 4], (int)buffer[offset + 5], (int)buffer[offset + 6], ByteReader.ReadInt32(buffer, offset + 7) / 1000);
            case 0:
              // A zero-length binary value gives DateTime.MinValue rather than an error.
              return DateTime.MinValue;
            default:
              throw new InvalidOperationException(string.Format(ErrorMessages.GetString("ConvertFailed"), GetDataTypeName(), typeof(DateTime)));
          }

        default:
          return base.GetDateTime(buffer, offset, length);
      }
    }

    /// <summary>
    /// Parses a textual date or datetime from raw bytes; the format is told apart by the delimiter
    /// test below and then by the total length alone.
    /// </summary>
    public MySqlDateTime ParseDateTimeValue(byte[] buffer, int offset, int length)
    {
      int year = 0;
      // A byte value of 45 right after four year digits selects the delimited form: fixed-width
      // year, month and day with one separator byte after each, then an optional time part.
      if (length > 5 && buffer[offset + 4] == 45)
      {
        int hour = 0;
        int minute = 0;
        int second = 0;
        int microsecond = 0;
        bool negative = false;
        // The delimited date part needs at least ten bytes; shorter input would make the
        // fixed-width reads run past the value.
        if (length < 10)
          throw new FormatException("IncorrectFormat");
        year = ParseInt32(buffer, offset, 4);
        // Skips four year digits plus one separator; the month and day steps of three below skip
        // two digits plus a separator each.
        offset += 5;

        int month = ParseInt32(buffer, offset, 2);
        offset += 3;

        int day = ParseInt32(buffer, offset, 2);
        offset += 3;

        // After three fields the cursor sits eleven bytes into the value, so everything past byte
        // eleven is handed to parseTime; the sign that parseTime reports is ignored here.
        if (length > 11)
          parseTime(buffer, offset, length - 11, out hour, out minute, out second, out microsecond, out negative);

        return new MySqlDateTime(year, month, day, hour, minute, second, microsecond);
      }

      // Without the delimiter at byte four the length picks the layout: 19 and 26 use fixed
      // separator positions, 14 and 8 are compact four-digit-year forms, and 12, 10, 6, 4 and 2
      // are compact two-digit-year forms.
      switch (length)
      {
        case 19:
          return new MySqlDateTime(
            ParseInt32(buffer, offset, 4),           // year
            ParseInt32(buffer, offset + 5, 2),       // month
            ParseInt32(buffer, offset + 8, 2),       // day
            ParseInt32(buffer, offset + 11, 2),      // hour
            ParseInt32(buffer, offset + 14, 2),      // minute
            ParseInt32(buffer, offset + 17, 2));     // second
        case 14:
          return new MySqlDateTime(
            ParseInt32(buffer, offset, 4),           // year
            ParseInt32(buffer, offset + 4, 2),       // month
            ParseInt32(buffer, offset + 6, 2),       // day
            ParseInt32(buffer, offset + 8, 2),       // hour
            ParseInt32(buffer, offset + 10, 2),      // minute
            ParseInt32(buffer, offset + 12, 2));     // second
        case 12:
          // Two-digit years pivot at 70: 69 becomes 2069 and 70 becomes 1970.
          year = ParseInt32(buffer, offset, 2);
          return new MySqlDateTime(
            year >= 70 ? 1900 + year : 2000 + year, // year
            ParseInt32(buffer, offset + 2, 2),       // month
            ParseInt32(buffer, offset + 4, 2),       // day
            ParseInt32(buffer, offset + 6, 2),       // hour
            ParseInt32(buffer, offset + 8, 2),       // minute
            ParseInt32(buffer, offset + 10, 2));     // second
        case 10:
          // Ten bytes hold year, month, day, hour and minute; the seconds are set to zero.
          year = ParseInt32(buffer, offset, 2);
          return new MySqlDateTime(
            year >= 70 ? 1900 + year : 2000 + year, // year
            ParseInt32(buffer, offset + 2, 2),       // month
            ParseInt32(buffer, offset + 4, 2),       // day
            ParseInt32(buffer, offset + 6, 2),       // hour
            ParseInt32(buffer, offset + 8, 2),       // minute
            0);                                      // second
        case 8:
          return new MySqlDateTime(
            ParseInt32(buffer, offset, 4),           // year
            ParseInt32(buffer, offset + 4, 2),       // month
            ParseInt32(buffer, offset + 6, 2));      // day
        case 6:
          year = ParseInt32(buffer, offset, 2);
          return new MySqlDateTime(
            year >= 70 ? 1900 + year : 2000 + year, // year
            ParseInt32(buffer, offset + 2, 2),       // month
            ParseInt32(buffer, offset + 4, 2));      // day
        case 4:
          // Four bytes hold year and month; the day defaults to 1.
          year = ParseInt32(buffer, offset, 2);
          return new MySqlDateTime(
            year >= 70 ? 1900 + year : 2000 + year, // year
            ParseInt32(buffer, offset + 2, 2),       // month
            1);                                    // day
        case 2:
          year = ParseInt32(buffer, offset, 2);
          return new MySqlDateTime(
            year >= 70 ? 1900 + year : 2000 + year, // year
            1,                                     // month
            1);                                    // day
        // Odd lengths match no layout and break out to the FormatException at the end.
        case 3:
        case 5:
        case 7:
        case 9:
        case 11:
        case 13:
          break;
        
        default:
          // Twenty-six bytes are the 19-byte layout plus a separator and six microsecond digits
          // starting at byte 20.
          if (length == 26)
          {
            return new MySqlDateTime(
              ParseInt32(buffer, offset, 4),           // year
              ParseInt32(buffer, offset + 5, 2),       // month
              ParseInt32(buffer, offset + 8, 2),       // day
              ParseInt32(buffer, offset + 11, 2),      // hour
              ParseInt32(buffer, offset + 14, 2),      // minute
              ParseInt32(buffer, offset + 17, 2),      // second
              ParseInt32(buffer, offset + 20, 6));     // microsecond
          }
          
          break;
      }

      throw new FormatException("IncorrectFormat");
    }

    /// <summary>
    /// Builds a TimeSpan from the 36-byte prepared structure, from the binary TIME layout when
    /// TargetType is Time, or otherwise by parsing text with parseTime.
    /// </summary>
    public override TimeSpan GetTimeSpan(byte[] buffer, int offset, int length)
    {
      bool negative = false;
      if (_dataType == MySqlFieldType.PreparedTime)
      {
        // Only the 32-bit fields at offsets 8, 12, 16 and 20 are used, as days, hours, minutes and
        // seconds; the rest of the structure is not read, and any length other than 36 throws.
        if (length == 36)
          return new TimeSpan(ByteReader.ReadInt32(buffer, offset + 8), ByteReader.ReadInt32(buffer, offset + 12), ByteReader.ReadInt32(buffer, offset + 16), ByteReader.ReadInt32(buffer, offset + 20));
        else
          throw new InvalidOperationException(string.Format(ErrorMessages.GetString("ConvertFailed"), GetDataTypeName(), typeof(DateTime)));
      }
      
      // Binary TIME layout: a sign byte at 0 that is not read here, then a 4-byte day count and
      // one byte each for hour, minute and second; the 12-byte form adds 4 more bytes at offset 8.
      // That last value is a microsecond count, added to the span as ticks.
      if (TargetType == DbType.Time)
      {
        switch (length)
        {
          case 8:
            return new TimeSpan(ByteReader.ReadInt32(buffer, offset + 1), (int)buffer[offset + 5], (int)buffer[offset + 6], (int)buffer[offset + 7]);
          case 12:
            // The microsecond count is multiplied by 10 to give ticks: 500000 µs becomes 5,000,000
            // ticks, that is half a second.
            return new TimeSpan(ByteReader.ReadInt32(buffer, offset + 1), (int)buffer[offset + 5], (int)buffer[offset + 6], (int)buffer[offset + 7]) + new TimeSpan(ByteReader.ReadInt32(buffer, offset + 8) * TicksPerMicrosecond);
          default:
            throw new InvalidOperationException(string.Format(ErrorMessages.GetString("ConvertFailed"), GetDataTypeName(), typeof(DateTime)));
        }
      }
      
      int hours, minutes, seconds, microseconds;
      parseTime(buffer, offset, length, out hours, out minutes, out seconds, out microseconds, out negative);
      // Hours from parseTime already include any day count, so with the text -1 02:03:04.5 this
      // sums 26 h, 3 min, 4 s and 500000 µs before the result is negated.
      long ticks = ((long)hours) * TicksPerHour +
                   ((long)minutes) * TicksPerMinute +
                   ((long)seconds) * TicksPerSecond +
                   ((long)microseconds) * TicksPerMicrosecond;
      TimeSpan res = new TimeSpan(ticks);
      return negative ? res.Negate() : res;
    }

    /// <summary>
    /// When the target is Binary, the value is built by the big-endian byte loop in GetInt64 and
    /// then truncated to 16 bits.
    /// </summary>
    public override short GetInt16(byte[] buffer, int offset, int length)
    {
      if (TargetType == DbType.Binary)
        return (short)GetInt64(buffer, offset, length);

      return base.GetInt16(buffer, offset, length);
    }

    /// <summary>
    /// When the target is Binary, the 64-bit value from GetInt64 is narrowed to 32 bits, so bytes
    /// 01 00 00 give 65536.
    /// </summary>
    public override int GetInt32(byte[] buffer, int offset, int length)
    {
      if (TargetType == DbType.Binary)
        return (int)GetInt64(buffer, offset, length);

      return base.GetInt32(buffer, offset, length);
    }

    /// <summary>
    /// Reads a long from a value whose wire form is given by TargetType: text forms are parsed,
    /// fixed-width numerics are read with ByteReader, and floating values are truncated toward
    /// zero.
    /// </summary>
    public override long GetInt64(byte[] buffer, int offset, int length)
    {
      switch (TargetType)
      {
        case DbType.AnsiString:
          return ParseInt64(buffer, offset, length);
        case DbType.String:
          // Unicode targets are decoded as UTF-16 first, while the ANSI forms above parse the
          // bytes directly.
          return Int64.Parse(GetString(buffer, offset, length, Encoding.Unicode));
        case DbType.AnsiStringFixedLength:
          return ParseInt64(buffer, offset, length);
        case DbType.StringFixedLength:
          return Int64.Parse(GetStringFixedLength(buffer, offset, length, Encoding.Unicode));
        case DbType.Byte:
          return buffer[offset];
        case DbType.SByte:
          return (sbyte)buffer[offset];
        case DbType.Int16:
          return ByteReader.ReadInt16(buffer, offset);
        case DbType.UInt16:
          return ByteReader.ReadUInt16(buffer, offset);
        case DbType.Int32:
          return ByteReader.ReadInt32(buffer, offset);
        case DbType.UInt32:
          return ByteReader.ReadUInt32(buffer, offset);
        case DbType.Int64:
          return ByteReader.ReadInt64(buffer, offset);
        case DbType.Binary:
          // Accumulates up to the first eight bytes big-endian, so bytes 01 02 give 258; bytes
          // past the eighth are ignored and an empty value gives 0.
          long res = 0;
          for (int i = 0; i < 8 && i < length; i++)
            res = res * 256 + buffer[offset + i];
          return res;
        case DbType.UInt64:
          // An unsigned value above long.MaxValue is cast to long and so comes out negative.
          return (long)ByteReader.ReadUInt64(buffer, offset);
        case DbType.Single:
          return (long)ByteReader.ReadSingle(buffer, offset);
        case DbType.Double:
          return (long)ByteReader.ReadDouble(buffer, offset);
        default:
          throw new InvalidOperationException(string.Format(ErrorMessages.GetString("ConvertFailed"), GetDataTypeName(), typeof(long)));
      }
    }
    
    /// <summary>
    /// Reads four bytes and keeps the low 24 bits, so the buffer must have four readable bytes at
    /// offset even though the value uses three.
    /// </summary>
    public static int ReadUInt24(byte[] v, int offset)
    {
      return ByteReader.ReadInt32(v, offset) & 0xffffff;
    }

    /// <summary>
    /// Produces a MySqlDecimal: text, binary and decimal targets are parsed as invariant-culture
    /// text, and numeric targets are widened first.
    /// </summary>
    public virtual MySqlDecimal GetNumeric(byte[] buffer, int offset, int length)
    {
      switch (TargetType)
      {
        case DbType.AnsiString:
        case DbType.Binary:
        case DbType.Decimal:
        case DbType.String:
          return MySqlDecimal.ParseInvariant(ConvertToString(buffer, offset, length));
        case DbType.AnsiStringFixedLength:
        case DbType.StringFixedLength:
          return MySqlDecimal.ParseInvariant(ConvertToStringFixedLength(buffer, offset, length));
        case DbType.Byte:
          return MySqlDecimal.FromInt32((int)ConvertToByte(buffer, offset, length));
        case DbType.SByte:
          return MySqlDecimal.FromInt32((int)(sbyte)ConvertToByte(buffer, offset, length));
        case DbType.Int16:
          return MySqlDecimal.FromInt32((int)ConvertToInt16(buffer, offset, length));
        case DbType.UInt16:
          return MySqlDecimal.FromInt32((int)ConvertToUInt16(buffer, offset, length));
        case DbType.Int32:
          return MySqlDecimal.FromInt32(ConvertToInt32(buffer, offset, length));
        case DbType.UInt32:
          // UInt32 is widened through Int64 so that values above int.MaxValue keep their
          // magnitude.
          return MySqlDecimal.FromInt64((long)ConvertToUInt32(buffer, offset, length));
        case DbType.Int64:
          return MySqlDecimal.FromInt64(ConvertToInt64(buffer, offset, length));
        case DbType.UInt64:
          // UInt64 goes through System.Decimal because it can exceed the Int64 range.
          return MySqlDecimal.FromDecimal((decimal)ConvertToUInt64(buffer, offset, length));
        case DbType.Single:
          return MySqlDecimal.FromDouble((double)ConvertToSingle(buffer, offset, length));
        case DbType.Double:
          return MySqlDecimal.FromDouble(ConvertToDouble(buffer, offset, length));
        default:
          throw new InvalidOperationException(string.Format(ErrorMessages.GetString("ConvertFailed"), GetDataTypeName(), typeof(decimal)));
      }
    }

    /// <summary>
    /// Raw binary columns keep their bytes together with the reader's encoding; every other column
    /// type is first decoded to text.
    /// </summary>
    public MySqlBinary GetBinary(byte[] buffer, int offset, int length)
    {
      if (_dataType == MySqlFieldType.Binary || _dataType == MySqlFieldType.VarBinary)
        return new MySqlBinary(buffer, offset, length, _stringEncoding);
      return new MySqlBinary(GetString(buffer, offset, length));
    }

    public MySqlGuid GetGuidValue(byte[] buffer, int offset, int length)
    {
      // Exactly 16 bytes in a Guid or Binary column are taken as the raw Guid bytes; any other
      // length or type is parsed from its text form.
      if ((_dataType == MySqlFieldType.Guid && length == 16) || (_dataType == MySqlFieldType.Binary && length == 16))
        return new MySqlGuid(buffer, offset, length);

      return new MySqlGuid(GetString(buffer, offset, length));
    }

    /// <summary>
    /// Explicit cases give provider wrapper types; all other types are resolved by CollationHelper
    /// from the MySQL type, an unsigned flag true for the five unsigned field types, length 1 for
    /// the two boolean types and -1 otherwise, and a flag for TinyBoolean.
    /// </summary>
    public Type GetClrType()
    {
      switch (_dataType)
      {
        case MySqlFieldType.Decimal:
        case MySqlFieldType.NewDecimal:
          return typeof (MySqlDecimal);
        case MySqlFieldType.Json:
          return typeof(MySqlString);

        case MySqlFieldType.Text:
          return typeof(MySqlString);

        case MySqlFieldType.Blob:
          return typeof(MySqlBlob);
        
        case MySqlFieldType.VarBinary:
        case MySqlFieldType.Binary:
          return typeof(MySqlBinary);
        
        case MySqlFieldType.Guid:
          return typeof(MySqlGuid);
      }

      return CollationHelper.GetDataType(CollationHelper.ToMySqlType(_dataType), _dataType == MySqlFieldType.UInt24 || _dataType == MySqlFieldType.ULong || _dataType == MySqlFieldType.ULongLong || _dataType == MySqlFieldType.UShort || _dataType == MySqlFieldType.UTiny, (_dataType == MySqlFieldType.Boolean || _dataType == MySqlFieldType.TinyBoolean) ? 1 : -1, _dataType == MySqlFieldType.TinyBoolean);
    }

    /// <summary>
    /// General value read: an offset of -1 means SQL NULL and yields the Null value of the matching
    /// provider type, or DBNull.Value for types without a wrapper.
    /// </summary>
    public object GetValue(byte[] buffer, int offset, int length)
    {
      switch (_dataType)
      {
        case MySqlFieldType.Decimal:
        case MySqlFieldType.NewDecimal:
        case MySqlFieldType.ULongLong:
          // ULongLong is parsed from text into MySqlDecimal, like the decimal types, which leaves
          // room for values above long.MaxValue.
          return offset == -1 ? MySqlDecimal.Null : MySqlDecimal.ParseInvariant(GetString(buffer, offset, length));
        case MySqlFieldType.Json:
        case MySqlFieldType.Text:
          return offset == -1 ? MySqlString.Null : new MySqlString(GetString(buffer, offset, length), _stringEncoding);

        case MySqlFieldType.TinyBlob:
        case MySqlFieldType.MediumBlob:
        case MySqlFieldType.LongBlob:
        case MySqlFieldType.Blob:
          // Blob bytes come from GetUnsignedValue and are cast to byte[], so the base conversion
          // must give an array for these types.
          return offset == -1 ? MySqlBlob.Null : new MySqlBlob((byte[])GetUnsignedValue(buffer, offset, length));

        case MySqlFieldType.VarBinary:
        case MySqlFieldType.Binary:
          return offset == -1 ? MySqlBinary.Null : new MySqlBinary(buffer, offset, length, _stringEncoding);
        
        case MySqlFieldType.Guid:
          return offset == -1 ? MySqlGuid.Null : GetGuidValue(buffer, offset, length);
        
        default:
          // All remaining types go through GetUnsignedValue, which can return an unsigned or sbyte
          // value when union types are enabled.
          return offset == -1 ? DBNull.Value : GetUnsignedValue(buffer, offset, length);
      }
    }

    public override byte[] GetBytes(byte[] buffer, int offset, int length)
    {
      // Values of four bytes or less are passed through unchanged.
      if (_dataType == MySqlFieldType.Geometry && length > 4)
      {
        // omit SRID
        offset += 4;
        length -= 4;
      }
      return base.GetBytes(buffer, offset, length);
    }

    /// <summary>
    /// The same four-byte Geometry skip as GetBytes, so text and byte reads of a Geometry value
    /// start at the same position.
    /// </summary>
    public override string GetString(byte[] buffer, int offset, int length)
    {
      if (_dataType == MySqlFieldType.Geometry && length > 4)
      {
        // omit SRID
        offset += 4;
        length -= 4;
      }
      return base.GetString(buffer, offset, length);
    }

    /// <summary>
    /// Reads a ushort from a value whose wire form is given by TargetType; wider numeric results
    /// are narrowed with a cast and text is parsed with ushort.Parse, which throws when the value
    /// is out of range.
    /// </summary>
    public ushort GetUInt16(byte[] buffer, int offset, int length)
    {
      switch (TargetType)
      {
        case DbType.AnsiString:
        case DbType.AnsiStringFixedLength:
          return (ushort)ParseUInt64(buffer, offset, length);
        case DbType.String:
          return ushort.Parse(ConvertToString(buffer, offset, length));
        case DbType.StringFixedLength:
          return ushort.Parse(ConvertToStringFixedLength(buffer, offset, length));
        case DbType.Byte:
          return ConvertToByte(buffer, offset, length);
        case DbType.SByte:
          return (ushort)(sbyte)ConvertToByte(buffer, offset, length);
        case DbType.Int16:
          return (ushort)ConvertToInt16(buffer, offset, length);
        case DbType.Int32:
          return (ushort)ConvertToInt32(buffer, offset, length);
        case DbType.Int64:
          return (ushort)ConvertToInt64(buffer, offset, length);
        case DbType.UInt16:
          return ConvertToUInt16(buffer, offset, length);
        case DbType.UInt32:
          return (ushort)ConvertToUInt32(buffer, offset, length);
        case DbType.UInt64:
          return (ushort)ConvertToUInt64(buffer, offset, length);
        case DbType.Single:
          return (ushort)ConvertToSingle(buffer, offset, length);
        case DbType.Double:
          return (ushort)ConvertToDouble(buffer, offset, length);
        case DbType.Binary:
          // Binary targets are read with ByteReader from the start of the converted array, not
          // with the big-endian loop used by GetInt64 and GetUInt64.
          return ByteReader.ReadUInt16(ConvertToByteArray(buffer, offset, length), 0);
        case DbType.Decimal:
          return (ushort)ConvertToDecimal(buffer, offset, length);
        default:
          throw new InvalidOperationException(string.Format(ErrorMessages.GetString("ConvertFailed"), GetDataTypeName(), typeof(ushort)));
      }
    }

    /// <summary>
    /// Same dispatch as GetUInt16, narrowed to uint; text is parsed with uint.Parse and binary
    /// values are read as 32 bits from the start of the byte array.
    /// </summary>
    public uint GetUInt32(byte[] buffer, int offset, int length)
    {
      switch (TargetType)
      {
        case DbType.AnsiString:
        case DbType.AnsiStringFixedLength:
          return (uint)ParseUInt64(buffer, offset, length);
        case DbType.String:
          return uint.Parse(ConvertToString(buffer, offset, length));
        case DbType.StringFixedLength:
          return uint.Parse(ConvertToStringFixedLength(buffer, offset, length));
        case DbType.Byte:
          return ConvertToByte(buffer, offset, length);
        case DbType.SByte:
          return (uint)(sbyte)ConvertToByte(buffer, offset, length);
        case DbType.Int16:
          return (uint)ConvertToInt16(buffer, offset, length);
        case DbType.UInt16:
          return ConvertToUInt16(buffer, offset, length);
        case DbType.Int32:
          return (uint)ConvertToInt32(buffer, offset, length);
        case DbType.Int64:
          return (uint)ConvertToInt64(buffer, offset, length);
        case DbType.UInt32:
          return ConvertToUInt32(buffer, offset, length);
        case DbType.UInt64:
          return (uint)ConvertToUInt64(buffer, offset, length);
        case DbType.Single:
          return (uint)ConvertToSingle(buffer, offset, length);
        case DbType.Double:
          return (uint)ConvertToDouble(buffer, offset, length);
        case DbType.Binary:
          return ByteReader.ReadUInt32(ConvertToByteArray(buffer, offset, length), 0);
        case DbType.Decimal:
          return (uint)ConvertToDecimal(buffer, offset, length);
        default:
          throw new InvalidOperationException(string.Format(ErrorMessages.GetString("ConvertFailed"), GetDataTypeName(), typeof(uint)));
      }
    }

    /// <summary>
    /// Same dispatch as the smaller unsigned getters, but with no narrowing for the 64-bit sources.
    /// </summary>
    public ulong GetUInt64(byte[] buffer, int offset, int length)
    {
      switch (TargetType)
      {
        case DbType.AnsiString:
        case DbType.AnsiStringFixedLength:
          return ParseUInt64(buffer, offset, length);
        case DbType.String:
          return ulong.Parse(ConvertToString(buffer, offset, length));
        case DbType.StringFixedLength:
          return ulong.Parse(ConvertToStringFixedLength(buffer, offset, length));
        case DbType.Byte:
          return ConvertToByte(buffer, offset, length);
        case DbType.SByte:
          return (ulong)(sbyte)ConvertToByte(buffer, offset, length);
        case DbType.Int16:
          return (ulong)ConvertToInt16(buffer, offset, length);
        case DbType.UInt16:
          return ConvertToUInt16(buffer, offset, length);
        case DbType.Int32:
          return (ulong)ConvertToInt32(buffer, offset, length);
        case DbType.UInt32:
          return ConvertToUInt32(buffer, offset, length);
        case DbType.Int64:
          return (ulong)ConvertToInt64(buffer, offset, length);
        case DbType.UInt64:
          return ConvertToUInt64(buffer, offset, length);
        case DbType.Single:
          return (ulong)ConvertToSingle(buffer, offset, length);
        case DbType.Double:
          return (ulong)ConvertToDouble(buffer, offset, length);
        case DbType.Binary:
          // The same big-endian accumulation over at most eight bytes as GetInt64, kept unsigned
          // so that a high first byte does not turn the result negative.
          ulong res = 0;
          for (int i = 0; i < 8 && i < length; i++)
            res = res * 256 + buffer[offset + i];
          return res;
        case DbType.Decimal:
          return (ulong)ConvertToDecimal(buffer, offset, length);
        default:
          throw new InvalidOperationException(string.Format(ErrorMessages.GetString("ConvertFailed"), GetDataTypeName(), typeof(ulong)));
      }
    }

    /// <summary>
    /// Text targets are parsed with sbyte.Parse; every fixed-width or binary target is turned into
    /// a byte array and its byte form is reinterpreted as signed, so 255 gives -1.
    /// </summary>
    public sbyte GetSByte(byte[] buffer, int offset, int length)
    {
      switch (TargetType)
      {
        case DbType.AnsiString:
        case DbType.String:
          return sbyte.Parse(ConvertToString(buffer, offset, length));
        case DbType.AnsiStringFixedLength:
        case DbType.StringFixedLength:
          return sbyte.Parse(ConvertToStringFixedLength(buffer, offset, length));

        case DbType.Binary:
        case DbType.Byte:
        case DbType.Int16:
        case DbType.Int32:
        case DbType.Int64:
        case DbType.SByte:
        case DbType.UInt16:
        case DbType.UInt32:
        case DbType.UInt64:
          byte[] data = ConvertToByteArray(buffer, offset, length);
          return (sbyte)ConvertToByte(data, 0, data.Length);
        case DbType.Single:
          return (sbyte)ConvertToSingle(buffer, offset, length);
        case DbType.Double:
          return (sbyte)ConvertToDouble(buffer, offset, length);
        default:
          throw new InvalidOperationException(string.Format(ErrorMessages.GetString("ConvertFailed"), GetDataTypeName(), typeof(sbyte)));
      }
    }

    /// <summary>
    /// With union types enabled, UInt16, UInt32, UInt64 and SByte values of TargetVarType are built
    /// by this class's getters so they keep their exact CLR types; everything else goes to the
    /// base.
    /// </summary>
    public override object GetUnsignedValue(byte[] buffer, int offset, int length)
    {
      if (IsUnion)
      {
        switch (TargetVarType)
        {
          case DbType.UInt16: return GetUInt16(buffer, offset, length);
          case DbType.UInt32: return GetUInt32(buffer, offset, length);
          case DbType.UInt64: return GetUInt64(buffer, offset, length);
          case DbType.SByte:  return GetSByte(buffer, offset, length);
        }
      }
      
      return base.GetUnsignedValue(buffer, offset, length);
    }

    protected override Guid GetGuid(byte[] buffer, int offset, int length)
    {
      // The Guid(byte[]) constructor needs exactly 16 bytes, which the length check here ensures
      // before the copy.
      if ((_dataType == MySqlFieldType.Guid && length == 16) || (_dataType == MySqlFieldType.Binary && length == 16))
      {
        byte[] dataArray = new byte[16];
        Array.Copy(buffer, offset, dataArray, 0, length);
        return new Guid(dataArray);
      }
      
      return base.GetGuid(buffer, offset, length);
    }

    /// <summary>
    /// Scans a [-][days ]h:m:s[.fraction] text in a single pass, with one running number that each
    /// separator assigns and resets: the first colon sets hours, later colons set minutes, a space
    /// sets days, and a dot sets seconds.
    /// </summary>
    private static void parseTime(byte[] buffer, int offset, int length, out int hours, out int minutes, out int seconds, out int microseconds, out bool negative)
    {
      int days = 0;
      byte c;
      int value = 0;
      bool hh = true;
      bool fraction = false;
      int fractionDigits = 0;

      hours = minutes = seconds = microseconds = 0;
      negative = false;

      for (int i = 0; i < length; i++)
      {
        // A plus sign is skipped and a minus anywhere marks the value as negative; any other byte
        // that is not a digit throws FormatException.
        c = buffer[offset + i];
        if (c >= '0' && c <= '9')
          value = value * 10 + (c - '0');
        else if (c == '.')
        {
          seconds = value;
          fraction = true;
          value = 0;
          // Remembers how many bytes follow the dot, so the fraction can be scaled to microseconds
          // once the scan ends.
          fractionDigits = length - i - 1;
        }
        else if (c == ' ')
        {
          days = value;
          value = 0;
        }
        else if (c == ':')
        {
          if (hh)
            hours = value;
          else
            minutes = value;
          value = 0;
          hh = false;
        }
        else if (c == '+')
          continue;
        else if (c == '-')
        {
          negative = true;
          continue;
        }
        else
          throw new FormatException("IncorrectFormat");
      }

      // Scales the fraction up to six digits: a single digit 5 gives 5 × 10^5 = 500000 µs; without
      // a dot, the last number is the seconds.
      if (fraction)
        microseconds = value * (int)Math.Pow(10, MicrosecondDigits - fractionDigits);
      else
        seconds = value;

      // Days are folded into hours, so 1 02:00:00 comes out as 26 hours.
      hours = hours + days * 24;
    }

    /// <summary>
    /// Cache shared by every caller of GetInstance, keyed by the int hash of the cache key; entries
    /// are added only while holding a lock on this table and are never removed here.
    /// </summary>
    private static Hashtable _UniConverters = new Hashtable();
  }

  #endregion
}
