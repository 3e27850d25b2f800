namespace Devart.SytaTor
{
  /// <summary>Where the SQL parser starts in a text that it formats or reads: the rule of the text's kind.</summary>
  public enum StartParseRule
  {
    /// <summary>A script of statements.</summary>
    Default,
    ExpressionList,
    ParameterList,
    SelectList,
    SqlScript,
    Statement,
    /// <summary>A select statement (its select list and from list).</summary>
    SelectExpression3,
    /// <summary>A single expression.</summary>
    Expression
  }
}
