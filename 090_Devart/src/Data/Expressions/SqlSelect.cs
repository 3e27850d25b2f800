/*
 * Models a SELECT query as a mutable node tree: the column, ORDER BY and GROUP BY lists are
 * created only when their first item is added, the Has* properties treat a null list and an empty
 * list alike, and Clone produces an independent deep copy. Visitors reach the node through the two
 * Accept overloads, one that rewrites it into a new node and one that only walks it.
 */
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
  #region SqlSelect class
  internal sealed class SqlSelect : SqlInput
  {
    internal bool IsDistinct;
    internal List<SqlColumn> Columns;
    internal SqlInput From;
    internal SqlNode Where;
    internal SqlNode Having;
    internal List<OrderItem> OrderBy;
    internal List<SqlNode> GroupBy;
    internal SqlLimit Limit;

    internal SqlSelect()
      : base(SqlNodeType.Select)
    {
    }

    /// <summary>
    /// False both when the list was never created and when it exists but is empty.
    /// </summary>
    internal bool HasColumns
    {
      get { return Columns != null && Columns.Count > 0; }
    }

    internal bool HasGroupBy
    {
      get { return GroupBy != null && GroupBy.Count > 0; }
    }

    internal bool HasOrderBy
    {
      get { return OrderBy != null && OrderBy.Count > 0; }
    }

    internal void AddColumn(SqlColumn column)
    {
      if (Columns == null)
        Columns = new List<SqlColumn>();
      Columns.Add(column);
    }

    /// <summary>
    /// On the first call the list is built as a copy of the range, so later changes to the caller's
    /// collection do not reach this select.
    /// </summary>
    internal void AddRangeOfColumns(ICollection<SqlColumn> range)
    {
      if (Columns == null)
        Columns = new List<SqlColumn>(range);
      else
        Columns.AddRange(range);
    }

    internal void AddOrderBy(SqlNode expr, bool asc)
    {
      if (OrderBy == null)
        OrderBy = new List<OrderItem>();
      OrderBy.Add(new OrderItem(expr, asc));
    }

    internal void AddGroupBy(SqlNode expr)
    {
      if (GroupBy == null)
        GroupBy = new List<SqlNode>();
      GroupBy.Add(expr);
    }

    /// <summary>
    /// Alias, Scoped and IsDistinct are copied as values, and every child node is cloned, so a
    /// rewriter can change the copy without touching the original.
    /// </summary>
    public override object Clone()
    {
      SqlSelect clone = new SqlSelect();
      clone.Alias = Alias;
      clone.Scoped = Scoped;
      clone.IsDistinct = IsDistinct;

      if (From != null)
        clone.From = (SqlInput)From.Clone();
      if (Where != null)
        clone.Where = (SqlNode)Where.Clone();
      if (Having != null)
        clone.Having = (SqlNode)Having.Clone();
      if (Limit != null)
        clone.Limit = (SqlLimit)Limit.Clone();

      // Each list is rebuilt with cloned items rather than shared, and a null list stays null, so
      // HasColumns, HasGroupBy and HasOrderBy on the clone match the source.
      if (Columns != null)
      {
        clone.Columns = new List<SqlColumn>(Columns.Count);
        foreach (SqlColumn column in Columns)
          clone.Columns.Add((SqlColumn)column.Clone());
      }

      if (GroupBy != null)
      {
        clone.GroupBy = new List<SqlNode>(GroupBy.Count);
        foreach (SqlNode groupItem in GroupBy)
          clone.GroupBy.Add((SqlNode)groupItem.Clone());
      }

      if (OrderBy != null)
      {
        clone.OrderBy = new List<OrderItem>(OrderBy.Count);
        foreach (OrderItem orderItem in OrderBy)
          clone.OrderBy.Add((OrderItem)orderItem.Clone());
      }

      return clone;
    }

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitSelect(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitSelect(this);
    }
  }
  #endregion SqlSelect class
}
