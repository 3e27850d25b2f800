/*
 * Wraps System.Text.Encoding to expose the default encoding and to look up encodings by numeric
 * code page.
 */
using System.Text;

using System.Diagnostics.CodeAnalysis;


namespace Devart.Data.PostgreSql {
  internal static class EncodingHelper {
    public static Encoding DefaultEncoding {
      get {
        return Encoding.Default;
      }
    }

    /// <summary>
    /// An unsupported or out-of-range code page makes Encoding.GetEncoding throw an exception
    /// instead of returning null.
    /// </summary>
    public static Encoding GetEncodingByCodePage(int codePage) {
      return Encoding.GetEncoding(codePage);
    }
  }
}
