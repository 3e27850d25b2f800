using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.LanguageService
{
  /// <summary>
  /// The tokens of a token source as the completion and the parser read them (ITokenStreamEx): looked ahead
  /// and consumed one by one, white space and comments left out when skipHidden is set; past the last comes
  /// the end-of-file token, placed at the end of the source's text.
  /// </summary>
  public class TokenStream : ITokenStreamEx
  {
    private readonly List<IToken> tokens = new List<IToken>();

    private readonly SqlToken eof;

    private int index;

    public TokenStream(ISqlTokenSource tokenSource, bool skipHidden = true)
    {
      while (tokenSource.NextToken())
      {
        IToken token = (IToken)tokenSource.CurrentToken;
        if (!skipHidden || !token.IsHidden)
          this.tokens.Add(token);
      }
      Devart.Shell.IStringListEx lines = tokenSource.TextSource;
      Point end = lines != null && lines.Count > 0 ? new Point(lines[lines.Count - 1].Length, lines.Count - 1)
        : this.tokens.Count > 0 ? this.tokens[this.tokens.Count - 1].End : Point.Empty;
      this.eof = new SqlToken(SqlToken.EofType, string.Empty, end, end);
    }

    public Point EofPosition
    {
      get { return this.eof.Start; }
    }

    /// <summary>The k-th token ahead (1: the current one; -1: the one before it); null for 0 or before the first.</summary>
    public IToken LT(int k)
    {
      int i = k > 0 ? this.index + k - 1 : this.index + k;
      if (k == 0 || i < 0)
        return null;
      return i < this.tokens.Count ? this.tokens[i] : this.eof;
    }

    public void Consume()
    {
      if (this.index < this.tokens.Count)
        this.index++;
    }
  }
}
