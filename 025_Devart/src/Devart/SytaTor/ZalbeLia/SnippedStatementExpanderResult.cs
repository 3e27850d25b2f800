/*
 * Expansion result that builds its code snippet once in the constructor and, when applied, clears
 * the host's read-only flag, deletes the span's text and inserts the snippet in its place.
 */
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    public class SnippedStatementExpanderResult : IStatementExpanderResult
    {
        private readonly CodeSnippet snippet;

        public SnippedStatementExpanderResult(string snippetText, System.Collections.Generic.IEnumerable<SnippetLiteral> literals)
        {
            snippet = CodeSnippet.CreateSnippet(snippetText, literals);
        }

        public void Apply(IZalbeLiaWindowHost host, TextSpan span)
        {
            host.ReadOnly = false;
            host.ReplaceText(span.Start, span.End, string.Empty);
            host.InsertSnippet(snippet);
        }
    }
}
