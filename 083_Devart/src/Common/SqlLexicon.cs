/*
 * Holds a shared SQL token vocabulary: integer codes for ten punctuation operators and for common
 * SQL keywords, plus two tables that map each token's text to its code. The static constructor
 * fills both tables once, before any member of the class is first used. The DB2 keyword table
 * copies them as its starting point. Operator codes lie in 1001–1010 and keyword codes in
 * 2001–2035, so a code alone shows which table it came from.
 */
using System;
using System.Collections;

namespace Devart.Common
{
  #region Keywords scanner

  internal class SqlLexicon
  {
    #region Fields

    /// <summary>
    /// Maps operator text such as "(" to its code; keys compare with OrdinalIgnoreCase, and looking
    /// up text that is not present returns null from the Hashtable indexer.
    /// </summary>
    public static Hashtable OperatorTokens;
    /// <summary>
    /// Maps keyword text to its code ignoring case, so select, Select and SELECT all yield
    /// SelectToken (2028).
    /// </summary>
    public static Hashtable SqlKeywordTokens;
    #endregion

    #region Tokens

    /// <summary>
    /// Operator codes; these values are what OperatorTokens returns, so renumbering one changes
    /// every lookup result for that symbol.
    /// </summary>
    public const int AsteriskToken = 1001;
    public const int EqualsToken = 1002;
    public const int ColonToken = 1003;
    public const int CommaToken = 1004;
    public const int MinusToken = 1005;
    public const int DotToken = 1006;
    public const int SlashToken = 1007;
    public const int CloseParenToken = 1008;
    public const int OpenParenToken = 1009;
    public const int SemicolonToken = 1010;
    

    /// <summary>
    /// Keyword codes; every constant in this group is registered under its keyword text in the
    /// static constructor, so a new keyword needs both a constant and an Add call.
    /// </summary>
    public const int FromToken = 2001;
    public const int WhereToken = 2002;
    public const int OrderToken = 2003;
    public const int ByToken = 2004;
    public const int GroupToken = 2005;
    public const int UnionToken = 2006;
    public const int AsToken = 2007;
    public const int AllToken = 2008;
    public const int DistinctToken = 2009;
    public const int UniqueToken = 2010;

    public const int OnToken = 2011;
    public const int InnerToken = 2012;
    public const int LeftToken = 2013;
    public const int RightToken = 2014;
    public const int OuterToken = 2015;

    public const int JoinToken = 2016;
    public const int CrossToken = 2017;
    public const int NullToken = 2018;
    public const int OrToken = 2019;
    public const int AndToken = 2020;
    public const int IntoToken = 2021;

    public const int HavingToken = 2022;
    public const int FullToken = 2023;
    public const int UsingToken = 2024;

    public const int AlterToken = 2025;
    public const int CreateToken = 2026;

    public const int DropToken = 2027;
    public const int SelectToken = 2028;

    public const int InsertToken = 2029;

    public const int DeleteToken = 2030;
    public const int UpdateToken = 2031;
    public const int WithToken = 2032;
    public const int TruncateToken = 2033;
    public const int CommitToken = 2034;
    public const int RollbackToken = 2035;


    #endregion

    /// <summary>
    /// Hashtable.Add throws ArgumentException on a duplicate key, and with ignore-case comparison
    /// select and SELECT count as the same key, so a repeated entry would make the type initializer
    /// fail and leave the class unusable.
    /// </summary>
    static SqlLexicon()
    {
      OperatorTokens = new Hashtable(StringComparer.OrdinalIgnoreCase);
      SqlKeywordTokens = new Hashtable(StringComparer.OrdinalIgnoreCase);

      OperatorTokens.Add("*", AsteriskToken);
      OperatorTokens.Add("=", EqualsToken);
      OperatorTokens.Add(":", ColonToken);
      OperatorTokens.Add(",", CommaToken);
      OperatorTokens.Add("-", MinusToken);
      OperatorTokens.Add(".", DotToken);
      OperatorTokens.Add("/", SlashToken);
      OperatorTokens.Add("(", OpenParenToken);
      OperatorTokens.Add(")", CloseParenToken);
      OperatorTokens.Add(";", SemicolonToken);


      // The order of the Add calls has no effect on lookups; only the pairing of text with code
      // matters.
      SqlKeywordTokens.Add("SELECT", SelectToken);
      SqlKeywordTokens.Add("INSERT", InsertToken);
      SqlKeywordTokens.Add("DELETE", DeleteToken);
      SqlKeywordTokens.Add("UPDATE", UpdateToken);
      SqlKeywordTokens.Add("WITH", WithToken);
      SqlKeywordTokens.Add("TRUNCATE", TruncateToken);
      SqlKeywordTokens.Add("COMMIT", CommitToken);
      SqlKeywordTokens.Add("ROLLBACK", RollbackToken);

      SqlKeywordTokens.Add("ALTER", AlterToken);
      SqlKeywordTokens.Add("CREATE", CreateToken);
      SqlKeywordTokens.Add("DROP", DropToken);

      SqlKeywordTokens.Add("FROM", FromToken);
      SqlKeywordTokens.Add("WHERE", WhereToken);
      SqlKeywordTokens.Add("ORDER", OrderToken);
      SqlKeywordTokens.Add("BY", ByToken);
      SqlKeywordTokens.Add("GROUP", GroupToken);
      SqlKeywordTokens.Add("UNION", UnionToken);
      SqlKeywordTokens.Add("AS", AsToken);
      SqlKeywordTokens.Add("ALL", AllToken);
      SqlKeywordTokens.Add("DISTINCT", DistinctToken);
      SqlKeywordTokens.Add("UNIQUE", UniqueToken);

      SqlKeywordTokens.Add("INNER", InnerToken);
      SqlKeywordTokens.Add("FULL", FullToken);
      SqlKeywordTokens.Add("LEFT", LeftToken);
      SqlKeywordTokens.Add("RIGHT", RightToken);
      SqlKeywordTokens.Add("OUTER", OuterToken);
      SqlKeywordTokens.Add("CROSS", CrossToken);
      SqlKeywordTokens.Add("JOIN", JoinToken);

      SqlKeywordTokens.Add("NULL", NullToken);
      SqlKeywordTokens.Add("OR", OrToken);
      SqlKeywordTokens.Add("ON", OnToken);
      SqlKeywordTokens.Add("AND", AndToken);
      SqlKeywordTokens.Add("INTO", IntoToken);
      SqlKeywordTokens.Add("HAVING", HavingToken);
      SqlKeywordTokens.Add("USING", UsingToken);
    }
  }

  #endregion
}
