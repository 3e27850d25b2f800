/*
 * A statement-expander result that replaces a text span with a fixed string.
 */
using Devart.SytaTor;
using Devart.Shell;

#nullable enable
namespace Devart.SytaTor.ZalbeLia
{
  public class TextStatementExpanderResult : IStatementExpanderResult
  {
    private readonly string result;

    public TextStatementExpanderResult(string result) => this.result = result;

    public void Apply(IZalbeLiaWindowHost host, TextSpan span)
    {
      // Read-only is cleared before the replacement, and the host stays writable afterwards.
      host.ReadOnly = false;
      host.ReplaceText(span.Start, span.End, this.result);
    }
  }
}
