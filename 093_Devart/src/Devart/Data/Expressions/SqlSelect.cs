/*
 * Models a SELECT statement as a tree node whose clauses hang off plain fields. The column, ORDER
 * BY and GROUP BY lists stay null until the first add creates them. The Has properties let callers
 * test a clause without checking for null first. Clone makes a deep copy of every subtree and
 * every list element, so a rewriter can change the copy freely. Accept hands the node to
 * VisitSelect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
 
namespace Devart.Data.Expressions
{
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

    internal SqlSelect() : base(SqlNodeType.Select)
    {
    }

    internal bool HasColumns
    {
      get
      {
        // Returns false both when the list was never created and when it holds no entries.
        if (this.Columns != null)
          return (this.Columns.Count > 0);
        return false;
      }
    }

    internal bool HasGroupBy
    {
      get
      {
        if (this.GroupBy != null)
          return (this.GroupBy.Count > 0);
        return false;
      }
    }

    internal bool HasOrderBy
    {
      get
      {
        if (this.OrderBy != null)
          return (this.OrderBy.Count > 0);
        return false;
      }
    }

    internal void AddColumn(SqlColumn column)
    {
      if (this.Columns == null)
        this.Columns = new List<SqlColumn>();
      this.Columns.Add(column);
    }

    /// <summary>
    /// On first use the list is built as a copy of range, and later calls append to it; the
    /// caller's collection is never adopted as Columns itself.
    /// </summary>
    internal void AddRangeOfColumns(ICollection<SqlColumn> range)
    {
      if (this.Columns == null)
        this.Columns = new List<SqlColumn>((IEnumerable<SqlColumn>)range);
      else
        this.Columns.AddRange((IEnumerable<SqlColumn>)range);
    }

    internal void AddOrderBy(SqlNode expr, bool asc)
    {
      if (this.OrderBy == null)
        this.OrderBy = new List<OrderItem>();
      // Items keep the order in which they were added.
      this.OrderBy.Add(new OrderItem(expr, asc));
    }

    internal void AddGroupBy(SqlNode expr)
    {
      if (this.GroupBy == null)
        this.GroupBy = new List<SqlNode>();
      this.GroupBy.Add(expr);
    }

    public override object Clone()
    {
      // Builds a deep copy in which every subtree and list element is cloned. Alias and Scoped are
      // copied from the SqlInput base.
      SqlSelect select = new SqlSelect();
      select.Alias = this.Alias;
      select.Scoped = this.Scoped;
      select.IsDistinct = this.IsDistinct;
      if (this.From != null)
        select.From = (SqlInput)this.From.Clone();
      if (this.Where != null)
        select.Where = (SqlNode)this.Where.Clone();
      if (this.Having != null)
        select.Having = (SqlNode)this.Having.Clone();
      if (this.Limit != null)
        select.Limit = (SqlLimit)this.Limit.Clone();
      // A list is recreated only when it exists in the source, so a null list stays null in the
      // copy and the Has properties give the same answers.
      if (this.Columns != null)
      {
        select.Columns = new List<SqlColumn>(this.Columns.Count);
        foreach (SqlColumn column in this.Columns)
          select.Columns.Add((SqlColumn)column.Clone());
      }
      if (this.GroupBy != null)
      {
        select.GroupBy = new List<SqlNode>(this.GroupBy.Count);
        foreach (SqlNode expression in this.GroupBy)
          select.GroupBy.Add((SqlNode)expression.Clone());
      }
      if (this.OrderBy != null)
      {
        select.OrderBy = new List<OrderItem>(this.OrderBy.Count);
        foreach (OrderItem item in this.OrderBy)
          select.OrderBy.Add((OrderItem)item.Clone());
      }
      return select;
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
}
