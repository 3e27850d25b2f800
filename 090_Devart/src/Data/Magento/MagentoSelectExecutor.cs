/*
 * Executes SELECT and UNION queries for Magento on top of a temp-table reader base. RewriteSelect
 * tries to turn the query into a form MagentoQueryBuilder can send; RewriteTempSelect produces the
 * simpler select used when part of the query has to be evaluated locally. The inner cursor builds
 * the XML request in CreateResult, keeps it in a field, and passes it to the executor's
 * CreateReader in ReadResult, so CreateResult has to run first. CreateDefaultReader then picks the
 * record type by table name.
 */
using Devart.Data.Expressions;

namespace Devart.Data.Magento
{
  #region MagentoSelectExecutor

  internal sealed class MagentoSelectExecutor : TempTableReaderBase<IDataCommand, ExpressionBase>
  {
    #region Constructor

    internal MagentoSelectExecutor(IDataCommand source, SqlUnion node, bool queryMultiple)
      : base(source, node, queryMultiple, null)
    {
    }

    internal MagentoSelectExecutor(IDataCommand source, SqlSelect node, bool queryMultiple)
      : base(source, node, queryMultiple, null)
    {
    }

    #endregion

    #region Abstract members  implementation
    protected override SqlSelect RewriteSelect(SqlSelect sqlSelect)
    {
      return QueryRewriter.Rewrite(GetConnection().Parameters, sqlSelect);
    }

    protected override SqlSelect RewriteTempSelect(SqlSelect sqlSelect)
    {
      // The rewrite works on a clone so that the caller's select keeps its ORDER BY and filters.
      var result = (SqlSelect)sqlSelect.Clone();

      // Removing only the ordering is tried first: if the remaining query can be rewritten,
      // sorting is the only part left to do locally.
      if (result.OrderBy != null)
      {
        result.OrderBy = null;

        var resultWithoutOrdering = QueryRewriter.Rewrite(GetConnection().Parameters, result);
        if (resultWithoutOrdering != null)
          return resultWithoutOrdering;
      }

      // Fallback: GROUP BY, HAVING, DISTINCT, LIMIT and WHERE are removed as well, and since
      // OrderBy was already cleared when it was present, the request keeps just the columns and
      // FROM. For example, "SELECT a FROM t WHERE b = 1 ORDER BY a" whose rewrite returns null
      // becomes "SELECT a FROM t".
      result.GroupBy = null;
      result.Having = null;
      result.IsDistinct = false;
      result.Limit = null;
      result.Where = null;

      return result;
    }

    protected override IDataReaderCore BuildSelectCommand(SqlSelect sqlSelect)
    {
      return new MagentoSelectCursor(this, sqlSelect);
    }

    /// <summary>
    /// The reader type is chosen by table name: ProductAttributes and Categories get dedicated
    /// records, and every other table goes through MagentoDataReader2.
    /// </summary>
    protected override RecordReaderBase CreateDefaultReader(IDataCommand source, ISchemaProvider table, ColumnInfoCollection columns, ExpressionBase options, IParameterCollection context)
    {
      // The cast goes through object because ExpressionBase is converted straight to
      // MagentoXmlWriter; if options holds some other expression type, it fails at run time.
      MagentoXmlWriter writer = (MagentoXmlWriter)(object)options;

      // Define statement types depending on data member name

      if (table.Name == "ProductAttributes")
        return new AttributeRecord(source, table, columns, context);

      // Table names are compared exactly and case-sensitively here; AttributeRecord gets no
      // writer, while the other two readers do.
      if (table.Name == "Categories")
        return new ProductRecord(source, table, columns, writer, context);

      return new MagentoDataReader2(source, table, columns, writer, context);
    }
    #endregion

    private sealed class MagentoSelectCursor : TempTableReaderBase<IDataCommand, ExpressionBase>.SelectSourceBase
    {
      /// <summary>
      /// Set by CreateResult and read by ReadResult; it stays null until CreateResult has run.
      /// </summary>
      ExpressionBase options;
      TempTableReaderBase<IDataCommand, ExpressionBase> executor;

      /// <summary>
      /// The executor is kept so the reader is created through its CreateReader rather than being
      /// built inside the cursor.
      /// </summary>
      internal MagentoSelectCursor(TempTableReaderBase<IDataCommand, ExpressionBase> source, SqlSelect node)
        : base(source.GetConnection(), node)
      {
        this.executor = source;
      }

      protected override ExpressionBase CreateResult(SqlSelect sqlSelect, IParameterCollection context)
      {
        options = MagentoQueryBuilder.BuildSelectRequest(TargetTable, sqlSelect, context);
        return options;
      }

      protected override IDataRecordReader ReadResult(IParameterCollection context)
      {
        return executor.CreateReader(GetConnection(), TargetTable, ResultMapping, options, context);
      }
    }
  }
  #endregion MagentoSelectExecutor
}
