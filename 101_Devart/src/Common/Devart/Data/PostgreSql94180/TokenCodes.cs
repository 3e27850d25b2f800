/*
 * Maps SQL punctuation and keywords to integer token codes. The constants give symbols codes from
 * 1001 to 1010 and keywords codes from 2001 to 2035. The static constructor fills two lookup
 * tables, Symbols and Keywords, that turn the text of a token into the same codes, and every
 * constant has exactly one entry. Lookups return boxed ints, so callers cast the result to int
 * before comparing it with the constants.
 */
namespace Devart.Common.Devart.Data.PostgreSql94180
{
	#region ЛЙБЫ

	using System.Collections;
	using System;

	#endregion


	internal class TokenCodes
	{
		// Поля
		public static Hashtable Symbols;
		/// <summary>
		/// Keyed by upper-case keyword text, but because of the comparer a lookup for "select" or
		/// "Select" also finds SELECT (2028). A word that is not listed, such as LIMIT, gives null
		/// rather than a code.
		/// </summary>
		public static Hashtable Keywords;
		/// <summary>
		/// Symbol codes run from 1001 to 1010 and keyword codes start at 2001, so the range of a
		/// code tells a symbol from a keyword.
		/// </summary>
		public const int Asterisk = 1001;
		public const int Equal = 1002;
		public const int Colon = 1003;
		public const int Comma = 1004;
		public const int Minus = 1005;
		public const int Dot = 1006;
		public const int Slash = 1007;
		public const int RightParenthesis = 1008;
		public const int LeftParenthesis = 1009;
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

		// Методы
		static TokenCodes()
		{
			// OrdinalIgnoreCase makes lookups case-insensitive without culture rules.
			// Hashtable.Add throws on a duplicate key, so each text may be listed only once.
			Symbols = new Hashtable(StringComparer.OrdinalIgnoreCase);
			Keywords = new Hashtable(StringComparer.OrdinalIgnoreCase);
			Symbols.Add("*", 1001);
			Symbols.Add("=", 1002);
			Symbols.Add(":", 1003);
			Symbols.Add(",", 1004);
			Symbols.Add("-", 1005);
			Symbols.Add(".", 1006);
			Symbols.Add("/", 1007);
			// The parentheses are added in reverse order of their codes: "(" gets LeftParenthesis
			// (1009) and ")" gets RightParenthesis (1008).
			Symbols.Add("(", 1009);
			Symbols.Add(")", 1008);
			Symbols.Add(";", 1010);
			Keywords.Add("SELECT", 2028);
			Keywords.Add("INSERT", 2029);
			Keywords.Add("DELETE", 2030);
			Keywords.Add("UPDATE", 2031);
			Keywords.Add("WITH", 2032);
			Keywords.Add("TRUNCATE", 2033);
			Keywords.Add("COMMIT", 2034);
			Keywords.Add("ROLLBACK", 2035);
			Keywords.Add("ALTER", 2025);
			Keywords.Add("CREATE", 2026);
			Keywords.Add("DROP", 2027);
			Keywords.Add("FROM", 2001);
			Keywords.Add("WHERE", 2002);
			Keywords.Add("ORDER", 2003);
			Keywords.Add("BY", 2004);
			Keywords.Add("GROUP", 2005);
			Keywords.Add("UNION", 2006);
			Keywords.Add("AS", 2007);
			Keywords.Add("ALL", 2008);
			Keywords.Add("DISTINCT", 2009);
			Keywords.Add("UNIQUE", 2010);
			Keywords.Add("INNER", 2012);
			Keywords.Add("FULL", 2023);
			Keywords.Add("LEFT", 2013);
			Keywords.Add("RIGHT", 2014);
			Keywords.Add("OUTER", 2015);
			Keywords.Add("CROSS", 2017);
			Keywords.Add("JOIN", 2016);
			Keywords.Add("NULL", 2018);
			Keywords.Add("OR", 2019);
			Keywords.Add("ON", 2011);
			Keywords.Add("AND", 2020);
			Keywords.Add("INTO", 2021);
			Keywords.Add("HAVING", 2022);
			Keywords.Add("USING", 2024);
		}
	}
}
