using System;
using System.Data;
using System.Xml;

namespace Devart.Data.DB2
{
  /// <summary>
  /// What a Db2Command runs through (Db2Command.CreateExecutor makes it, ScriptRunner for a stored procedure):
  /// the client's command on the open connection's client connection, with the command's text, type and timeout.
  /// Db2Command fills its native parameters before each run and reads the output values back from them; the
  /// connection lists it while it is prepared and closes it when the connection closes.
  /// </summary>
  internal class ScriptRunnerBase : IDisposable
  {
    private readonly Db2Command command;
    private readonly IBM.Data.DB2.DB2Command innerCommand = new IBM.Data.DB2.DB2Command();
    private Db2ProxyConnection connection;
    private bool prepared;

    public ScriptRunnerBase(Db2Command command)
    {
      this.command = command;
    }

    public Db2Command GetCommand()
    {
      return command;
    }

    public IBM.Data.DB2.DB2Command GetInnerCommand()
    {
      return innerCommand;
    }

    internal IBM.Data.DB2.DB2Command n()
    {
      return innerCommand;
    }

    public bool IsPrepared()
    {
      return prepared;
    }

    /// <summary>Binds the client's command to the connection and takes over the command's text, type and timeout.</summary>
    public void Prepare(Db2ProxyConnection connection)
    {
      this.connection = connection;
      innerCommand.Connection = connection.GetNativeConnection();
      innerCommand.CommandText = command.GetCommandText();
      innerCommand.CommandType = command.CommandType;
      innerCommand.CommandTimeout = command.CommandTimeout;
      ExecuteScript();
      connection.GetPendingCommands().Add(this);
      prepared = true;
    }

    /// <summary>A runner's own step before the first run (ScriptRunner prepares a stored procedure's call).</summary>
    protected virtual void ExecuteScript()
    {
    }

    public void ResetParameters()
    {
      innerCommand.Parameters.Clear();
    }

    public IBM.Data.DB2.DB2ParameterCollection GetNativeParameters()
    {
      return innerCommand.Parameters;
    }

    public DB2DataReader ExecuteReader(CommandBehavior behavior)
    {
      IBM.Data.DB2.DB2DataReader reader = (IBM.Data.DB2.DB2DataReader)innerCommand.ExecuteReader(behavior);
      return new DB2DataReader(reader, this, command, (behavior & CommandBehavior.CloseConnection) != 0);
    }

    /// <summary>A reader positioned after the first startRecord rows.</summary>
    public DB2DataReader ExecuteReader(int startRecord, int maxRecords)
    {
      DB2DataReader reader = ExecuteReader(CommandBehavior.Default);
      for (int i = 0; i < startRecord && reader.Read(); i++)
      {
      }
      return reader;
    }

    public int ExecuteNonQuery()
    {
      return innerCommand.ExecuteNonQuery();
    }

    public XmlReader ExecuteXmlReader()
    {
      return innerCommand.ExecuteXmlReader();
    }

    public void Cancel()
    {
      innerCommand.Cancel();
    }

    /// <summary>The reader of this runner was closed; with CommandBehavior.CloseConnection the connection closes too.</summary>
    public void OnReaderClosed(bool closeConnection)
    {
      if (closeConnection && command.GetDb2Connection() != null)
        command.GetDb2Connection().Close();
    }

    /// <summary>The connection closes: the runner is unprepared.</summary>
    internal void c()
    {
      prepared = false;
      connection = null;
    }

    public void Close(bool disposing)
    {
      if (connection != null)
        connection.GetPendingCommands().Remove(this);
      c();
      if (disposing)
        innerCommand.Dispose();
    }

    public void Dispose()
    {
      Close(true);
    }
  }
}
