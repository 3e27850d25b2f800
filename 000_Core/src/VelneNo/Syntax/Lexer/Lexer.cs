namespace VelneNo.Syntax.Lexer
{
  /// <summary>
  /// The generic scheme-driven lexer (JsonEditor's): a highlighter whose rules and styles are
  /// its Language, loaded from a scheme.
  /// </summary>
  internal class Lexer : HighlighterBase, ILexer
  {
    public ILexScheme Scheme
    {
      get { return GetRuleSet(); }
    }
  }
}
