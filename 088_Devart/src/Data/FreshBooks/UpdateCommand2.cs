/*
 * Runs UPDATE statements against the REST service. GetAdditionalColumns names three extra columns
 * for the TimeEntry table. UpdateExecutor builds the request with RestCommandFactory.Update,
 * executes it once or once per row, and returns the ids of the updated records. A request may be a
 * CombinedRequestResult: its head runs first, and the head's id is written into key parameters
 * before the following items run.
 */
using System.Collections.Generic;

using Devart.Data.Expressions;

namespace Devart.Data.FreshBooks
{
  internal sealed class UpdateCommand2 : UpdateCommand2<RequestContext, DataObjectBase>
  {
    internal UpdateCommand2(RequestContext context, SqlUpdate update)
      : base(context, update)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlUpdate update)
    {
      return new UpdateExecutor(this.GetConnection(), update);
    }

    protected override List<ColumnMetadata> GetAdditionalColumns(ISchemaProvider table, SqlDmlStatement statement)
    {
      List<ColumnMetadata> columns = null;
      // The table name is compared case-sensitively, and other tables get null rather than an
      // empty list.
      if (table.Name == "TimeEntry")
      {
        columns = new List<ColumnMetadata>();
        columns.Add(table.GetTable("IsLogged"));
        columns.Add(table.GetTable("StartedAt"));
        columns.Add(table.GetTable("Duration"));
      }
      return columns;
    }

    private sealed class UpdateExecutor : UpdateCommand2<RequestContext, DataObjectBase>.KeyFilterBase
    {
      internal UpdateExecutor(RequestContext context, SqlUpdate update)
        : base(context, update)
      {
      }

      protected override DataObjectBase CreateResult(SqlUpdate update, IParameterCollection command)
      {
        return RestCommandFactory.Update((TableDefinition)this.TargetTable, update, command, this.GetConnection());
      }

      protected override IDataRecordReader ReadResult(IParameterCollection command)
      {
        if (((TableDefinition)this.TargetTable).IsPublic)
        {
          string id = this.ExecuteRequest<string>(this.Result, command);
          string[] ids;
          // An empty id, or 0 for the int ids below, means no record was updated and yields an
          // empty reader.
          if (string.IsNullOrEmpty(id))
            ids = new string[0];
          else
            ids = new string[] { id };
          return this.BuildReader<string>(ids);
        }
        int numericId = this.ExecuteRequest<int>(this.Result, command);
        int[] numericIds;
        if (numericId == 0)
          numericIds = new int[0];
        else
          numericIds = new int[] { numericId };
        return this.BuildReader<int>(numericIds);
      }

      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection command)
      {
        if (((TableDefinition)this.TargetTable).IsPublic)
        {
          List<string> ids = new List<string>();
          // Sends one request per row while command.IsReadOnly() holds; rows that return no id are
          // left out, so the reader can hold fewer ids than rows processed.
          while (command.IsReadOnly())
          {
            string id = this.ExecuteRequest<string>(this.Result, command);
            if (!string.IsNullOrEmpty(id))
              ids.Add(id);
          }
          return this.BuildReader<string>(ids.ToArray());
        }
        List<int> numericIds = new List<int>();
        while (command.IsReadOnly())
        {
          int numericId = this.ExecuteRequest<int>(this.Result, command);
          if (numericId != 0)
            numericIds.Add(numericId);
        }
        return this.BuildReader<int>(numericIds.ToArray());
      }

      private T ExecuteRequest<T>(DataObjectBase request, IParameterCollection command)
      {
        if (request is CombinedRequestResult)
        {
          CombinedRequestResult combined = (CombinedRequestResult)request;
          // The head runs first because its id is needed for the key parameters of the items.
          T result = this.ExecuteRequest<T>(combined.Head, command);
          if (combined.KeyNames != null)
          {
            foreach (string name in combined.KeyNames)
            {
              ColumnDefinition column = (ColumnDefinition)this.TargetTable.GetTable(name);
              // For example, for a key column whose Name is CustomerId, the head's id is stored in
              // parameter @p_CustomerId.
              command["@p_" + column.Name].Value = (object)result;
            }
          }
          // Each item overwrites result, so the last item's id is returned, or the head's id when
          // Items is empty.
          foreach (DataObjectBase item in combined.Items)
            result = this.ExecuteRequest<T>(item, command);
          return result;
        }
        return this.GetConnection().ExecuteAndGetId<T>((RequestResult)request, command);
      }
    }
  }
}
