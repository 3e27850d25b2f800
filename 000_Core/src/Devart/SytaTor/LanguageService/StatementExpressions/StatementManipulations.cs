using System.Collections;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// What 004's designer and clause editors ask of a statement's parts (no file held it; written from their callers): the
  /// expression a select item wraps, the select item of a table's column, a join by its condition, an AND/OR group, a
  /// column by its name and a target column's source.
  /// </summary>
  public static class StatementManipulations
  {
    public static JoinItem FindJoinByCondition(Expression condition)
    {
      return SelectStatement.FindJoinByCondition(condition);
    }

    /// <summary>The join of the two FROM items known by those names (either way round); null where none joins them.</summary>
    public static JoinItem FindJoinByAliases(this ExpressionCollection<JoinItem> joins, string left, string right)
    {
      foreach (JoinItem join in joins)
      {
        string l = join.LeftJoinItem == null ? null : join.LeftJoinItem.GetIdentifier(IdentifierOptions.MarkAliases);
        string r = join.RightJoinItem == null ? null : join.RightJoinItem.GetIdentifier(IdentifierOptions.MarkAliases);
        if (string.Equals(l, left, System.StringComparison.OrdinalIgnoreCase) && string.Equals(r, right, System.StringComparison.OrdinalIgnoreCase)
          || string.Equals(l, right, System.StringComparison.OrdinalIgnoreCase) && string.Equals(r, left, System.StringComparison.OrdinalIgnoreCase))
          return join;
      }
      return null;
    }

    public static bool IsGlobalMultiIdentifier(Expression item)
    {
      return item is SelectListItem && SelectStatement.IsGlobalMultiIdentifier((SelectListItem)item);
    }

    /// <summary>
    /// The argument of the function a select item wraps (Sum(x) gives x); else, with functionOnly false, the item's own
    /// expression (the item itself where the analyzer gave it the expression's text); null where the item wraps no function
    /// and functionOnly is set.
    /// </summary>
    public static Expression ExtractExpression(Expression item, bool functionOnly, bool unwrap)
    {
      CompoundExpression compound = item as CompoundExpression;
      FunctionOperation function = compound == null ? null : compound.Expression as FunctionOperation;
      if (function != null)
        return function.Expression;
      if (functionOnly || item == null)
        return null;
      return unwrap && compound != null && compound.Expression != null ? compound.Expression : item;
    }

    /// <summary>The select item that selects the column (its node, or the object it names) of the FROM item; null if none.</summary>
    public static SelectListItem FindSelectListItem(object column, FromListItem fromItem)
    {
      if (column == null || fromItem == null || fromItem.Statement == null)
        return null;
      foreach (SelectListItem item in fromItem.Statement.SelectList)
      {
        Expression expression = ExtractExpression(item, false, true);
        if (expression != null && fromItem.Links.Contains(expression) && (expression == column || expression.Reference == column))
          return item;
      }
      return null;
    }

    /// <summary>Whether the condition is a group of conditions: an AND or OR list.</summary>
    public static bool IsConditionGroup(Expression condition)
    {
      MultiOperation operation = condition as MultiOperation;
      return operation != null && operation.Operators.Count > 0 && operation.Operators.TrueForAll(op => op == "And" || op == "Or");
    }

    /// <summary>The column of the list whose name (as the statement names it) is the given one by the provider's rules; null if none.</summary>
    public static object FindColumn(string name, SchemaObjectNameConverter nameConverter, ICollection columns, StatementBase statement)
    {
      if (columns == null)
        return null;
      foreach (object column in columns)
      {
        string columnName = statement == null ? column.ToString() : statement.GetName(column, false);
        if (nameConverter != null ? nameConverter.Compare(columnName, name) == 0 : string.Equals(columnName, name, System.StringComparison.OrdinalIgnoreCase))
          return column;
      }
      return null;
    }

    /// <summary>The source of a target table's column as the clause editors list it (the table's alias, if any, before it).</summary>
    public static ColumnSourceInfo CreateColumnInfo(IDbColumn column, SchemaObjectNameConverter nameConverter, string tableAlias)
    {
      return new ColumnSourceInfo(nameConverter, null, null, null, column.Name, null, tableAlias, ColumnSourceType.Unknown, false);
    }
  }
}
