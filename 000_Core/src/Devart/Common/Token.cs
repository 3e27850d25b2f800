namespace Devart.Common
{
  /// <summary>A token of the SQL lexer as GetNextToken gives it: its kind, its value and where it starts in the text.</summary>
  internal class Token
  {
    public Token(TokenType type, object value, int startPosition)
    {
      Type = type;
      Value = value;
      StartPosition = startPosition;
    }

    public TokenType Type { get; private set; }

    public object Value { get; private set; }

    /// <summary>The offset of the token's first character in the text.</summary>
    public int StartPosition { get; private set; }

    public override string ToString()
    {
      return Value == null ? string.Empty : Value.ToString();
    }
  }
}
