namespace VelneNo.Syntax
{
  /// <summary>
  /// The line scanner role that TextScanner declares (its lexers RegexLexerBase and the parsers on
  /// it). Nothing calls a member through the interface itself, so it has none.
  /// </summary>
  internal interface ITokenScanner
  {
  }
}
