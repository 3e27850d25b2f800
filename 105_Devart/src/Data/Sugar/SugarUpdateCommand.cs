namespace Devart.Data.Sugar
{
  #region Using Directives

  using System.Collections.Generic;

  #endregion Using Directives

  #region SugarUpdateCommand

  /// <summary>
  /// Turns an UPDATE into one JSON body per row, each addressed by the id the builder extracts.
  /// </summary>
  internal sealed class SugarUpdateCommand : SugarUpdateCommandBase<ISugarConnection, UpdateJsonBuilder>
  {
    #region Constructors

    internal SugarUpdateCommand(ISugarConnection connection, Expressions.SqlUpdate sqlUpdate) :
      base(connection, sqlUpdate)
    {
    }

    #endregion

    #region Command Creation

    protected override QueryStatement CreateCommand(Expressions.SqlUpdate sqlUpdate)
    {
      return new UpdateExecutor(GetConnection(), sqlUpdate);
    }

    /// <summary>
    /// Reporting this command as non-DML lets it return the ids of the updated records as rows.
    /// </summary>
    protected override bool IsDml
    {
      get
      {
        return false;
      }
    }

    #region UpdateExecutor

    private sealed class UpdateExecutor : SugarUpdateCommandBase<ISugarConnection, UpdateJsonBuilder>.DmlExecutor
    {
      #region Constructors

      internal UpdateExecutor(ISugarConnection connection, Expressions.SqlUpdate sqlUpdate)
        : base(connection, sqlUpdate)
      {
      }

      #endregion

      protected override UpdateJsonBuilder CreateJsonBuilder(Expressions.SqlUpdate sqlUpdate, IParameterSource parameters)
      {
        return new UpdateJsonBuilder(parameters, GetTable(), sqlUpdate);
      }

      protected override ConnectionContext CreateSingleDmlExecutor(IParameterSource parameters)
      {
        string id;
        string json = GetJsonBuilder().BuildJson(parameters, out id);

        string[] ids = new string[] { GetConnection().GetTextAt(GetTable().Name, id, json) };

        return CreateResult<string>(ids);
      }

      /// <summary>
      /// Rows are sent one at a time. Ids are collected in cursor order, so the result rows line up
      /// with the input rows.
      /// </summary>
      protected override ConnectionContext CreateBatchDmlExecutor(IParameterCursor cursor)
      {
        List<string> ids = new List<string>();

        string id;
        string json;

        while (cursor.Read())
        {
          json = GetJsonBuilder().BuildJson((IParameterSource)cursor, out id);
          id = GetConnection().GetTextAt(GetTable().Name, id, json);
          ids.Add(id);
        }

        return CreateResult<string>(ids.ToArray());
      }
    }

    #endregion UpdateExecutor
    #endregion
  }

  #endregion
}
