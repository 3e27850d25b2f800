using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Runtime.Remoting.Messaging;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The base of the MySQL command (MySqlCommand): its text, type, timeout and parameter check,
  /// and the run of a statement in the order the command's overrides expect: the return
  /// parameter is reset, the command tells the connection it runs (and whether it writes), makes
  /// the executor of its statements (CreateCommandExecutor) and reads it through a reader
  /// (ExecuteReaderCore); the reader, closed, is handed back to the connection. With the
  /// parameter check on, a text command's parameters are read from its text (LoadRoutine).
  /// </summary>
  internal abstract class DbCommandBase : DbCommand
  {
    private delegate DbDataReader ReaderCall(CommandBehavior behavior);

    private string commandText = string.Empty;
    private CommandType commandType = CommandType.Text;
    private int commandTimeout = 30;
    private UpdateRowSource updatedRowSource = UpdateRowSource.Both;
    private bool designTimeVisible = true;
    private bool parameterCheck;
    private bool prepared;

    public override string CommandText
    {
      get { return commandText; }
      set
      {
        commandText = value ?? string.Empty;
        prepared = false;
        LoadParameters();
      }
    }

    public override CommandType CommandType
    {
      get { return commandType; }
      set
      {
        if (value != CommandType.Text && value != CommandType.StoredProcedure && value != CommandType.TableDirect)
          throw new ArgumentOutOfRangeException("value");
        commandType = value;
        prepared = false;
      }
    }

    public override int CommandTimeout
    {
      get { return commandTimeout; }
      set
      {
        if (value < 0)
          throw new ArgumentOutOfRangeException("value");
        commandTimeout = value;
      }
    }

    public override UpdateRowSource UpdatedRowSource
    {
      get { return updatedRowSource; }
      set { updatedRowSource = value; }
    }

    [Browsable(false)]
    public override bool DesignTimeVisible
    {
      get { return designTimeVisible; }
      set { designTimeVisible = value; }
    }

    /// <summary>Whether the command reads its parameters from its text (a routine's from the server) before it runs.</summary>
    public bool ParameterCheck
    {
      get { return parameterCheck; }
      set
      {
        parameterCheck = value;
        LoadParameters();
      }
    }

    public bool IsPrepared()
    {
      return prepared;
    }

    private void LoadParameters()
    {
      if (!parameterCheck)
        return;
      if (commandText.Length == 0)
        ResetParameterCollection();
      else if (commandType == CommandType.Text)
        LoadRoutine(commandText);
    }

    public override void Prepare()
    {
      prepared = true;
    }

    public override void Cancel()
    {
    }

    /// <summary>Drops what Prepare kept, so the next run prepares again.</summary>
    protected void DeallocatePrepared()
    {
      prepared = false;
    }

    /// <summary>The connection may change only while no transaction is under the command.</summary>
    protected void CheckTransactionNull()
    {
      if (DbTransaction != null)
        throw new InvalidOperationException(ErrorMessages.GetString("TransactionNotNull"));
    }

    /// <summary>The text the command runs: a routine's call for a stored procedure, a select of all rows for a table, else its text.</summary>
    protected string GenerateTraceTextCommand()
    {
      return commandType == CommandType.StoredProcedure ? BuildRoutineCall(commandText)
        : commandType == CommandType.TableDirect ? "SELECT * FROM " + commandText : commandText;
    }

    protected abstract string BuildRoutineCall(string name);

    protected abstract void LoadRoutine(string commandText);

    protected abstract void FetchRoutineParameters(string commandText);

    protected virtual void ResetParameterCollection()
    {
    }

    protected virtual void ResetReturnParameter()
    {
    }

    protected abstract IDisposable CreateCommandExecutor(bool executeQuery, int recordsAffected, int fetched);

    protected abstract DbDataReader ExecuteReaderCore(CommandBehavior behavior, IDisposable executor, int recordsAffected, int fetched);

    /// <summary>Tells the connection whether the statement reads (true) or may write.</summary>
    protected virtual void ApplyReadOnlyFlag(bool executeQuery)
    {
    }

    protected virtual void RegisterWithConnection()
    {
    }

    protected virtual void UnregisterFromConnection()
    {
    }

    protected virtual void NotifyReaderClosed(DbDataReader dataReader)
    {
    }

    protected abstract CommandLogger GetLogger();

    /// <summary>Whether the executor stays with a reader that still needs it (then it is not disposed on failure).</summary>
    protected virtual bool ReleaseReader(IDisposable reader)
    {
      return false;
    }

    private IDisposable StartExecution(bool executeQuery, int recordsAffected, int fetched)
    {
      ResetReturnParameter();
      ApplyReadOnlyFlag(executeQuery);
      RegisterWithConnection();
      try
      {
        CommandLogger logger = GetLogger();
        if (logger != null)
          logger.Log(GenerateTraceTextCommand());
        return CreateCommandExecutor(executeQuery, recordsAffected, fetched);
      }
      catch
      {
        UnregisterFromConnection();
        throw;
      }
    }

    private void FailExecution(IDisposable executor)
    {
      try
      {
        if (executor != null && !ReleaseReader(executor))
          executor.Dispose();
      }
      finally
      {
        UnregisterFromConnection();
      }
    }

    /// <summary>Runs the command for a reader; recordsAffected and fetched are the first row and the row count of a page (0: all rows).</summary>
    protected virtual DbDataReader ExecuteDbReader(CommandBehavior behavior, int recordsAffected, int fetched)
    {
      IDisposable executor = StartExecution(true, recordsAffected, fetched);
      try
      {
        return ExecuteReaderCore(behavior, executor, recordsAffected, fetched);
      }
      catch
      {
        FailExecution(executor);
        throw;
      }
    }

    public DbDataReader ExecuteReaderInternal(CommandBehavior behavior, int recordsAffected, int fetched)
    {
      return ExecuteDbReader(behavior, recordsAffected, fetched);
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return ExecuteDbReader(behavior, 0, 0);
    }

    /// <summary>Called by the command's reader when it closes: the connection is free again.</summary>
    internal void OnReaderClosed(DbDataReader reader)
    {
      try
      {
        NotifyReaderClosed(reader);
      }
      finally
      {
        UnregisterFromConnection();
      }
    }

    public override int ExecuteNonQuery()
    {
      IDisposable executor = StartExecution(false, 0, 0);
      DbDataReader reader;
      try
      {
        reader = ExecuteReaderCore(CommandBehavior.Default, executor, 0, 0);
      }
      catch
      {
        FailExecution(executor);
        throw;
      }
      reader.Close();
      return reader.RecordsAffected;
    }

    public override object ExecuteScalar()
    {
      using (DbDataReader reader = ExecuteDbReader(CommandBehavior.Default, 0, 0))
      {
        return reader.Read() ? reader.GetValue(0) : null;
      }
    }

    private DbDataReader AsyncExecuteReader(CommandBehavior behavior)
    {
      return ExecuteDbReader(behavior, 0, 0);
    }

    /// <summary>Starts the reader on a pool thread; EndExecuteReaderInternal waits for it.</summary>
    public IAsyncResult BeginExecuteReaderInternal(AsyncCallback callback, object stateObject, CommandBehavior behavior)
    {
      return new ReaderCall(AsyncExecuteReader).BeginInvoke(behavior, callback, stateObject);
    }

    public DbDataReader EndExecuteReaderInternal(IAsyncResult result)
    {
      return ((ReaderCall)((AsyncResult)result).AsyncDelegate).EndInvoke(result);
    }
  }
}
