using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// A comparison of WHERE between columns of two FROM items, to be moved into a join: the two items, the
  /// comparison, and the join it goes to (the join of the two that exists, else a new inner join of them
  /// that has the comparison for its condition).
  /// </summary>
  public class JoinKey
  {
    private JoinItem join;

    public JoinKey(FromListItem leftItem, FromListItem rightItem, MultiOperation expression, JoinItem join)
    {
      LeftItem = leftItem;
      RightItem = rightItem;
      Expression = expression;
      this.join = join;
    }

    public FromListItem LeftItem { get; private set; }

    public FromListItem RightItem { get; private set; }

    public MultiOperation Expression { get; private set; }

    public JoinItem Join
    {
      get
      {
        if (join == null)
          join = new JoinItem { LeftJoinItem = LeftItem, RightJoinItem = RightItem, JoinType = JoinType.InnerJoin, Condition = Expression };
        return join;
      }
    }
  }
}
