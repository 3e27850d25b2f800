using System.Text;

namespace Devart.Data.SQLite
{
  /// <summary>
  /// The encodings of the SQLite provider: the text encoding of the database (SQLite keeps text
  /// as UTF-8) and the encoding a script read from a stream is decoded with (SQLiteScript).
  /// </summary>
  internal static class EncodingProvider
  {
    /// <summary>The encoding of text stored in a database (SQLiteString's XML form).</summary>
    public static Encoding GetEncoding()
    {
      return Encoding.UTF8;
    }

    /// <summary>The encoding a script stream is read with.</summary>
    public static Encoding GetDefaultEncoding()
    {
      return Encoding.UTF8;
    }
  }
}
