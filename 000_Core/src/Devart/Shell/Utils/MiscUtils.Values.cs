using System;
using System.Text;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// Value helpers of the studio's script generators.
  /// </summary>
  public static partial class MiscUtils
  {
    /// <summary>Whether the flags value holds exactly one flag.</summary>
    public static bool HasSingleEnumValue(int value)
    {
      return value != 0 && (value & (value - 1)) == 0;
    }

    /// <summary>Whether a value stands for SQL NULL (null or DBNull).</summary>
    public static bool IsNull(object value)
    {
      return value == null || value is DBNull;
    }

    /// <summary>The bytes as hexadecimal digits, two a byte.</summary>
    public static string ToHex(byte[] bytes)
    {
      if (bytes == null)
        return null;
      StringBuilder builder = new StringBuilder(bytes.Length * 2);
      foreach (byte b in bytes)
        builder.Append(b.ToString("X2"));
      return builder.ToString();
    }
  }
}
