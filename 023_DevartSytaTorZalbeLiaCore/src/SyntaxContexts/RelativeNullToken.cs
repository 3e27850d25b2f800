/*
 * Zero-width placeholder for an empty identifier part, such as the part after a trailing dot in
 * "t.". Start and End are the same given point, its text is empty, and its span is TextSpan.Empty.
 */
using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;
using Devart.Shell.LanguageService;


namespace Devart.SytaTor.ZalbeLia.Core.SyntaxContexts
{
    internal class RelativeNullToken : IToken, ICodeToken
    {
        private Point position;
        private int realType;

        public RelativeNullToken(Point position)
        {
            this.position = position;
        }

        #region IToken Members

        public Point End
        {
            get { return position; }
        }

        public bool IsEof
        {
            get { return false; }
        }

        public bool IsHidden
        {
            get { return false; }
        }

        public int RealType
        {
            get { return realType; }
            set { realType = value; }
        }

        public Point Start
        {
            get { return position; }
        }

        public string Text
        {
            get { return string.Empty; }
        }

        public TextSpan TextSpan
        {
            // The span is empty and not built from the stored position.
            get { return TextSpan.Empty; }
        }

        public int Type
        {
            get { return 0; }
        }

        public bool IsKeyword
        {
            get { return false; }
        }

        public bool IsComplete
        {
            get { return true; }
        }

        #endregion
    }
}
