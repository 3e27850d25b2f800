/*
 * Converts values between .NET or Oracle value objects and the byte layouts used on the wire for
 * text, numbers, binary floats, dates, timestamps, intervals, LOB locators and ref locators, and
 * serializes XML and typed object values inside a length-prefixed envelope. SerializeValue and
 * DeserializeValue switch on a numeric type code and hand the byte work to OracleBinaryConverter's
 * Read/Write helpers. They take string encodings and the local-time-zone capability from the
 * session's WireStream. OracleCollectionSerializer frames raw bytes with two marker bytes and a
 * self-counting length, and OracleXmlSerializer and OracleTypedValueSerializer build on that
 * framing. OracleXmlValue converts between text and stored XML bytes by running PL/SQL blocks on
 * its session, and OracleRecordWrapper forwards named attribute access to an inner record,
 * converting values both ways.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Transactions;
using System.Security.Policy;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Stateless helpers that write into or read from caller-supplied buffers at a given offset, so
  /// callers must size the buffer beforehand, for timestamps via GetTimeStampLength.
  /// </summary>
  internal static class OracleBinaryConverter
  {

    #region Serialization
    /// <summary>
    /// Turns a value into the bytes for type code oracleType by first coercing it into the matching
    /// Oracle value type. Values already of that type are used as they are, strings and
    /// OracleIntervalText go through the type's Parse on OracleParameter.ValueToString, and
    /// anything else goes through Convert. The national flag only matters for the text and LOB
    /// codes. Any code without a case throws OracleException 3115, including 1, which
    /// DeserializeValue accepts.
    /// </summary>
    public static byte[] SerializeValue(object value, int oracleType, bool national, OracleSession session)
    {
      byte[] result = null;

      switch (oracleType)
      {
        case 96:
        case 9:
        case 286:
        case 287:
          {
            // The national flag picks the session's national encoding over its ordinary one;
            // DeserializeValue makes the same choice, so a round trip uses one encoding.
            System.Text.Encoding encoding;
            if (national)
              encoding = session.WireStream.GetNationalEncoding();
            else
              encoding = session.WireStream.GetEncoding();
            result = encoding.GetBytes((string)value);
            break;
          }
        case 95:
          {
            // The caller's array is returned as the result itself, not a copy.
            result = (byte[])value;
            break;
          }
        case 22:
        case 7:
        case 4:
        case 2:
          {
            OracleNumber number;
            // Numbers are normalized to OracleNumber before ToBytes; inputs that are neither
            // OracleNumber nor text go through Convert.ToDecimal, so a double outside decimal's
            // range throws OverflowException there.
            if (value is OracleNumber)
              number = (OracleNumber)value;
            else if (value is string || value is OracleIntervalText)
              number = OracleNumber.Parse(OracleParameter.ValueToString(value));
            else
              number = new OracleNumber(Convert.ToDecimal(value));
            result = number.ToBytes();
            break;
          }
        case 100: //Float
          {
            float floatValue;
            
            // OracleNumber uses its own ToSingle; other inputs use Convert.ToSingle, and
            // WriteBinaryFloat then lays out the 4 bytes.
            if(value is OracleNumber)
              floatValue = (float)OracleNumber.ToSingle((OracleNumber)value);
            else
              floatValue = Convert.ToSingle(value);

            result = new byte[4];
            OracleBinaryConverter.WriteBinaryFloat(result, 0, floatValue);
            break;
          }
        case 101: //Double
          {
            double doubleValue;

            if (value is OracleNumber)
              doubleValue = (double)OracleNumber.ToDouble((OracleNumber)value);
            else
              doubleValue = Convert.ToDouble(value);

            result = new byte[8];
            OracleBinaryConverter.WriteBinaryDouble(result, 0, doubleValue);
            break;
          }
        case 12: //DateTime
          {
            OracleDateValue date;
            // A timestamp input is turned into a DateTime first and then into an OracleDateValue.
            if (value is OracleDateValue)
              date = (OracleDateValue)value;
            else if (value is OracleTimeStampValue)
            {
              OracleTimeStampValue source = (OracleTimeStampValue)value;
              date = new OracleDateValue(source.ToDateTime());
            }
            else if (value is string || value is OracleIntervalText)
              date = OracleDateValue.Parse(OracleParameter.ValueToString(value));
            else
              date = new OracleDateValue(Convert.ToDateTime(value));
            result = date.ToBytes();
            break;
          }
        case 112:
        case 113:
        case 114:
        case 115:
        case 288:
          {
            // The locator bytes come from LoadLocator; for national LOBs each byte pair from index
            // 102 onward is swapped in place, the same swap DeserializeValue applies, so writing
            // undoes what reading did.
            result = ((OracleLobLocator)value).LoadLocator();
            if (national)
            {
              for (int i = 102; i < result.Length; i += 2)
              {
                byte swap = result[i];
                result[i] = result[i + 1];
                result[i + 1] = swap;
              }
            }
            break;
          }
        case 110:
          {
            result = ((RefDereferencer)value).GetRefLocator();
            break;
          }

        case 187: //TimeStamp
        case 188: //TimeStampTZ
        case 232: //TimeStampLTZ
          {
            OracleTimeStampValue timeStamp;
            if (value is OracleTimeStampValue)
              timeStamp = (OracleTimeStampValue)value;
            else
            {
              // Inputs that are not already timestamps need the OracleDbType matching the code so
              // Parse or the constructor builds the right kind; the default arm is never reached
              // because only 187, 188 and 232 enter this block.
              OracleDbType dbType;
              switch (oracleType)
              {
                case 187:
                  dbType = OracleDbType.TimeStamp;
                  break;
                case 188:
                  dbType = OracleDbType.TimeStampTZ;
                  break;
                case 232:
                  dbType = OracleDbType.TimeStampLTZ;
                  break;
                default:
                  dbType = OracleDbType.TimeStamp;
                  break;
              }
              if (value is OracleDateValue)
                timeStamp = new OracleTimeStampValue(((OracleDateValue)value).ToDateTime(), dbType);
              else if (value is string || value is OracleIntervalText)
                timeStamp = OracleTimeStampValue.Parse(OracleParameter.ValueToString(value), dbType);
              else
                timeStamp = new OracleTimeStampValue(Convert.ToDateTime(value), dbType);
            }
            // The buffer gets 13, 11 or 7 bytes from GetTimeStampLength before WriteTimeStamp
            // fills it; the wire stream's local-time-zone support decides whether a zoned value
            // keeps its local fields.
            result = new byte[OracleBinaryConverter.GetTimeStampLength(timeStamp, oracleType)];
            OracleBinaryConverter.WriteTimeStamp(result, 0, timeStamp, oracleType, session.WireStream.SupportsLocalTimeZone());
            break;
          }
        case 190: //IntervalDS
          {
            DecimalValue interval;
            if (value is DecimalValue)
              interval = (DecimalValue)value;
            else if (value is TimeSpan)
              interval = new DecimalValue((TimeSpan)value);
            else if (value is string || value is OracleIntervalText)
              interval = DecimalValue.Parse(OracleParameter.ValueToString(value));
            else
              interval = new DecimalValue(Convert.ToDouble(value));
            result = new byte[11];
            OracleBinaryConverter.WriteTimeSpan(result, 0, interval);
            break;
          }
        case 189: //IntervalYM
          {
            DateTimeValue yearMonth;
            if (value is DateTimeValue)
              yearMonth = (DateTimeValue)value;
            else if (value is string || value is OracleIntervalText)
              yearMonth = DateTimeValue.Parse(OracleParameter.ValueToString(value));
            else if (value.GetType() == typeof(double) || value.GetType() == typeof(float) ||
             value.GetType() == typeof(decimal) || value.GetType() == typeof(OracleNumber))
              yearMonth = new DateTimeValue(Convert.ToDouble(value));
            else
              yearMonth = new DateTimeValue(Convert.ToInt64(value));
            result = new byte[5];
            OracleBinaryConverter.WriteIntervalYM(result, 0, yearMonth);
            break;
          }
        default:
          throw new OracleException(3115, ResourceLookup.GetString("UnsupportedDataType"));
      }
      return result;
    }

    /// <summary>
    /// Reverses SerializeValue for the same codes, plus code 1, which decodes as text. Fixed-layout
    /// types are read from offset 0 of data, and any unknown code throws OracleException 3115.
    /// </summary>
    public static object DeserializeValue(byte[] data, int oracleType, bool national, OracleSession session)
    {
      switch (oracleType)
      {
        case 96:
        case 9:
        case 1:
        case 286:
        case 287:
          {
            System.Text.Encoding encoding;
            if (national)
              encoding = session.WireStream.GetNationalEncoding();
            else
              encoding = session.WireStream.GetEncoding();
            return encoding.GetString(data, 0, data.Length);
          }
        case 95:
          // The input array itself is returned, not a copy.
          return data;
        case 22:
        case 7:
        case 4:
        case 2:
          {
            return new OracleNumber(data, false);
          }
        case 100: //Float
          {
            return OracleBinaryConverter.ReadBinaryFloat(data, 0);
          }
        case 101: //Double
          {
            return OracleBinaryConverter.ReadBinaryDouble(data, 0);
          }
        case 12: //DateTime
          {
            return OracleDateValue.FromBytes(data, 0);
          }
        case 112:
        case 113:
        case 114:
        case 115:
        case 288:
          {
            // The swap changes the caller's data array in place, and that same array becomes the
            // locator's bytes.
            if (national)
            {
              for (int i = 102; i < data.Length; i += 2)
              {
                byte swap = data[i];
                data[i] = data[i + 1];
                data[i + 1] = swap;
              }
            }
            
            // The last argument is 2 for national LOBs and 1 otherwise.
            return new OracleLobLocator((ConnectionContext2)session, (short)oracleType, data, null, national ? 2 : 1);
          }
        case 110:
          {
            return new RefDereferencer(data, null, session);
          }

        case 187: // TimeStamp
          {
            // data.Length is passed as the length, so nanoseconds are read only when at least 11
            // bytes arrived.
            return OracleBinaryConverter.ReadTimeStamp(data, 0, data.Length, OracleDbType.TimeStamp);
          }
        case 188: // TimeStampTZ
          {
            return OracleBinaryConverter.ReadTimeStamp(data, 0, data.Length, OracleDbType.TimeStampTZ);
          }
        case 232: // TimeStampLTZ
          {
            return OracleBinaryConverter.ReadTimeStamp(data, 0, data.Length, OracleDbType.TimeStampLTZ);
          }
        case 190:  // IntervalDS
          {
            return OracleBinaryConverter.ReadTimeSpan(data, 0);
          }
        case 189:  // IntervalYM
          {
            return OracleBinaryConverter.ReadIntervalYM(data, 0);
          }
        default:
          throw new OracleException(3115, ResourceLookup.GetString("UnsupportedDataType"));
      }
    }

    /// <summary>
    /// Code 188 always takes 13 bytes: 7 date bytes, 4 nanosecond bytes and 2 zone bytes. Other
    /// codes take 11 bytes when the nanosecond part is nonzero and 7 otherwise, so 12:00:00.5 gives
    /// 11 and 12:00:00 gives 7.
    /// </summary>
    public static byte GetTimeStampLength(OracleTimeStampValue timeStamp, int oracleType)
    {
      if (oracleType == 188)
        return 13;
      
      if (timeStamp.GetNanosecond() != 0)
        return 11;
      else
        return 7;
    }

    /// <summary>
    /// Writes the 7 date-and-time bytes, then the 4 nanosecond bytes when GetTimeStampLength gives
    /// 11 or more, and for code 188 the 2 zone bytes as well. For code 232 the fields are first
    /// shifted by the negated offset; for 188 they are shifted the same way unless keepLocalTime is
    /// true.
    /// </summary>
    public static void WriteTimeStamp(byte[] buffer, int offset, OracleTimeStampValue timeStamp, int oracleType, bool keepLocalTime)
    {
      short year = (short)timeStamp.GetYear();
      byte month = (byte)timeStamp.GetMonth();
      byte day = (byte)timeStamp.GetDay();
      byte hour = (byte)timeStamp.GetHour();
      byte minute = (byte)timeStamp.GetMinute();
      byte second = (byte)timeStamp.GetSecond();
      int nanosecond = timeStamp.GetNanosecond();

      if (oracleType == 232)
      {
        TimeSpan localOffset = timeStamp.GetOffset();
        OracleTimeStampValue.AdjustTime(ref year, ref month, ref day, ref hour, ref minute, -localOffset, true);
      }
      else if (oracleType == 188)
      {
        TimeSpan zoneOffset = timeStamp.GetOffset();
        sbyte zoneHours = (sbyte)zoneOffset.Hours;
        sbyte zoneMinutes = (sbyte)zoneOffset.Minutes;

        // With keepLocalTime the fields stay as given, and when there is no region bit 0x40 is set
        // on the hour offset before biasing, so the zone byte carries the flag that ReadTimeStamp
        // masks out.
        if (!keepLocalTime)
          OracleTimeStampValue.AdjustTime(ref year, ref month, ref day, ref hour, ref minute, -zoneOffset, true);
        else
        {
          if (timeStamp.RegionId < 0)
            zoneHours = (sbyte)(zoneHours | 0x40);
        }

        // A region, when RegionId is zero or more, replaces the hour and minute offset, and
        // EncodeRegion's result is stored low byte first in the last two bytes. Otherwise the
        // offset is biased, so +05:30 stores 25 and 90.
        if (timeStamp.RegionId >= 0)
        {
          int region = OracleTimeStampValue.EncodeRegion(timeStamp.RegionId);
          buffer[offset + 11] = (byte)region;
          buffer[offset + 12] = (byte)(region >> 8);
        }
        else
        {
          buffer[offset + 11] = (byte)(zoneHours + 20);
          buffer[offset + 12] = (byte)(zoneMinutes + 60);
        }
      }

      // The year is split into century and year-of-century, each plus 100: 2024 gives 120 and 124,
      // and -4712 gives 53 and 88 because C# remainders keep the sign (-47 and -12). Time fields
      // are stored plus 1, so 13:05:09 becomes 14, 6 and 10; month and day are stored as is.
      buffer[offset] = (byte)(year / 100 % 100 + 100);
      buffer[offset + 1] = (byte)(year % 100 + 100);
      buffer[offset + 2] = month;
      buffer[offset + 3] = day;
      buffer[offset + 4] = (byte)(hour + 1);
      buffer[offset + 5] = (byte)(minute + 1);
      buffer[offset + 6] = (byte)(second + 1);
      
      if (OracleBinaryConverter.GetTimeStampLength(timeStamp, oracleType) >= 11)
      {
        // Nanoseconds are stored big-endian, so 500000000 (0x1DCD6500) becomes 1D CD 65 00.
        buffer[offset + 7] = (byte)(nanosecond >> 24);
        buffer[offset + 8] = (byte)(nanosecond >> 16);
        buffer[offset + 9] = (byte)(nanosecond >> 8);
        buffer[offset + 10] = (byte)nanosecond;
      }
    }

    /// <summary>
    /// Reverses WriteTimeStamp's layout for the given dbType, reading zone bytes only for
    /// TimeStampTZ and nanoseconds only when length is at least 11. Fields that are out of range
    /// after adjustment give OracleTimeStampValue.NullValue instead of an exception, while an
    /// ArgumentException from the constructor becomes an OracleException with code -1.
    /// </summary>
    public static OracleTimeStampValue ReadTimeStamp(byte[] buffer, int offset, int length, OracleDbType dbType)
    {
      // Undoes the century split: (120-100)*100 + (124-100) = 2024, and (53-100)*100 + (88-100) =
      // -4712.
      short year = (short)((buffer[offset] - 100) * 100 + 
        (buffer[offset + 1] - 100));
      byte month = buffer[offset + 2];
      byte day = buffer[offset + 3];
      byte hour = (byte)(buffer[offset + 4] - 1);
      byte minute = (byte)(buffer[offset + 5] - 1);
      byte second = (byte)(buffer[offset + 6] - 1);

      int nanosecond;
      if (length >= 11)
        nanosecond = buffer[offset + 7] << 24 | buffer[offset + 8] << 16 | buffer[offset + 9] << 8 |
          buffer[offset + 10];
      else
        nanosecond = 0;

      int region = -1;
      int zoneHours, zoneMinutes;
      if (dbType == OracleDbType.TimeStampTZ)
      {
        // Bit 0x40 in byte 11 marks an offset that was written without shifting the time to UTC
        // (see WriteTimeStamp with keepLocalTime). That flag bit is masked out of the hour byte
        // before de-biasing.
        if ((buffer[offset + 11] & 0x40) != 0)
        {
          // With the flag set, the masked hour byte is at most 63, so zoneHours is at most 43 and
          // the region check below never fires.
          zoneHours = (buffer[offset + 11] & 0x3F) - 20;
          zoneMinutes = buffer[offset + 12] - 60;
        }
        else
        {
          zoneHours = buffer[offset + 11] - 20;
          zoneMinutes = buffer[offset + 12] - 60;
        }
        // A de-biased hour of 80 or more is read as a region code spread over both zone bytes.
        // When that gives a region, the hour and minute offsets are cleared and the time is later
        // adjusted by the region instead.
        if (zoneHours >= 80)
        {
          region = OracleTimeStampValue.DecodeRegion((int)EndianBitConverter.ToUInt16(buffer, offset + 11));
          if (region >= 0)
            zoneHours = zoneMinutes = 0;
        }
      }
      else
      {
        zoneHours = 0;
        zoneMinutes = 0;
      }

      if (dbType == OracleDbType.TimeStampLTZ)
      {
        // TimeStampLTZ values are shifted by the negated UTC offset the machine's time zone has
        // right now, not the offset in force at the stored date.
        TimeSpan localOffset = -TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
        OracleTimeStampValue.AdjustTime(ref year, ref month, ref day, ref hour, ref minute, localOffset, false);
      }
      else if (dbType == OracleDbType.TimeStampTZ)
      {
        // A region takes priority. Otherwise a nonzero offset is applied negated, so +05:30 passes
        // -5:30, and a zero offset leaves the fields untouched.
        if (region != -1)
          OracleTimeStampValue.AdjustTime(ref year, ref month, ref day, ref hour, ref minute, region, false);
        else if (zoneHours != 0 || zoneMinutes != 0)
        {
          TimeSpan zoneOffset = new TimeSpan(-zoneHours, -zoneMinutes, 0);
          OracleTimeStampValue.AdjustTime(ref year, ref month, ref day, ref hour, ref minute, zoneOffset, false);
        }
      }

      // The range check runs on the fields after any zone adjustment above.
      if (year < -4712 || year > 9999 || month < 1 || month > 12 || day < 1 || day > 31 || 
        hour < 0 || hour > 23 || minute < 0 || minute > 59 || second < 0 || second > 59)
        return OracleTimeStampValue.NullValue;

      try
      {
        return new OracleTimeStampValue(year, month, day, hour, minute, second, nanosecond, zoneHours, zoneMinutes, region, dbType);
      }
      catch (ArgumentException ex)
      {
        throw new OracleException(-1, ex.Message);
      }
    }

    /// <summary>
    /// Lays out 11 bytes: days as a big-endian 32-bit value with its top byte XOR 0x80, then hours,
    /// minutes and seconds each plus 60, then nanoseconds encoded like days. So 1 day becomes 80 00
    /// 00 01, -1 day (FF FF FF FF) becomes 7F FF FF FF, and -5 hours becomes 55.
    /// </summary>
    public static void WriteTimeSpan(byte[] buffer, int offset, DecimalValue interval)
    {
      buffer[offset] = (byte)((interval.GetDays() >> 24) ^ 0x80);
      buffer[offset + 1] = (byte)((interval.GetDays() >> 16));
      buffer[offset + 2] = (byte)((interval.GetDays() >> 8));
      buffer[offset + 3] = (byte)((interval.GetDays()));
      buffer[offset + 4] = (byte)((interval.GetHours() + 60));
      buffer[offset + 5] = (byte)((interval.GetMinutes() + 60));
      buffer[offset + 6] = (byte)((interval.GetSeconds() + 60));
      int nanoseconds = interval.GetNanoseconds();
      buffer[offset + 7] = (byte)((nanoseconds >> 24) ^ 0x80);
      buffer[offset + 8] = (byte)((nanoseconds >> 16));
      buffer[offset + 9] = (byte)((nanoseconds >> 8));
      buffer[offset + 10] = (byte)((nanoseconds));
    }

    public static DecimalValue ReadTimeSpan(byte[] buffer, int offset)
    {
      // XOR 0x80 on the top byte restores the sign once it is shifted into bit 31, so 7F FF FF FF
      // reads back as -1.
      int days = (buffer[offset] ^ 0x80) << 24 | buffer[offset + 1]<<16 | 
        buffer[offset + 2]<<8 | buffer[offset + 3];
      int hours = buffer[offset + 4] - 60;
      int minutes = buffer[offset + 5] - 60;
      int seconds = buffer[offset + 6] - 60;
      int nanoseconds = (buffer[offset + 7] ^ 0x80) << 24 | buffer[offset + 8]<<16 | 
        buffer[offset + 9]<<8 | buffer[offset + 10];

      // Any component outside these ranges makes the method return default(DecimalValue) rather
      // than throw.
      if (days < -999999999 || days > 999999999 || hours < -23 || hours > 23 || minutes < -59 || minutes > 59 || 
        seconds < -59 || seconds > 59 || nanoseconds < -999999999 || nanoseconds > 999999999)
        return default(DecimalValue);
      else
        return new DecimalValue(days, hours, minutes, seconds, nanoseconds);
    }

    /// <summary>
    /// Writes 5 bytes: years encoded like the days of an interval, then months plus 60, so 1 year 6
    /// months gives 80 00 00 01 and 66.
    /// </summary>
    public static void WriteIntervalYM(byte[] buffer, int offset, DateTimeValue interval)
    {
      buffer[offset] = (byte)((interval.GetYears() >> 24) ^ 0x80);
      buffer[offset + 1] = (byte)((interval.GetYears() >> 16));
      buffer[offset + 2] = (byte)((interval.GetYears() >> 8));
      buffer[offset + 3] = (byte)((interval.GetYears()));
      buffer[offset + 4] = (byte)((interval.GetMonths() + 60));
    }

    public static DateTimeValue ReadIntervalYM(byte[] buffer, int offset)
    {
      int years = (buffer[offset] ^ 0x80) << 24 | buffer[offset + 1] << 16 | 
        buffer[offset + 2] << 8 | buffer[offset + 3];
      int months = buffer[offset + 4] - 60;

      // Out-of-range years or months give default(DateTimeValue) rather than an exception.
      if (years < -999999999 || years > 999999999 || months < -11 || months > 11)
        return default(DateTimeValue);
      else
        return new DateTimeValue(years, months);
    }

    /// <summary>
    /// Stores the IEEE 754 bits of value big-endian. A clear sign bit gets the top bit set, and a
    /// set sign bit inverts all four bytes, so 1.0f (3F800000) becomes BF 80 00 00 and -1.0f
    /// (BF800000) becomes 40 7F FF FF.
    /// </summary>
    public static void WriteBinaryFloat(byte[] buffer, int offset, float value)
    {
      // GetBytes followed by ToInt32 uses the machine's byte order both ways, so b3 holds the
      // float's bit pattern; the shifts leave each wanted byte in the low 8 bits, and the byte
      // casts keep only those.
      int b3 = BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
      int b2 = b3 >> 8;
      int b1 = b2 >> 8;
      int b0 = b1 >> 8;
      
      if ((b0 & 0x80) == 0)
        b0 |= 0x80;
      else
      {
        b0 = ~b0;
        b1 = ~b1;
        b2 = ~b2;
        b3 = ~b3;
      }
      buffer[offset + 3] = (byte)(b3 );
      buffer[offset + 2] = (byte)(b2 );
      buffer[offset + 1] = (byte)(b1 );
      buffer[offset] = (byte)(b0);
    }

    /// <summary>
    /// Reverses WriteBinaryFloat. A set top bit means the sign bit was clear, so only that bit is
    /// cleared; a clear top bit means every byte was inverted, so each is inverted back and masked
    /// to 8 bits. 40 7F FF FF reads back as -1.0f.
    /// </summary>
    public static float ReadBinaryFloat(byte[] buffer, int offset)
    {
      int b0 = buffer[offset];
      int b1 = buffer[offset + 1];
      int b2 = buffer[offset + 2];
      int b3 = buffer[offset + 3];

      if ((b0 & 0x80) != 0)
      {
        b0 &= 0x7F;
        b1 &= 0xFF;
        b2 &= 0xFF;
        b3 &= 0xFF;
      }
      else
      {
        b0 = ~b0 & 0xFF;
        b1 = ~b1 & 0xFF;
        b2 = ~b2 & 0xFF;
        b3 = ~b3 & 0xFF;
      }

      return BitConverter.ToSingle(BitConverter.GetBytes(b0 << 24 | b1 << 16 | b2 << 8 | 
        b3), 0);
    }

    /// <summary>
    /// Uses the same scheme as WriteBinaryFloat over 8 bytes: the 64-bit pattern is split into high
    /// and low words, bytes are taken most significant first, and a set sign bit inverts all eight.
    /// 1.0 (3FF0000000000000) becomes BF F0 00 00 00 00 00 00.
    /// </summary>
    public static void WriteBinaryDouble(byte[] buffer, int offset, double value)
    {
      long bits = BitConverter.ToInt64(BitConverter.GetBytes(value), 0);
      int lowWord = (int)bits;
      int highWord = (int)(bits >> 32);
      int b7 = lowWord;
      lowWord >>= 8;
      int b6 = lowWord;
      lowWord >>= 8;
      int b5 = lowWord;
      lowWord >>= 8;
      int b4 = lowWord;
      int b3 = highWord;
      int b2 = highWord >> 8;
      int b1 = b2 >> 8;
      int b0 = b1 >> 8;

      if ((b0 & 0x80) == 0)
        b0 |= 0x80;
      else
      {
        b0 = ~b0;
        b1 = ~b1;
        b2 = ~b2;
        b3 = ~b3;
        b4 = ~b4;
        b5 = ~b5;
        b6 = ~b6;
        b7 = ~b7;
      }
      buffer[offset + 7] = (byte)b7;
      buffer[offset + 6] = (byte)b6;
      buffer[offset + 5] = (byte)b5;
      buffer[offset + 4] = (byte)b4;
      buffer[offset + 3] = (byte)b3;
      buffer[offset + 2] = (byte)b2;
      buffer[offset + 1] = (byte)b1;
      buffer[offset] = (byte)b0;
    }

    public static double ReadBinaryDouble(byte[] buffer, int offset)
    {
      int b0 = buffer[offset];
      int b1 = buffer[offset + 1];
      int b2 = buffer[offset + 2];
      int b3 = buffer[offset + 3];
      int b4 = buffer[offset + 4];
      int b5 = buffer[offset + 5];
      int b6 = buffer[offset + 6];
      int b7 = buffer[offset + 7];

      if ((b0 & 0x80) != 0)
      {
        b0 &= 0x7F;
        b1 &= 0xFF;
        b2 &= 0xFF;
        b3 &= 0xFF;
        b4 &= 0xFF;
        b5 &= 0xFF;
        b6 &= 0xFF;
        b7 &= 0xFF;
      }
      else
      {
        b0 = ~b0 & 0xFF;
        b1 = ~b1 & 0xFF;
        b2 = ~b2 & 0xFF;
        b3 = ~b3 & 0xFF;
        b4 = ~b4 & 0xFF;
        b5 = ~b5 & 0xFF;
        b6 = ~b6 & 0xFF;
        b7 = ~b7 & 0xFF;
      }

      // lowWord is masked to 32 bits before the OR, because a set bit 31 would otherwise
      // sign-extend across the high word.
      int highWord = b0 << 24 | b1 << 16 | b2 << 8 | b3;
      int lowWord = b4 << 24 | b5 << 16 | b6 << 8 | b7;
      return BitConverter.ToDouble(BitConverter.GetBytes((long)highWord << 32 | lowWord & 0xFFFFFFFFL), 0);
    }
    #endregion
  }

  /// <summary>
  /// Gives named access to an object-typed record. Reads and writes go to the IObjectValue returned
  /// by GetInnerValue and pass through ConvertValue, while positional get and set throw
  /// InvalidOperationException.
  /// </summary>
  [DefaultMember("Item")]
  internal class OracleRecordWrapper : XmlAttribute2, IObjectValue, BindHandle
  {
    [System.Runtime.CompilerServices.SpecialName]
    internal IObjectValue AsRecord()
    {
      return (IObjectValue)this.GetInnerValue();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public object GetAt(ObjectAttribute attribute)
    {
      return this.ConvertValue(this.AsRecord().GetAt(attribute), attribute);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetAt(ObjectAttribute attribute, object value)
    {
      
      // The incoming value is converted to the attribute's declared type before the inner record
      // stores it.
      this.AsRecord().SetAt(attribute, this.ConvertValue(value, attribute.GetAttributeType()));
    }

    public object GetField(ObjectAttribute attribute)
    {
      return this.ConvertValue(this.AsRecord().GetField(attribute), attribute);
    }

    public object GetFieldByName(string name)
    {
      // The name is resolved against GetObjectType's attributes on every call, as the
      // indexer-by-name overrides below also do.
      return this.GetField(this.GetObjectType().GetAttributes().FindAttribute(name));
    }

    public void RemoveAt(ObjectAttribute attribute)
    {
      this.AsRecord().RemoveAt(attribute);
    }

    public OracleRecordWrapper(string typeName, OracleConnection connection) : base(typeName, connection)
    {
    }

    public OracleRecordWrapper(OracleTypeInfo typeInfo, OracleConnection connection) : base(typeInfo, connection)
    {
    }

    /// <summary>
    /// Wraps an existing value and passes ownsSource on to the base constructor unchanged.
    /// </summary>
    internal OracleRecordWrapper(IObjectValue source, OracleConnection connection, bool ownsSource)
      : base((BindHandle)source, connection, ownsSource)
    {
    }

    protected override object GetItemAt(int index)
    {
      throw new InvalidOperationException();
    }

    protected override void SetItemAt(object value, int index)
    {
      throw new InvalidOperationException();
    }

    protected override object GetItemByName(string name)
    {
      return this.GetAt(this.GetObjectType().GetAttributes().FindAttribute(name));
    }

    protected override void SetItemByName(object value, string name)
    {
      this.SetAt(this.GetObjectType().GetAttributes().FindAttribute(name), value);
    }
  }

  /// <summary>
  /// Frames a raw byte array as two marker bytes (133, 1), then a length that counts the markers
  /// and itself, then the payload; ReadValue strips that framing again.
  /// </summary>
  internal class OracleCollectionSerializer : ValueSerializer
  {
    protected override void WriteValue(object value)
    {

      byte[] data = (byte[])value;

      this.WriteLength2(data.Length);

      writer.WriteBytes(data);
    }

    protected override object ReadValue()
    {
      // The bytes ReadLength2 actually consumed are subtracted from the stored length, leaving the
      // payload size, so 103 minus 2 markers and a one-byte length field gives 100.
      int start = (int)reader.GetPosition();
      int length = ReadLength2();
      length -= (int)reader.GetPosition() - start;
      return reader.ReadBytes((int)((long)length));
    }
    
    public OracleCollectionSerializer(OracleConnection connection, CachedStatement objectType)
      : base(connection, objectType) 
    {
    }

    /// <summary>
    /// The stored length covers the payload, the two markers and the length field: plus 1 when the
    /// total is at most 245 and plus 5 otherwise. So 100 payload bytes store 103, and 300 store
    /// 307.
    /// </summary>
    protected void WriteLength2(int length)
    {
      writer.WriteByte((byte)133);
      writer.WriteByte((byte)1);
      length += 2;

      if (length + 1 <= 245)
        WriteLength(length + 1);
      else
        WriteLength(length + 5);
    }

    protected int ReadLength2()
    {
      // The two marker bytes are skipped without checking their values.
      reader.ReadByte();
      reader.ReadByte();
      return ReadLength();
    }
  }

  /// <summary>
  /// Stores an OracleXmlValue's XmlData bytes in the collection framing and wraps bytes read back
  /// into an OracleXmlValue bound to the descriptor's session.
  /// </summary>
  internal class OracleXmlSerializer : OracleCollectionSerializer
  {
    protected override void WriteValue(object value)
    {
      byte[] data = ((OracleXmlValue)value).XmlData();

      base.WriteValue(data);
    }

    protected override object ReadValue()
    {
      return new OracleXmlValue((byte[])base.ReadValue(), descriptor.GetSession());
    }

    public OracleXmlSerializer(OracleConnection connection, CachedStatement objectType)
      : base(connection, objectType) 
    {
    }
  }

  /// <summary>
  /// Holds stored XML bytes with the session used to convert them; converting text to bytes or
  /// bytes to text runs a PL/SQL block on that session.
  /// </summary>
  internal class OracleXmlValue : global::OracleXmlValue
  {
    /// <summary>
    /// Builds the stored bytes from text: it writes the text into a temporary LOB, binds that LOB
    /// as input to a block that builds an XMLTYPE into the second parameter, executes once, and
    /// strips the collection framing from the output bytes.
    /// </summary>
    private void CreateFromText(string text)
    {
      OracleTypeInfo typeInfo =  OracleTypeInfo.Find("SYS", "XMLTYPE", session);
      CachedStatement xmlType = (CachedStatement)session.LookupType(typeInfo);

      using (OracleStatement statement = new OracleStatement((ConnectionContext2)this.session))
      {
        statement.Prepare("DECLARE VAL CLOB := :1;\nBEGIN :2 := XMLTYPE(VAL); END;");
        // Both parameters share one 1024-byte buffer, each laid out as a 2-byte indicator followed
        // by its value: the LOB at offset 2, sized by ComputeBufferSize, then the object
        // parameter's indicator and a 4-byte value slot.
        ColumnInfo2[] parameters = new ColumnInfo2[2];
        byte[] buffer = new byte[1024];
        Hashtable values = new Hashtable();
        int position = 0;
        parameters[0].Name = "1";
        parameters[0].DataType = 112;
        parameters[0].IndicatorOffset = position;
        position += 2;
        parameters[0].ValueOffset = position;
        parameters[0].ValueLength = session.GetProvider().ComputeBufferSize(parameters[0].DataType);
        position += parameters[0].ValueLength;
        parameters[1].Name = "2";
        parameters[1].DataType = 108;
        parameters[1].ObjectType = xmlType;
        parameters[1].IndicatorOffset = position;
        // The output parameter's indicator bytes are both set to 0xFF before binding, while the
        // input's stay zero.
        buffer[position] = buffer[position + 1] = byte.MaxValue;
        position += 2;
        parameters[1].ValueOffset = position;
        parameters[1].ValueLength = 4;
        position += parameters[1].ValueLength;
        ConvertedValue lob = new OracleLobLocator(session, LobCreateMode.Temporary, true);
        Encoding encoding;

        // The text is encoded as UTF-16 when the provider reports Unicode support and with the
        // platform default encoding otherwise.
        if (!session.GetProvider().IsUnicodeSupported())
          encoding = Encoding.Default;
        else
          encoding = Encoding.Unicode;

        byte[] bytes = encoding.GetBytes(text);
        lob.WriteBytes(0, bytes, 0, bytes.Length);
        DataReaderBase accessor =  session.CreateAccessor((int)parameters[0].DataType, 0, null);
        // The accessor gets the values table and writes the LOB into the buffer at the input's
        // value offset; after Execute, the output object's bytes are looked up in that table under
        // the output's value offset.
        accessor.SetOutputValues(values);
        accessor.WriteValue(buffer, parameters[0].ValueOffset, lob);
        statement.BindParameters(parameters, buffer, values);
        statement.Execute(1, BindTarget.Default);
        // A serializer with no connection is used here only to remove the marker bytes and the
        // length.
        OracleCollectionSerializer serializer = new OracleCollectionSerializer(null, xmlType);
        this.data = (byte[])serializer.Deserialize((byte[])values[parameters[1].ValueOffset]);
      }
    }

    private byte[] data;
    private OracleSession session;

    public OracleXmlValue(string text, OracleSession session)
    {
      this.session = session;
      this.CreateFromText(text);
    }

    public OracleXmlValue(byte[] data, OracleSession session)
    {
      this.session = session;
      this.data = data;
    }

    public void Reset()
    {
    }

    /// <summary>
    /// Mirrors CreateFromText. The stored bytes are framed again and placed in the values table as
    /// the object input, the block writes GETCLOBVAL into the LOB output, and that LOB is read from
    /// the buffer as a string.
    /// </summary>
    public string ReadXmlText()
    {
      // The XMLTYPE type info is looked up again on every call.
      OracleTypeInfo typeInfo = OracleTypeInfo.Find("SYS", "XMLTYPE", session);
      CachedStatement xmlType = (CachedStatement)session.LookupType(typeInfo);

      using (OracleStatement statement = new OracleStatement((ConnectionContext2)session))
      {
        statement.Prepare("DECLARE XML SYS.XMLTYPE := :1;\nBEGIN :2 := XML.GETCLOBVAL; END;");
        ColumnInfo2[] parameters = new ColumnInfo2[2];
        byte[] buffer = new byte[1024];
        Hashtable values = new Hashtable();
        int position = 0;
        parameters[0].Name = "1";
        parameters[0].DataType = 108;
        parameters[0].ObjectType = xmlType;
        parameters[0].IndicatorOffset = position;
        position += 2;
        parameters[0].ValueOffset = position;
        parameters[0].ValueLength = 4;
        position += parameters[0].ValueLength;
        parameters[1].Name = "2";
        parameters[1].DataType = 112;
        parameters[1].IndicatorOffset = position;
        buffer[position] = buffer[position + 1] = byte.MaxValue;
        position += 2;
        parameters[1].ValueOffset = position;
        parameters[1].ValueLength = session.GetProvider().ComputeBufferSize(parameters[1].DataType);
        OracleCollectionSerializer serializer =  new OracleCollectionSerializer(null, xmlType);
        values[parameters[0].ValueOffset] = serializer.Serialize(this.data);
        statement.BindParameters(parameters, buffer, values);
        statement.Execute(1, BindTarget.Default);
        return session.CreateAccessor(112, 0, null).GetOracleLob(buffer, parameters[1].ValueOffset, false, true).ReadString();
      }
    }

    [System.Runtime.CompilerServices.SpecialName]
    public ConnectionContext2 Context()
    {
      return session;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public byte[] XmlData()
    {
      return this.data;
    }
  }

  /// <summary>
  /// Serializes a TypedValue as a type header, a presence marker and the data, with everything
  /// wrapped in the collection framing.
  /// </summary>
  internal class OracleTypedValueSerializer : OracleCollectionSerializer
  {
    /// <summary>
    /// Writes a byte 1, a flags word, the type code and, when there is an object type, its type id
    /// followed by a short 1. Flags start at 512, gain 2 for codes other than 108 and 122, and gain
    /// 4 when an object type is given and the code is not 110. So code 2 without an object type
    /// gives 514, and code 108 with one gives 516.
    /// </summary>
    private void WriteTypeHeader(ByteWriter output, int typeCode, CachedStatement objectType)
    {

      output.WriteByte((byte)1);

      int flags = 512;

      switch (typeCode)
      {

        case 108:
        case 122:
          break;
        default:
          flags |= 2;
          break;
      }

      if (objectType != null && typeCode != 110)
        flags |= 4;

      output.WriteInt16((short)flags);
      output.WriteInt16((short)typeCode);

      if (objectType != null)
      {
        output.WriteBytes(objectType.GetTypeId());
        output.WriteInt16((short)1);
      }
    }

    /// <summary>
    /// Consumes the header that WriteTypeHeader writes. Flag 32 throws, and with flag 1 set every
    /// branch throws, so only headers without it return. Without flag 1, the type id is skipped
    /// only when flag 2 is set, flag 4 is clear and the code is not 110. Otherwise 16 id bytes and
    /// a short are read and the id is resolved through the session, which throws when nothing is
    /// found.
    /// </summary>
    private void ReadTypeHeader(out int typeCode, out CachedStatement objectType)
    {
      objectType = null;
      reader.ReadByte();
      short flags = reader.ReadInt16();
      typeCode = reader.ReadInt16();

      if ((flags & 32) != 0)
        throw new OracleException(3115, ResourceLookup.GetString("NetUnsupportedDataType"));

      if ((flags & 1) == 0)
      {
        if ((flags & 2) != 0 && (flags & 4) == 0 && typeCode != 110)
          return;

        byte[] typeId = reader.ReadBytes(16);

        reader.ReadInt16();

        objectType = (CachedStatement)descriptor.GetSession().GetOrAddStatement(typeId);

        if (objectType == null)
          throw new OracleException(3115, ResourceLookup.GetString("NetUnsupportedDataType"));
      }
      else
      {

        int count = reader.ReadInt32();

        if (typeCode == 108)
          throw new OracleException(3115, ResourceLookup.GetString("NetUnsupportedDataType"));
        else if (count == 1)
        {
          reader.ReadByte();
          throw new OracleException(3115, ResourceLookup.GetString("NetUnsupportedDataType"));
        }
        else
          throw new OracleException(3115, ResourceLookup.GetString("NetUnsupportedDataType"));
      }
    }

    /// <summary>
    /// The inner layout is a byte 1, the type header, then either 255 for empty data or 0, a 32-bit
    /// length and the bytes; the base class then frames the whole buffer.
    /// </summary>
    protected override void WriteValue(object value)
    {
      ByteWriter output = new ByteWriter();
      output.WriteByte((byte)1);

      TypedValue typedValue = (TypedValue)value;
      this.WriteTypeHeader(output, typedValue.GetDataType(), typedValue.GetObjectType());

      if (typedValue.GetData().Length == 0)
        output.WriteByte((byte)255);
      else
      {
        output.WriteByte((byte)0);
        output.WriteInt32(typedValue.GetData().Length);
        output.WriteBytes(typedValue.GetData());
      }

      byte[] data = output.ToByteArray();

      base.WriteValue(data);
    }

    protected override object ReadValue()
    {
      // The framed length is read and discarded. A first byte of 2 is followed by four bytes that
      // are skipped; any other first byte is taken as the leading byte WriteValue writes.
      this.ReadLength2();

      if (reader.ReadByte() == 2)
      {
        reader.ReadByte();
        reader.ReadByte();
        reader.ReadByte();
        reader.ReadByte();
      }

      int typeCode;
      CachedStatement objectType;
      this.ReadTypeHeader(out typeCode, out objectType);

      byte[] data = null;

      // Only a 0 marker carries data. Any other marker, such as the 255 written for empty data,
      // leaves data null, so an empty array reads back as null.
      if (reader.ReadByte() == 0)
      {
        int length = reader.ReadInt32();
        data = reader.ReadBytes(length);
      }

      return new TypedValue(descriptor.GetSession(), typeCode, objectType, data);
    }
    
    public OracleTypedValueSerializer(OracleConnection connection, CachedStatement objectType) 
      : base(connection, objectType) 
    {
    }
  }
}
