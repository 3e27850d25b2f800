/*
 * Holds state for a letter-by-letter search. LetterInfo keeps a filter character in both cases,
 * for case-insensitive comparison, along with two index links. SearchState tracks the running
 * match and keeps the best one seen; Save replaces that best match only with a strictly longer
 * one. SearchEntryState adds a start index and a per-character index array, and FirstLetterState
 * adds delimiter counters.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

using Devart.Common;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia
{
    #region Helpers

    internal struct LetterInfo
    {
        #region Var
        public char Lowercase;
        public char Uppercase;

        public int NextIndex;
        public int SameLetterIndex;

        private bool isUpper;
        #endregion

        #region Methods 
        public LetterInfo(char original, int nextIndex)
        {
            this.isUpper = IsUpper(original);
            if (isUpper)
            {
                this.Uppercase = original;
                this.Lowercase = ToLower(original);
            }
            else
            {
                this.Lowercase = original;
                this.Uppercase = ToUpper(original);
            }

            this.NextIndex = nextIndex;
            // SameLetterIndex starts out equal to NextIndex.
            this.SameLetterIndex = nextIndex;
        }

        public bool IsEqual(char symbol)
        {
            return symbol == Lowercase || symbol == Uppercase;
        }

        /// <summary>
        /// ASCII letters are decided by range checks, and every other character falls back to
        /// char.IsUpper.
        /// </summary>
        public static bool IsUpper(char symbol)
        {
            if (symbol >= 'A' && symbol <= 'Z')
                return true;
            if (symbol >= 'a' && symbol <= 'z')
                return false;

            return char.IsUpper(symbol);
        }

        private static char ToUpper(char a)
        {
            // Example: 'b' (98) minus 32 gives 'B' (66); non-ASCII characters use
            // invariant-culture casing.
            if (a >= 'a' && a <= 'z')
                return (char)(a - ('a' - 'A'));
            return char.ToUpper(a, CultureInfo.InvariantCulture);
        }

        private static char ToLower(char a)
        {
            if (a >= 'A' && a <= 'Z')
                return (char)(a + ('a' - 'A'));
            return char.ToLower(a, CultureInfo.InvariantCulture);
        }
        #endregion
    }

    internal class SearchState
    {
        private MatchType _partialMatchType;
        public MatchType PartialMatchType
        {
            get { return _partialMatchType; }
        }
        private int _partialMatchCount;
        public int PartialMatchCount
        {
            get { return _partialMatchCount; }
        }

        private int _partialLastSymbol = -1;
        public int PartialLastSymbol
        {
            get { return _partialLastSymbol; }
        }
        public int CurrentLastSymbol = -1;

        public MatchType CurrentMatchType;
        public int CurrentMatchCount;

        public virtual void Save()
        {
            // Only a strictly longer match replaces the saved one, so a tie keeps the earlier
            // match; a saved count of 3 and a current count of 3 leave the saved state unchanged.
            if(CurrentMatchCount > _partialMatchCount)
            {
                _partialMatchType = CurrentMatchType;
                _partialMatchCount = CurrentMatchCount;
                _partialLastSymbol = CurrentLastSymbol;
            }
        }

        public void Clear()
        {
            Clear(false);
        }

        /// <summary>
        /// The current match is always reset, and the saved best is reset only when asked.
        /// </summary>
        public void Clear(bool clearPartial)
        {
            CurrentMatchType = MatchType.None;
            CurrentMatchCount = 0;

            // PartialLastSymbol keeps its value even when clearPartial is true.
            if(clearPartial)
            {
                _partialMatchType = MatchType.None;
                _partialMatchCount = 0;
            }
        }
    }

    internal class SearchEntryState : SearchState
    {
        #region Var

        private int _partialStartIndex;
        public int PartialStartIndex
        {
            get { return _partialStartIndex; }
        }

        /// <summary>
        /// Sized to the length passed to the constructor.
        /// </summary>
        public int[] CharacterIndexes;

        public int CurrentStartIndex;

        public int ValidCharactesCount;

        public LetterInfo CurrentFilterLetter;
        #endregion

        #region Methods
        public SearchEntryState(int charactesLength, LetterInfo currentFilterLetter)
        {
            CharacterIndexes = new int[charactesLength];
            CurrentFilterLetter = currentFilterLetter;
        }

        public override void Save()
        {
            // This comparison runs before base.Save raises PartialMatchCount, so the start index
            // is updated in exactly the same case as the other saved values.
            if (CurrentMatchCount > PartialMatchCount)
                _partialStartIndex = CurrentStartIndex;

            base.Save();
        }
        #endregion
    }

    internal class FirstLetterState : SearchState
    {
        public int StartDelimitersCount;
        public bool PrevIsDelimiter;
    }

    #endregion
}
