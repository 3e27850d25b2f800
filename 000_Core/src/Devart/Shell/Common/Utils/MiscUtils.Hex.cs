using System;
using System.Globalization;

namespace Devart.Shell.Common.Utils
{
  /// <summary>Binary constants as SQL writes them: 0x followed by hex digits.</summary>
  public static partial class MiscUtils
  {
    public const string HexPrefix = "0x";

    /// <summary>Whether the text is a binary constant (0x and hex digits only; "0x" alone is the empty constant).</summary>
    public static bool IsHex(string text)
    {
      if (text == null || !text.StartsWith(HexPrefix, StringComparison.OrdinalIgnoreCase))
        return false;
      for (int i = HexPrefix.Length; i < text.Length; i++)
        if (!Uri.IsHexDigit(text[i]))
          return false;
      return true;
    }

    /// <summary>The bytes of a binary constant (an odd count of digits is read with a leading 0).</summary>
    public static byte[] FromHex(string text)
    {
      string digits = text.StartsWith(HexPrefix, StringComparison.OrdinalIgnoreCase) ? text.Substring(HexPrefix.Length) : text;
      if (digits.Length % 2 != 0)
        digits = "0" + digits;
      var bytes = new byte[digits.Length / 2];
      for (int i = 0; i < bytes.Length; i++)
        bytes[i] = byte.Parse(digits.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
      return bytes;
    }
  }
}
