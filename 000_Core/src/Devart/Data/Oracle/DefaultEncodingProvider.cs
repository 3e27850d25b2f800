using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The client's own text encoding, which no file holds; written from its callers (OracleProviderBase's
  /// encodings without Unicode, the script's stream, the direct-path loader's names, a RAW's text): the
  /// system's default encoding, which the session also names to the server as its charset (SystemCharsetResolver).
  /// </summary>
  internal static class DefaultEncodingProvider
  {
    public static Encoding a()
    {
      return Encoding.Default;
    }

    public static Encoding GetEncoding()
    {
      return a();
    }
  }
}
