/*
 * Maps SQL punctuation and reserved words to integer token codes, so a tokenizer can compare
 * numbers instead of strings. The static constructor fills two case-insensitive tables once,
 * before any member is first used. Symbols holds single-character punctuation with codes from
 * 1001. Keywords holds words with codes from 2001. The two ranges never overlap, so a code alone
 * tells which table it came from.
 */
using System;

namespace Devart.Common.Data.Sql
{
	internal class SqlKeywords
	{
		/// <summary>
		/// Keys are punctuation text and values are the boxed int codes below.
		/// </summary>
		public static System.Collections.Hashtable Symbols;
		/// <summary>
		/// Keys are words and values are boxed codes; lookups ignore case, so "select" and "Select"
		/// both yield Select.
		/// </summary>
		public static System.Collections.Hashtable Keywords;
		
		/// <summary>
		/// Symbol codes occupy 1001 to 1010. A new symbol needs a code in this range and a matching
		/// Add in the static constructor.
		/// </summary>
		public const int Asterisk = 1001;
		public const int Equal = 1002;
		public const int Colon = 1003;
		public const int Comma = 1004;
		public const int Minus = 1005;
		public const int Dot = 1006;
		public const int Slash = 1007;
		public const int CloseParen = 1008;
		public const int OpenParen = 1009;
		public const int Semicolon = 1010;

		/// <summary>
		/// Keyword codes start at 2001, and their numeric order does not follow the order of
		/// registration below.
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

		static SqlKeywords()
		{
			// OrdinalIgnoreCase folds case without culture rules, so lookups behave the same under
			// every locale.
			Symbols = new System.Collections.Hashtable(StringComparer.OrdinalIgnoreCase);
			Keywords = new System.Collections.Hashtable(StringComparer.OrdinalIgnoreCase);

			Symbols.Add("*", Asterisk);
			Symbols.Add("=", Equal);
			Symbols.Add(":", Colon);
			Symbols.Add(",", Comma);
			Symbols.Add("-", Minus);
			Symbols.Add(".", Dot);
			Symbols.Add("/", Slash);
			Symbols.Add("(", OpenParen);
			Symbols.Add(")", CloseParen);
			Symbols.Add(";", Semicolon);

			// Hashtable.Add throws on a duplicate key, so registering a word twice would make the
			// type initializer fail and every later use of the class throw
			// TypeInitializationException.
			Keywords.Add("SELECT", Select);
			Keywords.Add("INSERT", Insert);
			Keywords.Add("DELETE", Delete);
			Keywords.Add("UPDATE", Update);
			Keywords.Add("WITH", With);
			Keywords.Add("TRUNCATE", Truncate);
			Keywords.Add("COMMIT", Commit);
			Keywords.Add("ROLLBACK", Rollback);

			Keywords.Add("ALTER", Alter);
			Keywords.Add("CREATE", Create);
			Keywords.Add("DROP", Drop);

			Keywords.Add("FROM", From);
			Keywords.Add("WHERE", Where);
			Keywords.Add("ORDER", Order);
			Keywords.Add("BY", By);
			Keywords.Add("GROUP", Group);
			Keywords.Add("UNION", Union);
			Keywords.Add("AS", As);
			Keywords.Add("ALL", All);
			Keywords.Add("DISTINCT", Distinct);
			Keywords.Add("UNIQUE", Unique);
			Keywords.Add("INNER", Inner);
			Keywords.Add("FULL", Full);
			Keywords.Add("LEFT", Left);
			Keywords.Add("RIGHT", Right);
			Keywords.Add("OUTER", Outer);
			Keywords.Add("CROSS", Cross);
			Keywords.Add("JOIN", Join);
			Keywords.Add("NULL", Null);
			Keywords.Add("OR", Or);
			Keywords.Add("ON", On);
			Keywords.Add("AND", And);
			Keywords.Add("INTO", Into);
			Keywords.Add("HAVING", Having);
			Keywords.Add("USING", Using);
		}
	}
}
