namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// What a join kind takes after it: an ON condition (Conditional), one it may go without (Optional), a USING list or
  /// condition, a function's null operand, or nothing (None; the designer's versions call it also Cartesian, Empty, Prohibited).
  /// </summary>
  public enum JoinCondition
  {
    Conditional,
    Optional,
    None,
    NullOperand,
    IdentifierListOrBoolExpression,
    Cartesian = None,
    Empty = None,
    Prohibited = None
  }
}
