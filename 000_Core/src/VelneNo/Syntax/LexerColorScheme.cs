namespace VelneNo.Syntax
{
  /// <summary>
  /// RegexLexerBase's colour scheme (GetColorScheme/SetColorScheme): a is the default one that
  /// ResetColorScheme restores.
  /// </summary>
  internal enum LexerColorScheme
  {
    a
  }
}
