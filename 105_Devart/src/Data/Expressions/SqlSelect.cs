/*
 * A SELECT node holding the distinct flag, the column list, the source, the filters, the grouping,
 * the ordering and the limit. The list fields start null and are created on the first add, so the
 * Has properties check for both null and empty. Clone deep-copies every part, so a rewriter can
 * change the copy without touching the original. Visitors dispatch to VisitSelect.
 */
namespace Devart.Data.Expressions
{
  #region Using Directives

  using System.Collections.Generic;

  #endregion Using Directives

  #region SqlSelect

  internal sealed class SqlSelect : SqlInput
  {
    internal SqlSelect()
      : base(SqlNodeType.Select)
    {
    }

    #region In-memory Data

    #region Columns

    /// <summary>
    /// Returns false for a null list and for an empty one. AddRangeOfColumns with an empty
    /// collection leaves Columns non-null, yet this still returns false.
    /// </summary>
    internal bool HasColumns
    {
      get
      {
        return Columns != null && Columns.Count > 0;
      }
    }

    #endregion

    #region OrderBy

    internal bool HasOrderBy
    {
      get
      {
        return OrderBy != null && OrderBy.Count > 0;
      }
    }

    #endregion

    #region GroupBy

    internal bool HasGroupBy
    {
      get
      {
        return GroupBy != null && GroupBy.Count > 0;
      }
    }

    #endregion

    #region Methods

    internal void AddColumn(SqlColumn column)
    {
      if (Columns == null)
        Columns = new List<SqlColumn>();
      Columns.Add(column);
    }

    /// <summary>
    /// When Columns is null, the range is copied into a new list rather than kept. A null range
    /// throws ArgumentNullException in either branch.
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

    #endregion

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Null lists stay null and empty lists stay empty, so HasColumns, HasGroupBy and HasOrderBy
    /// give the same answers on the copy. Each element is cloned, so the copy's lists share no
    /// nodes with the original.
    /// </summary>
    public override object Clone()
    {
      SqlSelect result = new SqlSelect();
      result.Alias = Alias;
      result.Scoped = Scoped;

      result.IsDistinct = IsDistinct;

      if (From != null)
        result.From = (SqlInput)From.Clone();

      if (Where != null)
        result.Where = (SqlNode)Where.Clone();

      if (Having != null)
        result.Having = (SqlNode)Having.Clone();

      if (Limit != null)
        result.Limit = (SqlLimit)Limit.Clone();

      if (Columns != null)
      {
        result.Columns = new List<SqlColumn>(Columns.Count);
        foreach (SqlColumn x in Columns)
          result.Columns.Add((SqlColumn)x.Clone());
      }

      if (GroupBy != null)
      {
        result.GroupBy = new List<SqlNode>(GroupBy.Count);
        foreach (SqlNode x in GroupBy)
          result.GroupBy.Add((SqlNode)x.Clone());
      }

      if (OrderBy != null)
      {
        result.OrderBy = new List<OrderItem>(OrderBy.Count);
        foreach (OrderItem x in OrderBy)
          result.OrderBy.Add((OrderItem)x.Clone());
      }

      return result;
    }

    #endregion

    #region Visitor

    internal override SqlNode Accept(SqlRewriter visitor)
    {
      return visitor.VisitSelect(this);
    }

    internal override void Accept(SqlVisitor visitor)
    {
      visitor.VisitSelect(this);
    }

    #endregion

    #region Data

    internal bool IsDistinct;
    internal List<SqlColumn> Columns;
    internal SqlInput From;
    internal SqlNode Where;
    internal SqlNode Having;
    internal List<OrderItem> OrderBy;
    internal List<SqlNode> GroupBy;
    internal SqlLimit Limit;

    #endregion
  }

  #endregion
}
