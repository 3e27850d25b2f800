using System;
using System.Collections;
using Devart.Common.Devart.Data.PostgreSql94180;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// The table the provider's SQL tokenizers read with, as their symbol table and their word table alike: the
  /// symbols (1000 on) and keywords (2000 on) of the common SQL table (TokenCodes) and the words of this server's
  /// SELECT tail (3000 on: FOR, EXCEPT, OFFSET, LIMIT, INTERSECT, WINDOW), which the statement parsers compare with.
  /// A word is scanned as a name before symbols are looked up, and no name is a symbol, so one table serves both.
  /// </summary>
  internal static class PgSqlConnectionDefaults
  {
    public static readonly Hashtable Keywords;

    static PgSqlConnectionDefaults()
    {
      Keywords = new Hashtable(TokenCodes.Keywords, StringComparer.OrdinalIgnoreCase);
      foreach (DictionaryEntry symbol in TokenCodes.Symbols)
        Keywords.Add(symbol.Key, symbol.Value);
      Keywords.Add("FOR", 3003);
      Keywords.Add("EXCEPT", 3005);
      Keywords.Add("OFFSET", 3014);
      Keywords.Add("LIMIT", 3017);
      Keywords.Add("INTERSECT", 3018);
      Keywords.Add("WINDOW", 3019);
    }

    public static Hashtable Symbols
    {
      get { return Keywords; }
    }

    public static Hashtable Delimiters
    {
      get { return Keywords; }
    }
  }
}
