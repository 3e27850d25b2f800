using Devart.Data.Expressions;

namespace Devart.Data.Bigcommerce
{
  /// <summary>
  /// Decides which selects the service runs itself (080 VirtualQuery): a select on one plain table whose filter is
  /// equalities of filterable columns with constants or parameters, joined by AND, each column once, with at most a
  /// LIMIT. It answers a copy of such a select, and null for any other (the query then runs over a temporary table).
  /// For the temporary table's own read (forTempTable) only the source and the columns are kept.
  /// </summary>
  internal static class QueryRewriter
  {
    public static SqlSelect RewriteSelect(Metadata metadata, SqlSelect select, bool forTempTable)
    {
      SqlSelect copy = (SqlSelect)select.Clone();
      if (forTempTable)
      {
        copy.OrderBy = null;
        copy.GroupBy = null;
        copy.Having = null;
        copy.IsDistinct = false;
        copy.Limit = null;
        copy.Where = null;
        return copy;
      }
      if (select.GroupBy != null || select.Having != null || select.IsDistinct || select.Scoped || select.OrderBy != null)
        return null;
      SqlTable from = select.From as SqlTable;
      if (from == null || from.Type != SqlNodeType.Table)
        return null;
      if (select.Limit != null && (select.Limit.Count.Type != SqlNodeType.Constant || (select.Limit.Offset != null && select.Limit.Offset.Type != SqlNodeType.Constant)))
        return null;
      for (int i = 0; i < select.Columns.Count; i++)
      {
        if (select.Columns[i].IsExpression)
          return null;
      }
      if (select.Where != null)
      {
        ISchemaProvider table = metadata.GetColumn(from.Name);
        if (table == null || !table.Filtrable || !IsPlainFilter(table, select.Where, new System.Collections.Generic.List<string>()))
          return null;
      }
      return copy;
    }

    private static bool IsPlainFilter(ISchemaProvider table, SqlNode node, System.Collections.Generic.List<string> used)
    {
      SqlBinary binary = node as SqlBinary;
      if (binary == null || binary.IsArithmetic)
        return false;
      if (binary.Operation == BinaryOperation.And)
        return IsPlainFilter(table, binary.Left, used) && IsPlainFilter(table, binary.Right, used);
      if (binary.Operation != BinaryOperation.Equals || binary.Left.Type != SqlNodeType.Column)
        return false;
      if (binary.Right.Type != SqlNodeType.Constant && binary.Right.Type != SqlNodeType.Parameter)
        return false;
      ColumnMetadata column = table.GetTable(((SqlColumn)binary.Left).Name);
      if (column == null || !column.Filterable || used.Contains(column.Name))
        return false;
      used.Add(column.Name);
      return true;
    }
  }
}
