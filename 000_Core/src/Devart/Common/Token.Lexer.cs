namespace Devart.Common
{
  /// <summary>
  /// With 101 in, Devart.Common.Token is 101's token (kind, value, offsets); this half gives it what the shell's SQL
  /// lexer makes and reads (000_Core's Token.cs, built while 101 is out): a token by its TokenType, value and offsets.
  /// </summary>
  internal partial class Token
  {
    public Token(TokenType type, object value, int startPosition)
      : this(SqlTokenKind.Empty, value, startPosition, startPosition, startPosition, startPosition, 0)
    {
      Type = type;
      StartPosition = startPosition;
    }

    public Token(TokenType type, object value, int startPosition, int endPosition)
      : this(type, value, startPosition)
    {
      EndPosition = endPosition;
    }

    public TokenType Type { get; private set; }

    /// <summary>The offset of the token's first character in the text.</summary>
    public int StartPosition { get; private set; }

    /// <summary>The offset just after the token's last character in the text.</summary>
    public int EndPosition { get; private set; }
  }
}
