/*
 * Wraps one column candidate with its FROM source and alias mode and turns it into display text;
 * the candidate is a select-list item, some other column object, or, when the item is null, the
 * group-list item attached later through SetGroupItem. ToString picks the text: an alias,
 * generated SQL for a non-reference expression, or a column name resolved through the FROM item.
 * CompareTo orders choices by the wrapped items' own string forms, and BuildQualifiedName prefixes
 * the FROM item's object name.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using EAYpX4y20wC5DLWRRg1;
using System;
using System.Runtime.CompilerServices;

namespace ColumnChoices
{
  internal class ColumnChoice : IComparable
  {
    private object item;
    private FromListItem fromItem;
    private QueryBuilderControl queryBuilder;
    private GroupListItem groupItem;
    private AliasMode aliasMode;
    private bool flag;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ColumnChoice(object item, FromListItem fromItem, AliasMode aliasMode, QueryBuilderControl queryBuilder, bool flag)
    {
      this.item = item;
      this.fromItem = fromItem;
      this.aliasMode = aliasMode;
      this.queryBuilder = queryBuilder;
      this.flag = flag;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public GroupListItem GetGroupItem()
    {
      return this.groupItem;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public void SetGroupItem(GroupListItem value)
    {
      this.groupItem = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public SelectListItem GetSelectItem()
    {
      return this.item as SelectListItem;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int CompareTo(object obj)
    {
      ColumnChoice other = obj as ColumnChoice;
      // Compares the wrapped items' ToString results with culture-sensitive string comparison, not
      // the alias-aware text that this class's ToString produces.
      return this.item.ToString().CompareTo(other.item.ToString());
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string BuildQualifiedName()
    {
      // Example: a FROM item whose object name is Orders and an item named Id give "Orders.Id";
      // without a FROM item no dot is added and only the name is returned.
      string str = this.fromItem == null ? string.Empty : this.fromItem.GetIdentifier(IdentifierOptions.ObjectName);
      if (str.Length > 0)
        str += ".";
      return str + this.queryBuilder.CurrentSelectStatement.GetName(this.item, true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString()
    {
      if (this.item == null)
        return this.queryBuilder.SqlGenerator.Generate((IExpression) this.groupItem, false);
      SelectListItem selectListItem = this.item as SelectListItem;
      if (selectListItem != null)
      {
        // The alias wins when the alias mode is EvJpvj4UCQ or the column has no FROM source;
        // otherwise the text comes from the expression or the referenced column.
        if (!string.IsNullOrEmpty(selectListItem.Alias) && (this.aliasMode == AliasMode.EvJpvj4UCQ || this.fromItem == null))
          return selectListItem.Alias;
        if (selectListItem.ExpressionType != ExpressionType.Reference)
          return this.queryBuilder.SqlGenerator.Generate((IExpression) ((CompoundExpression) selectListItem).Expression, false);
        else
          return this.GetColumnName((object) ((Expression) selectListItem).Reference);
      }
      else
        return this.GetColumnName(this.item);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetColumnName(object column)
    {
      if (this.fromItem == null)
        return this.queryBuilder.CurrentStatement.GetName(this.item, false);
      if (this.fromItem.Statement == null)
        return this.item.ToString();
      else
        return this.fromItem.CreateColumnInfo(column).GetSufficientName(this.queryBuilder.ScriptState.Database, false);
    }
  }
}
