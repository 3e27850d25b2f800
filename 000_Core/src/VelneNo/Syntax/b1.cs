namespace VelneNo.Syntax
{
  /// <summary>
  /// A lexer rule of RegexLexerBase (AddRule/MapChars): run at the rule's first character, it
  /// moves the scanner's position past its token and returns the token's style.
  /// </summary>
  internal delegate int b1();
}
