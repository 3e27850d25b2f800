/*
 * Classifies one character of a name by the first kind that matches, checked as underscore, then
 * space, then case change, then separator, so callers can ask whether a word starts there.
 */
namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Describes a character of a name and whether a word starts at it.
    /// </summary>
    internal class CharInfo
    {
        public int Index;
        public bool IsUnderscore;
        public bool IsSpace;
        public bool IsCaseChange;
        public bool IsSeparator;
        public char Character;

        /// <summary>
        /// The checks return early, so at most one flag is set; an underscore passed with
        /// isCaseChange true is marked only as an underscore.
        /// </summary>
        public CharInfo(char character, int index, bool isCaseChange)
        {
            Index = index;
            Character = character;
            if (character == '_')
            {
                IsUnderscore = true;
                return;
            }
            if (character == ' ')
            {
                IsSpace = true;
                return;
            }
            if (isCaseChange)
            {
                IsCaseChange = true;
                return;
            }
            if (CharHelper.IsSeparator(character))
            {
                IsSeparator = true;
            }
        }

        public bool IsWordStart
        {
            get
            {
                // Index 0 is a word start even with no flag set, so the first character of a name
                // always begins a word.
                return IsUnderscore || IsSpace || IsCaseChange || IsSeparator || Index == 0;
            }
        }
    }
}
