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
    }
}
