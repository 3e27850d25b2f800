namespace Devart.Common
{
  /// <summary>
  /// Category of a token read by the Lexer (TokenInfo.Category). The one-letter members are the
  /// same categories under the short names that some callers use; the letters follow the
  /// declaration order (the DB2 copy of the lexer, 083, builds its tokens with the letters where
  /// this lexer uses the names).
  /// </summary>
  internal enum TokenType
  {
    Unknown,
    Operator,
    Keyword,
    Identifier,
    Number,
    String,
    WhiteSpace,
    Comment,
    Empty,
    EndOfFile,
    NumberWithSuffix,

    a = Unknown,
    b = Operator,
    c = Keyword,
    d = Identifier,
    e = Number,
    f = String,
    g = WhiteSpace,
    h = Comment,
    i = Empty,
    j = EndOfFile,
    k = NumberWithSuffix,

    /// <summary>A word (the executors' lexer reads keywords as words when it is given no keyword table).</summary>
    Word = Identifier,

    /// <summary>The end of the text.</summary>
    EOF = EndOfFile,

    /// <summary>The end of the statement text (a second name of EndOfFile).</summary>
    EOS = EndOfFile
  }
}
