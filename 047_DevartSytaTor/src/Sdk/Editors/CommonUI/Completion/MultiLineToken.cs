/*
 * A token spanning several lines, which stores the start offset and number of its last line rather
 * than deriving them from the line where it starts.
 */
using Devart.Common;

namespace Devart.SytaTor.Sdk.Editors.CommonUI.Completion
{
    internal class MultiLineToken : Token
    {
        private readonly int _endLineBegin;
        private readonly int _endLineNumber;

        public MultiLineToken(
            TokenType type, 
            object attribute, 
            int position, 
            int length, 
            int lineNumber,
            int linePosition,
            int endPosition, 
            int endLineBegin, 
            int endLineNumber)
            : base(type, attribute, position, length, lineNumber, linePosition, endPosition)
        {
            this._endLineBegin = endLineBegin;
            this._endLineNumber = endLineNumber;
        }

        public override int EndLineBegin => this._endLineBegin;

        public override int EndLineNumber => this._endLineNumber;

        /// <summary>
        /// Column on the last line. Example: EndPosition 57 with the last line beginning at 50
        /// gives 7.
        /// </summary>
        public override int EndLinePosition => EndPosition - this._endLineBegin;
    }
}
