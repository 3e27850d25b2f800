/*
 * Escapes a string for a URI through DataUtilities.EscapeDataStringChunked and then
 * percent-encodes any ! * ' ( ) left in the result.
 */
using System;
using System.Linq;
using System.Text;

namespace Devart.Data
{
    internal static class UriEscaper
    {
        static readonly string[] UnescapedChars = new[]
        {
            "!"
        , "*"
        , "'"
        , "("
        , ")"
        };

        /// <summary>
        /// Built by index from UnescapedChars, so each entry lines up with its source character.
        /// Static initializers run in textual order, so UnescapedChars is filled first.
        /// </summary>
        static readonly string[] EscapedChars = UnescapedChars
            .Select(item => HexEscape(item))
            .ToArray();

        public static string Escape(string value)
        {
            return EscapeSpecialChars(value);
        }

        static string EscapeSpecialChars(string value)
        {
            // Replacements run one after another on the escaped text, so ( becomes %28.
            StringBuilder result = new StringBuilder(DataUtilities.EscapeDataStringChunked(value));
            for (int i = 0; i < UnescapedChars.Length; i++)
                result.Replace(UnescapedChars[i], EscapedChars[i]);

            return result.ToString();
        }

        static string HexEscape(string character)
        {
            // Only the first character is escaped.
            return Uri.HexEscape(character[0]);
        }
    }
}
