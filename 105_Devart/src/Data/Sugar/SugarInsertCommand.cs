namespace Devart.Data.Sugar
{
  #region SugarInsertCommand

  /// <summary>
  /// Turns an INSERT into a JSON body sent to the service.
  /// </summary>
  internal sealed class SugarInsertCommand : SugarInsertCommandBase<ISugarConnection, UpdateJsonBuilder>
  {
    #region Constructors

    internal SugarInsertCommand(ISugarConnection connection, Expressions.SqlInsert sqlInsert)
      : base(connection, sqlInsert)
    {
    }

    #endregion

    #region Command Creation

    protected override QueryStatement CreateCommand(Expressions.SqlInsert sqlInsert)
    {
      return new InsertExecutor(GetConnection(), sqlInsert);
    }

    /// <summary>
    /// Reporting this command as non-DML lets it return a result set, which carries the new
    /// record's id.
    /// </summary>
    protected override bool IsDml
    {
      get
      {
        return false;
      }
    }

    #region InsertExecutor

    private sealed class InsertExecutor : SugarInsertCommandBase<ISugarConnection, UpdateJsonBuilder>.DmlExecutor
    {
      #region Constructors

      internal InsertExecutor(ISugarConnection connection, Expressions.SqlInsert sqlInsert)
        : base(connection, sqlInsert)
      {
      }

      #endregion

      protected override UpdateJsonBuilder CreateJsonBuilder(Expressions.SqlInsert sqlInsert, IParameterSource parameters)
      {
        return new UpdateJsonBuilder(parameters, GetTable(), sqlInsert);
      }

      protected override ConnectionContext CreateSingleDmlExecutor(IParameterSource parameters)
      {
        string id;
        // The id produced by the builder is replaced by the one the connection returns. That id is
        // what the caller receives.
        string json = GetJsonBuilder().BuildJson(parameters, out id);

        id = GetConnection().GetText(GetTable().Name, json);

        return CreateResult<string>(id);
      }
    }

    #endregion

    #endregion
  }

  #endregion
}
