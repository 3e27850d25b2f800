using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// A subquery designed on its own page goes into its parent's FROM list once it names something: a derived table
  /// with the first free alias Q1, Q2...; undo takes it out of the parent again.
  /// </summary>
  public class SubQueryInsertAction : Action<SelectStatement>
  {
    public SubQueryInsertAction(SelectStatement parent, SelectStatement subquery, QueryBuilderControl queryBuilder)
      : base(ActionType.Insert, parent, subquery, queryBuilder)
    {
    }

    protected override SelectStatement TargetStatement
    {
      get { return (SelectStatement)Target; }
    }

    protected override bool Apply()
    {
      SelectStatement parent = TargetStatement;
      int n = 1;
      while (parent.FromList.GetByAlias("Q" + n) != null)
        n++;
      parent.FromList.Add(new FromListItem(null) { ExpressionType = LanguageService.StatementExpressions.ExpressionType.GeneralComplex, Expression = Value, Alias = "Q" + n });
      return true;
    }
  }
}
