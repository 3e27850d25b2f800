using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The server's number of the client's charset, which no file holds; written from its caller
  /// (OracleProviderBase.GetRowSize, which OracleSession hands to the wire as the charset it speaks when
  /// the provider is not in Unicode): the charset of the system's default encoding, the reverse of
  /// ConnectionContext.EncodingOf; 0 for one it doesn't name, so the session takes the server's own.
  /// </summary>
  internal sealed class SystemCharsetResolver
  {
    private static readonly SystemCharsetResolver instance = new SystemCharsetResolver();

    public static SystemCharsetResolver a()
    {
      return instance;
    }

    public int b(ConnectionContext2 session)
    {
      switch (DefaultEncodingProvider.a().CodePage)
      {
        case 20127: return 1;
        case 28591: return 31;
        case 1250: return 170;
        case 1251: return 171;
        case 1252: return 178;
        case 65001: return 873;
        default: return 0;
      }
    }
  }
}
