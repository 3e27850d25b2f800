namespace Devart.Common
{
  /// <summary>
  /// A token made by the Lexer while scanning: besides what TokenInfo holds, it keeps where the
  /// scan stood before and after it (line start offset and line number), so that the next scan
  /// (Begin, Extra) continues from there. As the Lexer reads it, EndColumn is the token's start
  /// offset and LastIndex the offset just after it (MarkTokenStart, GetTextSince, LimitClause).
  /// </summary>
  internal class ValueToken : TokenInfo
  {
    private readonly int startLineStart;
    private readonly int startLine;
    private readonly int lineStart;
    private readonly int line;

    public ValueToken(TokenType category, object text, int code, int start, int end, int startLineStart, int startLine, int lineStart, int line)
      : base(category, text, code, start, end, lineStart, line)
    {
      this.startLineStart = startLineStart;
      this.startLine = startLine;
      this.lineStart = lineStart;
      this.line = line;
    }

    public int StartLineStart
    {
      get { return this.startLineStart; }
    }

    public int StartLine
    {
      get { return this.startLine; }
    }

    /// <summary>
    /// Offset at which the line where the token ends begins.
    /// </summary>
    public override int Begin()
    {
      return this.lineStart;
    }

    /// <summary>
    /// Number of the line where the token ends.
    /// </summary>
    public override int Extra()
    {
      return this.line;
    }
  }
}
