/*
 * Classifies one character of a name. The constructor stores the character and a position and sets
 * at most one of four flags, testing for underscore, then space, then the filter argument, then
 * the letter test.
 */
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.LanguageService.Lexer;
using System.Runtime.CompilerServices;

namespace NameParsing
{
    internal class NamePart
    {

        /// <summary>
        /// Возвращает или задает позицию идентификатора
        /// </summary>
        public int Length;

        public bool IsUnderscore;
        public bool IsSpace;
        public bool IsFilter;
        public bool IsLetter;
        public char Symbol;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NamePart(char character, int location, bool isFiter)
        {
            // Length receives the location argument, not a length.
            this.Length = location;
            this.Symbol = character;
            if (character == '_')
            {
                this.IsUnderscore = true;
            }
            else
            {
                if (character == ' ')
                {
                    this.IsSpace = true;
                }
                else
                {
                    // The filter flag is reached only after the underscore and space tests, so '_'
                    // or ' ' is never marked as filter even when isFiter is true.
                    if (isFiter)
                    {
                        this.IsFilter = true;
                    }
                    else
                    {
                        if (vONsB7MbapPHoNXxgkC.u0XRb4MsNwj5X2LVEZ6.aRnwEroDwo(character))
                        {
                            this.IsLetter = true;
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsIgnorable()
        {
            // True when any flag is set or Length is zero; for example, a digit at location 0 with
            // no flags set still counts as ignorable.
            return (((this.IsUnderscore || this.IsSpace) || (this.IsFilter || this.IsLetter)) || (this.Length == 0));
        }
    }
}
