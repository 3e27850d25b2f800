namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>The GROUP BY or ORDER BY list of a statement, with the text that follows it.</summary>
  public class GroupItemCollection : ExpressionCollection<GroupListItem>
  {
    public string PostOptions { get; set; }
  }
}
