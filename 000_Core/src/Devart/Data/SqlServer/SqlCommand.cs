// The SQL Server data provider's command (Devart.Data.SqlServer.SqlCommand), which no part of the tree holds: the
// studio's command (IDbCommandExtension) over the framework's System.Data.SqlClient.SqlCommand.
using System;
using System.Data;
using System.Data.Common;
using Devart.SytaTor;
using Devart.SytaTor.Data;

namespace Devart.Data.SqlServer
{
  public class SqlCommand : DbCommand, IDbCommandExtension, ICloneable
  {
    private readonly SqlParameterCollection parameters = new SqlParameterCollection();
    private SqlConnection connection;
    private System.Data.SqlClient.SqlCommand running;
    private volatile bool executing;

    public SqlCommand()
    {
      CommandType = CommandType.Text;
      UpdatedRowSource = UpdateRowSource.Both;
    }

    public SqlCommand(string commandText)
      : this()
    {
      CommandText = commandText;
    }

    public SqlCommand(string commandText, SqlConnection connection)
      : this(commandText)
    {
      this.connection = connection;
    }

    public override string CommandText { get; set; }
    public override int CommandTimeout { get; set; }
    public override CommandType CommandType { get; set; }
    public override bool DesignTimeVisible { get; set; }
    public override UpdateRowSource UpdatedRowSource { get; set; }
    public bool ParameterCheck { get; set; }
    public bool IsPrepared { get; private set; }
    public bool IsExecuting { get { return executing; } }

    public new SqlConnection Connection { get { return connection; } set { connection = value; } }
    public new SqlParameterCollection Parameters { get { return parameters; } }

    protected override DbConnection DbConnection
    {
      get { return connection; }
      set { connection = (SqlConnection)value; }
    }

    protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
    protected override DbTransaction DbTransaction { get; set; }

    protected override DbParameter CreateDbParameter() { return new SqlParameter(); }

    public override void Cancel()
    {
      var command = running;
      if (command != null)
        command.Cancel();
    }

    public override void Prepare() { IsPrepared = true; }

    /// <summary>Asks the server for the parameters of the stored procedure that CommandText names.</summary>
    public void CreateParameters()
    {
      parameters.Clear();
      if (CommandType != CommandType.StoredProcedure)
        return;
      using (var command = NewCommand(CommandText))
      {
        System.Data.SqlClient.SqlCommandBuilder.DeriveParameters(command);
        foreach (System.Data.SqlClient.SqlParameter p in command.Parameters)
        {
          var parameter = new SqlParameter { ParameterName = p.ParameterName, Direction = p.Direction, Size = p.Size, SqlType = (SqlType)p.SqlDbType };
          parameters.Add(parameter);
        }
      }
    }

    private System.Data.SqlClient.SqlCommand NewCommand(string text)
    {
      if (connection == null)
        throw new InvalidOperationException("The command has no connection.");
      var command = connection.InnerConnection.CreateCommand();
      command.CommandText = text;
      command.CommandType = CommandType;
      command.CommandTimeout = CommandTimeout;
      var transaction = DbTransaction as System.Data.SqlClient.SqlTransaction;
      if (transaction != null)
        command.Transaction = transaction;
      foreach (SqlParameter parameter in parameters)
        command.Parameters.Add(parameter.ToSqlClient());
      return command;
    }

    private T Run<T>(string text, Func<System.Data.SqlClient.SqlCommand, T> run)
    {
      var command = NewCommand(text);
      running = command;
      executing = true;
      try
      {
        T result = run(command);
        for (int i = 0; i < parameters.Count; i++)
          if (((SqlParameter)parameters[i]).Direction != ParameterDirection.Input)
            ((SqlParameter)parameters[i]).Value = command.Parameters[i].Value;
        return result;
      }
      catch (System.Data.SqlClient.SqlException e)
      {
        throw connection.OnError(new SqlException(e));
      }
      finally
      {
        executing = false;
        running = null;
      }
    }

    public override int ExecuteNonQuery() { return ExecuteNonQuery(CommandText); }

    public int ExecuteNonQuery(string commandText) { return Run(commandText, c => c.ExecuteNonQuery()); }

