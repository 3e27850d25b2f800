using System;
using System.Globalization;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The server's NUMBER, which no file holds (the loader named it LoaderNumericValue): written from its
  /// callers (the value readers, Data's (de)serializer, the loaders, OracleBoolean). Its bytes are the wire
  /// form: an exponent byte in base 100 with the sign, then base-100 digits (plus one for a positive
  /// value; 101 less for a negative one, ended by 102 when short).
  /// </summary>
  internal sealed class OracleNumber
  {
    private readonly decimal value;

    public OracleNumber(decimal value)
    {
      this.value = value;
    }

    public OracleNumber(int value) : this((decimal)value)
    {
    }

    public OracleNumber(double value) : this((decimal)value)
    {
    }

    /// <summary>The client library's 22-byte buffer: its length first, then the wire form.</summary>
    public OracleNumber(byte[] number) : this(number, true)
    {
    }

    public OracleNumber(byte[] data, bool lengthPrefixed)
    {
      int start = lengthPrefixed ? 1 : 0;
      int count = lengthPrefixed ? data[0] : data.Length;
      value = Decode(data, start, count);
    }

    private static decimal Decode(byte[] data, int start, int count)
    {
      if (count == 0 || (count == 1 && data[start] == 0x80))
        return 0m;
      bool positive = (data[start] & 0x80) != 0;
      int exponent = positive ? (data[start] & 0x7F) - 65 : (~data[start] & 0x7F) - 65;
      decimal result = 0m;
      int digits = 0;
      for (int i = 1; i < count; i++)
      {
        int digit = positive ? data[start + i] - 1 : 101 - data[start + i];
        if (!positive && data[start + i] == 102)
          break;
        result = result * 100 + digit;
        digits++;
      }
      for (int power = exponent - digits + 1; power > 0; power--)
        result *= 100;
      for (int power = exponent - digits + 1; power < 0; power++)
        result /= 100;
      return positive ? result : -result;
    }

    /// <summary>The wire form (without a length): the inverse of Decode, up to 20 base-100 digits.</summary>
    public byte[] ToBytes()
    {
      if (value == 0m)
        return new byte[] { 0x80 };
      bool positive = value > 0m;
      decimal rest = Math.Abs(value);
      int exponent = 0;
      for (; rest >= 100m; exponent++)
        rest /= 100m;
      for (; rest < 1m; exponent--)
        rest *= 100m;
      var digits = new System.Collections.Generic.List<byte>();
      while (rest != 0m && digits.Count < 20)
      {
        int digit = (int)decimal.Truncate(rest);
        digits.Add((byte)(positive ? digit + 1 : 101 - digit));
        rest = (rest - digit) * 100m;
      }
      digits.Insert(0, (byte)(positive ? 193 + exponent : 62 - exponent));
      if (!positive && digits.Count < 21)
        digits.Add(102);
      return digits.ToArray();
    }

    public static OracleNumber Parse(string text)
    {
      return new OracleNumber(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
    }

    public static OracleNumber FromInt32(int value)
    {
      return new OracleNumber(value);
    }

    public static bool NotEquals(OracleNumber left, OracleNumber right)
    {
      return left.value != right.value;
    }

    public static int ToInt32(OracleNumber number) { return (int)number.value; }
    public static double ToDouble(OracleNumber number) { return (double)number.value; }
    public static float ToSingle(OracleNumber number) { return (float)number.value; }

    public decimal ToDecimal()
    {
      return value;
    }

    public override string ToString()
    {
      return value.ToString(CultureInfo.InvariantCulture);
    }

    public override bool Equals(object obj)
    {
      return obj is OracleNumber && ((OracleNumber)obj).value == value;
    }

    public override int GetHashCode()
    {
      return value.GetHashCode();
    }
  }
}
