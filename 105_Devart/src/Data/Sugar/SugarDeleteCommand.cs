/*
 * Handles DELETE statements for the service. The command creates a DeleteExecutor for each
 * statement. The executor takes row ids from the first parameter and passes each one, with the
 * target table's name, to CheckExists, then reports the summed counts in a ReaderRow.
 */
namespace Devart.Data.Sugar
{
  #region SugarDeleteCommand

  internal sealed class SugarDeleteCommand : DeleteBuilderBase<ISugarConnection, UpdateJsonBuilder>
  {
    #region Constructors

    internal SugarDeleteCommand(ISugarConnection connection, Expressions.SqlDelete sqlDelete) :
      base(connection, sqlDelete)
    {
    }

    #endregion

    #region Command Creation

    protected override IDataReaderCore CreateSelectForStatement(Expressions.SqlDelete sqlDelete)
    {
      return new DeleteExecutor(GetConnection(), sqlDelete);
    }

    #region DeleteExecutor

    private sealed class DeleteExecutor : DeleteBuilderBase<ISugarConnection, UpdateJsonBuilder>.TableResolver
    {
      #region Constructors

      internal DeleteExecutor(ISugarConnection connection, Expressions.SqlDelete sqlDelete)
        : base(connection, sqlDelete)
      {
      }

      #endregion

      /// <summary>
      /// Unlike the insert and update executors, this builder gets only the parameters, not the
      /// table or the statement.
      /// </summary>
      protected override UpdateJsonBuilder CreateResult(Expressions.SqlDelete sqlDelete, IParameterCollection parameters)
      {
        return new UpdateJsonBuilder(parameters);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection parameters)
      {
        // The value is turned into text with ToString, so a numeric 42 is sent as "42".
        string rowId = parameters[0].Value.ToString();
        int count = GetConnection().CheckExists(TargetTable.Name, rowId);

        return new ReaderRow(count);
      }

      /// <summary>
      /// Batch case: the loop repeats while cursor.IsReadOnly() returns true and adds each
      /// CheckExists result. Passes that return 1, 0 and 1 give a ReaderRow of 2, and no passes at
      /// all give 0.
      /// </summary>
      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection cursor)
      {
        int count = 0;

        while (cursor.IsReadOnly())
        {
          string rowId = cursor[0].Value.ToString();

          count += GetConnection().CheckExists(TargetTable.Name, rowId);
        }

        return new ReaderRow(count);
      }
    }

    #endregion

    #endregion
  }

  #endregion
}
