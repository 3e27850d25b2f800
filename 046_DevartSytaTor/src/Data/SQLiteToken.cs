/*
 * A token that stores where its last line begins and that line's number, so a token spanning
 * several lines reports its end from the stored values.
 */
namespace Devart.SytaTor.Data
{
    using Devart.Common;

    internal class SQLiteToken : Token
    {
        readonly int multilineEndPosition = 0;     
        readonly int multilineEndLine = 0;

        public SQLiteToken(TokenType type, object value, int startPosition, int startLine, int startLinePosition, int startLineBegin,
            int endPosition, int endLineBegin, int endLineNumber) :
            base(type, value, startPosition, startLine, startLinePosition, startLineBegin, endPosition)
        {
            this.multilineEndLine = endLineNumber;
            this.multilineEndPosition = endLineBegin;            
        }

        public override int EndLineBegin {
            get { return this.multilineEndPosition; }
        }

        public override int EndLineNumber {
            get { return this.multilineEndLine; }
        }

        public override int EndLinePosition {
            // Gives the column of the end within its last line: for example, EndPosition 57 with
            // the last line starting at 50 gives 7.
            get { return EndPosition - this.multilineEndPosition; }
        }
    }   
}
