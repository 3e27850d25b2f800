namespace VelneNo.Syntax
{
  /// <summary>
  /// The kind of a request to a parser, as flags: None (a) asks for nothing special; Text (g)
  /// marks information that is shown as a text list rather than a token list (RegexLexerBase
  /// reads it under the letter names through its alias ca).
  /// </summary>
  [System.Flags]
  public enum RequestKind
  {
    None = 0,
    a = None,
    Text = 1,
    g = Text
  }
}
