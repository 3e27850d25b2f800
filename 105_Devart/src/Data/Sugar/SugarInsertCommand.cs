/*
 * Handles INSERT statements for the service. The command creates an InsertExecutor for each
 * statement and reports no RETURNING support. The executor turns the parameters into JSON and
 * sends it, with the table name, through GetText.
 */
namespace Devart.Data.Sugar
{
  #region SugarInsertCommand

  internal sealed class SugarInsertCommand : InsertCommandBase<ISugarConnection, UpdateJsonBuilder>
  {
    #region Constructors

    internal SugarInsertCommand(ISugarConnection connection, Expressions.SqlInsert sqlInsert)
      : base(connection, sqlInsert)
    {
    }

    #endregion

    #region Command Creation

    protected override IDataReaderCore CreateSelectForStatement(Expressions.SqlInsert sqlInsert)
    {
      return new InsertExecutor(GetConnection(), sqlInsert);
    }

    protected override bool SupportsReturning
    {
      get
      {
        return false;
      }
    }

    #region InsertExecutor

    private sealed class InsertExecutor : InsertCommandBase<ISugarConnection, UpdateJsonBuilder>.InsertStatementBase
    {
      #region Constructors

      internal InsertExecutor(ISugarConnection connection, Expressions.SqlInsert sqlInsert)
        : base(connection, sqlInsert)
      {
      }

      #endregion

      /// <summary>
      /// The builder receives the parameters together with the target table and the INSERT node, so
      /// BuildJson can draw on all three.
      /// </summary>
      protected override UpdateJsonBuilder CreateResult(Expressions.SqlInsert sqlInsert, IParameterCollection parameters)
      {
        return new UpdateJsonBuilder(parameters, TargetTable, sqlInsert);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection parameters)
      {
        string id;
        // The id that BuildJson returns is overwritten by the string GetText gives back, so Await
        // receives the connection's answer and not the builder's id.
        string json = Result.BuildJson(parameters, out id);

        id = GetConnection().GetText(TargetTable.Name, json);

        return Await<string>(id);
      }
    }

    #endregion

    #endregion
  }

  #endregion
}
