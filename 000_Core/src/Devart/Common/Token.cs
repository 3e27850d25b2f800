namespace Devart.Common
{
  /// <summary>A token of the SQL lexer as GetNextToken gives it: its kind, its value and where it starts and ends in the text.</summary>
  internal class Token
  {
    public Token(TokenType type, object value, int startPosition)
    {
      Type = type;
      Value = value;
      StartPosition = startPosition;
    }

    public Token(TokenType type, object value, int startPosition, int endPosition)
      : this(type, value, startPosition)
    {
      EndPosition = endPosition;
    }

    public TokenType Type { get; private set; }

    public object Value { get; private set; }

    /// <summary>The offset of the token's first character in the text.</summary>
    public int StartPosition { get; private set; }

    /// <summary>The offset just after the token's last character in the text.</summary>
    public int EndPosition { get; private set; }

    public override string ToString()
    {
      return Value == null ? string.Empty : Value.ToString();
    }
  }
}
