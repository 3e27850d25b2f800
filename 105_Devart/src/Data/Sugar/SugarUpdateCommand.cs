/*
 * Handles UPDATE statements for the service. The command creates an UpdateExecutor for each
 * statement and reports no RETURNING support. The executor builds JSON and a row id from the
 * parameters, sends both with the table name to GetTextAt, and returns the strings that come back
 * as rows.
 */
namespace Devart.Data.Sugar
{
  #region Using Directives

  using System.Collections.Generic;

  #endregion Using Directives

  #region SugarUpdateCommand

  internal sealed class SugarUpdateCommand : UpdateCommand2<ISugarConnection, UpdateJsonBuilder>
  {
    #region Constructors

    internal SugarUpdateCommand(ISugarConnection connection, Expressions.SqlUpdate sqlUpdate) :
      base(connection, sqlUpdate)
    {
    }

    #endregion

    #region Command Creation

    protected override IDataReaderCore CreateSelectForStatement(Expressions.SqlUpdate sqlUpdate)
    {
      return new UpdateExecutor(GetConnection(), sqlUpdate);
    }

    protected override bool SupportsReturning
    {
      get
      {
        return false;
      }
    }

    #region UpdateExecutor

    private sealed class UpdateExecutor : UpdateCommand2<ISugarConnection, UpdateJsonBuilder>.KeyFilterBase
    {
      #region Constructors

      internal UpdateExecutor(ISugarConnection connection, Expressions.SqlUpdate sqlUpdate)
        : base(connection, sqlUpdate)
      {
      }

      #endregion

      protected override UpdateJsonBuilder CreateResult(Expressions.SqlUpdate sqlUpdate, IParameterCollection parameters)
      {
        return new UpdateJsonBuilder(parameters, TargetTable, sqlUpdate);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection parameters)
      {
        string id;
        // BuildJson supplies the row id through its out parameter, and that id is the one sent.
        // The reader holds the single string GetTextAt returns.
        string json = Result.BuildJson(parameters, out id);

        string[] ids = new string[] { GetConnection().GetTextAt(TargetTable.Name, id, json) };

        return BuildReader<string>(ids);
      }

      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection cursor)
      {
        List<string> ids = new List<string>();

        string id;
        string json;

        // GetTextAt is called once per pass while IsReadOnly() returns true. The cast needs the
        // cursor to also be an IParameterCollection, or it throws InvalidCastException. Two passes
        // give a two-row reader, and no passes give an empty one.
        while (cursor.IsReadOnly())
        {
          json = Result.BuildJson((IParameterCollection)cursor, out id);
          id = GetConnection().GetTextAt(TargetTable.Name, id, json);
          ids.Add(id);
        }

        return BuildReader<string>(ids.ToArray());
      }
    }

    #endregion UpdateExecutor
    #endregion
  }

  #endregion
}
