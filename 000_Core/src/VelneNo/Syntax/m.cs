namespace VelneNo.Syntax
{
  /// <summary>
  /// An obfuscated-name interface that RegexLexerBase declares. Nothing calls a member through it,
  /// so it has none.
  /// </summary>
  internal interface m
  {
  }
}
