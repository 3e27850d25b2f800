/*
 * Maps SQL punctuation and keyword text to integer token codes. Codes 1001–1010 are
 * single-character symbols and 2001–2035 are keywords, so the range alone tells which table a code
 * came from. The static constructor fills both Hashtables once, before the first access to a
 * static field; the constants are compile-time values that are inlined into callers and need no
 * initialization. Lookups go through the tables' indexers, which return a boxed int, or null when
 * the text is not listed.
 */
using System;
using System.Collections;
namespace Devart.Common
{
    using System.IO;

    internal class SqlTokens
    {
        public const int Asterisk = 1001;

        /// <summary>
        /// The new modifier is needed because a member named Equals hides the inherited
        /// object.Equals methods; within this class and via SqlTokens.Equals, the name now means
        /// this constant.
        /// </summary>
        public new const int Equals = 1002;

        public const int Colon = 1003;

        public const int Comma = 1004;

        public const int Minus = 1005;

        public const int Period = 1006;

        public const int Slash = 1007;

        public const int CloseParen = 1008;

        public const int OpenParen = 1009;

        public const int Semicolon = 1010;

        /// <summary>
        /// Keyword codes start at 2001; a multi-word phrase such as ORDER BY or GROUP BY gets no
        /// code of its own and is matched as two separate tokens.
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
        /// Both tables map text to boxed int codes, so callers must unbox the object value, e.g.
        /// (int)SymbolTokens["*"] gives 1001.
        /// </summary>
        public static Hashtable SymbolTokens;

        public static Hashtable KeywordTokens;

        static SqlTokens()
        {
            // StringComparer.OrdinalIgnoreCase makes lookups case-insensitive without regard to
            // culture, so "select", "Select" and "SELECT" all find 2028.
            SqlTokens.SymbolTokens = new Hashtable(StringComparer.OrdinalIgnoreCase);
            SqlTokens.KeywordTokens = new Hashtable(StringComparer.OrdinalIgnoreCase);
            // Hashtable.Add throws on a duplicate key, so listing the same text twice would make
            // the static constructor fail and leave the type unusable, with a
            // TypeInitializationException on access.
            SqlTokens.SymbolTokens.Add("*", SqlTokens.Asterisk);
            SqlTokens.SymbolTokens.Add("=", SqlTokens.Equals);
            SqlTokens.SymbolTokens.Add(":", SqlTokens.Colon);
            SqlTokens.SymbolTokens.Add(",", SqlTokens.Comma);
            SqlTokens.SymbolTokens.Add("-", SqlTokens.Minus);
            SqlTokens.SymbolTokens.Add(".", SqlTokens.Period);
            SqlTokens.SymbolTokens.Add("/", SqlTokens.Slash);
            // Insertion order does not matter to a Hashtable; the open parenthesis maps to 1009
            // and the closing one to 1008 despite the order of these lines.
            SqlTokens.SymbolTokens.Add("(", SqlTokens.OpenParen);
            SqlTokens.SymbolTokens.Add(")", SqlTokens.CloseParen);
            SqlTokens.SymbolTokens.Add(";", SqlTokens.Semicolon);
            // Keywords are stored in upper case, but the case-insensitive comparer lets lower- or
            // mixed-case input match them.
            SqlTokens.KeywordTokens.Add("SELECT", SqlTokens.Select);
            SqlTokens.KeywordTokens.Add("INSERT", SqlTokens.Insert);
            SqlTokens.KeywordTokens.Add("DELETE", SqlTokens.Delete);
            SqlTokens.KeywordTokens.Add("UPDATE", SqlTokens.Update);
            SqlTokens.KeywordTokens.Add("WITH", SqlTokens.With);
            SqlTokens.KeywordTokens.Add("TRUNCATE", SqlTokens.Truncate);
            SqlTokens.KeywordTokens.Add("COMMIT", SqlTokens.Commit);
            SqlTokens.KeywordTokens.Add("ROLLBACK", SqlTokens.Rollback);
            SqlTokens.KeywordTokens.Add("ALTER", SqlTokens.Alter);
            SqlTokens.KeywordTokens.Add("CREATE", SqlTokens.Create);
            SqlTokens.KeywordTokens.Add("DROP", SqlTokens.Drop);
            SqlTokens.KeywordTokens.Add("FROM", SqlTokens.From);
            SqlTokens.KeywordTokens.Add("WHERE", SqlTokens.Where);
            SqlTokens.KeywordTokens.Add("ORDER", SqlTokens.Order);
            SqlTokens.KeywordTokens.Add("BY", SqlTokens.By);
            SqlTokens.KeywordTokens.Add("GROUP", SqlTokens.Group);
            SqlTokens.KeywordTokens.Add("UNION", SqlTokens.Union);
            SqlTokens.KeywordTokens.Add("AS", SqlTokens.As);
            SqlTokens.KeywordTokens.Add("ALL", SqlTokens.All);
            SqlTokens.KeywordTokens.Add("DISTINCT", SqlTokens.Distinct);
            SqlTokens.KeywordTokens.Add("UNIQUE", SqlTokens.Unique);
            SqlTokens.KeywordTokens.Add("INNER", SqlTokens.Inner);
            SqlTokens.KeywordTokens.Add("FULL", SqlTokens.Full);
            SqlTokens.KeywordTokens.Add("LEFT", SqlTokens.Left);
            SqlTokens.KeywordTokens.Add("RIGHT", SqlTokens.Right);
            SqlTokens.KeywordTokens.Add("OUTER", SqlTokens.Outer);
            SqlTokens.KeywordTokens.Add("CROSS", SqlTokens.Cross);
            SqlTokens.KeywordTokens.Add("JOIN", SqlTokens.Join);
            SqlTokens.KeywordTokens.Add("NULL", SqlTokens.Null);
            SqlTokens.KeywordTokens.Add("OR", SqlTokens.Or);
            SqlTokens.KeywordTokens.Add("ON", SqlTokens.On);
            SqlTokens.KeywordTokens.Add("AND", SqlTokens.And);
            SqlTokens.KeywordTokens.Add("INTO", SqlTokens.Into);
            SqlTokens.KeywordTokens.Add("HAVING", SqlTokens.Having);
            SqlTokens.KeywordTokens.Add("USING", SqlTokens.Using);
        }
    }
}
