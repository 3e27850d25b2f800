using System.Drawing;

namespace Devart.SytaTor.LanguageService.Lexer
{
    /// <summary>
    /// A token of the SQL lexer as a token stream gives it: its kind, text and place in the document
    /// (line, column), and the kind the parser took it for.
    /// </summary>
    public class SqlToken : IToken, Devart.Shell.LanguageService.ICodeToken
    {
        /// <summary>The type of the end-of-file token.</summary>
        public const int EofType = -1;

        public SqlToken(int type, string text, Point start, Point end, bool isHidden = false)
        {
            Type = type;
            RealType = type;
            Text = text;
            Start = start;
            End = end;
            IsHidden = isHidden;
            IsComplete = true;
        }

        public int Type { get; }

        /// <summary>The kind the parser took the token for (a keyword used as a name...); the lexer's type until it is set.</summary>
        public int RealType { get; set; }

        public string Text { get; }

        public Point Start { get; }

        public Point End { get; }

        public bool IsHidden { get; }

        public bool IsComplete { get; set; }

        /// <summary>The lines of the text the token was read from (a function call's raw text is cut from them).</summary>
        public Devart.Shell.IStringListEx TextSource { get; set; }

        public bool IsEof => Type == EofType;

        public Devart.Shell.TextSpan TextSpan => new Devart.Shell.TextSpan(Start, End);
    }
}
