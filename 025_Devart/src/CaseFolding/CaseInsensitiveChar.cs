/*
 * Pairs a character with both of its case forms so that Matches accepts either one, using ASCII
 * arithmetic for English letters and invariant-culture conversion for any other character; the
 * constructor stores the given position in both position fields.
 */
using System;
using System.Globalization;

namespace CaseFolding
{
	internal struct CaseInsensitiveChar
	{
		public char LowerChar;
		public char UpperChar;
		public int Position;
		public int OriginalPosition;
		private bool upper;

		public CaseInsensitiveChar(char ch, int pos)
		{
			upper = IsUpperCase(ch);
			if (upper)
			{
				UpperChar = ch;
				LowerChar = ToLower(ch);
			}
			else
			{
				LowerChar = ch;
				UpperChar = ToUpper(ch);
			}

			Position = pos;
			OriginalPosition = pos;
		}

		public bool Matches(char ch)
		{
			return ch == LowerChar || ch == UpperChar;
		}

		public static bool IsUpperCase(char c)
		{
			if (c >= 'A' && c <= 'Z')
				return true;
			if (c >= 'a' && c <= 'z')
				return false;

			return Char.IsUpper(c);
		}

		private static char ToUpper(char c)
		{
			if (c >= 'a' && c <= 'z')
				return (char)(c - 32);

			return Char.ToUpper(c, CultureInfo.InvariantCulture);
		}

		private static char ToLower(char c)
		{
			if (c >= 'A' && c <= 'Z')
				return (char)(c + 32);

			return Char.ToLower(c, CultureInfo.InvariantCulture);
		}
	}
}
