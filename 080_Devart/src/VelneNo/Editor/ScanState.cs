/*
 * Holds the per-scan position and token context used while scanning editor text, as a mutable
 * struct that Reset returns to an unset state.
 */
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
    internal struct ScanState
    {
        public TextOptions Cursor;
        public int Line;
        public int Column;
        public LineContent Frame;
        public string Prefix;
        public string Separator;
        public string Quote;
        public int Depth;
        public IMarker SyntaxInfo;
        public int Start;
        public int End;
        public TokenKind Mode;

        /// <summary>
        /// Every position and index becomes -1 and every reference null, so Reset must run before a
        /// new scan reuses the struct.
        /// </summary>
        public void Reset()
        {
            this.Cursor = TextOptions.Default;
            this.Line = -1;
            this.Column = -1;
            this.Frame = null;
            this.Prefix = null;
            this.Separator = null;
            this.Quote = null;
            this.Depth = -1;
            this.SyntaxInfo = null;
            this.Start = -1;
            this.End = -1;
            this.Mode = TokenKind.Plain;
        }
    }
}
