using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// DELETE, which ExactTargetConnection.Execute creates (it names it DeleteCommand): one Delete
  /// request through the request builder, the key values from the WHERE clause, sent as
  /// ExactTargetUpdateCommand sends its Update.
  /// </summary>
  internal sealed class ExactTargetDeleteCommand : DeleteBuilderBase<ExactTargetConnection, XmlPropertyFormatter>
  {
    internal ExactTargetDeleteCommand(ExactTargetConnection connection, Expressions.SqlDelete node)
      : base(connection, node)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(Expressions.SqlDelete node)
    {
      return new DeleteExecutor(GetConnection(), node);
    }

    private sealed class DeleteExecutor : TableResolver
    {
      private XmlPropertyFormatter _batchRequest;

      internal DeleteExecutor(ExactTargetConnection connection, Expressions.SqlDelete node)
        : base(connection, node)
      {
      }

      protected override XmlPropertyFormatter CreateResult(Expressions.SqlDelete node, IParameterCollection parameters)
      {
        _batchRequest = ExactTargetRequestBuilder.BuildDmlRequest(TargetTable, node, parameters, true);
        return ExactTargetRequestBuilder.BuildDmlRequest(TargetTable, node, parameters, false);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection parameters)
      {
        SoapResult res = GetConnection().ExecuteSingle((IRequestContext)TargetTable, Result, parameters);
        if (!res.Success)
          throw new ExactTargetException(res.Message);
        return new ReaderRow(1);
      }

      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection reader)
      {
        List<SoapResult> res = GetConnection().ExecuteBatched((IRequestContext)TargetTable, _batchRequest, reader);
        int successCount = res.Count(cur => cur.Success);
        if (res.Count == 1 && successCount == 0)
          throw new ExactTargetException(res.First().Message);
        return new ReaderRow(successCount);
      }
    }
  }
}
