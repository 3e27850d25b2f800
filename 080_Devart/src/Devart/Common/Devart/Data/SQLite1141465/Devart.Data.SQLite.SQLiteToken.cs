/*
 * Maps SQL punctuation and keywords to integer token codes through two case-insensitive lookup
 * tables that the static constructor fills once. Symbols take codes 1001 to 1010 and keywords take
 * 2001 to 2035, so the two ranges never overlap and a code alone tells which table it belongs to.
 * A lookup such as Keywords["select"] returns the boxed int 2028, which must be unboxed with an
 * (int) cast. A text found in neither table returns null.
 */
using System;
using System.Collections;

namespace Devart.Common.Devart.Data.SQLite1141465
{
	internal class SqlTokens
	{
		/// <summary>
		/// Symbol codes; each one is registered in Symbols under its single-character text.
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
		/// Keyword codes; every value from 2001 to 2035 is registered in Keywords under its
		/// upper-case spelling.
		/// </summary>
		public const int FromKeyword = 2001;

		public const int WhereKeyword = 2002;

		public const int OrderKeyword = 2003;

		public const int ByKeyword = 2004;

		public const int GroupKeyword = 2005;

		public const int UnionKeyword = 2006;

		public const int AsKeyword = 2007;

		public const int AllKeyword = 2008;

		public const int DistinctKeyword = 2009;

		public const int UniqueKeyword = 2010;

		public const int OnKeyword = 2011;

		public const int InnerKeyword = 2012;

		public const int LeftKeyword = 2013;

		public const int RightKeyword = 2014;

		public const int OuterKeyword = 2015;

		public const int JoinKeyword = 2016;

		public const int CrossKeyword = 2017;

		public const int NullKeyword = 2018;

		public const int OrKeyword = 2019;

		public const int AndKeyword = 2020;

		public const int IntoKeyword = 2021;

		public const int HavingKeyword = 2022;

		public const int FullKeyword = 2023;

		public const int UsingKeyword = 2024;

		public const int AlterKeyword = 2025;

		public const int CreateKeyword = 2026;

		public const int DropKeyword = 2027;

		public const int SelectKeyword = 2028;

		public const int InsertKeyword = 2029;

		public const int DeleteKeyword = 2030;

		public const int UpdateKeyword = 2031;

		public const int WithKeyword = 2032;

		public const int TruncateKeyword = 2033;

		public const int CommitKeyword = 2034;

		public const int RollbackKeyword = 2035;

		/// <summary>
		/// The key is the symbol text and the value is the boxed code; the table is static and
		/// shared by every caller.
		/// </summary>
		public static Hashtable Symbols;

		public static Hashtable Keywords;

		static SqlTokens()
		{
			// OrdinalIgnoreCase makes lookups ignore letter case without applying culture rules,
			// so "From" and "FROM" both find 2001.
			SqlTokens.Symbols = new Hashtable(StringComparer.OrdinalIgnoreCase);
			SqlTokens.Keywords = new Hashtable(StringComparer.OrdinalIgnoreCase);
			// The tables repeat the constant values as literals, so changing a constant means
			// changing its literal here too. Hashtable.Add throws on a duplicate key, and here
			// that would surface as a TypeInitializationException the first time the type is used.
			SqlTokens.Symbols.Add("*", 1001);
			SqlTokens.Symbols.Add("=", 1002);
			SqlTokens.Symbols.Add(":", 1003);
			SqlTokens.Symbols.Add(",", 1004);
			SqlTokens.Symbols.Add("-", 1005);
			SqlTokens.Symbols.Add(".", 1006);
			SqlTokens.Symbols.Add("/", 1007);
			// The parentheses are added out of numeric order; only the pairing matters: "(" is
			// LeftParen 1009 and ")" is RightParen 1008.
			SqlTokens.Symbols.Add("(", 1009);
			SqlTokens.Symbols.Add(")", 1008);
			SqlTokens.Symbols.Add(";", 1010);
			SqlTokens.Keywords.Add("SELECT", 2028);
			SqlTokens.Keywords.Add("INSERT", 2029);
			SqlTokens.Keywords.Add("DELETE", 2030);
			SqlTokens.Keywords.Add("UPDATE", 2031);
			SqlTokens.Keywords.Add("WITH", 2032);
			SqlTokens.Keywords.Add("TRUNCATE", 2033);
			SqlTokens.Keywords.Add("COMMIT", 2034);
			SqlTokens.Keywords.Add("ROLLBACK", 2035);
			SqlTokens.Keywords.Add("ALTER", 2025);
			SqlTokens.Keywords.Add("CREATE", 2026);
			SqlTokens.Keywords.Add("DROP", 2027);
			SqlTokens.Keywords.Add("FROM", 2001);
			SqlTokens.Keywords.Add("WHERE", 2002);
			SqlTokens.Keywords.Add("ORDER", 2003);
			SqlTokens.Keywords.Add("BY", 2004);
			SqlTokens.Keywords.Add("GROUP", 2005);
			SqlTokens.Keywords.Add("UNION", 2006);
			SqlTokens.Keywords.Add("AS", 2007);
			SqlTokens.Keywords.Add("ALL", 2008);
			SqlTokens.Keywords.Add("DISTINCT", 2009);
			SqlTokens.Keywords.Add("UNIQUE", 2010);
			SqlTokens.Keywords.Add("INNER", 2012);
			SqlTokens.Keywords.Add("FULL", 2023);
			SqlTokens.Keywords.Add("LEFT", 2013);
			SqlTokens.Keywords.Add("RIGHT", 2014);
			SqlTokens.Keywords.Add("OUTER", 2015);
			SqlTokens.Keywords.Add("CROSS", 2017);
			SqlTokens.Keywords.Add("JOIN", 2016);
			SqlTokens.Keywords.Add("NULL", 2018);
			SqlTokens.Keywords.Add("OR", 2019);
			SqlTokens.Keywords.Add("ON", 2011);
			SqlTokens.Keywords.Add("AND", 2020);
			SqlTokens.Keywords.Add("INTO", 2021);
			SqlTokens.Keywords.Add("HAVING", 2022);
			SqlTokens.Keywords.Add("USING", 2024);
		}

		/// <summary>
		/// The class holds no instance state; every member is static, so an instance offers nothing
		/// beyond the type itself.
		/// </summary>
		public SqlTokens()
		{
		}
	}
}
