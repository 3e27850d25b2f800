using System.Collections.Generic;
using Devart.Data.Expressions;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// DELETE on a QuickBooks table (099 QuickBooksConnection.Execute makes it), on 080's
  /// DeleteBuilderBase as the other providers' deletes: each row's body (QuickBooksSqlBuilder's
  /// delete request: the key and SyncToken, made inactive for a list table) is posted once a row.
  /// </summary>
  internal sealed class DeleteCommand : DeleteBuilderBase<IQueryHost, ParameterCollection2>
  {
    internal DeleteCommand(IQueryHost connection, SqlDelete delete)
      : base(connection, delete)
    {
    }

    /// <summary>The service deletes an entity by its key and its SyncToken, as the update command sends them.</summary>
    protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider table)
    {
      return new List<ColumnMetadata>(base.GetPrimaryKeyColumns(table)) { table.GetTable("SyncToken") }.ToArray();
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlDelete delete)
    {
      return new DeleteExecutor(GetConnection(), delete);
    }

    private sealed class DeleteExecutor : DeleteBuilderBase<IQueryHost, ParameterCollection2>.TableResolver
    {
      internal DeleteExecutor(IQueryHost connection, SqlDelete delete)
        : base(connection, delete)
      {
      }

      protected override ParameterCollection2 CreateResult(SqlDelete delete, IParameterCollection parameters)
      {
        return QuickBooksSqlBuilder.BuildDeleteCommand(TargetTable, delete, parameters);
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
        ColumnInfo table = (ColumnInfo)TargetTable;
        bool isList = table.Filterable && table.Name != "TimeActivity" && table.Name != "Attachable";
        GetConnection().Delete(table.Name, (string)Result.GetValue(parameters), isList, table.Primary);
        return 1;
      }
    }
  }
}
