namespace VelneNo.Syntax.Parsers
{
  /// <summary>
  /// One lexer of a syntax parser's lexer table: reads the token that starts at the parser's
  /// current position, moves the position past it and answers the token id.
  /// </summary>
  internal delegate int LexerDelegate();
}
