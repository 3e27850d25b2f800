using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The tokens of a script (or of a range of it) as the SQL parser and the code completion read
    /// them, one by one, with where the text ends.
    /// </summary>
    public interface ITokenStreamEx
    {
        /// <summary>The k-th token ahead (1: the current one); past the last, the end-of-file token.</summary>
        IToken LT(int k);

        /// <summary>Moves past the current token.</summary>
        void Consume();

        /// <summary>The place (line, column) after the last token of the stream.</summary>
        Point EofPosition { get; }
    }
}
