namespace Devart.Data.Sugar
{
  #region SugarDeleteCommand

  /// <summary>
  /// Turns each DELETE row into one connection call keyed by the row id.
  /// </summary>
  internal sealed class SugarDeleteCommand : SugarCommandBase<ISugarConnection, UpdateJsonBuilder>
  {
    #region Constructors

    internal SugarDeleteCommand(ISugarConnection connection, Expressions.SqlDelete sqlDelete) :
      base(connection, sqlDelete)
    {
    }

    #endregion

    #region Command Creation

    protected override QueryStatement CreateCommand(Expressions.SqlDelete sqlDelete)
    {
      return new DeleteExecutor(GetConnection(), sqlDelete);
    }

    #region DeleteExecutor

    private sealed class DeleteExecutor : SugarCommandBase<ISugarConnection, UpdateJsonBuilder>.DmlExecutor
    {
      #region Constructors

      internal DeleteExecutor(ISugarConnection connection, Expressions.SqlDelete sqlDelete)
        : base(connection, sqlDelete)
      {
      }

      #endregion

      protected override UpdateJsonBuilder CreateJsonBuilder(Expressions.SqlDelete sqlDelete, IParameterSource parameters)
      {
        return new UpdateJsonBuilder(parameters);
      }

      protected override ConnectionContext CreateSingleDmlExecutor(IParameterSource parameters)
      {
        // The first parameter must hold the row id. A null value there throws when it is converted
        // to a string.
        string rowId = parameters.GetItem(0).GetValue().ToString();
        int count = GetConnection().CheckExists(GetTable().Name, rowId);

        return new NoRowsResult(count);
      }

      /// <summary>
      /// Each cursor row is sent on its own. The affected count is the sum of the per-row counts
      /// from the connection, so zero rows give a count of 0.
      /// </summary>
      protected override ConnectionContext CreateBatchDmlExecutor(IParameterCursor cursor)
      {
        int count = 0;

        while (cursor.Read())
        {
          string rowId = cursor.GetItem(0).GetValue().ToString();

          count += GetConnection().CheckExists(GetTable().Name, rowId);
        }

        return new NoRowsResult(count);
      }
    }

    #endregion

    #endregion
  }

  #endregion
}
