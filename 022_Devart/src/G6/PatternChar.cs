/*
 * One character of a search pattern. It stores both cases of the character, so Matches compares
 * case-insensitively with two equality checks, and it also stores its position.
 */
using System;
using System.Globalization;
namespace G6
{
	internal struct PatternChar
	{
		public PatternChar(char ch, int position)
		{
			this.isUpper = PatternChar.IsUpper(ch);
			if (this.isUpper)
			{
				this.UpperChar = ch;
				this.LowerChar = PatternChar.ToLowerFast(ch);
			}
			else
			{
				this.LowerChar = ch;
				this.UpperChar = PatternChar.ToUpperFast(ch);
			}
			// Position and StartPosition both start at the given index.
			this.Position = position;
			this.StartPosition = position;
		}

		public bool Matches(char ch)
		{
			return ch == this.LowerChar || ch == this.UpperChar;
		}

		public static bool IsUpper(char ch)
		{
			// ASCII characters are tested by range; all other characters fall back to
			// char.IsUpper.
			return (ch >= 'A' && ch <= 'Z') || (!(ch >= 'a' && ch <= 'z') && char.IsUpper(ch));
		}

		private static char ToUpperFast(char ch)
		{
			if (ch >= 'a' && ch <= 'z')
			{
				// A space is 32, the distance between ASCII cases, so 'a' (97) becomes 'A' (65).
				return (char)(ch - ' ');
			}
			return char.ToUpper(ch, CultureInfo.InvariantCulture);
		}

		private static char ToLowerFast(char ch)
		{
			if (ch >= 'A' && ch <= 'Z')
			{
				return (char)(ch + ' ');
			}
			return char.ToLower(ch, CultureInfo.InvariantCulture);
		}

		public char LowerChar;

		public char UpperChar;

		public int Position;

		public int StartPosition;

		private bool isUpper;
	}
}
