/*
 * Builds select readers on top of the temp-table reader base. Both query shapes go through
 * QuickBooksSelectRewriter. When the source table is filterable and its WHERE mentions an Active
 * column, the temp-table query is instead given a WHERE of Active IN (true, false). PagedQuery
 * records the :offset and :limit values while building the command and writes them back before
 * creating the row reader.
 */
using System.Collections.Generic;
using Devart.Data.Expressions;

namespace Devart.Data.QuickBooks
{
  /// <exclude/>
  internal sealed class QuickBooksSelectBuilder : TempTableReaderBase<IQueryHost, ParameterCollection2>
  {
    internal QuickBooksSelectBuilder(IQueryHost host, SqlUnion union, bool forceUnquotedIdentifiers) : base(host, union, forceUnquotedIdentifiers, null) { }
    internal QuickBooksSelectBuilder(IQueryHost host, SqlSelect select, bool forceUnquotedIdentifiers) : base(host, select, forceUnquotedIdentifiers, null) { }

    /// <summary>
    /// Set by RewriteSelect and read by RewriteTempSelect, so it only takes effect if both run on
    /// the same builder in that order.
    /// </summary>
    private bool _activePing;

    protected override SqlSelect RewriteSelect(SqlSelect select)
    {
      SqlSelect optSelect = QuickBooksSelectRewriter.RewriteSelect(GetMetadataSource(), select, false);
      if (optSelect == null)
        return null;

      if (((ColumnInfo)GetMetadataSource().GetColumn(((SqlTable)select.From).Name)).Filterable)
        _activePing = CheckSelectorWhere(select.Where);
      return optSelect;
    }

    protected override SqlSelect RewriteTempSelect(SqlSelect select)
    {
      SqlSelect changedSelect = QuickBooksSelectRewriter.RewriteSelect(GetMetadataSource(), select, true);
      if (_activePing)
      {
        SqlColumn sqlColumn = new SqlColumn();
        sqlColumn.Name = "Active";
        sqlColumn.TableName = ((SqlTable)select.From).Name;
        SqlIn sqlIn = new SqlIn();
        sqlIn.Argument = sqlColumn;
        sqlIn.Expressions = new List<SqlNode>();
        sqlIn.Expressions.Add(new SqlConstant(true));
        sqlIn.Expressions.Add(new SqlConstant(false));
        // This replaces whatever WHERE the rewriter produced, so rows come back whether Active is
        // true or false.
        changedSelect.Where = sqlIn;
      }
      return changedSelect;
    }

    /// <summary>
    /// Walks binary and unary nodes and the argument side of LIKE, IN and BETWEEN, looking for a
    /// column named active in any letter case; values inside an IN list or BETWEEN bounds are not
    /// searched. Example: WHERE Name = 'x' AND active = 1 gives true.
    /// </summary>
    private static bool CheckSelectorWhere(SqlNode whereExpr)
    {
      if (whereExpr == null)
        return false;
      if (whereExpr.Type == SqlNodeType.Binary)
      {
        SqlBinary sqlBinary = (SqlBinary)whereExpr;
        if (CheckSelectorWhere(sqlBinary.Left) || CheckSelectorWhere(sqlBinary.Right))
          return true;
      }
      else if (whereExpr.Type == SqlNodeType.Unary)
      {
        SqlUnary sqlUnary = (SqlUnary)whereExpr;
        if (CheckSelectorWhere(sqlUnary.Argument))
          return true;
      }
      else if (whereExpr.Type == SqlNodeType.Like)
      {
        SqlLike sqlLike = (SqlLike)whereExpr;
        if (CheckSelectorWhere(sqlLike.Argument))
          return true;
      }
      else if (whereExpr.Type == SqlNodeType.In)
      {
        SqlIn sqlIn = (SqlIn)whereExpr;
        if (CheckSelectorWhere(sqlIn.Argument))
          return true;
      }
      else if (whereExpr.Type == SqlNodeType.Between)
      {
        SqlBetween sqlBetween = (SqlBetween)whereExpr;
        if (CheckSelectorWhere(sqlBetween.Argument))
          return true;
      }
      else if (whereExpr.Type == SqlNodeType.Column && ((SqlColumn)whereExpr).Name.ToLowerInvariant() == "active")
        return true;
      return false;
    }

    protected override IDataReaderCore BuildSelectCommand(SqlSelect select)
    {
      return new PagedQuery(GetConnection(), select);
    }

    private sealed class PagedQuery : TempTableReaderBase<IQueryHost, ParameterCollection2>.SelectSourceBase
    {
      internal PagedQuery(IQueryHost host, SqlSelect select)
        : base(host, select)
      {
      }

      /// <summary>
      /// -1 stands for a parameter that was not present; JsonRowReader treats -1 as no offset or no
      /// limit.
      /// </summary>
      private int _offset = -1;
      private int _limit = -1;

      protected override ParameterCollection2 CreateResult(SqlSelect expr, IParameterCollection paramNameProvider)
      {
        ParameterCollection2 result = QuickBooksSqlBuilder.BuildSelectCommand((ColumnInfo)TargetTable, expr, paramNameProvider);
        if (paramNameProvider.Contains(":offset"))
          _offset = (int)paramNameProvider[":offset"].Value;
        if (paramNameProvider.Contains(":limit"))
          _limit = (int)paramNameProvider[":limit"].Value;
        return result;
      }
      /// <summary>
      /// Restores the values captured in CreateResult before the reader casts them to int.
      /// </summary>
      protected override IDataRecordReader ReadResult(IParameterCollection paramNameProvider)
      {
        if (paramNameProvider.Contains(":offset"))
          paramNameProvider[":offset"].Value = _offset;
        if (paramNameProvider.Contains(":limit"))
          paramNameProvider[":limit"].Value = _limit;
        // Sortable tables are read with ChangedRowReader, and all others with JsonRowReader.
        if (((ColumnInfo)TargetTable).Sortable)
          return new ChangedRowReader(Result, paramNameProvider, (ColumnInfo)TargetTable, (QuickBooksConnection)GetConnection(), ResultMapping);
        else
          return new JsonRowReader(Result, paramNameProvider, (ColumnInfo)TargetTable, (QuickBooksConnection)GetConnection(), ResultMapping);
      }
    }
  }
}
