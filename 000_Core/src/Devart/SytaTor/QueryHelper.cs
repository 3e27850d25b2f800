using System;
using System.Data;
using Devart.Shell;
using Devart.SytaTor.Data;

namespace Devart.SytaTor
{
  /// <summary>Runs queries for the studio's own needs and writes to the SQL log pane.</summary>
  public static class QueryHelper
  {
    public const string SqlLogPane = "SqlLog";

    /// <summary>The schema table (ColumnName, DataType...) of the query's result; the query itself is not run for its rows.</summary>
    public static DataTable GetSchemaTable(IDataConnectionSupport connectionSupport, string query)
    {
      IDbConnectionExtension connection = connectionSupport.LockIDbConnection();
      try
      {
        IDbCommandExtension command = connectionSupport.CreateCommand(query);
        command.Connection = connection;
        using (IDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
          return reader.GetSchemaTable();
      }
      finally
      {
        connectionSupport.UnlockIDbConnection(connection);
      }
    }

    /// <summary>Runs the SQL text (the server takes its statements as one batch) on the connection's own link.</summary>
    public static void ExecuteNonQuery(IDataConnectionSupport connectionSupport, string commandText)
    {
      IDbConnectionExtension connection = connectionSupport.LockIDbConnection();
      try
      {
        IDbCommandExtension command = connectionSupport.CreateCommand(commandText);
        command.Connection = connection;
        command.ExecuteNonQuery();
      }
      finally
      {
        connectionSupport.UnlockIDbConnection(connection);
      }
    }

    /// <summary>Runs the SQL with the command (on its connection) and gives its reader.</summary>
    public static IDataReader ExecuteReader(IDbCommandExtension command, string sql, IServerInformation serverInformation)
    {
      command.CommandText = sql;
      return command.ExecuteReader();
    }

    /// <summary>Runs the SQL on the connection's own link and hands its reader to the action, closing it after.</summary>
    public static void ExecuteReader(IDataConnectionSupport connectionSupport, string sql, Action<IDataReader> readAction)
    {
      IDbConnectionExtension connection = connectionSupport.LockIDbConnection();
      try
      {
        IDbCommandExtension command = connectionSupport.CreateCommand(sql);
        command.Connection = connection;
        using (IDataReader reader = command.ExecuteReader())
          readAction(reader);
      }
      finally
      {
        connectionSupport.UnlockIDbConnection(connection);
      }
    }

    /// <summary>Writes the message to the SQL log pane: as a line, or as the start or end of a group.</summary>
    public static void OutputTextToSqlLog(OutputMessageType messageType, string message, bool activatePane, IServerInformation serverInformation)
    {
      IOutputService output = ServiceManager.Output;
      if (output == null)
        return;
      switch (messageType)
      {
        case OutputMessageType.PaneStartGroup:
          output.StartGroup(SqlLogPane, message, activatePane);
          break;
        case OutputMessageType.PaneFinishGroup:
          output.EndGroup(SqlLogPane, message, activatePane);
          break;
        default:
          output.OutputString(SqlLogPane, message + Environment.NewLine, activatePane);
          break;
      }
    }

    /// <summary>Runs the SQL on the connection's own link (in <paramref name="database"/> where one is named) and gives the first value of its result.</summary>
    public static object ExecuteScalar(IDataConnectionSupport connectionSupport, string sql, string database = null)
    {
      IDbConnectionExtension connection = connectionSupport.LockIDbConnection(database);
      try
      {
        IDbCommandExtension command = connectionSupport.CreateCommand(sql);
        command.Connection = connection;
        return command.ExecuteScalar();
      }
      finally
      {
        connectionSupport.UnlockIDbConnection(connection);
      }
    }

    /// <summary>
    /// Runs the SQL in <paramref name="database"/> (the connection's own where none is named) with the values of
    /// <paramref name="parameterValues"/> as @p0, @p1... and hands its reader to the action, closing it after.
    /// </summary>
    public static void ExecuteReader(IDataConnectionSupport connectionSupport, string sql, object[] parameterValues, Action<IDataReader> readAction, string database)
    {
      IDbConnectionExtension connection = connectionSupport.LockIDbConnection(database);
      try
      {
        IDbCommandExtension command = connectionSupport.CreateCommand(sql);
        command.Connection = connection;
        for (int i = 0; parameterValues != null && i < parameterValues.Length; i++)
        {
          IDbDataParameter parameter = command.CreateParameter();
          parameter.ParameterName = "@p" + i;
          parameter.Value = parameterValues[i] ?? DBNull.Value;
          command.Parameters.Add(parameter);
        }
        using (IDataReader reader = command.ExecuteReader())
          readAction(reader);
      }
      finally
      {
        connectionSupport.UnlockIDbConnection(connection);
      }
    }

    /// <summary>Runs the command on <paramref name="connection"/> and hands its reader to the action, closing it after.</summary>
    public static void ExecuteReader(IDbConnection connection, IDbCommand command, Action<IDataReader> readAction)
    {
      command.Connection = connection;
      using (IDataReader reader = command.ExecuteReader())
        readAction(reader);
    }

    /// <summary>Runs the query on the connection's own link and gives its rows as a table.</summary>
    public static DataTable ReadTable(IDataConnectionSupport connectionSupport, string sql)
    {
      var table = new DataTable();
      ExecuteReader(connectionSupport, sql, reader => table.Load(reader));
      return table;
    }
  }
}
