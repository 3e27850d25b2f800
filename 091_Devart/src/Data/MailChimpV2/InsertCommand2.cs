using System;
using System.Linq;

using Devart.Data.Expressions;
using Devart.Data.Rest;
using Newtonsoft.Json.Linq;
using Devart.Common;

namespace Devart.Data.MailChimpV2
{
  internal sealed class InsertCommand2 : InsertCommandBase<MailChimpConnection, ExpressionBase>
  {
    internal InsertCommand2(MailChimpConnection connection, SqlInsert insert) : base(connection, insert) { }

    protected override IDataReaderCore CreateSelectForStatement(SqlInsert insert)
    {
      return new InsertExecutor(this.Connection, insert);
    }

    protected override bool TreatEmptyStringAsNull
    {
      get { return false; }
    }

    private sealed class InsertExecutor : InsertCommandBase<MailChimpConnection, ExpressionBase>.InsertStatementBase
    {
      static Func<ColumnInfo, bool> fIsKey = col => col.IsKey;

      internal InsertExecutor(MailChimpConnection connection, SqlInsert insert) : base(connection, insert) { }

      protected override ExpressionBase CreateResult(SqlInsert insert, IParameterCollection context)
      {
        return RequestFactory.BuildRequest(this.Table, insert, context);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection context)
      {
        Prepare();

        ApiRequestConfig requestConfig = (ApiRequestConfig)this.Request;
        JToken retObj = this.Connection.RunInsert(requestConfig, context);

        if (IsReturningRequired)
        {
          if (requestConfig.StaticReturning != null)
            return new MailChimpResultReader(requestConfig.StaticReturning, this.Returning, context);

          string id = null;
          if (!String.IsNullOrEmpty(requestConfig.ReturningIdColumnName))
            id = (string)retObj[requestConfig.ReturningIdColumnName];
          return ProcessId(id);
        }
        else
          return new RowsAffectedResult(1);
      }

      private IDataRecordReader ProcessId(string val)
      {
        if (this.Returning.Count == 1 && this.Returning[0].IsKey)
        {
          if (String.Equals(this.Table.Name, "campaigns", StringComparison.InvariantCultureIgnoreCase)
            || String.Equals(this.Table.Name, "lists", StringComparison.InvariantCultureIgnoreCase)
            || String.Equals(this.Table.Name, "listmembers", StringComparison.InvariantCultureIgnoreCase))
            return new ValuesResult<string>(this.Returning, 1, new string[] { val });
          else
            return new ValuesResult<long>(this.Returning, 1, new long[] { Int64.Parse(val) });
        }
        else
          return ((Connection)this.Connection).SearchByPKs(this.CreateKeyValues<string>(val), true).Run(null, FetchMode.LastValue);
      }

      private void Prepare()
      {
        if (IsReturningRequired)
        {
          if (!this.Returning.All(fIsKey) && !String.Equals(this.Table.Name, "campaigns", StringComparison.InvariantCultureIgnoreCase))
            throw new NotSupportedException(String.Format("Returning operation is not supported for table '{0}'.", this.Table.Name));
        }
      }
    }
  }
}
