/*
 * Token whose text is rebuilt on demand from the SourceLines it came from, covering Line through
 * EndLine, rather than from a character stream. Its channel is 0 and no input stream is set.
 */
using Antlr.Runtime;

namespace Devart.Data.Internal.Parser
{
    internal class SourceToken : CommonToken
    {
        public int EndLine;
        public bool IsComplete;
        public int StartColumn;
        public int EndColumn;
        public SourceLines Source;

        public SourceToken(SourceLines source, int tokenType, int line, int startIndex, int stopIndex) : base(null, tokenType, 0, startIndex, stopIndex)
        {
            Source = source;
            Line = line;
            EndLine = line;
        }

        public SourceToken(SourceLines source, int tokenType, int line, int endLine, int startIndex, int stopIndex) : base(null, tokenType, 0, startIndex, stopIndex)
        {
            Source = source;
            Line = line;
            EndLine = endLine;
        }

        public override string GetText()
        {
            if (Text != null)
                return Text;
            else
                return BuildText();
        }

        public SourceRange GetRange()
        {
            return new SourceRange(StartIndex, Line, StopIndex, EndLine);
        }

        // Collects the token text from the source lines it spans.
        private string BuildText()
        {
            Text = string.Empty;
            for (int i = Line; i <= EndLine; i++)
            {
                string lineText = Source.GetText(i);
                int start = i == Line ? GetStartIndex() : 0;
                int length = i == EndLine ? GetStopIndex() - start : lineText.Length - start;
                Text += lineText.Substring(start, length) + (i < EndLine ? Source.GetTextSeparator(i) : "");
            }
            return Text;
        }

    }
}
