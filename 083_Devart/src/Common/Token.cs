namespace Devart.Common
{
  // Base token
  internal class Token
  {
    // An empty start token
    public static Token Empty = new Token(TokenKind.i, "", 0, 0, 0, 0, 0);

    // An empty end token
    public static Token EndOfInput = new Token(TokenKind.j, null, 0, 0, 0, 0, 0);

    // Lexeme kind
    public readonly TokenKind Kind;

    // Lexeme value
    public readonly object Value;

    // Keyword or symbol code
    public readonly int IntValue;

    // Start position of the lexeme within the source
    public readonly int StartPos;

    // End position
    public readonly int EndPos;

    // Position where the line starts
    public readonly int LineStart;

    // Line number
    public readonly int Line;

    public Token(TokenKind kind, object value, int intValue, int startPos, int endPos, int lineStart, int line)
    {
      this.Kind = kind;
      this.Value = value;
      this.IntValue = intValue;
      this.StartPos = startPos;
      this.EndPos = endPos;
      this.LineStart = lineStart;
      this.Line = line;
    }

    public override string ToString()
    {
      return (this.Value == null) ? string.Empty : this.Value.ToString();
    }

    /// <summary>
    /// Zero-based column from the line start position.
    /// </summary>
    public int GetColumn()
    {
      return this.StartPos - this.LineStart;
    }

    public virtual int GetLineStart()
    {
      return this.LineStart;
    }

    public virtual int GetLine()
    {
      return this.Line;
    }

    public virtual int GetEndColumn()
    {
      return this.EndPos - this.LineStart;
    }
  }
}
