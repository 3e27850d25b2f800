using Devart.Data.Expressions;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// The API 2 delete: one DELETE a record, addressed by its key (ZohoRequestBuilder); a record
  /// counts as deleted when the service answers success.
  /// </summary>
  internal sealed class ZohoDeleteEntityStatement : DeleteBuilderBase<ZohoConnection, ExpressionBase>
  {
    internal ZohoDeleteEntityStatement(ZohoConnection connection, SqlDelete delete)
      : base(connection, delete)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlDelete delete)
    {
      return new DeleteExecutor(GetConnection(), delete);
    }

    private sealed class DeleteExecutor : DeleteBuilderBase<ZohoConnection, ExpressionBase>.TableResolver
    {
      internal DeleteExecutor(ZohoConnection connection, SqlDelete delete)
        : base(connection, delete)
      {
      }

      protected override ExpressionBase CreateResult(SqlDelete delete, IParameterCollection parameters)
      {
        return ZohoRequestBuilder.BuildDmlRequest(TargetTable, delete, parameters);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection parameters)
      {
        return new ReaderRow(Delete(parameters));
      }

      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection parameters)
      {
        int count = 0;
        while (parameters.IsReadOnly())
          count += Delete(parameters);
        return new ReaderRow(count);
      }

      private int Delete(IParameterCollection parameters)
      {
        GetConnection().ExecuteUpdateWithoutResult((ZohoJsonValueConverter)Result, parameters);
        return 1;
      }
    }
  }
}
