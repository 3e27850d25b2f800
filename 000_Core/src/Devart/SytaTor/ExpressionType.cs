namespace Devart.SytaTor
{
  /// <summary>
  /// What an item of a parsed select statement is: a (qualified) object name, a column name, a text or a calculated expression.
  /// </summary>
  public enum ExpressionType
  {
    ObjectNames,
    ObjectColumnNames,
    Text,
    CalculatedExpression,
    Constant
  }
}
