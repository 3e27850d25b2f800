using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;

namespace Devart.Common
{
  /// <summary>
  /// Base of the providers' commands (SQLiteCommand). Holds the text, type, timeout and binding
  /// mode, and runs an execution as: BeginStatement, CreateExecutionHandle (prepares the
  /// statement), CreateReader (runs it and returns the reader), ApplyReader (hands the reader to
  /// the connection), EndStatement; the execution handle is disposed after CreateReader.
  /// ExecuteNonQuery and ExecuteScalar read through such a reader.
  /// Parameters are found in the text (ApplyCommandText) when the command binds them by name.
  /// </summary>
  internal abstract class DBCommand : DbCommand
  {
    private const int DefaultCommandTimeout = 30;

    private string commandText = string.Empty;
    private CommandType commandType = CommandType.Text;
    private int commandTimeout = DefaultCommandTimeout;
    private UpdateRowSource updatedRowSource = UpdateRowSource.Both;
    private bool designTimeVisible = true;
    private bool bindByName;
    private bool prepared;

    protected DBCommand()
    {
    }

    /// <summary>
    /// True when the parameters are bound by their names found in the text; false when they are
    /// bound by position.
    /// </summary>
    [DefaultValue(false)]
    public bool BindByName
    {
      get { return bindByName; }
      set
      {
        if (bindByName != value)
        {
          bindByName = value;
          OnParametersChanged();
        }
      }
    }

    public void SetBindByName(bool value)
    {
      BindByName = value;
    }

    /// <summary>
    /// True while the text is already parsed for the current parameters, so an execution that
    /// binds by name need not build the text again.
    /// </summary>
    protected bool NoBindByName
    {
      get { return prepared; }
    }

    /// <summary>True after Prepare, until the text or the command type changes.</summary>
    public bool IsPrepared
    {
      get { return prepared; }
    }

    public override string CommandText
    {
      get { return commandText; }
      set
      {
        string text = value ?? string.Empty;
        if (commandText != text)
        {
          commandText = text;
          OnParametersChanged();
        }
      }
    }

    public override CommandType CommandType
    {
      get { return commandType; }
      set
      {
        if (value != CommandType.Text && value != CommandType.StoredProcedure && value != CommandType.TableDirect)
        {
          throw new ArgumentOutOfRangeException("value");
        }
        if (commandType != value)
        {
          commandType = value;
          OnParametersChanged();
        }
      }
    }

    public override int CommandTimeout
    {
      get { return commandTimeout; }
      set
      {
        if (value < 0)
        {
          throw new ArgumentException("CommandTimeout must not be negative.", "value");
        }
        commandTimeout = value;
      }
    }

    public override UpdateRowSource UpdatedRowSource
    {
      get { return updatedRowSource; }
      set { updatedRowSource = value; }
    }

    [DefaultValue(true)]
    [Browsable(false)]
    [DesignOnly(true)]
    public override bool DesignTimeVisible
    {
      get { return designTimeVisible; }
      set
      {
        designTimeVisible = value;
        TypeDescriptor.Refresh(this);
      }
    }

    /// <summary>The connection's pool manager (provider-specific).</summary>
    protected virtual IPoolManager PoolManager
    {
      get { return null; }
    }

    /// <summary>Called when the text, type or binding mode change: the parsed text is stale.</summary>
    protected virtual void OnParametersChanged()
    {
      prepared = false;
    }

    /// <summary>Called before the command moves to another connection.</summary>
    protected virtual void OnConnectionChange()
    {
      prepared = false;
    }

    /// <summary>Design-time setup after the designer created the command.</summary>
    protected virtual void DesignTimeInitialize()
    {
    }

    /// <summary>Forgets the parameters found by the last parse of the text.</summary>
    protected virtual void ClearLastParamsOperations()
    {
    }

    /// <summary>Parses text for its parameters.</summary>
    protected virtual void ApplyCommandText(string text)
    {
    }

    /// <summary>The statement that calls the stored procedure name.</summary>
    protected abstract string BuildStoredProcedure(string name);

    /// <summary>Reads the parameters of the stored procedure name.</summary>
    protected abstract void PrepareStoredProcedure(string name);

