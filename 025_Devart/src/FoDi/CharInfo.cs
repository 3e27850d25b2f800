/*
 * Holds a character with its lower- and upper-case forms and a position, so IsChar can test a
 * character without regard to case. ASCII letters are converted by arithmetic; other characters
 * use invariant-culture conversion.
 */
using System;
using System.Globalization;

namespace FoDi
{
	internal struct CharInfo
	{
		public char Lower;
		public char Upper;
		public int Index;
		public int LastIndex;
		
		bool isUpper;

		/// <summary>
		/// Index and LastIndex both start at the given position.
		/// </summary>
		public CharInfo(char c, int index)
		{
			isUpper = IsUpper(c);	
			if(isUpper)
			{
				Upper = c;
				Lower = ToLower(c);
			}
			else
			{
				// Example: 'a' is not upper, so Lower is 'a' and Upper becomes 'A' (97 - 32 = 65).
				Lower = c;
				Upper = ToUpper(c);
			}
			Index = index;
			LastIndex = index;
		}

		public bool IsChar(char c)
		{
			return c == Lower || c == Upper;
		}

		public static bool IsUpper(char c)
		{
			if(c >= 'A' && c <= 'Z')
				return true;

			if(c >= 'a' && c <= 'z')
				return false;

			// Non-ASCII characters fall back to the Unicode upper-case check.
			return Char.IsUpper(c);
		}
		
		static char ToUpper(char c)
		{
			if(c >= 'a' && c <= 'z')
				return (char)(c - 32);
			else
				return Char.ToUpper(c, CultureInfo.InvariantCulture);
		}

		static char ToLower(char c)
		{
			if(c >= 'A' && c <= 'Z')
				return (char)(c + 32);
			else
				return Char.ToLower(c, CultureInfo.InvariantCulture);
		}
	}
}
