namespace Devart.Data.MySql
{
  /// <summary>
  /// A token of the MySQL provider's SQL text: its kind, its value (the number, name, keyword or
  /// symbol), its code in the keyword table (-1 for none), and where it stands in the text (-1 for
  /// a token that the statement preparer made itself). The preparer reads kind, value and code as
  /// bly, b and c, and where it stands as d and e.
  /// </summary>
  internal class StatementToken
  {
    public readonly TokenKind token;
    public readonly object value;
    public readonly int code;
    public readonly int start;
    public readonly int end;
    public readonly int line;
    public readonly int column;

    public StatementToken(TokenKind kind, object value, int code, int start, int end, int line, int column)
    {
      token = kind;
      this.value = value;
      this.code = code;
      this.start = start;
      this.end = end;
      this.line = line;
      this.column = column;
    }

    public TokenKind bly
    {
      get { return token; }
    }

    public object b
    {
      get { return value; }
    }

    public int c
    {
      get { return code; }
    }

    /// <summary>Where the token starts in the text (the preparer's d).</summary>
    public int d
    {
      get { return start; }
    }

    /// <summary>Where the token ends in the text (the preparer's e).</summary>
    public int e
    {
      get { return end; }
    }

    public override string ToString()
    {
      return value == null ? string.Empty : value.ToString();
    }
  }
}
