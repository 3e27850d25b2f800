/*
 * Bookkeeping types for a letter-by-letter, case-insensitive match search. LetterInfo stores both
 * case forms of one filter letter. SearchState tracks the current match and keeps the longest
 * partial match recorded by Save. SearchEntryState also remembers where that best match started,
 * and FirstLetterState adds delimiter counters.
 */
using System;
namespace Devart.SytaTor.ZalbeLia
{
	internal struct LetterInfo
	{
		private const char UpperA = 'A';
		private const char UpperZ = 'Z';
		private const char LowerA = 'a';
		private const char LowerZ = 'z';
		private const int CaseDelta = ('a' - 'A');

		public char Lowercase;

		public char Uppercase;

		public int NextIndex;

		public int SameLetterIndex;

		private bool defaultIsUpper;

		/// <summary>
		/// The case of the original decides which field it fills, and the other field is derived
		/// from it. For example, 'q' gives Lowercase 'q' and Uppercase 'Q' (113 - 32 = 81). Both
		/// indexes start at nextIndex.
		/// </summary>
		public LetterInfo(char original, int nextIndex)
		{
			this.defaultIsUpper = LetterInfo.IsUpper(original);
			if (this.defaultIsUpper)
			{
				this.Uppercase = original;
				this.Lowercase = LetterInfo.ToLower(original);
			}
			else
			{
				this.Lowercase = original;
				this.Uppercase = LetterInfo.ToUpper(original);
			}
			this.NextIndex = nextIndex;
			this.SameLetterIndex = nextIndex;
		}

		public bool IsEqual(char symbol)
		{
			return (symbol == this.Lowercase || symbol == this.Uppercase);
		}

		/// <summary>
		/// ASCII letters are decided by range, and anything else goes to char.IsUpper. Digits and
		/// punctuation therefore count as lowercase, and both case fields hold the same character,
		/// as with '1'.
		/// </summary>
		public static bool IsUpper(char symbol)
		{
			if (symbol >= 'A' && symbol <= 'Z')
			{
				return true;
			}
			if (symbol >= 'a' && symbol <= 'z')
			{
				return false;
			}
			return char.IsUpper(symbol);
		}

		private static char ToUpper(char symbol)
		{
			if (symbol >= 'a' && symbol <= 'z')
			{
				return (char)((int)symbol - LetterInfo.CaseDelta);
			}
			return char.ToUpper(symbol, System.Globalization.CultureInfo.InvariantCulture);
		}

		private static char ToLower(char symbol)
		{
			if (symbol >= 'A' && symbol <= 'Z')
			{
				return (char)((int)symbol + LetterInfo.CaseDelta);
			}
			return char.ToLower(symbol, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
	internal class SearchState
	{
		public MatchType PartialMatchType
		{
			get
			{
				return this.partialMatchType;
			}
		}

		public int PartialMatchCount
		{
			get
			{
				return this.partialMatchCount;
			}
		}

		public int PartialLastSymbol
		{
			get
			{
				return this.partialLastSymbol;
			}
		}

		private int partialLastSymbol = -1;

		private MatchType partialMatchType;

		private int partialMatchCount;

		public MatchType CurrentMatchType;

		public int CurrentMatchCount;

		public int CurrentLastSymbol = -1;

		/// <summary>
		/// Only a strictly longer current match replaces the saved partial one, so on a tie the
		/// earlier match is kept.
		/// </summary>
		public virtual void Save()
		{
			if (this.CurrentMatchCount > this.partialMatchCount)
			{
				this.partialMatchType = this.CurrentMatchType;
				this.partialMatchCount = this.CurrentMatchCount;
				this.partialLastSymbol = this.CurrentLastSymbol;
			}
		}

		public void Clear()
		{
			this.Clear(false);
		}

		public void Clear(bool clearPartial)
		{
			this.CurrentMatchType = MatchType.None;
			this.CurrentMatchCount = 0;
			if (clearPartial)
			{
				this.partialMatchType = MatchType.None;
				this.partialMatchCount = 0;
			}
		}
	}
	internal class SearchEntryState : SearchState
	{
		private int partialStartIndex;

		public int[] CharacterIndexes;

		public int CurrentStartIndex;

		public int ValidCharactesCount;

		public LetterInfo CurrentFilterLetter;

		public int PartialStartIndex
		{
			get
			{
				return this.partialStartIndex;
			}
		}

		public SearchEntryState(int charactesLength, LetterInfo currentFilterLetter)
		{
			this.CharacterIndexes = new int[charactesLength];
			this.CurrentFilterLetter = currentFilterLetter;
		}

		public override void Save()
		{
			// This comparison must run before base.Save. That call raises PartialMatchCount to the
			// current count, so the test would be false afterwards.
			if (this.CurrentMatchCount > this.PartialMatchCount)
			{
				this.partialStartIndex = this.CurrentStartIndex;
			}
			base.Save();
		}
	}
	internal class FirstLetterState : SearchState
	{
		public int StartDelimitersCount;

		public bool PrevIsDelimiter;
	}
}
