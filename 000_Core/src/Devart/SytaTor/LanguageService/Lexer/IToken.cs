using System.Drawing;

namespace Devart.SytaTor.LanguageService.Lexer
{
    /// <summary>
    /// A token of the SQL lexer as the code completion reads it: its text, its kind and where it
    /// starts and ends in the document (line, column).
    /// </summary>
    public interface IToken
    {
        Point Start { get; }

        Point End { get; }

        string Text { get; }

        int Type { get; }

        /// <summary>The kind the parser took the token for (a keyword used as a name...).</summary>
        int RealType { get; }

        Devart.Shell.TextSpan TextSpan { get; }

        bool IsEof { get; }

        bool IsHidden { get; }

        /// <summary>False for a token cut off by the caret (an unclosed quote).</summary>
        bool IsComplete { get; }
    }
}
