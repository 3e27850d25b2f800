namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>The FROM list of a statement: its tables and subqueries.</summary>
  public class FromItemCollection : ExpressionCollection<FromListItem>
  {
    public FromItemCollection()
    {
    }

    public FromItemCollection(bool keepParents)
      : base(keepParents)
    {
    }
  }
}
