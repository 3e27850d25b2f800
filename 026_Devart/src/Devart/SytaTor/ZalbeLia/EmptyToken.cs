/*
 * Zero-length token placed at a single position: Start and End are the same point, the text is
 * empty, the span is TextSpan.Empty and Type is 0. It is never end-of-file, hidden or a keyword,
 * and it always reports itself complete.
 */
using System;

using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
    internal class EmptyToken : IToken, ICodeToken
    {
        private Point point;
        public EmptyToken(Point position)
        {
            point = position;
        }

        public Point End
        {
            get { return point; }
        }

        public bool IsEof
        {
            get { return false; }
        }

        public bool IsHidden
        {
            get { return false; }
        }

        private int _tokenType;
        /// <summary>
        /// RealType can be set freely and is independent of Type, which always returns 0.
        /// </summary>
        public int RealType
        {
            get { return _tokenType; }
            set { _tokenType = value; }
        }

        public Point Start
        {
            get { return point; }
        }

        public string Text
        {
            get { return String.Empty; }
        }

        public TextSpan TextSpan 
        {
            get { return TextSpan.Empty;  }
        }

        public int Type
        {
            get { return 0;  }
        }

        public bool IsKeyword
        {
            get { return false; }
        }


        public bool IsComplete
        {
            get { return true; }
        }
    }
}
