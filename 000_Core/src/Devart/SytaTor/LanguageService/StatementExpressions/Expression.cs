using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// A node of a statement's model: its text, the node that holds it and the object it references.
  /// </summary>
  public class Expression
  {
    private ExpressionType expressionType;

    public Expression()
      : this(null)
    {
    }

    public Expression(string text)
    {
      Text = text;
      expressionType = ExpressionType.Expression;
    }

    public string Text { get; set; }

    public virtual ExpressionType ExpressionType
    {
      get { return expressionType; }
      set { expressionType = value; }
    }

    public Expression ParentExpression { get; set; }

    /// <summary>The object (a table, a column) that the node names.</summary>
    public object Reference { get; set; }

    /// <summary>Where the node's text stands in the query text.</summary>
    public TextSpan TextSpan { get; set; }

    /// <summary>The nearest select statement that holds the node (the node itself for a statement).</summary>
    public SelectStatement Statement
    {
      get
      {
        for (Expression e = this; e != null; e = e.ParentExpression)
          if (e is SelectStatement)
            return (SelectStatement)e;
        return null;
      }
    }

    /// <summary>The nearest select statement that holds the node (second name of Statement, as 004's pages read it).</summary>
    public SelectStatement SelectStatement
    {
      get { return Statement; }
    }

    /// <summary>The clause of its nearest statement that holds the node (Unknown outside a statement).</summary>
    public SelectClauseType SelectClauseType
    {
      get
      {
        for (Expression e = this; e.ParentExpression != null; e = e.ParentExpression)
        {
          SelectStatement statement = e.ParentExpression as SelectStatement;
          if (statement != null)
            return statement.GetClauseType(e);
        }
        return SelectClauseType.Unknown;
      }
    }

    /// <summary>The place of a node in this list node (-1 where it is no list or does not hold it).</summary>
    public int IndexOf(Expression item)
    {
      IExpressionCollection list = this as IExpressionCollection;
      for (int i = 0; list != null && i < list.Count; i++)
        if (list[i] == item)
          return i;
      return -1;
    }

    /// <summary>
    /// The node's name: a wildcard's qualifier with ".*"; a name whose text the analysis cleared comes from its
    /// reference (the column's name after the FROM item that gives it, or the alias of the select item it names).
    /// </summary>
    public virtual string GetIdentifier(IdentifierOptions options)
    {
      if (ExpressionType == ExpressionType.WildcardIdentifier)
        return string.IsNullOrEmpty(Text) ? "*" : Text.EndsWith("*", StringComparison.Ordinal) ? Text : Text + ".*";
      if ((options & IdentifierOptions.PureIdentifier) != 0 && ExpressionType == ExpressionType.Reference)
        return Reference != null && Statement != null ? Statement.GetName(Reference, false) : Text == null ? null : Text.Substring(Text.LastIndexOf('.') + 1);
      if (!string.IsNullOrEmpty(Text) || ExpressionType != ExpressionType.Reference)
        return Text;
      for (SelectStatement statement = Statement; statement != null; statement = statement.ParentExpression == null ? null : statement.ParentExpression.Statement)
      {
        foreach (FromListItem item in statement.FromList)
          if (item.Links.Contains(this))
            return item.GetIdentifier(IdentifierOptions.MarkAliases | IdentifierOptions.SkipWildCards) + "." + statement.GetName(Reference, false);
        foreach (SelectListItem item in statement.SelectList)
          if (item.Links.Contains(this))
            return item.GetIdentifier(IdentifierOptions.MarkAliases);
      }
      return Statement == null ? Text : Statement.GetName(Reference, false);
    }

    /// <summary>Whether the node says the same as the other: the same kind, text and reference, and equal parts.</summary>
    public virtual bool IsEqual(Expression expression)
    {
      if (expression == null || expression.GetType() != GetType() || expression.ExpressionType != ExpressionType
        || !string.Equals(expression.Text, Text, StringComparison.OrdinalIgnoreCase) || expression.Reference != Reference)
        return false;
      List<Expression> parts = new List<Expression>(GetParts()), otherParts = new List<Expression>(expression.GetParts());
      if (parts.Count != otherParts.Count)
        return false;
      for (int i = 0; i < parts.Count; i++)
        if (parts[i] == null ? otherParts[i] != null : !parts[i].IsEqual(otherParts[i]))
          return false;
      return true;
    }

    /// <summary>The nodes the node holds (a list's items, a wrapped expression, a join's condition, a statement's clauses).</summary>
    public virtual IEnumerable<Expression> GetParts()
    {
      yield break;
    }

    /// <summary>
    /// The node among the node's parts (and, deep, their parts) that is or names the object (among the links given, where
    /// given); null if none.
    /// </summary>
    public Expression FindReference(object reference, bool deep = false, IList<Expression> links = null)
    {
      foreach (Expression part in GetParts())
      {
        if (part == null)
          continue;
        if ((part == reference || (part.Reference != null && part.Reference == reference)) && (links == null || links.Contains(part)))
          return part;
        Expression found = deep ? part.FindReference(reference, true, links) : null;
        if (found != null)
          return found;
      }
      return null;
    }

    /// <summary>Gives the other node this node's text, kind, reference and span.</summary>
    public void CopyTo(Expression expression)
    {
      expression.Text = Text;
      expression.ExpressionType = ExpressionType;
      expression.Reference = Reference;
      expression.TextSpan = TextSpan;
    }

    public override string ToString()
    {
      return Text;
    }
  }
}
