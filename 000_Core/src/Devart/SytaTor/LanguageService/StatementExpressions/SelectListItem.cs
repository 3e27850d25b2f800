using System.Collections.Generic;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// An item of a select list: its expression's text (a column's name) or, for a complex item, the expression
  /// it wraps, and its alias. Links are the nodes of the statement that name the item.
  /// </summary>
  public class SelectListItem : CompoundExpression
  {
    private readonly List<Expression> links = new List<Expression>();

    public SelectListItem()
      : this(null)
    {
    }

    public SelectListItem(string text)
      : base(text, null)
    {
    }

    public string Alias { get; set; }

    public List<Expression> Links
    {
      get { return links; }
    }

    public override string GetIdentifier(IdentifierOptions options)
    {
      return (options & IdentifierOptions.MarkAliases) != 0 && !string.IsNullOrEmpty(Alias) ? Alias : base.GetIdentifier(options);
    }
  }
}
