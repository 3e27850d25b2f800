/*
 * Classifies one character at an offset. The checks run in order: underscore, space, the aIsCIT
 * flag, then CaseInsensitiveChar.IsUpper. So at most one of the four flags is set.
 */
using CaseMatching;

namespace CharacterMatching
{
    internal class CharacterInfo
    {
        public int Position;
        public bool IsUnderscore;
        public bool IsSpace;
        public bool IsBoundary;
        public bool IsLetter;
        public char Character;

        public CharacterInfo(char aChar, int aOffset, bool aIsCIT)
        {
            this.Position = aOffset;
            this.Character = aChar;
            if (aChar == '_')
            {
                IsUnderscore = true;
            }
            else if (aChar == ' ')
            {
                IsSpace = true;
            }
            else if (aIsCIT)
            {
                IsBoundary = true;
            }
            else if (CaseInsensitiveChar.IsUpper(aChar))
            {
                IsLetter = true;
            }
        }
        
        /// <summary>
        /// True when any flag is set or the character sits at offset 0. A character that fails all
        /// four checks at a nonzero offset gives false.
        /// </summary>
        public bool IsIgnored()
        {
            return IsUnderscore || IsSpace || IsBoundary || IsLetter || Position == 0;
        }
    }
}
