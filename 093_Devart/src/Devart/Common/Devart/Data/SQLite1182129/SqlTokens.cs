/*
 * Maps SQL punctuation and keyword text to integer token codes. Symbols get codes 1001 to 1010 and
 * keywords get 2001 to 2035, so the two ranges never overlap. The static constructor fills both
 * tables once, before the class is first used. Both tables compare keys with
 * StringComparer.OrdinalIgnoreCase, so "select", "Select" and "SELECT" all look up 2028.
 */
using System;

namespace Devart.Common.Devart.Data.SQLite1182129
{
    internal class SqlTokens
    {
        /// <summary>
        /// Symbol codes run from 1001 to 1010. Each of them has exactly one entry in SymbolCodes.
        /// </summary>
        public const int Asterisk = 1001;
        public const int Equal = 1002;
        public const int Colon = 1003;
        public const int Comma = 1004;
        public const int Minus = 1005;
        public const int Dot = 1006;
        public const int Slash = 1007;
        public const int RightParen = 1008;
        public const int LeftParen = 1009;
        public const int Semicolon = 1010;
        /// <summary>
        /// Keyword codes run from 2001 to 2035. Each of the 35 has exactly one entry in
        /// KeywordCodes.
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
        /// The table is indexed by raw token text. Text that is not in it gives null from the
        /// Hashtable indexer rather than an exception, and callers get boxed int values back.
        /// </summary>
        public static System.Collections.Hashtable SymbolCodes;
        public static System.Collections.Hashtable KeywordCodes;
        /// <summary>
        /// Each key may appear only once per table, compared ignoring case, because Hashtable.Add
        /// throws ArgumentException on a duplicate key. That error would surface as a
        /// TypeInitializationException on first use of the class.
        /// </summary>
        static SqlTokens()
        {
            SymbolCodes = new System.Collections.Hashtable(StringComparer.OrdinalIgnoreCase);
            KeywordCodes = new System.Collections.Hashtable(StringComparer.OrdinalIgnoreCase);
            SymbolCodes.Add("*", SqlTokens.Asterisk);
            SymbolCodes.Add("=", SqlTokens.Equal);
            SymbolCodes.Add(":", SqlTokens.Colon);
            SymbolCodes.Add(",", SqlTokens.Comma);
            SymbolCodes.Add("-", SqlTokens.Minus);
            SymbolCodes.Add(".", SqlTokens.Dot);
            SymbolCodes.Add("/", SqlTokens.Slash);
            // LeftParen is 1009 and RightParen is 1008. The codes come from the constant
            // declarations, not from the order of these Add calls.
            SymbolCodes.Add("(", SqlTokens.LeftParen);
            SymbolCodes.Add(")", SqlTokens.RightParen);
            SymbolCodes.Add(";", SqlTokens.Semicolon);
            // The keyword entries are added in a different order than the constants are declared.
            // Only the text-to-code pairs matter to lookups, not the insertion order.
            KeywordCodes.Add("SELECT", SqlTokens.Select);
            KeywordCodes.Add("INSERT", SqlTokens.Insert);
            KeywordCodes.Add("DELETE", SqlTokens.Delete);
            KeywordCodes.Add("UPDATE", SqlTokens.Update);
            KeywordCodes.Add("WITH", SqlTokens.With);
            KeywordCodes.Add("TRUNCATE", SqlTokens.Truncate);
            KeywordCodes.Add("COMMIT", SqlTokens.Commit);
            KeywordCodes.Add("ROLLBACK", SqlTokens.Rollback);
            KeywordCodes.Add("ALTER", SqlTokens.Alter);
            KeywordCodes.Add("CREATE", SqlTokens.Create);
            KeywordCodes.Add("DROP", SqlTokens.Drop);
            KeywordCodes.Add("FROM", SqlTokens.From);
            KeywordCodes.Add("WHERE", SqlTokens.Where);
            KeywordCodes.Add("ORDER", SqlTokens.Order);
            KeywordCodes.Add("BY", SqlTokens.By);
            KeywordCodes.Add("GROUP", SqlTokens.Group);
            KeywordCodes.Add("UNION", SqlTokens.Union);
            KeywordCodes.Add("AS", SqlTokens.As);
            KeywordCodes.Add("ALL", SqlTokens.All);
            KeywordCodes.Add("DISTINCT", SqlTokens.Distinct);
            KeywordCodes.Add("UNIQUE", SqlTokens.Unique);
            KeywordCodes.Add("INNER", SqlTokens.Inner);
            KeywordCodes.Add("FULL", SqlTokens.Full);
            KeywordCodes.Add("LEFT", SqlTokens.Left);
            KeywordCodes.Add("RIGHT", SqlTokens.Right);
            KeywordCodes.Add("OUTER", SqlTokens.Outer);
            KeywordCodes.Add("CROSS", SqlTokens.Cross);
            KeywordCodes.Add("JOIN", SqlTokens.Join);
            KeywordCodes.Add("NULL", SqlTokens.Null);
            KeywordCodes.Add("OR", SqlTokens.Or);
            KeywordCodes.Add("ON", SqlTokens.On);
            KeywordCodes.Add("AND", SqlTokens.And);
            KeywordCodes.Add("INTO", SqlTokens.Into);
            KeywordCodes.Add("HAVING", SqlTokens.Having);
            KeywordCodes.Add("USING", SqlTokens.Using);
        }

    }
}
