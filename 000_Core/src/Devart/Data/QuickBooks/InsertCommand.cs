using Devart.Data.Expressions;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// INSERT on a QuickBooks table (099 QuickBooksConnection.Execute makes it), on 080's
  /// InsertCommandBase as the other providers' inserts: each row's body (QuickBooksSqlBuilder's
  /// insert request) is posted to the entity and the new entity's key is the result.
  /// </summary>
  internal sealed class InsertCommand : InsertCommandBase<IQueryHost, ParameterCollection2>
  {
    internal InsertCommand(IQueryHost connection, SqlInsert insert)
      : base(connection, insert)
    {
    }

    protected override IDataReaderCore CreateSelectForStatement(SqlInsert insert)
    {
      return new InsertExecutor(GetConnection(), insert);
    }

    private sealed class InsertExecutor : InsertCommandBase<IQueryHost, ParameterCollection2>.InsertStatementBase
    {
      internal InsertExecutor(IQueryHost connection, SqlInsert insert)
        : base(connection, insert)
      {
      }

      protected override ParameterCollection2 CreateResult(SqlInsert insert, IParameterCollection parameters)
      {
        return QuickBooksSqlBuilder.BuildInsertCommand((ColumnInfo)TargetTable, insert, parameters);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection parameters)
      {
        return Await<string>(GetConnection().ib(TargetTable.Name, (string)Result.GetValue(parameters), ((ColumnInfo)TargetTable).Primary));
      }
    }
  }
}
