namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>An item of a GROUP BY or ORDER BY list (a name, or the complex expression it wraps), with its sort order.</summary>
  public class GroupListItem : CompoundExpression
  {
    public GroupListItem()
      : this(null)
    {
    }

    public GroupListItem(string text)
      : base(text, null)
    {
    }

    public OrderType Order { get; set; }
  }
}
