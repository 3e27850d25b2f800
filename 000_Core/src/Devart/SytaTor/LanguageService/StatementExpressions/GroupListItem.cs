namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>An item of a GROUP BY or ORDER BY list, with its sort order.</summary>
  public class GroupListItem : Expression
  {
    public GroupListItem(string text)
      : base(text)
    {
    }

    public OrderType Order { get; set; }
  }
}
