namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>An INSERT's or UPDATE's list of column and value pairs.</summary>
  public class ValuesPairCollection : ExpressionCollection<ValuesPairExpression>
  {
    /// <summary>The column of the pair that names the column (a table's column object); null where no pair names it.</summary>
    public Expression FindReference(object column)
    {
      foreach (ValuesPairExpression pair in this)
        if (pair.Column != null && column != null && (pair.Column.Reference == column || pair.Column == column))
          return pair.Column;
      return null;
    }
  }
}
