using System;
using System.Collections;
using Devart.Common;

namespace Devart.SytaTor.Common.MySql
{
  /// <summary>
  /// The MySQL lexer's tables as the MySQL profiler reads a statement's first word with them: the
  /// SQL symbols, and the keywords it asks for by id (USE 143, ALTER 134, DROP 156, the ids the
  /// profiler's other version names); any other word is an identifier.
  /// </summary>
  internal static class MySqlLexerData
  {
    public const int Use = 143;
    public const int Alter = 134;
    public const int Drop = 156;

    public static Hashtable Operators => SqlTokens.SymbolTokens;

    public static readonly Hashtable ReservedWords = new Hashtable(StringComparer.OrdinalIgnoreCase)
    {
      { "USE", Use }, { "ALTER", Alter }, { "DROP", Drop },
    };
  }
}