    public override object ExecuteScalar() { return Run(CommandText, c => c.ExecuteScalar()); }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return Run(CommandText, c => c.ExecuteReader(behavior));
    }

    public IDataReader ExecuteReader(string commandText, IServerInformation serverInformation)
    {
      return Run(commandText, c => c.ExecuteReader());
    }

    /// <summary>Reads the result with <paramref name="startRecord"/> records skipped and at most <paramref name="maxRecords"/> (0: all) records.</summary>
    public IDataReader ExecutePageReader(CommandBehavior behavior, int startRecord, int maxRecords)
    {
      IDataReader reader = ExecuteReader(behavior);
      var table = new DataTable();
      table.Load(new PageReader(reader, startRecord, maxRecords));
      reader.Dispose();
      return table.CreateDataReader();
    }

    public object Clone()
    {
      var copy = new SqlCommand(CommandText, connection) { CommandTimeout = CommandTimeout, CommandType = CommandType, ParameterCheck = ParameterCheck, UpdatedRowSource = UpdatedRowSource };
      foreach (SqlParameter parameter in parameters)
        copy.parameters.Add(parameter.Clone());
      return copy;
    }

    /// <summary>A reader that skips the first records of another and stops after a number of them.</summary>
    private sealed class PageReader : DbDataReader
    {
      private readonly IDataReader reader;
      private readonly int maxRecords;
      private int skip, read;

      public PageReader(IDataReader reader, int startRecord, int maxRecords)
      {
        this.reader = reader;
        this.skip = startRecord;
        this.maxRecords = maxRecords;
      }

      public override bool Read()
      {
        while (skip > 0 && reader.Read())
          skip--;
        if (skip > 0 || (maxRecords > 0 && read >= maxRecords) || !reader.Read())
          return false;
        read++;
        return true;
      }

      public override DataTable GetSchemaTable() { return reader.GetSchemaTable(); }
      public override bool NextResult() { return false; }
      public override int Depth { get { return 0; } }
      public override bool IsClosed { get { return reader.IsClosed; } }
      public override int RecordsAffected { get { return reader.RecordsAffected; } }
      public override bool HasRows { get { return true; } }
      public override int FieldCount { get { return reader.FieldCount; } }
      public override object this[int ordinal] { get { return reader[ordinal]; } }
      public override object this[string name] { get { return reader[name]; } }
      public override bool GetBoolean(int ordinal) { return reader.GetBoolean(ordinal); }
      public override byte GetByte(int ordinal) { return reader.GetByte(ordinal); }
      public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
      public override char GetChar(int ordinal) { return reader.GetChar(ordinal); }
      public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
      public override string GetDataTypeName(int ordinal) { return reader.GetDataTypeName(ordinal); }
      public override DateTime GetDateTime(int ordinal) { return reader.GetDateTime(ordinal); }
      public override decimal GetDecimal(int ordinal) { return reader.GetDecimal(ordinal); }
      public override double GetDouble(int ordinal) { return reader.GetDouble(ordinal); }
      public override System.Collections.IEnumerator GetEnumerator() { return new DbEnumerator(this); }
      public override Type GetFieldType(int ordinal) { return reader.GetFieldType(ordinal); }
      public override float GetFloat(int ordinal) { return reader.GetFloat(ordinal); }
      public override Guid GetGuid(int ordinal) { return reader.GetGuid(ordinal); }
      public override short GetInt16(int ordinal) { return reader.GetInt16(ordinal); }
      public override int GetInt32(int ordinal) { return reader.GetInt32(ordinal); }
      public override long GetInt64(int ordinal) { return reader.GetInt64(ordinal); }
      public override string GetName(int ordinal) { return reader.GetName(ordinal); }
      public override int GetOrdinal(string name) { return reader.GetOrdinal(name); }
      public override string GetString(int ordinal) { return reader.GetString(ordinal); }
      public override object GetValue(int ordinal) { return reader.GetValue(ordinal); }
      public override int GetValues(object[] values) { return reader.GetValues(values); }
      public override bool IsDBNull(int ordinal) { return reader.IsDBNull(ordinal); }
    }
  }
}
