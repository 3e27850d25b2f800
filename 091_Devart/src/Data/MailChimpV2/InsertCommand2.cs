/*
 * Runs INSERT statements against MailChimp. Each statement is turned into an API request, sent
 * through the connection, and the answer is shaped into whatever the statement's returning clause
 * asks for. The outer command only creates an InsertExecutor. The executor builds the request in
 * CreateResult and then, in ReadResult, first checks the returning columns and then reads either
 * static returning values, a returned id, or a follow-up lookup query.
 */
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
      return new InsertExecutor(GetConnection(), insert);
    }

    protected override bool TreatEmptyStringAsNull
    {
      get { return false; }
    }

    private sealed class InsertExecutor : InsertCommandBase<MailChimpConnection, ExpressionBase>.InsertStatementBase
    {
      /// <summary>
      /// The delegate is cached in a static field so that Prepare does not allocate a new one on
      /// each call.
      /// </summary>
      static Func<ColumnInfo, bool> fIsKey = col => col.IsKey;

      internal InsertExecutor(MailChimpConnection connection, SqlInsert insert) : base(connection, insert) { }

      protected override ExpressionBase CreateResult(SqlInsert insert, IParameterCollection context)
      {
        return RequestFactory.BuildRequest(this.TargetTable, insert, context);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection context)
      {
        // Checks the returning columns before anything is sent, so an unsupported returning clause
        // fails without creating the record.
        Prepare();

        ApiRequestConfig requestConfig = (ApiRequestConfig)this.Result;
        // Result holds the request built by CreateResult, and the cast relies on RequestFactory
        // returning an ApiRequestConfig.
        JToken retObj = GetConnection().SubscribeAndReturn(requestConfig, context);

        if (HasResultTarget)
        {
          if (requestConfig.StaticReturning != null)
            return new RowBufferReader(requestConfig.StaticReturning, this.ResultMapping, context);

          string id = null;
          if (!String.IsNullOrEmpty(requestConfig.ReturningIdColumnName))
            id = (string)retObj[requestConfig.ReturningIdColumnName];
          return ProcessId(id);
        }
        else
          return new ReaderRow(1);
      }

      private IDataRecordReader ProcessId(string val)
      {
        // When the only returning column is the key, the id is returned directly. Campaign, list
        // and list member ids stay strings; for any other table Int64.Parse is used, which throws
        // on a null or non-numeric id.
        if (this.ResultMapping.Count == 1 && this.ResultMapping[0].IsKey)
        {
          if (String.Equals(this.TargetTable.Name, "campaigns", StringComparison.InvariantCultureIgnoreCase)
            || String.Equals(this.TargetTable.Name, "lists", StringComparison.InvariantCultureIgnoreCase)
            || String.Equals(this.TargetTable.Name, "listmembers", StringComparison.InvariantCultureIgnoreCase))
            return new ArrayDataReader<string>(this.ResultMapping, 1, new string[] { val });
          else
            return new ArrayDataReader<long>(this.ResultMapping, 1, new long[] { Int64.Parse(val) });
        }
        else
          return new RecordWrapper(GetConnection().Execute(BuildLookupSelect(val), true).Read(null, FetchMode.Buffered), 1);
      }

      private void Prepare()
      {
        if (HasResultTarget)
        {
          // Non-key returning columns are accepted only for the campaigns table, which is
          // therefore the only table that reaches the lookup branch of ProcessId.
          if (!this.ResultMapping.All(fIsKey) && !String.Equals(this.TargetTable.Name, "campaigns", StringComparison.InvariantCultureIgnoreCase))
            throw new NotSupportedException(String.Format("Returning operation is not supported for table '{0}'.", this.TargetTable.Name));
        }
      }
    }
  }
}
