namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// A column's filter as the designer shows it beside the column (no file held it; written from 004's callers): the
  /// comparison of the statement's condition that puts the column against a value, its operator's text and the value.
  /// </summary>
  public class FilterInfo
  {
    public FilterInfo(Expression operation, string operatorText, Expression constant)
    {
      Operation = operation;
      OperatorText = operatorText;
      Constant = constant;
    }

    /// <summary>The comparison (a part of the statement's condition).</summary>
    public Expression Operation { get; private set; }

    public string OperatorText { get; private set; }

    /// <summary>The value the column is compared with.</summary>
    public Expression Constant { get; private set; }
  }
}
