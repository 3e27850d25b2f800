/*
 * Maps SQL punctuation and keyword text to integer token codes. The static constructor fills two
 * case-insensitive Hashtables, symbols and keywords, once before either is first used, and every
 * code constant here gets exactly one entry. A lookup returns a boxed int for a known token and
 * null for text not in the table, so a caller checks for null before unboxing. Punctuation codes
 * sit in the 1000s and keyword codes in the 2000s, so a code's range alone tells which table it
 * came from.
 */
using System;
using System.Collections;

namespace Devart.Common
{
  internal class SqlTokens
  {
    /// <summary>
    /// Punctuation codes run from 1001 to 1010; adding one takes a new constant here and a matching
    /// entry in symbols.
    /// </summary>
    public const int Asterisk = 1001;
    public const int Equal = 1002;
    public const int Colon = 1003;
    public const int Comma = 1004;
    public const int Dash = 1005;
    public const int Point = 1006;
    public const int Slash = 1007;
    public const int RightParenthesis = 1008;
    public const int LeftParenthesis = 1009;
    public const int Semicolon = 1010;
    /// <summary>
    /// Keyword codes run from 2001 to 2035; multi-word clauses such as ORDER BY or LEFT OUTER JOIN
    /// are separate tokens, each with its own code.
    /// </summary>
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

    /// <summary>
    /// Single-character punctuation text to its code, e.g. "(" looks up to 1009.
    /// </summary>
    public static Hashtable symbols;
    /// <summary>
    /// Keyword text to its code; because of the comparer, "select", "Select" and "SELECT" all give
    /// 2028.
    /// </summary>
    public static Hashtable keywords;

    static SqlTokens()
    {
      // Hashtable.Add throws on a duplicate key, and keys that differ only in case count as
      // duplicates here, so each keyword must be added once.
      symbols = new Hashtable((IEqualityComparer) StringComparer.OrdinalIgnoreCase);
      keywords = new Hashtable((IEqualityComparer) StringComparer.OrdinalIgnoreCase);
      symbols.Add((object) "*", (object) Asterisk);
      symbols.Add((object) "=", (object) Equal);
      symbols.Add((object) ":", (object) Colon);
      symbols.Add((object) ",", (object) Comma);
      symbols.Add((object) "-", (object) Dash);
      symbols.Add((object) ".", (object) Point);
      symbols.Add((object) "/", (object) Slash);
      symbols.Add((object) "(", (object) LeftParenthesis);
      symbols.Add((object) ")", (object) RightParenthesis);
      symbols.Add((object) ";", (object) Semicolon);
      keywords.Add((object) "SELECT", (object) Select);
      keywords.Add((object) "INSERT", (object) Insert);
      keywords.Add((object) "DELETE", (object) Delete);
      keywords.Add((object) "UPDATE", (object) Update);
      keywords.Add((object) "WITH", (object) With);
      keywords.Add((object) "TRUNCATE", (object) Truncate);
      keywords.Add((object) "COMMIT", (object) Commit);
      keywords.Add((object) "ROLLBACK", (object) Rollback);
      keywords.Add((object) "ALTER", (object) Alter);
      keywords.Add((object) "CREATE", (object) Create);
      keywords.Add((object) "DROP", (object) Drop);
      keywords.Add((object) "FROM", (object) From);
      keywords.Add((object) "WHERE", (object) Where);
      keywords.Add((object) "ORDER", (object) Order);
      keywords.Add((object) "BY", (object) By);
      keywords.Add((object) "GROUP", (object) Group);
      keywords.Add((object) "UNION", (object) Union);
      keywords.Add((object) "AS", (object) As);
      keywords.Add((object) "ALL", (object) All);
      keywords.Add((object) "DISTINCT", (object) Distinct);
      keywords.Add((object) "UNIQUE", (object) Unique);
      keywords.Add((object) "INNER", (object) Inner);
      keywords.Add((object) "FULL", (object) Full);
      keywords.Add((object) "LEFT", (object) Left);
      keywords.Add((object) "RIGHT", (object) Right);
      keywords.Add((object) "OUTER", (object) Outer);
      keywords.Add((object) "CROSS", (object) Cross);
      keywords.Add((object) "JOIN", (object) Join);
      keywords.Add((object) "NULL", (object) Null);
      keywords.Add((object) "OR", (object) Or);
      keywords.Add((object) "ON", (object) On);
      keywords.Add((object) "AND", (object) And);
      keywords.Add((object) "INTO", (object) Into);
      keywords.Add((object) "HAVING", (object) Having);
      keywords.Add((object) "USING", (object) Using);
    }

    /// <summary>
    /// All state is static, so instances carry nothing.
    /// </summary>
    public SqlTokens()
    {
    }
  }
}
