namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// The kind of a node of a statement's model: plain text, a name that references an object, a wildcard,
  /// a composite node (a list, an operation, a function) or a whole select statement.
  /// </summary>
  public enum ExpressionType
  {
    Expression,
    Reference,
    WildcardIdentifier,
    Join,
    SelectStatement,
    /// <summary>The names the analyzer reads the kinds by: a column (or table) name, a wildcard, a literal, a subquery, a composite node.</summary>
    ColumnReference = Reference,
    AsteriskReference = WildcardIdentifier,
    Literal = Expression,
    Select = SelectStatement,
    GeneralComplex = Join
  }
}
