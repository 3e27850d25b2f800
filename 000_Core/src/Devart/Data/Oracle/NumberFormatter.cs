using System;
using System.Globalization;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// NUMBER's wire form to and from the row buffer's integers and doubles, written from 097's row
  /// reader: an exponent byte (base 100, with the sign), then up to 20 base-100 digits (plus one
  /// for a positive value; 101 less for a negative one, ended by 102 when short), trailing zero
  /// digits left off (as OracleNumber reads it).
  /// </summary>
  internal static class NumberFormatter
  {
    private const int MaxDigits = 20;

    /// <summary>The integer part's magnitude (the fraction dropped); sign is -1, 0 or 1.</summary>
    public static ulong a(byte[] data, int offset, int length, out int sign)
    {
      int exponent;
      byte[] digits = Digits(data, offset, length, out sign, out exponent);
      ulong result = 0;
      for (int i = 0; i < digits.Length && i <= exponent; i++)
        result = unchecked(result * 100 + digits[i]);
      for (int i = digits.Length; i <= exponent; i++)
        result = unchecked(result * 100);
      return result;
    }

    public static uint b(byte[] data, int offset, int length, out int sign)
    {
      return unchecked((uint)a(data, offset, length, out sign));
    }

    public static double a(byte[] data, int offset, int length)
    {
      int sign, exponent;
      byte[] digits = Digits(data, offset, length, out sign, out exponent);
      if (sign == 0)
        return 0d;
      StringBuilder text = new StringBuilder(sign < 0 ? "-0." : "0.");
      foreach (byte digit in digits)
        text.Append(digit.ToString("00", CultureInfo.InvariantCulture));
      text.Append('E').Append(2 * (exponent + 1));
      return double.Parse(text.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    /// <summary>Writes a magnitude with its sign; returns the bytes written.</summary>
    public static int a(uint value, byte[] buffer, int offset, bool positive)
    {
      return a((ulong)value, buffer, offset, positive);
    }

    public static int a(ulong value, byte[] buffer, int offset, bool positive)
    {
      string text = value.ToString(CultureInfo.InvariantCulture);
      return Write(value == 0 ? "" : text, text.Length, buffer, offset, positive);
    }

    public static int a(double value, byte[] buffer, int offset)
    {
      if (double.IsNaN(value) || double.IsInfinity(value))
        throw new OverflowException();
      string text = Math.Abs(value).ToString("R", CultureInfo.InvariantCulture);
      int e = text.IndexOf('E');
      int power = e < 0 ? 0 : int.Parse(text.Substring(e + 1), CultureInfo.InvariantCulture);
      if (e >= 0)
        text = text.Substring(0, e);
      int point = text.IndexOf('.');
      power += point < 0 ? text.Length : point;
      string mantissa = text.Replace(".", "");
      int leading = 0;
      while (leading < mantissa.Length && mantissa[leading] == '0')
        leading++;
      mantissa = mantissa.Substring(leading).TrimEnd('0');
      power -= leading;
      return Write(value == 0 ? "" : mantissa, power, buffer, offset, value > 0);
    }

    /// <summary>value = 0.digits × 10^power.</summary>
    private static int Write(string digits, int power, byte[] buffer, int offset, bool positive)
    {
      if (digits.Length == 0)
      {
        buffer[offset] = 0x80;
        return 1;
      }
      if (power % 2 != 0)
      {
        digits = "0" + digits;
        power++;
      }
      if (digits.Length % 2 != 0)
        digits += "0";
      int count = Math.Min(digits.Length / 2, MaxDigits);
      while (count > 1 && digits[2 * count - 2] == '0' && digits[2 * count - 1] == '0')
        count--;
      int exponent = power / 2 - 1;
      if (exponent > 62)
        throw new OverflowException();
      if (exponent < -65)
        return Write("", 0, buffer, offset, positive);
      buffer[offset] = (byte)(positive ? 193 + exponent : 62 - exponent);
      for (int i = 0; i < count; i++)
      {
        int digit = (digits[2 * i] - '0') * 10 + digits[2 * i + 1] - '0';
        buffer[offset + 1 + i] = (byte)(positive ? digit + 1 : 101 - digit);
      }
      if (positive || count == MaxDigits)
        return count + 1;
      buffer[offset + 1 + count] = 102;
      return count + 2;
    }

    private static byte[] Digits(byte[] data, int offset, int length, out int sign, out int exponent)
    {
      exponent = 0;
      if (length <= 0 || (length == 1 && data[offset] == 0x80))
      {
        sign = 0;
        return new byte[0];
      }
      bool positive = (data[offset] & 0x80) != 0;
      sign = positive ? 1 : -1;
      exponent = positive ? (data[offset] & 0x7F) - 65 : (~data[offset] & 0x7F) - 65;
      int count = length - 1;
      if (!positive && count > 0 && data[offset + count] == 102)
        count--;
      byte[] digits = new byte[count];
      for (int i = 0; i < count; i++)
        digits[i] = (byte)(positive ? data[offset + 1 + i] - 1 : 101 - data[offset + 1 + i]);
      return digits;
    }
  }
}
