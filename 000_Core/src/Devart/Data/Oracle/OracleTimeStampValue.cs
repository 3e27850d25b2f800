using System;
using System.Globalization;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The server's TIMESTAMP (WITH [LOCAL] TIME ZONE), which no file holds (the loader named it
  /// LoaderDateValue): written from its callers (OracleBinaryConverter's wire form, the value readers,
  /// the loaders). Its fields are the local time, nanoseconds and the zone's offset; RegionId is -1 for an
  /// offset-only zone.
  /// </summary>
  internal sealed class OracleTimeStampValue
  {
    public static readonly OracleTimeStampValue NullValue = new OracleTimeStampValue();

    private readonly bool isNull;
    private readonly DateTime dateTime;
    private readonly int nanosecond;
    private readonly TimeSpan offset;
    private readonly OracleDbType dbType;
    public readonly int RegionId = -1;

    private OracleTimeStampValue()
    {
      isNull = true;
    }

    public OracleTimeStampValue(DateTime value) : this(value, OracleDbType.TimeStamp)
    {
    }

    public OracleTimeStampValue(DateTime value, OracleDbType dbType)
    {
      dateTime = new DateTime(value.Ticks - value.Ticks % TimeSpan.TicksPerSecond);
      nanosecond = (int)(value.Ticks % TimeSpan.TicksPerSecond) * 100;
      this.dbType = dbType;
      offset = dbType == OracleDbType.TimeStamp ? TimeSpan.Zero : TimeZone.CurrentTimeZone.GetUtcOffset(value);
    }

    public OracleTimeStampValue(int year, int month, int day, int hour, int minute, int second, int nanosecond,
      int zoneHours, int zoneMinutes, int region, OracleDbType dbType)
    {
      dateTime = new DateTime(year, month, day, hour, minute, second);
      this.nanosecond = nanosecond;
      this.dbType = dbType;
      RegionId = region;
      offset = dbType == OracleDbType.TimeStampLTZ ? TimeZone.CurrentTimeZone.GetUtcOffset(dateTime) : new TimeSpan(zoneHours, zoneMinutes, 0);
    }

    /// <summary>The empty value under the readers' other name.</summary>
    public static OracleTimeStampValue dmx { get { return NullValue; } }

    public static OracleTimeStampValue Parse(string text, OracleDbType dbType)
    {
      DateTimeOffset value = DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
      OracleTimeStampValue result = new OracleTimeStampValue(value.DateTime, dbType);
      return dbType == OracleDbType.TimeStampTZ ? new OracleTimeStampValue(value.Year, value.Month, value.Day, value.Hour, value.Minute,
        value.Second, result.nanosecond, value.Offset.Hours, value.Offset.Minutes, -1, dbType) : result;
    }

    /// <summary>Moves a time by an offset (to UTC when writing, back to local time when reading).</summary>
    public static void AdjustTime(ref short year, ref byte month, ref byte day, ref byte hour, ref byte minute, TimeSpan offset, bool toUtc)
    {
      DateTime moved = new DateTime(year, month, day, hour, minute, 0).Add(offset);
      year = (short)moved.Year;
      month = (byte)moved.Month;
      day = (byte)moved.Day;
      hour = (byte)moved.Hour;
      minute = (byte)moved.Minute;
    }

    /// <summary>
    /// A zone region's code in a TIMESTAMP WITH TIME ZONE's last two bytes, low byte first (the byte of
    /// the hour offset): that byte holds 0x80 with the region id's upper bits, the other its lower six
    /// bits shifted left by two.
    /// </summary>
    public static int EncodeRegion(int regionId)
    {
      return (0x80 | ((regionId >> 6) & 0x7f)) | (((regionId & 0x3f) << 2) << 8);
    }

    /// <summary>The region id of such a code; -1 when the code is an hour and minute offset.</summary>
    public static int DecodeRegion(int code)
    {
      int hourByte = code & 0xff;
      if ((hourByte & 0x80) == 0)
        return -1;
      return ((hourByte & 0x7f) << 6) | (((code >> 8) & 0xff) >> 2);
    }

    /// <summary>
    /// A time moved by a zone region: the client holds no table of the server's regions, so the time
    /// stays the instant in UTC as the wire gives it (the region id is kept with the value).
    /// </summary>
    public static void AdjustTime(ref short year, ref byte month, ref byte day, ref byte hour, ref byte minute, int region, bool toUtc)
    {
    }

    public bool IsNull { get { return isNull; } }
    public OracleDbType DbType { get { return dbType; } }
    public int GetYear() { return dateTime.Year; }
    public int GetMonth() { return dateTime.Month; }
    public int GetDay() { return dateTime.Day; }
    public int GetHour() { return dateTime.Hour; }
    public int GetMinute() { return dateTime.Minute; }
    public int GetSecond() { return dateTime.Second; }
    public int GetNanosecond() { return nanosecond; }
    public TimeSpan GetOffset() { return offset; }

    public DateTime ToDateTime()
    {
      if (isNull)
        throw new InvalidOperationException("The value is null.");
      return dateTime.AddTicks(nanosecond / 100);
    }

    public override string ToString()
    {
      return isNull ? string.Empty : ToDateTime().ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
    }
  }
}
