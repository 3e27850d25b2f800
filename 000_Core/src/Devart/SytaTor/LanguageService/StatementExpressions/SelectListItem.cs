namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>An item of a select list: its expression's text and its alias.</summary>
  public class SelectListItem : Expression
  {
    public SelectListItem(string text)
      : base(text)
    {
    }

    public string Alias { get; set; }

    public override string GetIdentifier(IdentifierOptions options)
    {
      return (options & IdentifierOptions.MarkAliases) != 0 && !string.IsNullOrEmpty(Alias) ? Alias : Text;
    }
  }
}
