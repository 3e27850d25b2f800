using System.Text;

namespace Devart.Data
{
  /// <summary>
  /// The text helper 088's SqlLiteralWriter calls on each literal it writes into a request path: characters
  /// outside ASCII are written as their percent-encoded UTF-8 bytes, so that the URL stays plain ASCII.
  /// </summary>
  internal static class ValueConverter2
  {
    public static string ReplaceUnicode(string text)
    {
      if (string.IsNullOrEmpty(text))
        return text;
      StringBuilder result = new StringBuilder(text.Length);
      foreach (char c in text)
      {
        if (c < 128)
          result.Append(c);
        else
          foreach (byte b in Encoding.UTF8.GetBytes(c.ToString()))
            result.AppendFormat("%{0:X2}", b);
      }
      return result.ToString();
    }
  }
}
