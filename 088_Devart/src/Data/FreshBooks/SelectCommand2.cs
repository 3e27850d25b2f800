/*
 * Runs SELECT and UNION queries against the REST service on top of the temp-table reader base. The
 * two rewrite hooks differ only in the flag passed to FreshBooksSelectRewriter: false for the main
 * query and true for the temp-table query. BuildSelectCommand creates an executor that builds the
 * request with RestCommandFactory.Select and wraps the response in a reader.
 */
using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
  internal sealed class SelectCommand2 : TempTableReaderBase<FreshBooksConnection, DateUtcAdapter>
  {
    internal SelectCommand2(FreshBooksConnection connection, SqlUnion query, bool namedParams)
      : base(connection, query, namedParams, null)
    {
    }

    internal SelectCommand2(FreshBooksConnection connection, SqlSelect query, bool namedParams)
      : base(connection, query, namedParams, null)
    {
    }

    protected override SqlSelect RewriteSelect(SqlSelect query)
    {
      return FreshBooksSelectRewriter.RewriteSelect((FreshBooksModel)this.GetMetadataSource(), query, false);
    }

    protected override SqlSelect RewriteTempSelect(SqlSelect query)
    {
      return FreshBooksSelectRewriter.RewriteSelect((FreshBooksModel)this.GetMetadataSource(), query, true);
    }

    protected override IDataReaderCore BuildSelectCommand(SqlSelect query)
    {
      return new SelectExecutor(this.GetConnection(), query);
    }

    private sealed class SelectExecutor : TempTableReaderBase<FreshBooksConnection, DateUtcAdapter>.SelectSourceBase
    {
      internal SelectExecutor(FreshBooksConnection connection, SqlSelect query)
        : base(connection, query)
      {
      }

      protected override DateUtcAdapter CreateResult(SqlSelect query, IParameterCollection command)
      {
        return RestCommandFactory.Select((TableDefinition)this.TargetTable, query, command, (RequestContext)this.GetConnection());
      }

      protected override IDataRecordReader ReadResult(IParameterCollection command)
      {
        RestDataReader reader;
        // Timestamp results get the extended reader; both readers take the same request,
        // parameters, table, connection and column mapping.
        if (this.Result.IsTimestamp)
          reader = new ExtendedRestDataReader(this.Result, command, (TableDefinition)this.TargetTable, this.GetConnection(), this.ResultMapping);
        else
          reader = new RestDataReader(this.Result, command, (TableDefinition)this.TargetTable, this.GetConnection(), this.ResultMapping);
        // Initialize is called here, before the reader leaves this method.
        reader.Initialize();
        return reader;
      }
    }
  }
}
