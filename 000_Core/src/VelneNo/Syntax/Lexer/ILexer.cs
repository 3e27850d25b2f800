namespace VelneNo.Syntax.Lexer
{
  /// <summary>
  /// A lexer that an edit control colours its text with (SyntaxEdit.Lexer): its scheme holds the
  /// styles that the fonts-and-colours options are applied to.
  /// </summary>
  internal interface ILexer
  {
    ILexScheme Scheme { get; }
  }
}
