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

    /// <summary>The object and member that an item calling a member function names (alias.Member(...)); null for other items.</summary>
    public ObjectNameInfo GetMemberFunctionNameInfo()
    {
      Expression call = Expression ?? this;
      string text = call.Text;
      int dot = string.IsNullOrEmpty(text) ? -1 : text.IndexOf('.');
      if (call.ExpressionType != ExpressionType.MemberFunction || dot <= 0)
        return null;
      int parenthesis = text.IndexOf('(', dot);
      return new ObjectNameInfo(text.Substring(0, dot), parenthesis < 0 ? text.Substring(dot + 1) : text.Substring(dot + 1, parenthesis - dot - 1));
    }

    public override string GetIdentifier(IdentifierOptions options)
    {
      return (options & IdentifierOptions.MarkAliases) != 0 && !string.IsNullOrEmpty(Alias) ? Alias : base.GetIdentifier(options);
    }
  }
}
