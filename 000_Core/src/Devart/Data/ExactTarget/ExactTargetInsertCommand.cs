using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// INSERT, which ExactTargetConnection.Execute creates: one Create request through the request
  /// builder, sent as ExactTargetUpdateCommand sends its Update (one row, or a batch of rows); the
  /// new object's key from the result is handed to InsertStatementBase.Await for RETURNING.
  /// </summary>
  internal sealed class ExactTargetInsertCommand : InsertCommandBase<ExactTargetConnection, XmlPropertyFormatter>
  {
    internal ExactTargetInsertCommand(ExactTargetConnection connection, Expressions.SqlInsert node)
      : base(connection, node)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(Expressions.SqlInsert node)
    {
      return new InsertExecutor(GetConnection(), node);
    }

    private sealed class InsertExecutor : InsertStatementBase
    {
      private XmlPropertyFormatter _batchRequest;

      internal InsertExecutor(ExactTargetConnection connection, Expressions.SqlInsert node)
        : base(connection, node)
      {
      }

      protected override XmlPropertyFormatter CreateResult(Expressions.SqlInsert node, IParameterCollection parameters)
      {
        _batchRequest = ExactTargetRequestBuilder.BuildDmlRequest(TargetTable, node, parameters, true);
        return ExactTargetRequestBuilder.BuildDmlRequest(TargetTable, node, parameters, false);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection parameters)
      {
        SoapResult res = GetConnection().ExecuteSingle((IRequestContext)TargetTable, Result, parameters);
        if (!res.Success)
          throw new ExactTargetException(res.Message);
        return Await(res.Results.FirstOrDefault());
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
