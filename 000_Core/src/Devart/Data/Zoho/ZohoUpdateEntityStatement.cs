using System.Collections.Generic;
using Devart.Data.Expressions;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// The API 2 update: one PUT a record, addressed by its key (ZohoRequestBuilder); the answer's
  /// details give the updated record's id.
  /// </summary>
  internal sealed class ZohoUpdateEntityStatement : UpdateCommand2<ZohoConnection, ExpressionBase>
  {
    internal ZohoUpdateEntityStatement(ZohoConnection connection, SqlUpdate update)
      : base(connection, update)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlUpdate update)
    {
      return new UpdateExecutor(GetConnection(), update);
    }

    private sealed class UpdateExecutor : UpdateCommand2<ZohoConnection, ExpressionBase>.KeyFilterBase
    {
      internal UpdateExecutor(ZohoConnection connection, SqlUpdate update)
        : base(connection, update)
      {
      }

      protected override ExpressionBase CreateResult(SqlUpdate update, IParameterCollection parameters)
      {
        return ZohoRequestBuilder.BuildDmlRequest(TargetTable, update, parameters);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection parameters)
      {
        return BuildReader<string>(Update(parameters));
      }

      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection parameters)
      {
        List<string> ids = new List<string>();
        while (parameters.IsReadOnly())
          ids.AddRange(Update(parameters));
        return BuildReader<string>(ids.ToArray());
      }

      private string[] Update(IParameterCollection parameters)
      {
        Newtonsoft.Json.Linq.JToken details = GetConnection().ExecuteUpdate((ZohoJsonValueConverter)Result, parameters);
        string id = details == null ? null : (string)details["id"];
        return string.IsNullOrEmpty(id) ? new string[0] : new string[] { id };
      }
    }
  }
}
