using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// A provider's command (PgSqlCommand derives from it): it keeps the text, type, timeout and the parameter check
  /// setting, and runs the provider's steps in order: the connection is told the command starts, the provider begins
  /// the execution (BeginExecuteCore, which binds the parameters and makes the item the server runs), makes the
  /// reader (ExecuteReaderCore), the connection is told of the reader and that the command ended. ExecuteNonQuery
  /// reads every result and answers the rows affected; ExecuteScalar answers the first column of the first row.
  /// </summary>
  internal abstract partial class CommandBase : DbCommand
  {
    private string commandText = string.Empty;
    private int commandTimeout = 30;
    private CommandType commandType = CommandType.Text;
    private bool parameterCheck;
    private bool prepared;

    public override string CommandText
    {
      get { return commandText; }
      set
      {
        commandText = value ?? string.Empty;
        prepared = false;
      }
    }

    public override int CommandTimeout
    {
      get { return commandTimeout; }
      set
      {
        if (value < 0)
          throw new ArgumentException("The command timeout must not be negative.");
        commandTimeout = value;
      }
    }

    public override CommandType CommandType
    {
      get { return commandType; }
      set
      {
        commandType = value;
        prepared = false;
      }
    }

    public override bool DesignTimeVisible { get; set; } = true;

    public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.Both;

    /// <summary>Whether parameters are taken from the command text (and, for a function, from its declaration).</summary>
    public bool ParameterCheck
    {
      get { return parameterCheck; }
      set { parameterCheck = value; }
    }

    protected void SetParameterCheck(bool value)
    {
      parameterCheck = value;
    }

    public bool IsPrepared
    {
      get { return prepared; }
    }

    /// <summary>What the server runs for the command now executing (made by BeginExecuteCore).</summary>
    protected IDisposable IndirectExecutionQueueItem { get; private set; }

    /// <summary>The text the server runs: the command text, the call of the function it names, or all rows of the table it names.</summary>
    protected string ProcessedCommandText
    {
      get { return GetCommandText(); }
    }

    protected virtual string GetCommandText()
    {
      if (commandType == CommandType.TableDirect)
        return "SELECT * FROM " + commandText;
      return commandType == CommandType.StoredProcedure ? BuildFunctionCallText(commandText) : commandText;
    }

    public override void Prepare()
    {
      if (commandType == CommandType.StoredProcedure && parameterCheck)
        DeriveParametersFromFunction(commandText);
      prepared = true;
    }

    /// <summary>Gives a new parameter the settings every parameter of this command starts with.</summary>
    protected void FillPrototype(DbParameter parameter)
    {
      parameter.Direction = ParameterDirection.Input;
    }

    /// <summary>Drops what the last execution left (its server item).</summary>
    protected virtual void OnReset()
    {
      IDisposable item = IndirectExecutionQueueItem;
      IndirectExecutionQueueItem = null;
      if (item != null)
        item.Dispose();
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return ExecuteReaderForExtension(behavior, 0, 0);
    }

    /// <summary>Runs the command and answers its reader of maxResults rows from firstResult on (0, 0: all rows).</summary>
    protected DbDataReader ExecuteReaderForExtension(CommandBehavior behavior, int firstResult, int maxResults)
    {
      if (Connection == null)
        throw new InvalidOperationException("The connection property has not been initialized.");
      if (Connection.State != ConnectionState.Open)
        throw new InvalidOperationException("The connection is not open.");
      OnReset();
      OnExecuteStarted();
      try
      {
        IDisposable item = BeginExecuteCore(false, firstResult, maxResults);
        IndirectExecutionQueueItem = item;
        DbDataReader reader = ExecuteReaderCore(behavior, item, firstResult, maxResults);
        OnReaderReady(reader);
        return reader;
      }
      finally
      {
        OnExecuteFinished();
      }
    }

    /// <summary>The reader of an execution begun asynchronously (a task that answers a reader).</summary>
    protected DbDataReader EndExecuteReaderForExtension(IAsyncResult asyncResult)
    {
      System.Threading.Tasks.Task<DbDataReader> task = asyncResult as System.Threading.Tasks.Task<DbDataReader>;
      if (task == null)
        throw new ArgumentException("The result was not returned by this command.", "asyncResult");
      return task.Result;
    }

    /// <summary>Cancels the execution in progress, if any (before the command moves to another connection).</summary>
    protected void CancelIfNeeded()
    {
      if (IndirectExecutionQueueItem != null && Connection != null && Connection.State == ConnectionState.Open)
        Cancel();
    }

    public override int ExecuteNonQuery()
    {
      using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default))
      {
        while (!reader.IsClosed && reader.NextResult())
        {
        }
        reader.Close();
        return reader.RecordsAffected;
      }
    }

    public override object ExecuteScalar()
    {
      using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default))
      {
        object result = null;
        if (reader.Read() && reader.FieldCount > 0)
          result = reader.GetValue(0);
        return result;
      }
    }

    protected abstract void OnExecuteStarted();

    protected abstract IDisposable BeginExecuteCore(bool referencable, int firstResult, int maxResults);

    protected abstract void OnExecuteFinished();

    protected abstract void OnReaderReady(DbDataReader reader);

    protected abstract DbDataReader ExecuteReaderCore(CommandBehavior behavior, IDisposable queueItem, int firstResult, int maxResults);

    protected abstract void ClearParameterState();

    protected abstract CommandHandle GetCommandHandle();

    protected abstract string BuildFunctionCallText(string text);

    protected abstract void DeriveParametersFromFunction(string text);

    protected abstract void ResolveParameters(string text);
  }
}
