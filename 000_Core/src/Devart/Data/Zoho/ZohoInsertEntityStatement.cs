using Devart.Data.Expressions;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// The API 2 insert: one POST a row (ZohoRequestBuilder); the new record's id comes back in the
  /// answer's details.
  /// </summary>
  internal sealed class ZohoInsertEntityStatement : InsertCommandBase<ZohoConnection, ExpressionBase>
  {
    internal ZohoInsertEntityStatement(ZohoConnection connection, SqlInsert insert)
      : base(connection, insert)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlInsert insert)
    {
      return new InsertExecutor(GetConnection(), insert);
    }

    private sealed class InsertExecutor : InsertCommandBase<ZohoConnection, ExpressionBase>.InsertStatementBase
    {
      internal InsertExecutor(ZohoConnection connection, SqlInsert insert)
        : base(connection, insert)
      {
      }

      protected override ExpressionBase CreateResult(SqlInsert insert, IParameterCollection parameters)
      {
        return ZohoRequestBuilder.BuildDmlRequest(TargetTable, insert, parameters);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection parameters)
      {
        Newtonsoft.Json.Linq.JToken details = GetConnection().ExecuteInsert((ZohoJsonValueConverter)Result, parameters);
        return Await<string>(details == null ? null : (string)details["id"]);
      }
    }
  }
}
