using System;
using System.Globalization;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The server's DATE, which no file holds: written from its callers (the value readers, Data's
  /// (de)serializer, the direct-path loader). Its wire form is seven bytes: century and year of the century
  /// biased by 100, month, day, then hour, minute and second biased by 1.
  /// </summary>
  internal struct OracleDateValue
  {
    private readonly DateTime value;

    public OracleDateValue(DateTime value)
    {
      this.value = new DateTime(value.Ticks - value.Ticks % TimeSpan.TicksPerSecond);
    }

    public static OracleDateValue FromBytes(byte[] data, int offset)
    {
      int year = (data[offset] - 100) * 100 + data[offset + 1] - 100;
      return new OracleDateValue(new DateTime(year, data[offset + 2], data[offset + 3],
        data[offset + 4] - 1, data[offset + 5] - 1, data[offset + 6] - 1));
    }

    public static OracleDateValue Parse(string text)
    {
      return new OracleDateValue(DateTime.Parse(text, CultureInfo.InvariantCulture));
    }

    public byte[] ToBytes()
    {
      return new byte[] { (byte)(value.Year / 100 + 100), (byte)(value.Year % 100 + 100), (byte)value.Month, (byte)value.Day,
        (byte)(value.Hour + 1), (byte)(value.Minute + 1), (byte)(value.Second + 1) };
    }

    public DateTime ToDateTime()
    {
      return value;
    }

    public override string ToString()
    {
      return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }
  }
}
