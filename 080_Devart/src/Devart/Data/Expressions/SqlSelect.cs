/*
 * Represents one SELECT statement as a mutable tree node whose clause lists stay null until
 * something is first added. The Has... properties treat a null list and an empty one alike. Clone
 * calls Clone on each child and builds new lists, so adding to a copy's lists does not change the
 * original's.
 */
using System.Collections.Generic;

namespace Devart.Data.Expressions
{
  #region SelectStatement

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

    internal bool HasColumns => Columns != null && Columns.Count > 0;
    internal bool HasGroupBy => GroupBy != null && GroupBy.Count > 0;
    internal bool HasOrderBy => OrderBy != null && OrderBy.Count > 0;

    /// <summary>
    /// Creates the list on first use, so callers need not check for null.
    /// </summary>
    internal void AddColumn(SqlColumn column)
    {
      if (Columns is null)
        Columns = new List<SqlColumn>();
      Columns.Add(column);
    }

    /// <summary>
    /// The first call copies the range into a new list instead of keeping the caller's collection.
    /// </summary>
    internal void AddRangeOfColumns(ICollection<SqlColumn> range)
    {
      if (Columns is null)
        Columns = new List<SqlColumn>(range);
      else
        Columns.AddRange(range);
    }

    internal void AddOrderBy(SqlNode expr, bool asc)
    {
      if (OrderBy is null)
        OrderBy = new List<OrderItem>();
      OrderBy.Add(new OrderItem(expr, asc));
    }

    internal void AddGroupBy(SqlNode expr)
    {
      if (GroupBy is null)
        GroupBy = new List<SqlNode>();
      GroupBy.Add(expr);
    }

    /// <summary>
    /// Each clause present here is cloned into the copy; absent clauses stay null.
    /// </summary>
    public override object Clone()
    {
      SqlSelect copy = new SqlSelect();
      copy.Alias = Alias;
      copy.Scoped = Scoped;
      copy.IsDistinct = IsDistinct;
      if (From != null)
        copy.From = (SqlInput)From.Clone();
      if (Where != null)
        copy.Where = (SqlNode)Where.Clone();
      if (Having != null)
        copy.Having = (SqlNode)Having.Clone();
      if (Limit != null)
        copy.Limit = (SqlLimit)Limit.Clone();
      if (Columns != null)
      {
        copy.Columns = new List<SqlColumn>(Columns.Count);
        foreach (SqlColumn column in Columns)
          copy.Columns.Add((SqlColumn)column.Clone());
      }
      if (GroupBy != null)
      {
        copy.GroupBy = new List<SqlNode>(GroupBy.Count);
        foreach (SqlNode node in GroupBy)
          copy.GroupBy.Add((SqlNode)node.Clone());
      }
      if (OrderBy != null)
      {
        copy.OrderBy = new List<OrderItem>(OrderBy.Count);
        foreach (OrderItem item in OrderBy)
          copy.OrderBy.Add((OrderItem)item.Clone());
      }
      return copy;
    }

    /// <summary>
    /// Double dispatch: the rewriter overload returns the node the rewriter produces, the visitor
    /// overload returns nothing.
    /// </summary>
    internal override SqlNode Accept(SqlRewriter visitor) => visitor.VisitSelect(this);

    internal override void Accept(SqlVisitor visitor) => visitor.VisitSelect(this);
  }

  #endregion
}
