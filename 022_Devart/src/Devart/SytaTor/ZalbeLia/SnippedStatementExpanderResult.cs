/*
 * A statement-expander result that replaces a text span with a code snippet. The snippet is built
 * once, in the constructor, from the snippet text and its literals.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.Shell;
using System.Collections.Generic;

#nullable enable
namespace Devart.SytaTor.ZalbeLia
{
  public class SnippedStatementExpanderResult : IStatementExpanderResult
  {
    private readonly Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets.CodeSnippet snippet;

    public SnippedStatementExpanderResult(
      string snippetText,
      IEnumerable<SnippetLiteral> literals)
    {
      this.snippet = Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets.CodeSnippet.CreateSnippet(snippetText, literals);
    }

    public void Apply(IZalbeLiaWindowHost host, TextSpan span)
    {
      // Read-only is cleared before editing, and the span is deleted before the snippet is
      // inserted. The host is left writable afterwards.
      host.ReadOnly = false;
      host.ReplaceText(span.Start, span.End, string.Empty);
      host.InsertSnippet((ICodeFragment) this.snippet);
    }
  }
}
