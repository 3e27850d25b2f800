/*
 * Expansion result that replaces the given span with fixed text, clearing the host's read-only
 * flag before the edit.
 */
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    public class TextStatementExpanderResult : IStatementExpanderResult
    {
        private readonly string text;

        public TextStatementExpanderResult(string result)
        {
            text = result;
        }

        public void Apply(IZalbeLiaWindowHost host, TextSpan span)
        {
            host.ReadOnly = false;
            host.ReplaceText(span.Start, span.End, text);
        }
    }
}
