using System;
using Devart.SytaTor.QueryBuilder;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// What the query builder's statements have in common (the SELECT that it designs, and the DML statements that
  /// 004's editors name beside it): the operators of their language and the provider's rules for names.
  /// </summary>
  public abstract class StatementBase : Expression
  {
    /// <summary>The operators of the statement's language (null: the provider's are asked for).</summary>
    public Operators Operators { get; set; }

    /// <summary>The functions of the statement's language (those that take a subquery).</summary>
    public Functions Functions { get; set; }

    /// <summary>The analyzer that resolves the statement's names (with the script state it resolves them in).</summary>
    public ISelectStatementAnalyzer Analyzer { get; set; }

    /// <summary>The connection whose tables the statement names.</summary>
    public IDataConnectionSupport ConnectionSupport { get; set; }

    /// <summary>The provider's rules for names, by which the analysis compares them.</summary>
    public SchemaObjectNameConverter NameConverter { get; set; }

    /// <summary>The kind of the statement, by which the builder picks its clause editors.</summary>
    public abstract DesignStatementType StatementType { get; }

    /// <summary>The node of the statement's clause (its list or condition); null for a clause the statement has not.</summary>
    public virtual Expression this[SelectClauseType clause]
    {
      get { return null; }
    }

    /// <summary>Whether the statement names nothing yet.</summary>
    public abstract bool IsEmpty { get; }

    /// <summary>The node that holds the statement (a FROM or select item for a subquery); null for a statement of its own.</summary>
    public Expression Parent
    {
      get { return ParentExpression; }
    }

    /// <summary>A change of the statement's model (or of a subquery it subscribed to).</summary>
    public event EventHandler<StatementChangedEventArgs> Changed;

    protected void RaiseChanged(object sender, StatementChangedEventArgs e)
    {
      EventHandler<StatementChangedEventArgs> changed = Changed;
      if (changed != null)
        changed(sender, e);
    }

    /// <summary>The name the statement gives the referenced object (a table item without an alias goes by it).</summary>
    public string GetName(object reference, bool fullName)
    {
      IDbObject dbObject = reference as IDbObject;
      if (dbObject != null)
        return fullName && !string.IsNullOrEmpty(dbObject.FullName) ? dbObject.FullName : dbObject.Name;
      SelectListItem item = reference as SelectListItem;
      if (item != null)
        return !string.IsNullOrEmpty(item.Alias) ? item.Alias : item.Reference != null ? GetName(item.Reference, fullName) : item.GetIdentifier(IdentifierOptions.SkipWildCards);
      return reference == null ? null : reference.ToString();
    }

    public string GetName(object reference)
    {
      return GetName(reference, false);
    }

    /// <summary>The condition that filters the statement's rows (its WHERE clause); null where it has none.</summary>
    protected virtual Expression FilterCondition
    {
      get { return null; }
    }

    /// <summary>The filter on the column that the select item selects; null where the condition holds none.</summary>
    public FilterInfo ExtractFilter(SelectListItem item)
    {
      Expression column = StatementManipulations.ExtractExpression(item, false, true);
      return column == null ? null : ExtractFilter(operand => operand.IsEqual(column) || (column.Reference != null && operand.Reference == column.Reference));
    }

    /// <summary>The filter on the column that an UPDATE's SET pair sets; null where the condition holds none.</summary>
    public FilterInfo ExtractFilter(ValuesPairExpression pair)
    {
      Expression column = pair == null ? null : pair.Column;
      return column == null ? null : ExtractFilter(operand => operand.IsEqual(column) || (column.Reference != null && operand.Reference == column.Reference));
    }

    /// <summary>The filter on the column (an object the statement's nodes name) of the FROM item (where given); null where the condition holds none.</summary>
    public FilterInfo ExtractFilter(object column, object from)
    {
      FromListItem fromItem = from as FromListItem;
      return column == null ? null : ExtractFilter(operand => operand.Reference == column && (fromItem == null || fromItem.Links.Contains(operand)));
    }

    /// <summary>The first comparison of the condition (or of its AND list) whose first operand is the column, with its operator and value.</summary>
    private FilterInfo ExtractFilter(Func<Expression, bool> isColumn)
    {
      Expression condition = FilterCondition;
      MultiOperation and = condition as MultiOperation;
      var parts = and != null && and.Operators.TrueForAll(op => op == "And") ? (System.Collections.Generic.IEnumerable<Expression>)and : new[] { condition };
      foreach (Expression part in parts)
      {
        MultiOperation comparison = part as MultiOperation;
        if (comparison != null && comparison.Count == 2 && comparison.Operators.Count == 1 && comparison[0] != null && isColumn(comparison[0]))
        {
          string name = comparison.Operators[0];
          return new FilterInfo(comparison, Operators != null ? Operators.ConstToString(name) : name, comparison[1]);
        }
      }
      return null;
    }
  }
}
