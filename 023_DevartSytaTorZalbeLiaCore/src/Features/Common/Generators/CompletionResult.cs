/*
 * Holds generated completion text with a caret offset; AliasedResult also carries the bare alias,
 * separate from the quoting or "as" prefix that may be in the text.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators
{
    public class CompletionResult
    {
        public CompletionResult(string text, int caretOffset)
        {
            Text = text;
            CaretOffset = caretOffset;
        }
        public int CaretOffset { get; private set; }
        
        public string Text { get; private set; }
    }

    public class AliasedResult : CompletionResult
    {
        public AliasedResult(string text, string alias, int caretOffset)
            : base(text, caretOffset)
        {
            Alias = alias;
        }

        public string Alias { get; private set; }
    }
}
