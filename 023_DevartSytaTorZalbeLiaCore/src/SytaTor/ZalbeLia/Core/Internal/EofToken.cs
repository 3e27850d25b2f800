/*
 * Zero-width placeholder token fixed at one point. Start and End both return the location given to
 * the constructor, Text is empty, TextSpan is TextSpan.Empty and Type is 0. It reports itself
 * complete and not hidden, and RealType is its only settable state, stored without checks.
 */
namespace SytaTor.ZalbeLia.Core.Internal
{
    using System.Drawing;

    using Devart.SytaTor.LanguageService.Lexer;
    using Devart.Shell;
    using Devart.Shell.LanguageService;

    internal class EofToken : IToken, ICodeToken
    {
        private Point _location;
        private int _realType;

        public EofToken(Point p)
        {
            this._location = p;
        }

        public Point End => this._location;

        public bool IsEof => false;

        public bool IsHidden => false;

        public int RealType
        {
            get => this._realType;
            set => this._realType = value;
        }

        public Point Start => this._location;

        public string Text => string.Empty;

        public TextSpan TextSpan => TextSpan.Empty;

        public int Type => 0;
        bool ICodeToken.IsEof => false;

        public bool IsComplete => true;
    }
}
