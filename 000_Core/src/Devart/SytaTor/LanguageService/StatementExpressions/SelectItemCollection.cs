namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>The select list of a statement, with the text that follows it.</summary>
  public class SelectItemCollection : ExpressionCollection<SelectListItem>
  {
    public string PostOptions { get; set; }
  }
}
