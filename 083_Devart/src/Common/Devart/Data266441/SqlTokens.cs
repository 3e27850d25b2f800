/*
 * Maps SQL punctuation and keywords to integer token codes through two static lookup tables that
 * the static constructor fills once. Symbols use codes 1001–1010 and keywords 2001–2035, so the
 * ranges never overlap and a code alone tells which table it came from. Both tables compare keys
 * with StringComparer.OrdinalIgnoreCase, so "select", "Select" and "SELECT" all return 2028.
 * Hashtable returns values as object, so callers must unbox them to int. The class holds no
 * instance state, and its instance constructor does nothing.
 */
using System;
using System.Collections;

namespace Devart.Common.Devart.Data266441
{
  internal class SqlTokens
  {
    /// <summary>
    /// Keys are single-character strings, so looking up a longer operator such as "&lt;=" finds
    /// nothing, because no multi-character symbol is added.
    /// </summary>
    public static Hashtable SymbolTokens;
    public static Hashtable KeywordTokens;

    public const int Asterisk = 1001;
    public const int EqualsSign = 1002;
    public const int Colon = 1003;
    public const int Comma = 1004;
    public const int Minus = 1005;
    public const int Period = 1006;
    public const int Slash = 1007;
    public const int CloseParen = 1008;
    /// <summary>
    /// Note the value order: CloseParen is 1008 and OpenParen is 1009.
    /// </summary>
    public const int OpenParen = 1009;
    public const int Semicolon = 1010;

    public const int From = 2001;
    public const int Where = 2002;
    public const int Order = 2003;
    public const int By = 2004;
    public const int Group = 2005;
    public const int Union = 2006;
    public const int As = 2007;
    public const int All = 2008;
    public const int Distinct = 2009;
    public const int Unique = 2010;
    public const int On = 2011;
    public const int Inner = 2012;
    public const int Left = 2013;
    public const int Right = 2014;
    public const int Outer = 2015;
    public const int Join = 2016;
    public const int Cross = 2017;
    public const int Null = 2018;
    public const int Or = 2019;
    public const int And = 2020;
    public const int Into = 2021;
    public const int Having = 2022;
    public const int Full = 2023;
    public const int Using = 2024;

    /// <summary>
    /// The DDL verbs ALTER, CREATE and DROP take 2025–2027, and the statement verbs SELECT through
    /// ROLLBACK take 2028–2035. Each group is a contiguous range that a simple bounds check can
    /// test.
    /// </summary>
    public const int Alter = 2025;
    public const int Create = 2026;
    public const int Drop = 2027;

    public const int Select = 2028;
    public const int Insert = 2029;
    public const int Delete = 2030;
    public const int Update = 2031;
    public const int With = 2032;
    public const int Truncate = 2033;
    public const int Commit = 2034;
    public const int Rollback = 2035;

    static SqlTokens()
    {
      // Hashtable.Add throws ArgumentException on a duplicate key, so every word added must be new
      // under case-insensitive comparison. A repeated entry would make the static constructor
      // fail, and every later use of the type would throw TypeInitializationException.
      SymbolTokens = new Hashtable(StringComparer.OrdinalIgnoreCase);
      KeywordTokens = new Hashtable(StringComparer.OrdinalIgnoreCase);

      SymbolTokens.Add("*", Asterisk);
      SymbolTokens.Add("=", EqualsSign);
      SymbolTokens.Add(":", Colon);
      SymbolTokens.Add(",", Comma);
      SymbolTokens.Add("-", Minus);
      SymbolTokens.Add(".", Period);
      SymbolTokens.Add("/", Slash);
      SymbolTokens.Add("(", OpenParen);
      SymbolTokens.Add(")", CloseParen);
      SymbolTokens.Add(";", Semicolon);

      KeywordTokens.Add("SELECT", Select);
      KeywordTokens.Add("INSERT", Insert);
      KeywordTokens.Add("DELETE", Delete);
      KeywordTokens.Add("UPDATE", Update);
      KeywordTokens.Add("WITH", With);
      KeywordTokens.Add("TRUNCATE", Truncate);
      KeywordTokens.Add("COMMIT", Commit);
      KeywordTokens.Add("ROLLBACK", Rollback);

      KeywordTokens.Add("ALTER", Alter);
      KeywordTokens.Add("CREATE", Create);
      KeywordTokens.Add("DROP", Drop);

      KeywordTokens.Add("FROM", From);
      KeywordTokens.Add("WHERE", Where);
      KeywordTokens.Add("ORDER", Order);
      KeywordTokens.Add("BY", By);
      KeywordTokens.Add("GROUP", Group);
      KeywordTokens.Add("UNION", Union);
      KeywordTokens.Add("AS", As);
      KeywordTokens.Add("ALL", All);
      KeywordTokens.Add("DISTINCT", Distinct);
      KeywordTokens.Add("UNIQUE", Unique);
      KeywordTokens.Add("INNER", Inner);
      KeywordTokens.Add("FULL", Full);
      KeywordTokens.Add("LEFT", Left);
      KeywordTokens.Add("RIGHT", Right);
      KeywordTokens.Add("OUTER", Outer);
      KeywordTokens.Add("CROSS", Cross);
      KeywordTokens.Add("JOIN", Join);
      KeywordTokens.Add("NULL", Null);
      KeywordTokens.Add("OR", Or);
      KeywordTokens.Add("ON", On);
      KeywordTokens.Add("AND", And);
      KeywordTokens.Add("INTO", Into);
      KeywordTokens.Add("HAVING", Having);
      KeywordTokens.Add("USING", Using);
    }

    public SqlTokens()
    {
    }
  }
}