    /// <summary>
    /// Parses the current text for its parameters (stored procedures: reads their parameters)
    /// and returns the text that is executed.
    /// </summary>
    protected virtual string BuildCommandText()
    {
      if (commandType == CommandType.StoredProcedure)
      {
        PrepareStoredProcedure(commandText);
      }
      else
      {
        ApplyCommandText(commandText);
      }
      prepared = true;
      return GetExecutionText();
    }

    /// <summary>The text sent to the server for the current type.</summary>
    protected string GetExecutionText()
    {
      switch (commandType)
      {
        case CommandType.StoredProcedure:
          return BuildStoredProcedure(commandText);
        case CommandType.TableDirect:
          return "SELECT * FROM " + commandText;
        default:
          return commandText;
      }
    }

    public override void Prepare()
    {
      if (DbConnection == null)
      {
        throw new InvalidOperationException("Connection property has not been initialized.");
      }
      BuildCommandText();
    }

    /// <summary>Tells the connection that a statement starts on it.</summary>
    protected virtual void BeginStatement()
    {
    }

    /// <summary>Tells the connection that the statement has ended.</summary>
    protected virtual void EndStatement()
    {
    }

    /// <summary>Hands an opened reader to the connection.</summary>
    protected virtual void ApplyReader(DbDataReader reader)
    {
    }

    /// <summary>Prepares the statement; the result is passed to CreateReader.</summary>
    protected abstract IDisposable CreateExecutionHandle(bool scroll, int firstRecord, int maxRecords);

    /// <summary>Runs the prepared statement and returns its reader.</summary>
    protected abstract DbDataReader CreateReader(CommandBehavior behavior, IDisposable executor, int firstRecord, int maxRecords);

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return InternalExecuteReader(behavior, 0, 0);
    }

    /// <summary>
    /// Executes the command and returns a reader over at most maxRecords rows starting at row
    /// firstRecord (0 and 0: all rows).
    /// </summary>
    public DbDataReader InternalExecuteReader(CommandBehavior behavior, int firstRecord, int maxRecords)
    {
      CheckConnection();
      BeginStatement();
      try
      {
        DbDataReader reader;
        // The handle is given back once the reader is made; a handle whose statements the
        // reader still reads (SQLite's ScriptExecutor after Invalidate) keeps them until the
        // reader closes.
        using (IDisposable executor = CreateExecutionHandle(false, firstRecord, maxRecords))
        {
          reader = CreateReader(behavior, executor, firstRecord, maxRecords);
        }
        ApplyReader(reader);
        return reader;
      }
      finally
      {
        EndStatement();
      }
    }

    public override int ExecuteNonQuery()
    {
      using (DbDataReader reader = InternalExecuteReader(CommandBehavior.Default, 0, 0))
      {
        while (reader.NextResult())
        {
        }
        reader.Close();
        return reader.RecordsAffected;
      }
    }

    public override object ExecuteScalar()
    {
      using (DbDataReader reader = InternalExecuteReader(CommandBehavior.Default, 0, 0))
      {
        object result = null;
        if (reader.Read() && reader.FieldCount > 0)
        {
          result = reader.GetValue(0);
        }
        reader.Close();
        return result;
      }
    }

    /// <summary>Starts ExecuteReader(behavior) on a worker thread; EndExecuteReader returns its reader.</summary>
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object stateObject, CommandBehavior behavior)
    {
      Task<DbDataReader> task = new Task<DbDataReader>(state => ExecuteReader(behavior), stateObject);
      if (callback != null)
      {
        task.ContinueWith(t => callback(t));
      }
      task.Start();
      return task;
    }

    /// <summary>Waits for the execution started by BeginExecuteReader and returns its reader.</summary>
    public DbDataReader EndExecuteReader(IAsyncResult asyncResult)
    {
      Task<DbDataReader> task = asyncResult as Task<DbDataReader>;
      if (task == null)
      {
        throw new ArgumentException("The result was not returned by BeginExecuteReader.", "asyncResult");
      }
      try
      {
        return task.Result;
      }
      catch (AggregateException exception)
      {
        if (exception.InnerExceptions.Count == 1)
        {
          System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
        }
        throw;
      }
    }

    private void CheckConnection()
    {
      DbConnection connection = DbConnection;
      if (connection == null)
      {
        throw new InvalidOperationException("Connection property has not been initialized.");
      }
      if (connection.State != ConnectionState.Open)
      {
        throw new InvalidOperationException("Connection must be opened.");
      }
    }
  }
}
