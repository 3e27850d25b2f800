using System.Text;

namespace Devart.Common
{
  /// <summary>Text of a run of bytes in a given encoding (a cursor's name in a result row).</summary>
  internal static class EncodedText
  {
    public static string a(byte[] data, int start, int length, Encoding encoding)
    {
      return (encoding ?? Encoding.UTF8).GetString(data, start, length);
    }
  }
}
