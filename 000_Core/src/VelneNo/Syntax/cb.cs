namespace VelneNo.Syntax
{
  /// <summary>
  /// The kind of a caret state (CaretState.kind, RegexLexerBase.GetStyleKind): a is none, the
  /// state Reset leaves; RegexLexerBase handles b, c, d and g together and e and f each on their own.
  /// </summary>
  internal enum cb
  {
    a,
    b,
    c,
    d,
    e,
    f,
    g
  }
}
