/*
 * Plans and runs SELECT queries against the Magento 2 REST API on top of the temp-table reader
 * base. Selects are first rewritten against the connection's schema. The nested executor then
 * translates them into a MagentoRequestBuilder, and a reader chosen from the target table and
 * request path reads the results. A second rewrite produces the query used to fill a temporary
 * table. When the rewriter cannot handle that query, it falls back to an unfiltered select of the
 * whole source.
 */
using System;
using System.Data;
using Devart.Data.Expressions;

namespace Devart.Data.Magento2
{
  internal sealed class SelectQueryBuilder : TempTableReaderBase<StoreContext, ExpressionBase>
  {
    internal SelectQueryBuilder(StoreContext command, SqlUnion batchSelect, bool streamingMode)
      : base(command, batchSelect, streamingMode, (IColumnCollection)null)
    {
    }

    internal SelectQueryBuilder(StoreContext command, SqlSelect select, bool streamingMode)
      : base(command, select, streamingMode, (IColumnCollection)null)
    {
    }

    protected override SqlSelect RewriteSelect(SqlSelect node)
    {
      return SqlSelectRewriter.RewriteSelect(GetConnection().Parameters, node);
    }

    protected override SqlSelect RewriteTempSelect(SqlSelect node)
    {
      // Works on a clone so the caller's select keeps its ORDER BY, WHERE and other clauses.
      SqlSelect clonedNode = (SqlSelect)node.Clone();
      if (clonedNode.OrderBy != null)
      {
        clonedNode.OrderBy = null;
        SqlSelect countSelect2 = SqlSelectRewriter.RewriteSelect(GetConnection().Parameters, clonedNode);
        if (countSelect2 != null)
          return countSelect2;
      }

      // In the fallback, filtering, grouping, HAVING, DISTINCT, paging and ordering are all
      // stripped, leaving a plain select over the source rows.
      clonedNode.GroupBy = null;
      clonedNode.Having = null;
      clonedNode.IsDistinct = false;
      clonedNode.Limit = null;
      clonedNode.OrderBy = null;
      clonedNode.Where = null;

      return clonedNode;
    }

    protected override IDataReaderCore BuildSelectCommand(SqlSelect node)
    {
      return new SelectExecutor(this, node);
    }

    protected override RecordReaderBase CreateDefaultReader(StoreContext command, ISchemaProvider table, ColumnInfoCollection values, ExpressionBase entity, IParameterCollection queryNode)
    {
      MagentoRequestBuilder input = (MagentoRequestBuilder)entity;

      if (table.Name == "ProductMedias")
      {
        return new ProductMediaCommand(command, table, values, input, queryNode);
      }

      // Request paths ending in categories get their own reader. This check comes before the
      // customer-address and search cases.
      if(input.GetFilters().GetValue(queryNode).ToString().EndsWith("categories"))
      {
        return new CategoryCommand(command, table, values, input, queryNode);
      }

      // An incomplete customer-address query is replaced by a paged customers/search request. For
      // limit 50 and page 2 the path becomes
      // customers/search?searchCriteria[page_size]=50&searchCriteria[currentPage]=2.
      if(!input.IsCompleteSet() && input.GetFilters().GetValue(queryNode).ToString().EndsWith("customers/addresses"))
      {
        MagentoRequestBuilder inputMod = new MagentoRequestBuilder("GET");
        inputMod.GetFilters().AppendText("customers/search");
        // The page and limit parameters are registered before the placeholders are added, because
        // each placeholder refers to its parameter by its index in queryNode.
        queryNode.Add(inputMod.GetPageParameter(), DbType.Int32, null);
        queryNode.Add(inputMod.GetLimitParameter(), DbType.Int32, null);
        inputMod.GetFilters().AppendText("?");
        inputMod.GetFilters().AppendText("searchCriteria[page_size]=");
        inputMod.GetFilters().AddPlaceholder(queryNode.IndexOf(inputMod.GetLimitParameter()), null, null);
        inputMod.GetFilters().AppendText("&");
        inputMod.GetFilters().AppendText("searchCriteria[currentPage]=");
        inputMod.GetFilters().AddPlaceholder(queryNode.IndexOf(inputMod.GetPageParameter()), null, null);
        return new CustomerAddressCommand(command, table, values, inputMod, queryNode);
      }

      // Tables whose link reports a result kind use the search reader. All others use the plain
      // paged reader.
      if (!string.IsNullOrEmpty(((EntityLink)table).GetResultKind()))
        return new SearchCommand(command, table, values, input, queryNode);
      else
        return new MagentoPagedReader(command, table, values, input, queryNode);
    }

    private sealed class SelectExecutor : TempTableReaderBase<StoreContext, ExpressionBase>.SelectSourceBase
    {
      private TempTableReaderBase<StoreContext, ExpressionBase> owner;
      private ExpressionBase entity;

      internal SelectExecutor(TempTableReaderBase<StoreContext, ExpressionBase> owner, SqlSelect select)
        : base(owner.GetConnection(), select)
      {
        this.owner = owner;
      }

      protected override ExpressionBase CreateResult(SqlSelect select, IParameterCollection context)
      {
        // The translated request is kept in entity because ReadResult passes it to the owner's
        // reader factory, so CreateResult must run first.
        this.entity = QueryFactory.TranslateSelect(TargetTable, select, context);
        return this.entity;
      }

      protected override IDataRecordReader ReadResult(IParameterCollection context)
      {
        return owner.CreateReader(GetConnection(), TargetTable, ResultMapping, entity, context);
      }
    }
  }
}
