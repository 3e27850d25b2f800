using System.Collections;

namespace Devart.Common
{
  /// <summary>The SQL symbols and keywords that the lexer knows (the tables of SqlTokens).</summary>
  internal static class SqlLexem
  {
    public static Hashtable Symbols
    {
      get { return SqlTokens.SymbolTokens; }
    }

    public static Hashtable Keywords
    {
      get { return SqlTokens.KeywordTokens; }
    }
  }
}
