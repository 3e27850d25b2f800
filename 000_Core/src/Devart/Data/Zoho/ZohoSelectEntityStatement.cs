using Devart.Data.Expressions;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// The API 2 select (on FreshBooks' and MailChimp's pattern): the query is rewritten for the
  /// service (ZohoSelectRewriter), its request built (ZohoRequestBuilder) and read page by page
  /// (ZohoPagedReader); a parent chain is read through the base's composite reader.
  /// </summary>
  internal sealed class ZohoSelectEntityStatement : TempTableReaderBase<ZohoConnection, ExpressionBase>
  {
    internal ZohoSelectEntityStatement(ZohoConnection connection, SqlUnion query, bool nested)
      : base(connection, query, nested, null)
    {
    }

    internal ZohoSelectEntityStatement(ZohoConnection connection, SqlSelect query, bool nested)
      : base(connection, query, nested, null)
    {
    }

    protected override SqlSelect RewriteSelect(SqlSelect query)
    {
      return ZohoSelectRewriter.RewriteSelect(GetMetadataSource(), query);
    }

    protected override SqlSelect RewriteTempSelect(SqlSelect query)
    {
      return ZohoSelectRewriter.RewriteWithPartialFilter(GetMetadataSource(), query) ?? ZohoSelectRewriter.BuildRemoteSelect(GetMetadataSource(), query);
    }

    protected override IDataReaderCore BuildSelectCommand(SqlSelect query)
    {
      return new SelectExecutor(this, query);
    }

    protected override RecordReaderBase CreateDefaultReader(ZohoConnection connection, ISchemaProvider table, ColumnInfoCollection fields, ExpressionBase request, IParameterCollection parameters)
    {
      return new ZohoPagedReader(connection, table, fields, (ZohoJsonValueConverter)request, parameters);
    }

    private sealed class SelectExecutor : TempTableReaderBase<ZohoConnection, ExpressionBase>.SelectSourceBase
    {
      private readonly ZohoSelectEntityStatement owner;

      internal SelectExecutor(ZohoSelectEntityStatement owner, SqlSelect query)
        : base(owner.GetConnection(), query)
      {
        this.owner = owner;
      }

      protected override ExpressionBase CreateResult(SqlSelect query, IParameterCollection parameters)
      {
        return ZohoRequestBuilder.BuildSelectRequest(TargetTable, query, parameters);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection parameters)
      {
        return owner.CreateReader(GetConnection(), TargetTable, ResultMapping, Result, parameters);
      }
    }
  }
}
