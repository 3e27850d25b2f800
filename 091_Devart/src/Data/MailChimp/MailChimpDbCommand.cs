/*
 * Runs UPDATE statements against MailChimp tables. The builder supplies the key columns and hands
 * each statement to a nested executor. The executor turns the statement into a request tree
 * through RequestFactory and sends it over the connection. Trees are walked head first, so values
 * returned by one call can fill the parameters of later calls. A "not found" MailChimpException
 * becomes zero affected rows instead of an error, and row-returning statements get their response
 * wrapped as a JSON array.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;
namespace Devart.Data.MailChimp
{
	sealed class MailChimpUpdateBuilder : UpdateCommand2<IApiConnection, ExpressionBase>
	{
    internal MailChimpUpdateBuilder(IApiConnection connection, SqlUpdate update) : base(connection, update)
    {
    }
    protected override IDataReaderCore CreateSelectForStatement(SqlUpdate update) => new MailChimpUpdateExecutor(this, update);
    protected override bool TreatEmptyStringAsNull => false;
    /// <summary>
    /// Key columns are the API fields flagged as primary key or required for update, followed by
    /// every key of the table's field map. The alias must be an ApiTableInfo, or the cast throws.
    /// </summary>
    protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider alias) => alias.Fields.OfType<ApiFieldInfo>()
      .Where(f => f.IsPrimaryKey || f.RequiredForUpdate).ToList().Concat(((ApiTableInfo)alias).BuildFieldMap().Keys.ToArray()).ToList().ToArray();

    class MailChimpUpdateExecutor : KeyFilterBase
    {
      internal MailChimpUpdateExecutor(MailChimpUpdateBuilder command, SqlUpdate update) : base(command.GetConnection(), update)
      {
      }

      protected override ExpressionBase CreateResult(SqlUpdate sqlNode, IParameterCollection parameters) => RequestFactory.CreateDmlRequest(TargetTable, sqlNode, parameters);

      /// <summary>
      /// Sends the request tree once. With a row source, the returned object becomes the single
      /// element of a JArray, read through SingleResultPager for ListMembers and through
      /// PagedDataReader otherwise. Without a row source, one affected row is reported.
      /// </summary>
      protected override IDataRecordReader ReadResult(IParameterCollection parameters)
      {
        try
        {
          var obj = ProcessChild(Result, parameters);
          if (HasRowSource)
          {
            if (TargetTable.Name == "ListMembers")
              return new SingleResultPager(GetConnection(), TargetTable, ResultMapping, new JArray(obj is JObject ? (JObject)obj : new JObject(obj)));
            else
              return new PagedDataReader(GetConnection(), TargetTable, ResultMapping, new JArray(obj is JObject ? (JObject)obj : new JObject(obj)));
          }
          else
            return new ReaderRow(1);
        }
        catch (MailChimpException ex)
        {
          // Only the exact not-found message is mapped to zero affected rows; any other MailChimp
          // error propagates.
          if (ex.Message != "The requested resource could not be found.")
            throw;
          return new ReaderRow(0);
        }
      }
      /// <summary>
      /// Repeats the request while the parameter source reports IsReadOnly and merges every
      /// returned property into one object. Items the service reports as not found are skipped. The
      /// affected-row count is the number of properties collected in obj.
      /// </summary>
      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection request)
      {
        JObject obj = new JObject(); 
        while (request.IsReadOnly())
        {
          try
          {
            JToken temp = ProcessChild(Result, request);
            if (temp is JObject)
              foreach (JToken json in (IEnumerable<JToken>)temp)
                obj.Add(json);
            else
              obj.Add(temp);
          }
          catch (MailChimpException ex)
          {
            if (ex.Message != "The requested resource could not be found.")
              throw;
          }
        }
        if (HasRowSource)
        {
          if (TargetTable.Name == "ListMembers")
            return new SingleResultPager(GetConnection(), TargetTable, ResultMapping, new JArray(obj));
          else
            return new PagedDataReader(GetConnection(), TargetTable, ResultMapping, new JArray(obj));
        }
        else
          return new ReaderRow(obj.Count);
      }
      JToken ProcessChild(ExpressionBase parameters, IParameterCollection data)
      {
        JToken result;
        if (parameters is CompositeExpression)
        {
          CompositeExpression nested = (CompositeExpression)parameters;
          result = ProcessChild(nested.Head, data);

          if (nested.ColumnNames != null)
          {
            foreach (string link in nested.ColumnNames)
            {
              ApiFieldInfo nestedField = (ApiFieldInfo)((ApiTableInfo)TargetTable).FindField(link);
              data["@p_" + nestedField.Name].Value = result[nestedField.ApiName];
            }
          }

          foreach (ExpressionBase child in nested.Operands)
            ProcessChild(child, data);

          return result;
        }
        else
        {
          result = GetConnection().SendQuery((ApiRequestSettings)parameters, data);
          // Inactive templates raise the same not-found error, so callers treat them like missing
          // resources.
          if (TargetTable.Name == "Templates" && !(bool)result["active"])
          {
            throw new MailChimpException("The requested resource could not be found.", null);
          }

          return result;
        }
      }
    }
	}
}
