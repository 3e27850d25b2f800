/*
 * Represents one pattern character in both its lower and upper case, so a candidate character
 * matches if it equals either form. It also carries a position, which starts out stored in two
 * separate fields.
 */
using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace CaseMatching
{
	#region CaseInsensitiveChar

	internal struct CaseInsensitiveChar
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CaseInsensitiveChar(char ch, int position)
		{
			isUpper = IsUpper(ch);
			if (isUpper)
			{
				UpperChar = ch;
				LowerChar = ToLower(ch);
			}
			else
			{
				LowerChar = ch;
				UpperChar = ToUpper(ch);
			}
			StartPosition = position;
			OriginalIndex = position;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Matches(char ch)
		{
			return ch == LowerChar || ch == UpperChar;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static char ToLower(char ch)
		{
			// ASCII letters are shifted by 32 directly, e.g. 'A' (65) becomes 'a' (97). Other
			// characters use invariant-culture rules, so results do not vary with the current
			// locale.
			if ((ch >= 'A') && (ch <= 'Z'))
				return (char)(ch + 32);

			return char.ToLower(ch, CultureInfo.InvariantCulture);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static char ToUpper(char ch)
		{
			if ((ch >= 'a') && (ch <= 'z'))
				return (char)(ch - 32);

			return char.ToUpper(ch, CultureInfo.InvariantCulture);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsUpper(char a)
		{
			if (a >= 'A' && a <= 'Z')
				return true;
			if (a >= 'a' && a <= 'z')
				return false;

			return char.IsUpper(a);
		}

		public char LowerChar;
		public char UpperChar;

		public int StartPosition;
		public int OriginalIndex;

		private bool isUpper;
	}

	#endregion // CaseInsensitiveChar
}
