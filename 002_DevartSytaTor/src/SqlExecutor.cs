/*
 * Runs SQL text, either a whole document or a selected fragment, as an asynchronous UI operation
 * and turns the results into data tables, output-pane messages and error-list entries. OnStart
 * runs InternalOnStart on the UI thread to clear old errors, collect parameters and possibly show
 * the parameters dialog. DoWork then runs on a worker thread: it lets the script split the text
 * into statements, acquires a connection lazily, runs each statement and reads its result into a
 * DataTable or hands it to a data consumer. Errors go through ProcessError, which decides whether
 * to continue, and the finally block shows the tables and releases the connection. OnDone and
 * OnCompleted package the results for the Done and Completed handlers, and ExecuteFile runs an
 * external file through a nested executor on the same connection.
 */
using System;
using TextSpan = Devart.Shell.TextSpan;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common.AsyncOperation;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.Data;
using Devart.SytaTor.Utils;
using SqlStatementStatus = Devart.SytaTor.Data.SqlStatementStatus;
namespace Devart.SytaTor
{
  /// <summary>
  /// Dispose follows the Dispose(bool) pattern without a finalizer, and the isDisposed flag it sets
  /// makes the later Done, Completed, ShowData and error handlers return early.
  /// </summary>
  public class SqlExecutor : AsyncUIOperation, ISqlExecutor, IDisposable
  {
    /// <summary>
    /// Message format used by GetProperty and SetProperty for a name they do not recognise; {0}
    /// receives the rejected property name.
    /// </summary>
    private const string PropertyProvider_UnknownProperty = "Unknown property name \"{0}\".";

    /// <summary>
    /// Public view of the Done event payload; OnDone stores the private subclass in e.Parameter, so
    /// subscribers can downcast to this type to read the total execution time.
    /// </summary>
    public class DoneEventParameter
    {
      public double ExecutionTime { get; set; }
    }

    /// <summary>
    /// Carries what DoneOperation needs from the finishing operation: the text that closes the
    /// output group, whether to activate the output window, whether to echo to the SQL log, and the
    /// status bar text.
    /// </summary>
    private class DoneEventParameterInternal : DoneEventParameter
    {
      public bool ActivateOutput;
      public string OutputMessage;
      public bool PutSqlToOutput;
      public string StatusText;
    }

    /// <summary>
    /// Built by OnCompleted only when an executed parameter has to be shown; CompletedOperation
    /// reads it to open the after-execution parameters dialog on a fresh connection.
    /// </summary>
    private class CompletedEventParameter
    {
      public IDatabaseProviderObjectFactory Factory;
      public IDbConnection Connection;
      public IDataParameterCollection ExecuteParameters;      
    }     

    protected IDataConnectionSupport connectionSupport;
    /// <summary>
    /// When set, AcquireDbConnection hands out this connection instead of locking one from
    /// connectionSupport, and neither InternalOnStart nor EndScriptExecution unlocks it.
    /// </summary>
    private IDbConnection externalConnection;
    /// <summary>
    /// When set, query readers go to AcceptReader instead of being loaded into DataTables, paginal
    /// execution is bypassed, and ShowDataTables does not raise ShowData.
    /// </summary>
    private IDataConsumer dataConsumer;
    /// <summary>
    /// Executes each statement; ReadDataTable gives the current instance to the new data table as
    /// its select command and continues with a clone, so this field changes identity during a run.
    /// </summary>
    protected IDbCommandExtension command;
    /// <summary>
    /// Splits ScriptText into statements; StatementCount and GetStatement read from it unless
    /// FragmentSqlStatement is set.
    /// </summary>
    private IDbScript script;   
    /// <summary>
    /// Holds the parameters parsed from the full Sql text; the Parameters property returns its
    /// collection after a lazy reparse.
    /// </summary>
    protected IDbCommandExtension paramCommand;
    /// <summary>
    /// Created lazily in InternalOnStart by cloning command on the first fragment run, then only
    /// retargeted to new fragment text.
    /// </summary>
    private IDbCommandExtension fragmentaryParamCommand;        
    private IErrorProvider errorProvider;
    /// <summary>
    /// Editor position of the selected fragment (X is the column, Y the line); used to filter stale
    /// errors and to offset error and statement positions.
    /// </summary>
    private Rectangle fragmentRange;
    private string fragmentText;
    private bool isFragmentaryExecute;
    private string moniker;
    private int pageLength;
    private int pageOffset;    
    private string sql;
    /// <summary>
    /// Working copy of userIgnoreAllErrors, copied at start; ProcessError sets both when the user
    /// chooses Ignore All, and ExecuteFile copies the nested value back.
    /// </summary>
    private bool internalIgnoreAllErrors;
    private bool userIgnoreAllErrors;
    private bool executeNonQuery;
    private bool readonlyResult;
    protected IList<DataTable> dataTables;
    private bool savingSourceObject;
    /// <summary>
    /// Read from the "Document/StopOnError" option at every start; ProcessError reads .Value, so it
    /// must have been set by then or through SetProperty.
    /// </summary>
    private bool? stopOnError;
    /// <summary>
    /// Set only for the duration of SaveSourceObject, so that the first error stops the script
    /// without asking the user.
    /// </summary>
    private bool internalStopOnError;
    /// <summary>
    /// Set when WriteExecutionHeader opens an output group, so OnDone knows it must close it and
    /// then clears it.
    /// </summary>
    private bool outputGroupStarted;
    protected bool activateOutput;
    protected bool activateGeneralPane;
    /// <summary>
    /// First error reported during the current run, reset at the start of DoWork; ShowErrorList
    /// navigates to it and OnCompleted skips the output-parameters dialog while it is set.
    /// </summary>
    protected IError firstError;  
    private bool navigateToError = true;
    private OutputLevel outputLevel = OutputLevel.Normal;
    private bool redirectData;
    private bool showErrorMessages = true;
    private bool putSqlToOutput = true;
    protected bool returnActualError = true;
    /// <summary>
    /// Lets EndScriptExecution skip unlocking the connection when false; it is only read here.
    /// </summary>
    protected bool unlockRequired = true;
    private bool userActivateOutput = true;
    private bool needShowErrorList = true;
    /// <summary>
    /// Grows by StatementCount in PrepareScriptExecution, is seeded with the parent's remaining
    /// statements for a nested executor, and is reset to 0 in OnDone.
    /// </summary>
    private int totalStatementCount;
    /// <summary>
    /// Index at which the statement loop stopped, written in EndScriptExecution whether the run
    /// finished, failed or was cancelled.
    /// </summary>
    private int executedCount;
    /// <summary>
    /// Delegates are created once in the constructor so Target.Invoke and BeginInvoke can marshal
    /// the same instances to the UI thread.
    /// </summary>
    private ExceptionHandlerDelegate processError;
    private ExceptionHandlerDelegate unhandledExceptionHandler;
    private OnStartInvoker onStartInvoker;
    private string progressText = SR.SqlDocument_Executing;

    /// <summary>
    /// Shared, reused per-statement state (text, index, type, timings, record count, error flag)
    /// read by output, error-position and done logic.
    /// </summary>
    protected StatementInfo statementInfo = new StatementInfo();

    /// <summary>
    /// Cleared before each statement; when a subclass sets it, DoWork skips reading and closing
    /// that statement's reader.
    /// </summary>
    protected bool hasInfoMessage;
    protected ErrorCategory infoMessageType;

    protected bool updateParameters;
    /// <summary>
    /// Names of the parameters the last CreateParameters call produced for paramCommand, so a
    /// reparse can drop them while keeping parameters the user added.
    /// </summary>
    protected ArrayList autoParameters = new ArrayList();
    /// <summary>
    /// Same bookkeeping as autoParameters, for fragmentaryParamCommand.
    /// </summary>
    protected ArrayList autoFragmentParameters = new ArrayList();

    /// <summary>
    /// CanReleaseConnection returns this flag; with it set, results may be fetched later and a
    /// fetching table never keeps the connection as FetchConnection.
    /// </summary>
    protected bool canKeepOpenedReaders;

    /// <summary>
    /// Once resolved from Ask to Fill or Paginal in ExecuteCurrentStatement, the choice stays in
    /// this field for later statements and runs.
    /// </summary>
    private MultiTablesMode multiTablesMode;

    protected bool nested;
    /// <summary>
    /// Executor created by ExecuteFile for an external script; DoCancel forwards cancellation to it
    /// while it runs.
    /// </summary>
    protected SqlExecutor nestedExecutor;
    protected EventHandler<StatementExecutingEventArgs> nestedExecutorStatementExecuting;
    protected EventHandler<AsyncOperationEventArgs> nestedExecutorCanceled;
    protected EventHandler<AsyncOperationEventArgs> nestedExecutorDone;
    protected EventHandler<ShowDataEventArgs> nestedExecutorShowData;

    /// <summary>
    /// Parameter collection whose values are used for execution; AssignParameters copies the
    /// executed values back into it, and OnCompleted inspects it for output parameters.
    /// </summary>
    protected IDataParameterCollection executeParameters;

    /// <summary>
    /// True while command.Connection holds a connection this run obtained, either from the
    /// parameters step or from SetCommandConnection.
    /// </summary>
    protected bool connectionAcquired;
    private bool isDisposed;
    /// <summary>
    /// Gates the whole parameter pipeline: parsing, the input dialog, per-statement TuneParameters
    /// and the output-parameters dialog.
    /// </summary>
    private bool parameterCheck;
    private string database;

    /// <summary>
    /// Parameters confirmed in the last parameters dialog, keyed by name; LoadParametersFromCache
    /// copies their type, value and size into later runs.
    /// </summary>
    Dictionary<string, IDataParameter> parametersCache;
    private ISchemaObjectNameConverter nameConverter;
    /// <summary>
    /// Sum of execute and fetch times of the statements that completed, reported through
    /// DoneEventParameter.ExecutionTime.
    /// </summary>
    private double fullExecutionTime;
    private bool enforceKeyInfo;
    /// <summary>
    /// Counter rather than a flag, so nested Begin/End pairs balance; IsErrorProcessingSuppressed
    /// is true while it is above zero.
    /// </summary>
    private int errorProcessingSuppressCount;

    /// <summary>
    /// the flag of the active query which create query tuning parameters
    /// </summary>
    private int tuneQueryExecuting;

    /// <summary>
    /// Creates a top-level executor; only CreateExecutor overrides build nested ones.
    /// </summary>
    public SqlExecutor()
      : this(false)
    {
    }

    /// <summary>
    /// Subscribes its own Done and Completed handlers, so the UI work of each run happens when
    /// those events fire; the default prefetch is 200 rows.
    /// </summary>
    protected SqlExecutor(bool nested)
    {
      this.processError = ProcessError;
      this.onStartInvoker = InternalOnStart;
      this.unhandledExceptionHandler = ProcessUnhandledException;
      this.Done += DoneOperation;
      this.Completed += CompletedOperation;
      this.nested = nested;
      PrefetchRowCount = 200;
    }


    #region IDisposable
    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// With disposing true it disposes the command, detaches command and script from their
    /// connection through the ConnectionSupport setter, and clears the error provider, which calls
    /// RemoveInternalErrors.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (command != null)
          command.Dispose();
        ConnectionSupport = null;
        ErrorProvider = null;
        isDisposed = true;
        ShowStatus = false;
      }
    }
    #endregion

    public CommandBehavior ReaderBehavior { get; protected set; }

    public int PrefetchRowCount { get; set; }

    #region IDbExecutor

    public bool ParameterCheck
    {
      get { return parameterCheck; }
      set { parameterCheck = value; }
    }

    public bool ActivateOutput
    {
      get { return userActivateOutput; }
      set { userActivateOutput = value; }
    }

    #region Properties
    /// <summary>
    /// Reading and writing take a lock on this executor, so a change cannot interleave with another
    /// thread swapping the provider.
    /// </summary>
    public virtual IDataConnectionSupport ConnectionSupport
    {
      get 
      {
        lock (this)
          return connectionSupport;
      }
      set
      {
        lock (this)
        {
          if (connectionSupport != value)
          {
            // With null, the existing command and script objects are kept and only lose their
            // connection.
            if (value == null)
            {
              if (command != null)
                command.Connection = null;
              if (script != null)
                script.Connection = null;
            }
            else
            {
              // A throwaway command from the new provider shows the command type, connection and
              // timeout; the old command is kept only if its runtime type matches.
              var addCommand = value.CreateCommand(string.Empty);
              if (command == null || command.GetType() != addCommand.GetType())
              {
                command = addCommand;
                command.ParameterCheck = false; // parameters checked here
              }
              else
              {
                command.Connection = addCommand.Connection;
                command.CommandTimeout = addCommand.CommandTimeout;
              }

              // The script follows the same rule: it is replaced when the provider's script type
              // differs, otherwise it only takes the new connection.
              var addScript = value.CreateScript(string.Empty);
              if (script == null || script.GetType() != addScript.GetType())
                script = addScript;
              else
                script.Connection = addScript.Connection;
            }
            connectionSupport = value;
            // Switching provider forgets the current database name and raises DatabaseChanged on
            // the main thread.
            OnDatabaseChanged(null);
          }
        }
      }
    }

    public string ProgressText
    {
      get { return progressText; }
      set { progressText = value; }
    }

    public IDbConnection ExternalConnection
    {
      get { return externalConnection; }
      set { externalConnection = value; }
    }

    /// <summary>
    /// BeginConsume and EndConsume are called on the consumer in OnStart and OnDone, so swapping it
    /// mid-run would unbalance them; hence the exception.
    /// </summary>
    public IDataConsumer DataConsumer
    {
      get { return dataConsumer; }
      set
      {
        if (!IsDone)
          throw new InvalidOperationException("Consumer change during run is not supported");
        dataConsumer = value;
      }
    }

    public ISqlStatement CurrentStatement
    {
      get
      {
        if (statementInfo == null)
          return null;

        return statementInfo.SqlStatement;
      }
    }

    /// <summary>
    /// Reading this may reparse the Sql text first, so it can add, remove or replace parameter
    /// objects as a side effect.
    /// </summary>
    public virtual IDataParameterCollection Parameters
    {
      get
      {
        lock (paramCommand)//for internal execute with nested document
        {
          if (updateParameters)
            UpdateParameters();

          return paramCommand.Parameters;
        } 
      }
    }

    /// <summary>
    /// Clearing the provider calls RemoveInternalErrors, which does nothing in this class.
    /// </summary>
    public IErrorProvider ErrorProvider
    {
      get { lock (this) return errorProvider; }
      set
      {
        lock (this)
        {
          errorProvider = value;
          if (value == null)
            RemoveInternalErrors();
        }
      }
    }

    public int ExecutedCount
    {
      get { return executedCount; }
    }

    public Rectangle FragmentRange
    {
      get { return fragmentRange; }
      set { fragmentRange = value; }
    }

    public OutputLevel OutputLevel
    {
      get { return outputLevel; }
      set { outputLevel = value; }
    }

    public bool ForciblyShowParameters { get; set; }

    public string FragmentText
    {
      get { return fragmentText; }
      set { fragmentText = value; }
    }

    public ISqlStatement FragmentSqlStatement { get; set; }

    public bool IgnoreAllErrors
    {
      get { return userIgnoreAllErrors; }
      set { userIgnoreAllErrors = value; }
    }

    /// <summary>
    /// Only a real change resets the range and text, so setting the same value keeps the current
    /// fragment.
    /// </summary>
    public bool IsFragmentaryExecute
    {
      get { return isFragmentaryExecute; }
      set
      {
        if (isFragmentaryExecute != value)
        {
          isFragmentaryExecute = value;
          fragmentRange = Rectangle.Empty;
          fragmentText = "";
        }
      }
    }

    public string Moniker
    {
      get { return moniker; }
      set { moniker = value; }
    }

    public bool NavigateToError
    {
      get
      {
        lock (this)
          return navigateToError;
      }
      set
      {
        lock (this)
          navigateToError = value;
      }
    }

    public int PageLength
    {
      get { return pageLength; }
      set { pageLength = value; }
    }

    public int PageOffset
    {
      get
      {
        return pageOffset;
      }
      set
      {
        pageOffset = value;
      }
    }

    public bool PutSqlToOutput
    {
      get 
      {
        lock (this)
          return putSqlToOutput; 
      }
      set 
      {
        lock (this)
          putSqlToOutput = value;
      }
    }


    public bool ShowErrorMessages
    {
      get { return showErrorMessages; }
      set { showErrorMessages = value; }
    }

    public bool NeedShowErrorList
    {
      get { return needShowErrorList; }
      set { needShowErrorList = value; }
    }

    /// <summary>
    /// Throws AlreadyRunningException while a run is active; updateParameters is raised even when
    /// the text is unchanged, so the next Parameters read always reparses.
    /// </summary>
    public string Sql
    {
      get { lock (this) return sql; }
      set
      {
        lock (this)
        {
          if (!IsDone)
            throw new AlreadyRunningException();
          if (sql != value)
            sql = value;
          updateParameters = true;
        }
      }
    }

    public string Database
    {
      get { return database; }
      set { database = value; }
    }

    public event EventHandler DatabaseListChanged;
    public event EventHandler DatabaseChanged;

    /// <summary>
    /// True inside a BeginSuppressErrorProcessing/EndSuppressErrorProcessing pair, such as the
    /// paginal attempt in ExecuteReader.
    /// </summary>
    protected bool IsErrorProcessingSuppressed
    {
      get { return errorProcessingSuppressCount > 0; }
    }

    protected virtual bool KeyInfoNeeded
    {
      get { return enforceKeyInfo; }
    }

    /// <summary>
    /// Without any ShowData subscriber every statement runs through ExecuteNonQuery and produces no
    /// reader, whatever the stored flag says.
    /// </summary>
    protected virtual bool ExecuteNonQuery
    {
      get { return executeNonQuery || ShowData == null; }
      set { executeNonQuery = value; }
    }

    public StatementInfo StatementInfo
    {
      get { return statementInfo; }
    }

    protected virtual bool InternalIgnoreAllErrors
    {
      get { return internalIgnoreAllErrors; }
    }

    protected int TotalStatementCount
    {
      get { return totalStatementCount; }
      set { totalStatementCount = value; }
    }


    protected virtual Guid EditorFactoryId
    {
      get { return Guid.Empty; }
    }

    /// <summary>
    /// Resolved from the provider's service container on first use and cached from then on, even if
    /// ConnectionSupport changes.
    /// </summary>
    protected ISchemaObjectNameConverter NameConverter
    {
      get
      {
        if (nameConverter == null)
          nameConverter = ServiceManager.GetContainer(connectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();
        return nameConverter;
      }
    }

    /// <summary>
    /// Indicates that the execution process is active for tuning query
    /// </summary>
    protected bool IsTuneQueryExecuting
    {
      get { return tuneQueryExecuting > 0; }
    }

    /// <summary>
    /// Runs the generated script through Invoke with stop-on-first-error, then throws
    /// OperationCanceledException if the global error list holds an Error or FatalError owned by
    /// this executor's error provider.
    /// </summary>
    public virtual void SaveSourceObject(Func<ISchemaComparisonOptions, string> getScript, IDbObject dbObject, ISchemaComparisonOptions options)
    {
      // savingSourceObject also suppresses the output header and the statement line offset in
      // ErrorLineCorrection; both flags are reset in finally.
      savingSourceObject = true;
      try
      {
        internalStopOnError = true;
        Sql = getScript(options);
        Invoke();
        for (int i = 0; i < ServiceManager.ErrorList.Count; i++)
        {
          IError error = ServiceManager.ErrorList[i];
          if (error.Category == ErrorCategory.Error || error.Category == ErrorCategory.FatalError)
            if (errorProvider != null && errorProvider == error.ErrorProvider)
              throw new OperationCanceledException();
        }
      }
      finally
      {
        savingSourceObject = false;
        internalStopOnError = false;
      }
    }

    protected bool CanReleaseConnection
    {
      get { return canKeepOpenedReaders; }
    }

    /// <summary>
    /// A FragmentSqlStatement counts as exactly one statement and hides the script; with neither,
    /// the count is 0 and DoWork runs no statements.
    /// </summary>
    protected int StatementCount
    {
      get
      {
        if (FragmentSqlStatement != null)
          return 1;
        if (script != null)
          return script.Statements.Count;
        return 0;
      }
    }

    protected IDbScript Script
    {
      get { return script; }
    }

    /// <summary>
    /// With FragmentSqlStatement set, every index returns that same statement.
    /// </summary>
    protected ISqlStatement GetStatement(int index)
    {
      if (FragmentSqlStatement != null)
        return FragmentSqlStatement;
      if (script != null)
        return (ISqlStatement)script.Statements[index];
      return null;
    }

    /// <summary>
    /// A missing parameter arrives as null and raises MessageException; subclasses can evaluate the
    /// expression differently.
    /// </summary>
    protected virtual object GetValue(string expression, DbParameter parameter)
    {
      if (parameter == null)
        throw new MessageException(SR.NoObjectError);
      return parameter.Value;
    }

    private void SetQueryToExecute(string query)
    {
      script.ScriptText = query;
    }

    #endregion

    #region IDbExecutor Methods

    public IDbDataParameter CreateParameter()
    {
      return command.CreateParameter();
    }

    public virtual void RemoveInternalErrors()
    {
    }

    /// <summary>
    /// The lookup goes through Parameters, so it may trigger a reparse; an unknown name is passed
    /// on as null so the overload raises the error.
    /// </summary>
    public object GetValue(string expression)
    {
      int index = Parameters.IndexOf(expression);
      return GetValue(expression, index == -1 ? null : (DbParameter)Parameters[index]);
    }

    /// <summary>
    /// CheckValue accepts everything in this class; a subclass rejection raises an empty
    /// MessageException and leaves the value unchanged.
    /// </summary>
    public virtual void SetValue(string valName, object value)
    {
      int index = Parameters.IndexOf(valName);
      if (index < 0)
        throw new MessageException(SR.NoObjectError);

      DbParameter param = (DbParameter)Parameters[index];
      if (CheckValue(param, value))
        param.Value = value;
      else
        throw new MessageException();
    }
    #endregion
    #endregion

    #region backgroudOperation

    /// <summary>
    /// Shows the dialog modally over the main window; on OK the entered values replace the cache
    /// and Modified is returned through the ref flag, on cancel nothing is cached.
    /// </summary>
    internal bool ShowParametersEditor(IDataParameterCollection parameters, IDbConnection connection, ref bool parametersModified)
    {
      IParametersControl paramsControl = ServiceManager.GetContainer(ConnectionSupport.Provider).Resolve<IParametersControl>();
      paramsControl.Connection = connection;
      ParametersForm form = new ParametersForm(parameters, paramsControl);
      if (form.ShowDialog(ServiceManager.MainWindow) != DialogResult.OK)
        return false;

      SaveParametersToCache(parameters);

      parametersModified = form.Modified;
      return true;
    }

    /// <summary>
    /// Virtual hook; the base reparses from the command text and keeps user-added parameters.
    /// </summary>
    protected virtual void CollectParameters(IDbCommandExtension command, ArrayList previousParams)
    {
      ReparseParameters(command, false, previousParams);
    }

    /// <summary>
    /// Removes the parameters named in previousParams (the last auto-created set), keeping
    /// user-added ones; unless justClear is set, it regenerates from CommandText, records the new
    /// auto names and puts clones of the user parameters back, replacing same-named ones. Example:
    /// previous auto [:a, :b] plus user :c; after the removal only :c remains, CreateParameters
    /// adds the current names, and a clone of :c is added or overwrites a same-named entry.
    /// </summary>
    protected void ReparseParameters(IDbCommandExtension command, bool justClear, ArrayList previousParams)
    {
      // if number of autoParameters has changed
      for (int index = command.Parameters.Count - 1; index >= 0; index--)
        if (previousParams.IndexOf(((IDataParameter)command.Parameters[index]).ParameterName) > -1)
          command.Parameters.RemoveAt(index);

      // Cleared before refilling, so the list names only parameters from this parse and is left
      // empty when justClear is true.
      previousParams.Clear();

      if (!justClear)
      {
        ArrayList userParameters = new ArrayList(command.Parameters);

        command.CreateParameters();
        foreach (DbParameter p in command.Parameters)
        {
          previousParams.Add(p.ParameterName);
        }

        foreach (DbParameter p in userParameters)
        {
          int index = command.Parameters.IndexOf(p.ParameterName);
          ICloneable param = (ICloneable)p;
          if (index < 0)
            command.Parameters.Add(param.Clone());
          else
            command.Parameters[index] = param.Clone();
        }
      }
    }


    /// <summary>
    /// Snapshots the current parameter objects, reparses Sql, then puts back each old object whose
    /// name was generated again, so values survive edits. Example: changing "where id=:id" to
    /// "where id=:id and n=:n" keeps the old :id object and its value, while :n is new.
    /// </summary>
    protected void UpdateParameters()
    {
      ArrayList userParameters = null;
      if (paramCommand.Parameters.Count > 0)
        userParameters = new ArrayList(paramCommand.Parameters);

      paramCommand.CommandText = sql;
      CollectParameters(paramCommand, autoParameters);

      if (userParameters != null)
        for (int i = 0; i < userParameters.Count; i++)
        {
          string name = ((IDataParameter)userParameters[i]).ParameterName;
          int index = paramCommand.Parameters.IndexOf(name);
          if (index >= 0)
            if (autoParameters.IndexOf(name) > -1)
              paramCommand.Parameters[index] = userParameters[i];
        }

      // The flag is cleared only after a successful reparse, so an exception leaves it set and the
      // next read retries.
      updateParameters = false;
    }

    #endregion

    #region AsyncOperation
    /// <summary>
    /// InternalOnStart must run on the UI thread because it can show dialogs; if it returns false
    /// the start is cancelled.
    /// </summary>
    protected override void OnStart(System.ComponentModel.CancelEventArgs e)
    {
      if (Target.InvokeRequired)
        e.Cancel = !(bool)Target.Invoke(onStartInvoker, null);
      else
        e.Cancel = !InternalOnStart();
      if (dataConsumer != null)
        dataConsumer.BeginConsume();
      base.OnStart(e);
    }

    /// <summary>
    /// Prepares a run on the UI thread: clears earlier errors, builds and, if needed, prompts for
    /// parameters, and reads the error-handling options; returning false cancels the start.
    /// </summary>
    protected virtual bool InternalOnStart()
    {
      if (connectionSupport == null)
        return false;
      
      // A full run clears every error of the document (by provider, else by moniker); a fragment
      // run clears only errors positioned inside the fragment.
      if (!String.IsNullOrEmpty(moniker))
      {
        if (!IsFragmentaryExecute)
        {
          if (ErrorProvider != null)
            ServiceManager.ErrorList.RemoveErrors(ErrorProvider);
          else
            ServiceManager.ErrorList.RemoveErrors(moniker);
        }
        else
          ServiceManager.ErrorList.RemoveErrors(error =>
          {
            int line = error.Line - 1, column = error.Column - 1;
            // Point is used for IsPointInFragment to omit microsoft beta warning
            Point start = new Point(fragmentRange.Left, fragmentRange.Top),
            end = new Point(fragmentRange.Left < fragmentRange.Right ?
                                  fragmentRange.Right : fragmentRange.Left + fragmentRange.Width
                                  , fragmentRange.Bottom);
            if ((ErrorProvider != null && ErrorProvider == error.ErrorProvider ||
                error.Moniker == moniker) &&
                (line > start.Y || line == start.Y && column >= start.X) &&
                (line < end.Y || line == end.Y && column <= end.X))
              return true;

            return false;
          });        
      }

      if (parameterCheck)
      {
        if (updateParameters)
          UpdateParameters();

        IDataParameterCollection userParams = null;
        // A fragment run parses parameters from the fragment text into a separate command, so the
        // document's own parameter set is left untouched.
        if (isFragmentaryExecute)
        {
          command.CommandText = fragmentText;
          if (fragmentaryParamCommand == null)
            fragmentaryParamCommand = (IDbCommandExtension)((ICloneable)command).Clone();
          else
            fragmentaryParamCommand.CommandText = fragmentText;
          CollectParameters(fragmentaryParamCommand, autoFragmentParameters);
          userParams = fragmentaryParamCommand.Parameters;
        }
        else
        {
          command.CommandText = Sql;
          userParams = Parameters;
        }

        // The dialog is only offered at Normal output level, unless ForciblyShowParameters is set.
        if (OutputLevel == OutputLevel.Normal || ForciblyShowParameters)
        {
          LoadParametersFromCache(userParams);
          for (int i = 0; i < userParams.Count; i++)
          {
            DbParameter param = (DbParameter)userParams[i];
            bool containsInCache = parametersCache != null && parametersCache.ContainsKey(param.ParameterName);
            bool isEmptyValue = param.Value == null || param.Value == DBNull.Value;
            // The first input parameter that has no value and no cached entry, or any input
            // parameter on a fragment run, opens one dialog for the whole collection; after OK the
            // loop ends.
            if (param.Direction == ParameterDirection.Input && (isEmptyValue && !containsInCache || isFragmentaryExecute))
            {
              // Lock connection before parameters since SQL object comboBox can be initialized
              // for mssql 2005 service broker, which requires non-shared connection
              command.Connection = AcquireDbConnection();
              if (command.Connection == null)
                return false; // user cancelled during connection dialog

              connectionAcquired = true;

              bool parametersModified = false;
              if (ShowParametersEditor(userParams, command.Connection, ref parametersModified))
                break;

              // On dialog cancel the connection locked just for the dialog is handed back (an
              // external one is left alone) and the start is cancelled.
              if (connectionAcquired && ExternalConnection == null)
                ConnectionSupport.UnlockIDbConnection(command.Connection);
              connectionAcquired = false;
              command.Connection = null;
              return false;
            }
          }
        }

        StatusText = ProgressText;
      }

      // Setup all necessary info here, not during statement execution
      internalIgnoreAllErrors = userIgnoreAllErrors;
      // Options are read once per run; the casts require both options to exist and to be booleans.
      redirectData = (bool)ServiceManager.Options.GetValue("Document", "RedirectToDataWindow");
      stopOnError = (bool)ServiceManager.Options.GetValue("Document", "StopOnError");

      // Allows the General output pane to be activated once during this run; OutputMessage clears
      // it after activating another pane.
      activateGeneralPane = true;

      return true;
    }

    /// <summary>
    /// Also cancels a running nested executor, so cancelling during ExecuteFile stops the external
    /// script too.
    /// </summary>
    protected override void DoCancel()
    {
      base.DoCancel();
      if (nestedExecutor != null && !nestedExecutor.IsDone)
        nestedExecutor.Cancel();
    }

    /// <summary>
    /// Worker-thread body: runs the statements one by one, collects result tables and always shows
    /// them and releases the connection in finally.
    /// </summary>
    protected override void DoWork()
    {
      firstError = null;

      // The execution collection is fixed here, so values edited later do not affect this run;
      // AssignParameters writes executed values back into it.
      if (parameterCheck)
        executeParameters = isFragmentaryExecute ? fragmentaryParamCommand.Parameters : paramCommand.Parameters;

      // A fresh list per run; empty statements add a null placeholder, non-queries add nothing,
      // and nested results can be appended by nestedExecutor_ShowData.
      dataTables = new List<DataTable>();

      // Statement and error positions are reported relative to the fragment, so its top-left
      // corner is the offset for the whole run.
      statementInfo.ScriptPosition = fragmentRange.Location;

      SetQueryToExecute(isFragmentaryExecute ? fragmentText : Sql);

      bool hasFetchConnection = false;
      // Declared outside the loop so the finally block can pass the stopping index to
      // EndScriptExecution.
      int i = 0;
      fullExecutionTime = 0;
      try
      {
        PrepareScriptExecution();

        WriteExecutionHeader(statementInfo.SimpleQuery);

        // When the parameters dialog already locked a connection, its database is set here;
        // otherwise AcquireDbConnection does it later.
        if (connectionAcquired)
          PrepareDatabase(command.Connection);

        // Execute SQL script
        for (int count = StatementCount; i < count; i++)
        {
          IDataReader rdr = null;
          try
          {
            hasInfoMessage = false;

            statementInfo.SqlStatement = GetStatement(i);
            // Handlers of StatementExecuting may change Text, and the query actually run is read
            // back from these args.
            StatementExecutingEventArgs statementEventArgs = GetExecutingEventArgs(count);

            OnStatementExecuting(this, statementEventArgs);

            string query = statementEventArgs.Text;
            // Returns fake result set for empty statements
            if (string.IsNullOrEmpty(query))
            {
              dataTables.Add(null);
              continue;
            }

            // The connection is acquired lazily, at the first statement that NeedConnection says
            // requires one.
            SetCommandConnection();
            lock (this)
              statementInfo.SqlStatementIndex = i;
            if (CancelRequested)
              throw new OperationCanceledException();

            statementInfo.StatementText = query;
            statementInfo.SqlStatementIndex = i;

            bool canFetchLater;
            bool usePaginalMode;
            rdr = ExecuteCurrentStatement(out canFetchLater, out usePaginalMode);
          
            // The output window is activated only for the first statement, and only when the
            // script has more than one statement or the statement is not a query, and no error has
            // occurred yet.
            activateOutput = userActivateOutput && i == 0 && (count > 1 || !statementInfo.IsQuery) && firstError == null;

            // A connection that closed during execution is treated as a cancellation.
            if (CancelRequested || connectionAcquired && !connectionSupport.IsOpen)
              throw new OperationCanceledException();

            // Some statements change connection database - we should update connection here
            if (!statementInfo.HasError)
              CheckDatabaseChange(statementInfo);

            if (hasInfoMessage)
              continue; // NOTE:  It seems wrong but this operator is intentional. 
                        // We need call ReadExecutionResult() after delay (from another thread)
                        // cause otherwise InfoMessage-s will be duplicated

            if (rdr != null)
              if (statementInfo.IsQuery)
              {
                ReadExecutionResult(rdr, canFetchLater, ref hasFetchConnection, usePaginalMode);
              }
              else
              {
                // Non-query readers are closed at once; their affected-row count was already taken
                // in ExecuteReader.
                if (!rdr.IsClosed)
                  rdr.Close();
              }

            WriteStatementExecutionMessage(statementInfo.SimpleQuery);

            // Only statements that reach this line count toward the execution time of the Done
            // event.
            fullExecutionTime += statementInfo.ExecuteTime + statementInfo.FetchTime;
          }
          catch (Exception e)
          {
            // Marks the statement as failed, remembers whether the user caused it and closes the
            // reader before deciding whether to continue.
            statementInfo.HasError = true;
            statementInfo.UserBreak = CancelRequested;

            CloseReaderSafely(rdr);

            // ProcessError, possibly after asking the user, returns true to skip to the next
            // statement.
            if (CanContinueExecution(e))
              continue;

            // Once cancel is requested, a non-fatal error or a cancel exception becomes an
            // acknowledged OperationCanceledException; a fatal error is rethrown unchanged.
            if (CancelRequested)
            {
              // NOTE:  MySql throws an exception 'Unknown thread ID'
              // if we interrupt execution using IDbCommand.Cancel().
              // OperationCanceledException is not thrown since
              // CancelRequested has NOT BEEN SET in DoCancel() method

              if (e is OperationCanceledException ||
                  ConnectionSupport == null || !ConnectionSupport.IsFatalError(e))
              {
                AcknowledgeCancel();
                throw new OperationCanceledException();
              }
            }

            // Rethrowing ends DoWork; the finally block below still shows the tables collected so
            // far and releases the connection.
            throw;
          }
        }
      }
      finally
      {
        // For paginal mode we need to fetch all records, since the connection was opened
        // with keyInfo
        // Also paginal mode connection cannot release connection
        if (KeyInfoNeeded)
          foreach (DataTable dataTable in dataTables)
            if (dataTable != null && (!dataTable.ExtendedProperties.ContainsKey("PaginalModeUsed") || !(bool)dataTable.ExtendedProperties["PaginalModeUsed"]))
              dataTable.ExtendedProperties["GetKeyInfoLater"] = false;

        // Results collected before an error or cancellation are still named and shown.
        if (dataTables.Count > 0)
          ShowDataTables();
        EndScriptExecution(hasFetchConnection, i);
      }
    }

    /// <summary>
    /// Hook called once per run, right after a connection is acquired, while AddError drops
    /// positions (IsTuneQueryExecuting).
    /// </summary>
    protected virtual void TuneQueryExecution(IDbConnectionExtension connection)
    {
    }

    protected void BeginSuppressErrorProcessing()
    {
      errorProcessingSuppressCount++;
    }

    protected void EndSuppressErrorProcessing()
    {
      errorProcessingSuppressCount--;
    }

    // This method can be called internally by another executor
    private void PrepareScriptExecution()
    {
      try
      {
        totalStatementCount += StatementCount;
        statementInfo.SimpleQuery = totalStatementCount <= 1;
      }
      catch (Exception e)
      {
        // Reported on the UI thread (asynchronously from a worker thread) and then rethrown to
        // abort DoWork.
        if (inMainThread)
          ProcessUnhandledException(e);
        else
          Target.BeginInvoke(unhandledExceptionHandler, new object[] { e });
        throw; // don't use throw e; here
      }
    }

    // This method cannot be called internally by another executor
    private void WriteExecutionHeader(bool simpleQuery)
    {
      if (!simpleQuery && !nested && !savingSourceObject && OutputLevel > OutputLevel.Errors && !string.IsNullOrEmpty(name))
      {
        string message = string.Format(SR.SqlDocument_ExecutionStarted, name);
        OutputMessage(OutputMessageType.PaneStartGroup, OutputLevel.Diagnostic, "General", message, false, true);
        outputGroupStarted = true;

        if (PutSqlToOutput)
          QueryHelper.OutputTextToSqlLog(OutputMessageType.PaneStartGroup, message, false, connectionSupport.ServerInformation);
      }
    }

    /// <summary>
    /// For a nested run, the statement position is shifted by the offset that
    /// nestedScript_StatementExecute stored in FragmentRange.
    /// </summary>
    private StatementExecutingEventArgs GetExecutingEventArgs(int statementCount)
    {
      StatementExecutingEventArgs statementEventArgs = new StatementExecutingEventArgs(
                                      statementInfo.SqlStatement,
                                      dataTables.Count,
                                      statementCount);

      if (nested && !FragmentRange.IsEmpty)
      {
        // these fields are not set in StartScriptExecution when called one doc from another.
        statementEventArgs.LinePosition += FragmentRange.X;
        statementEventArgs.LineNumber += FragmentRange.Y;
      }
      return statementEventArgs;
    }

    // This method cannot be called internally by another executor
    // and it should called on main thread
    protected virtual void SetCommandConnection()
    {
      if (!connectionAcquired && NeedConnection(statementInfo.SqlStatement))
      {
        command.Connection = AcquireDbConnection();
        if (command.Connection == null)
        {
          AcknowledgeCancel();
          throw new OperationCanceledException();
        }
        connectionAcquired = true;

        // The counter makes errors raised while tuning carry no editor position; try/finally keeps
        // it balanced.
        BeginTuneQuery();
        try
        {
          TuneQueryExecution((IDbConnectionExtension)command.Connection);
        }
        finally
        {
          EndTuneQuery();
        }
      }
    }

    /// <summary>
    /// True for a SELECT that is the last statement when no table, not even a null placeholder, has
    /// been collected. Example: for "insert ...; select ..." the insert adds nothing, so the select
    /// at index 1 of 2 qualifies.
    /// </summary>
    protected virtual bool SingleTable(StatementInfo statementInfo)
    {
      return statementInfo.SqlStatement.StatementType == SqlStatementType.Select &&
           statementInfo.SqlStatementIndex == StatementCount - 1 &&
           this.dataTables.Count == 0;
    }

    /// <summary>
    /// Increments the counter read by IsTuneQueryExecuting; EndTuneQuery undoes it.
    /// </summary>
    private void BeginTuneQuery()
    {
      tuneQueryExecuting++;
    }

    private void EndTuneQuery()
    {
      tuneQueryExecuting--;
    }

    // This method cannot be called internally by another executor
    // and it should called not on main thread
    private IDataReader ExecuteCurrentStatement(out bool canFetchLater, out bool usePaginalMode)
    {
      bool isSingleTable = SingleTable(statementInfo);

      // Nested runs, and transactions whose connection cannot be released, must finish fetching on
      // the same connection before the next statement.
      bool useSameConnection = nested || connectionSupport.InTransaction && !CanReleaseConnection;

      // Fetch now cannot be executed if transaction is opened and connection cannot be release
      // or if it is single table or if all documentss canKeepReaders flag is on
      canFetchLater = (isSingleTable || canKeepOpenedReaders) && !useSameConnection;

      IDataReader reader;
      // Procedure-type statements bypass command text and paging and go to
      // ProcessExtendedStatement, which returns null in this class.
      if (statementInfo.SqlStatement.StatementType != SqlStatementType.Procedure)
      {
        command.CommandText = statementInfo.StatementText;
        // Rebuilds the command's parameters for this statement's text and copies in the values to
        // execute with.
        if (parameterCheck)
          TuneParameters(executeParameters);

        if (CancelRequested)
          throw new OperationCanceledException();

        /* If compound select contains for xml query we need to execute it in normal mode.
         * Otherwise for query:
         * select 1 
         * union all
         * select id, name from test for xml auto 
         * dataTables will contains only 1 table.
         */
        bool canUsePaginalMode = StatementCanBePaginal(statementInfo);
        // Paginal mode is set only on user request
        if (canUsePaginalMode && PageLength == 0 && !canFetchLater)
        {
          // Ask is resolved only once: a run that must keep its connection fills everything,
          // otherwise MultiTablesModeAsk decides, and the answer stays in the field.
          if (multiTablesMode == MultiTablesMode.Ask)
          {
            if (useSameConnection)
              multiTablesMode = MultiTablesMode.Fill;
            else
              OnMultiTablesModeAsk(ref multiTablesMode);
          }

          if (multiTablesMode == MultiTablesMode.Paginal)
          {
            // The user chose paging, so reading starts at the first page with the configured page
            // length.
            PageOffset = 0;
            PageLength = (int)ServiceManager.Options.GetValue("DataEditor", "PageLength");
          }
          else
            canUsePaginalMode = false; // ReadDataTable  usePaginalMode can be overriden here
        }

        // Paging is used whenever a page length exists, whether set by the user or just above;
        // ExecuteReader can clear the flag if paging fails.
        usePaginalMode = PageLength > 0;
        reader = ExecuteReader(command, canUsePaginalMode, ref usePaginalMode);
      }
      else
      {
        usePaginalMode = false;
        reader = ProcessExtendedStatement();
      }

      // Executed parameter values, such as output values, are copied back to the collection the
      // dialogs show.
      AssignParameters();
      return reader;
    }

    /// <summary>
    /// Only names already present in executeParameters are updated, each with a clone, so the
    /// command's objects are not shared with the caller.
    /// </summary>
    private void AssignParameters()
    {
      foreach (IDataParameter param in command.Parameters)
      {
        int index = executeParameters.IndexOf(param.ParameterName);
        if (index >= 0)
          executeParameters[index] = ((ICloneable)param).Clone();
      }
    }

    /// <summary>
    /// Raises BeforeShowData on the main thread, then times the fetch; with a data consumer the
    /// consumer reads the reader and reports the record count.
    /// </summary>
    private void ReadExecutionResult(IDataReader reader, bool canFetchLater, ref bool hasFetchConnection, bool paginalModeUsed)
    {
      ExecuteInMainThread(BeforeShowData, new object[] { this, EventArgs.Empty });
      
      statementInfo.StartTiming();
      if (dataConsumer == null)
        ReadDataTable(reader, canFetchLater, ref hasFetchConnection, paginalModeUsed);
      else
        statementInfo.Records = dataConsumer.AcceptReader(this, reader);

      statementInfo.FinishTiming(TimingMode.Fetch);
    }

    /// <summary>
    /// Loads one result into a new data table (or several through OpenMultipleCursors), either
    /// fully or with a prefetch that leaves the rest for later.
    /// </summary>
    private void ReadDataTable(IDataReader reader, bool canFetchLater, ref bool hasFetchConnection, bool paginalModeUsed)
    {
      PreProcessReader(reader);

      DataTable schemaTable = reader.GetSchemaTable();
      // The schema event fires before the table is opened, possibly asynchronously on the UI
      // thread.
      OnSchemaTableAcquired(this, schemaTable);

      // Remembered so that afterwards only a single new table gets the schema and column sizes.
      int initialTablesCount = dataTables.Count;

      // Multiple result sets such as:
      // INSERT INTO mytable (mycol) VALUES ('somedata');
      // SELECT * FROM mytable;
      // SELECT * FROM mytable;
      if (!OpenMultipleCursors(dataTables, (DbParameterCollection)command.Parameters, reader))
      {
        // The table keeps the current command as its select command and the executor goes on with
        // a clone, so later statements do not alter the table's command.
        IDbDataTable data = connectionSupport.CreateDataTable();
        // Subscribed only while opening and filling here; if fetching finishes later the handler
        // also detaches itself.
        data.FetchFinished += table_FetchFinished;

        try
        {
          data.SelectCommand = command;
          command = ConnectionSupport.CloneCommand(command);
          // With paging the reader is already bounded to one page, so the whole page is fetched.
          if (paginalModeUsed)
            data.FetchAll = true;

          // Support for SELECT Queries that do not reveal the KeyInfo/PK
          if (readonlyResult)
            data.RetrieveAutoIncrementSeed = false;

          data.MissingSchemaAction = MissingSchemaAction.Add;
          // These extended properties carry the reader, database, paging values and statement type
          // with the table for later consumers.
          data.ExtendedProperties["DataReader"] = reader;
          data.ExtendedProperties["Database"] = Database;
          data.ExtendedProperties["PageLength"] = PageLength;
          data.ExtendedProperties["PageOffset"] = PageOffset;
          data.ExtendedProperties["StatementType"] = CurrentStatement.StatementType;
          data.ExtendedProperties["KeepConnection"] = false;
          data.ExtendedProperties["PaginalModeUsed"] = paginalModeUsed;

          ProcessTableProperties(schemaTable, data);

          data.Open(reader);
          data.Constraints.Clear();

          // Checked after opening, since opening can take long and the connection may have
          // dropped.
          if (CancelRequested || !connectionSupport.IsOpen)
            throw new OperationCanceledException();

          // An AfterDataTableOpened handler that sets FetchingHandled makes this method skip its
          // own fetching and just fill.
          bool skipFetch = !OnDataTableOpened(data);

          if (!reader.IsClosed)
          {
            if (!skipFetch && ((DbDataReader)reader).HasRows)
            {
              if (canFetchLater)
              {
                // Only the first lazily fetched table keeps the connection as FetchConnection, and
                // only when it cannot be released.
                if (!hasFetchConnection && !CanReleaseConnection)
                {
                  data.ExtendedProperties["FetchConnection"] = command.Connection;
                  hasFetchConnection = true;
                }

                try
                {
                  // Reading element PrefetchRowCount of the table's list is what triggers the
                  // prefetch; the value itself is discarded.
                  object prefetchedRow = ((IListSource)data).GetList()[PrefetchRowCount];
                }
                finally
                {
                  // Connection is not required anymore if fetch finished already
                  if (hasFetchConnection && data.IsFetchFinished)
                  {
                    // The result was shorter than the prefetch, so the connection and the reader
                    // are released at once.
                    hasFetchConnection = false;
                    data.ExtendedProperties.Remove("FetchConnection");
                    if (reader != null && !reader.IsClosed)
                      reader.Close();
                  }
                }
              }
              else
              {
                // Without lazy fetching every row is read now and the reader is closed.
                data.Fill();
                if (reader != null && !reader.IsClosed)
                  reader.Close();
              }
            }
            else
            {
              // No rows, or fetching taken over by a handler: Fill still runs before the reader is
              // closed.
              data.Fill();
              if (reader != null && !reader.IsClosed)
                reader.Close();
            }
          }
        }
        finally
        {
          data.FetchFinished -= table_FetchFinished;
        }

        DataTable newTable = (DataTable)data;
        dataTables.Add(newTable);
        // -1 marks a table that does not report its record count.
        statementInfo.Records = data.QueryRecordCount ? data.RecordCount : -1;
        data = null;
      }

      // When exactly one table was added by this call it gets the reader schema and column sizes;
      // with several cursors none does.
      if (dataTables.Count - initialTablesCount == 1)
      {
        DataTable newTable = dataTables[initialTablesCount];
        newTable.ExtendedProperties["Schema"] = schemaTable;
        MiscUtils.SetColumnSizes(newTable, schemaTable);
      }
    }

    /// <summary>
    /// Prefixes the executor name only for single-query runs; the pane is activated only for a
    /// single non-query statement.
    /// </summary>
    private void WriteStatementExecutionMessage(bool simpleQuery)
    {
      string message = statementInfo.ToString();
      if (simpleQuery && !String.IsNullOrEmpty(Name))
      {
        message = Name + ": " + message;
      }
      OutputMessage(OutputMessageType.PaneOutput, OutputLevel.Diagnostic, "General", message, activateOutput, simpleQuery && !statementInfo.IsQuery);
    }

    /// <summary>
    /// Exceptions from Close are swallowed so the original error can still be handled.
    /// </summary>
    private void CloseReaderSafely(IDataReader reader)
    {
      try
      {
        if (reader != null && !reader.IsClosed)
          reader.Close();
      }
      catch
      {
      }
    }

    // This method cannot be called internally by another executor
    // and it should called not on main thread
    private bool CanContinueExecution(Exception e)
    {
      bool ext = false;

      if (!Target.InvokeRequired)
        ext = ProcessError(e);
      else if (!(e is OperationCanceledException))
        ext = !CancelRequested && (bool)Target.Invoke(processError, new object[] { e });

      return ext;
    }

    // This method cannot be called internally by another executor
    // and it should called on main thread
    private void ShowDataTables()
    {
      try
      {
        string tablePrefix = GlossaryRes.Table;
        if (dataTables.Count == 1 && dataTables[0] != null)
        {
          dataTables[0].TableName = tablePrefix;
        }
        else if (dataTables.Count > 1)
        {
          for (int i = 0; i < dataTables.Count; i++)
            if (dataTables[i] != null)
              dataTables[i].TableName = tablePrefix + (i + 1).ToString();
        }

        if (dataConsumer == null)
          OnShowData(dataTables);
      }
      catch (Exception e)
      {
        if (inMainThread)
          ProcessUnhandledException(e);
        else
          Target.BeginInvoke(unhandledExceptionHandler, new object[] { e });
        throw; // don't use throw e; here
      }
    }

    // This method cannot be called internally by another executor
    private void EndScriptExecution(bool hasFetchConnection, int index)
    {
      try
      {
        if (command.Connection != null)
        {
          RemoveInfoMessageHandler(command.Connection);
          if (connectionSupport != null && this.externalConnection == null && !nested &&
            (!hasFetchConnection || statementInfo.HasError) &&
            unlockRequired)
          {
            ConnectionSupport.UnlockIDbConnection(command.Connection, true, true);
          }
        }

        // Parameters are cleared so the next run rebuilds them through TuneParameters.
        command.Parameters.Clear();
      }
      catch (Exception e)
      {
        if (inMainThread)
          ProcessUnhandledException(e);
        else
          Target.BeginInvoke(unhandledExceptionHandler, new object[] { e });
        throw; // don't use throw e; here
      }
      finally
      {
        // Always detached, even when a table keeps the connection for fetching, because that table
        // holds its own command.
        command.Connection = null;
        executedCount = index;

        connectionAcquired = false;
      }
    }

    #endregion

    #region ExecutionPart

    // This method cannot be called internally by another executor
    protected virtual bool StatementCanBePaginal(StatementInfo statement)
    {
      return statementInfo.SqlStatement.StatementType == SqlStatementType.Select;
    }

    // This method cannot be called internally by another executor
    protected virtual void PreProcessReader(IDataReader reader)
    { }

    // This method cannot be called internally by another executor
    protected virtual void ProcessTableProperties(DataTable schemaTable, IDbDataTable table)
    { }

    // This method cannot be called internally by another executor
    protected virtual bool OnDataTableOpened(IDbDataTable table)
    {
      if (this.AfterDataTableOpened == null)
        return true;

      DataTableOpenedEventArgs e = new DataTableOpenedEventArgs(table);
      this.AfterDataTableOpened(this, e);
      return !e.FetchingHandled;
    }

    /// <summary>
    /// Returns null here; subclasses supply the lexer that CheckDatabaseChange tokenises statements
    /// with.
    /// </summary>
    internal virtual Lexer GetLexer(string text)
    {
      return null;
    }

    /// <summary>
    /// Case-insensitive match on "DATABASE"; overrides can accept provider-specific synonyms.
    /// </summary>
    protected virtual bool IsDatabaseSynonym(string lexem)
    {
      return String.Compare(lexem, "DATABASE", StringComparison.OrdinalIgnoreCase) == 0;
    }

    // This method cannot be called internally by another executor
    private void CreateCommand(IDataConnectionSupport connectionSupport)
    {
      var addCommand = connectionSupport.CreateCommand(string.Empty);
      if (command == null || command.GetType() != addCommand.GetType())
      {
        command = addCommand;
        command.ParameterCheck = false; // parameters checked here
      }
      else
      {
        command.Connection = addCommand.Connection;
        command.CommandTimeout = addCommand.CommandTimeout;
      }
    }

    // This method cannot be called internally by another executor
    // and it should called not on main thread
    protected virtual void CheckDatabaseChange(StatementInfo statementInfo)
    {
      if (statementInfo.SqlStatement.StatementType != SqlStatementType.Drop &&
          statementInfo.SqlStatement.StatementType != SqlStatementType.Use &&
          statementInfo.SqlStatement.StatementType != SqlStatementType.Unknown &&
          statementInfo.SqlStatement.StatementType != SqlStatementType.Procedure)
        return;

      Lexer lexer = GetLexer(statementInfo.StatementText);

      if (lexer.GetNextToken().Type != TokenType.Keyword)
        return;

      switch (lexer.Current.ToString().ToUpperInvariant())
      {
        case "CREATE":
        case "RENAME":
        case "DROP":
          if (!IsDatabaseSynonym(lexer.GetNextToken().ToString()))
            break;

          ExecuteInMainThread(DatabaseListChanged, new object[] { this, EventArgs.Empty });
          break;

        case "USE":
          OnDatabaseChanged(lexer.GetNextToken().ToString());
          break;

        default:
          break;
      }
    }

    /// <summary>
    /// DatabaseChanged is raised on the main thread with both sender and arguments null.
    /// </summary>
    protected void OnDatabaseChanged(string newDb)
    {
      database = newDb;
      ExecuteInMainThread(DatabaseChanged, new object[2]);
    }

    // This method cannot be called internally by another executor
    // and it should called not on main thread
    private void table_FetchFinished(object sender, EventArgs e)
    {
      IDbDataTable data = sender as IDbDataTable;
      if (!(bool)data.ExtendedProperties["KeepConnection"])
        data.SelectCommand.Connection = null;

      data.FetchFinished -= new EventHandler(table_FetchFinished);
    }

    // This method cannot be called internally by another executor
    // and it should called not on main thread
    protected virtual void FilterPaginalErrors(Exception e) { }

    // This method cannot be called internally by another executor
    // and it should called not on main thread
    protected virtual bool IsExceptionPaginal(Exception e)
    {
      return e is InvalidOperationException;
    }

    // This method cannot be called internally by another executor
    // and it should called not on main thread
    protected virtual IDataReader ExecuteReader(IDbCommandExtension statementCommand, bool canUsePaginalMode, ref bool usePaginalMode)
    {
      IDataReader reader = null;

      // Support for paginal loading
      if (canUsePaginalMode && pageLength > 0 && dataConsumer == null)
      {
        try
        {
          statementInfo.StartTiming();
          BeginSuppressErrorProcessing();
          reader = statementCommand.ExecutePageReader(CommandBehavior.Default, pageOffset, pageLength);
        }
        catch (Exception e)
        {
          if (IsExceptionPaginal(e))
            usePaginalMode = false;
          else
          {
            FilterPaginalErrors(e);
            throw;
          }
        }
        finally
        {
          EndSuppressErrorProcessing();
          statementInfo.FinishTiming(TimingMode.Execute);
        }
      }

      // Normal execution mode
      if (reader == null)
      {
        statementInfo.StartTiming();

        try
        {
          if (ExecuteNonQuery)
          {
            // A query answers -1 (no count) and keeps the statement's own message.
            int records = statementCommand.ExecuteNonQuery();
            if (records >= 0)
              statementInfo.Records = records;
          }
          else
            reader = CommandExecuteReader(statementCommand, KeyInfoNeeded);
        }
        finally
        {
          statementInfo.FinishTiming(TimingMode.Execute);
        }
      }

      if (reader != null)
      {
        // A reader without columns marks the statement as non-query, so DoWork closes it instead
        // of reading it.
        statementInfo.IsQuery = reader.FieldCount > 0;
        statementInfo.Records = reader.RecordsAffected;
      }

      return reader;
    }

    /// <summary>
    /// Requests KeyInfo when key information is needed; a NullReferenceException is rethrown with
    /// details of the executor state when the command has no connection.
    /// </summary>
    protected virtual IDataReader CommandExecuteReader(IDbCommandExtension statementCommand, bool withKeyInfo)
    {
      try
      {
        return statementCommand.ExecuteReader(withKeyInfo ? CommandBehavior.KeyInfo : CommandBehavior.Default);
      }
      catch (NullReferenceException e)
      {
        if (statementCommand == null)
          throw new ArgumentNullException("statementCommand is null", e);
        else if (statementCommand.Connection == null)
        {
          StringBuilder s = new StringBuilder();
          s.AppendLine("statementCommand.Connection == null");
          s.AppendLine("connectionAcquired = " + connectionAcquired.ToString(CultureInfo.InvariantCulture));
          s.AppendLine("isDisposed = " + isDisposed.ToString(CultureInfo.InvariantCulture));
          s.AppendLine("isFragment = " + isFragmentaryExecute.ToString(CultureInfo.InvariantCulture));
          s.AppendLine("Nested = " + nested.ToString(CultureInfo.InvariantCulture));
          if (command == statementCommand)
            s.AppendLine("command == statementCommand");
          else
            s.AppendLine("command != statementCommand");
          s.AppendLine("statementCommand.CommandText = " + statementCommand.CommandText);
          s.AppendLine("statementCommand.CommandType = " + statementCommand.CommandType);

          throw new NullReferenceException(s.ToString(), e);
        }
        else
          throw;
      }
    }

    /// <summary>
    /// Nested execution requires a subclass that overrides this; the base throws
    /// NotSupportedException.
    /// </summary>
    protected virtual SqlExecutor CreateExecutor(bool nested)
    {
      throw new NotSupportedException();
    }

    #endregion
    // Begin of extract section
    // This method cannot be called internally by another executor
    // and it should called not on main thread
    protected IDataReader ExecuteFile(string moniker, SortedList nestedParameters)
    {
      nestedExecutor = CreateExecutor(true);
      nestedExecutor.ConnectionSupport = ConnectionSupport;
      nestedExecutor.Moniker = moniker;
      nestedExecutor.DataConsumer = dataConsumer;
      nestedExecutor.IsFragmentaryExecute = false;
      nestedExecutor.PageLength = PageLength;
      nestedExecutor.PageOffset = PageOffset;
      nestedExecutor.PutSqlToOutput = PutSqlToOutput;

      nestedExecutor.ExternalConnection = command.Connection;

      nestedExecutor.IgnoreAllErrors = InternalIgnoreAllErrors;
      nestedExecutor.internalIgnoreAllErrors = InternalIgnoreAllErrors;

      nestedExecutor.errorProvider = errorProvider;

      nestedExecutor.NavigateToError = NavigateToError;
      nestedExecutor.ShowErrorMessages = ShowErrorMessages;
      // Seeds the nested count with the statements left after the current one. Example: total 5 at
      // index 1 gives 3.
      nestedExecutor.TotalStatementCount = totalStatementCount - 1 - statementInfo.SqlStatementIndex;

      // Do not focus for external scripts on editor. They are supposed to
      // open it for viewing/modifications.
      if (statementInfo.SqlStatementIndex > 0)
        nestedExecutor.activateGeneralPane = false;


      // Saving makes the file on disk match the editor; refusing to save cancels the run.
      IDocument doc = ServiceManager.Documents.FindDocument(moniker);
      if (doc != null && doc.Modified &&
          !ServiceManager.Documents.SaveDocument(doc, SaveOptions.SaveIfDirty, string.Empty))
          throw new OperationCanceledException();


      if (!connectionAcquired)
        throw new InvalidOperationException("Connection is not Acquired");

      // Read with the system default encoding and closed in finally.
      StreamReader file = new StreamReader(moniker, Encoding.Default);
      if (file == null)
        return null;

      // A separate script object on the same connection splits the file and raises
      // StatementExecute for each statement.
      IDbScript script = ConnectionSupport.CreateScript(string.Empty);
      script.Connection = (IDbConnectionExtension)command.Connection;
      script.Open(file);

      // Process only queries, as we are trying to stick to solid schema
      script.StatementExecute += nestedScript_StatementExecute;
      // Handlers are created once here, attached per statement in nestedScript_StatementExecute
      // and detached in nestedExecutor_Done.
      nestedExecutorStatementExecuting = new EventHandler<StatementExecutingEventArgs>(nestedExecutor_StatementExecuting);
      nestedExecutorCanceled = new EventHandler<AsyncOperationEventArgs>(nestedExecutor_Canceled);

      // Nested results are forwarded only when this executor has a ShowData listener.
      if (ShowData != null)
        nestedExecutorShowData = new EventHandler<ShowDataEventArgs>(nestedExecutor_ShowData);

      nestedExecutorDone = new EventHandler<AsyncOperationEventArgs>(nestedExecutor_Done);

      try
      {
        script.Execute();
      }
      finally
      {
        // Keeps an Ignore All choice made while the file ran.
        internalIgnoreAllErrors = nestedExecutor.internalIgnoreAllErrors;
        if (file != null)
          file.Close();

        RemoveInfoMessageHandler(script.Connection);
      }

      return null;
    }

    /// <summary>
    /// Runs one file statement synchronously in the nested executor; marking it Executed after a
    /// cancel or a closed connection tells the script not to process it further.
    /// </summary>
    private void nestedScript_StatementExecute(object sender, DbStatementExecuteEventArgs e)
    {
      if (CancelRequested)
      {
        e.StatementStatus = SqlStatementStatus.Executed;
        return;
      }

      e.StatementStatus = SqlStatementStatus.Executing;
      // The statement's position in the file becomes the nested offset used by
      // GetExecutingEventArgs.
      nestedExecutor.FragmentRange = new Rectangle(e.LinePosition, e.LineNumber, 0, 0);

      // Subscribed before each start and removed by nestedExecutor_Done, so handlers do not pile
      // up across statements.
      nestedExecutor.StatementExecuting += nestedExecutorStatementExecuting;
      nestedExecutor.Canceled += nestedExecutorCanceled;
      nestedExecutor.ShowData += nestedExecutorShowData;
      nestedExecutor.Done += nestedExecutorDone;

      string query = e.Text;
      nestedExecutor.Sql = query;
 
      try
      {
        nestedExecutor.Start(true);
      }
      catch(OperationCanceledException)
      {
        // A cancelled nested statement cancels the parent run as well.
        Cancel();
      }
      catch (Exception)
      {
        // No need to report exception again, it is already reported by nestedExecutor
      }

      if (((IDbScript)sender).Connection.State != ConnectionState.Open)
      {
        e.StatementStatus = SqlStatementStatus.Executed;
        return;
      }
    }

    private void nestedExecutor_StatementExecuting(object sender, StatementExecutingEventArgs e)
    {
      OnStatementExecuting(sender, e);
    }

    private void nestedExecutor_Canceled(object sender, AsyncOperationEventArgs e)
    {
      Cancel();
    }

    /// <summary>
    /// Moves the nested tables into this run's list, naming each "Table{n}" by its new position, or
    /// empty when the list was empty. Example: with 2 tables already present, the next becomes
    /// "Table3".
    /// </summary>
    private void nestedExecutor_ShowData(object sender, ShowDataEventArgs e)
    {
      while (e.Tables.Count > 0)
      {
        DataTable table = e.Tables[0];
        e.Tables.RemoveAt(0);
        string tableName = "";
        if (dataTables.Count > 0)
          tableName = string.Format(CultureInfo.InvariantCulture, "Table{0}", dataTables.Count + 1);
        table.TableName = tableName;
        dataTables.Add(table);
      }
    }

    /// <summary>
    /// Detaches the per-statement handlers; if this command lost its connection, it takes the
    /// nested command's one.
    /// </summary>
    private void nestedExecutor_Done(object sender, AsyncOperationEventArgs e)
    {
      nestedExecutor.StatementExecuting -= nestedExecutorStatementExecuting;
      nestedExecutor.Canceled -= nestedExecutorCanceled;
      nestedExecutor.Done -= nestedExecutorDone;

      nestedExecutor.ShowData -= nestedExecutorShowData;

      nestedExecutorStatementExecuting = null;
      nestedExecutorCanceled = null;
      nestedExecutorDone = null;
      nestedExecutorShowData = null;

      if (command.Connection == null && nestedExecutor.command.Connection != null)
        command.Connection = nestedExecutor.command.Connection;
    }

    /// <summary>
    /// Output, input-output and return-value parameters trigger the after-execution dialog.
    /// </summary>
    protected virtual bool NeedShowParameter(DbParameter param)
    {
      return param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.InputOutput ||
             param.Direction == ParameterDirection.ReturnValue;
    }

    //
    // Internal script execution end
    //

    #region Operation notification handlers
    protected override void OnDone(AsyncOperationEventArgs e)
    {
      DoneEventParameterInternal args = new DoneEventParameterInternal();
      args.ExecutionTime = fullExecutionTime;
      if (outputGroupStarted)
      {
        outputGroupStarted = false;
        args.OutputMessage = string.Format(SR.SqlDocument_Done, Name);
        args.ActivateOutput = activateOutput;
        args.PutSqlToOutput = PutSqlToOutput;
      }

      if (!statementInfo.HasError && StatementCount > 1)
        args.StatusText = SR.SqlDocument_ScriptSucceeded;
      else
        args.StatusText = statementInfo.StatusText;

      statementInfo.StatementText = String.Empty;
      statementInfo.SqlStatement = null;

      // Tables were already handed to ShowData, so the list is dropped; a new one is created on
      // the next run.
      dataTables = null;

      totalStatementCount = 0;

      e.Parameter = args;

      if (dataConsumer != null)
        dataConsumer.EndConsume();

      base.OnDone(e);
    }

    /// <summary>
    /// Closes the output group opened by WriteExecutionHeader and, at Normal level only, shows the
    /// status text.
    /// </summary>
    private void DoneOperation(object sender, AsyncOperationEventArgs e)
    {
      if (isDisposed)
        return;

      DoneEventParameterInternal args = (DoneEventParameterInternal)e.Parameter;

      if (!string.IsNullOrEmpty(args.OutputMessage))
      {
        if (args.ActivateOutput)
          ServiceManager.Windows.ShowWindowThreadSafe(ServiceManager.Output.Window, false);
        ServiceManager.Output.EndGroup("General", args.OutputMessage, false);
        if (args.PutSqlToOutput)
          QueryHelper.OutputTextToSqlLog(OutputMessageType.PaneFinishGroup, args.OutputMessage, false, null);
      }

      if (OutputLevel == OutputLevel.Normal)
        ((AsyncUIOperation)e.AsyncOperation).StatusText = args.StatusText;
    }

    /// <summary>
    /// Only with parameter checking and no error (nor an error-level info message) does the first
    /// parameter that needs showing produce the payload, with a fresh connection for the dialog.
    /// </summary>
    protected override void OnCompleted(AsyncOperationEventArgs e)
    {
      if (parameterCheck)
      {
        CompletedEventParameter parameter = null;
        if (firstError == null && (!hasInfoMessage || infoMessageType != ErrorCategory.Error && infoMessageType != ErrorCategory.FatalError))
        {
          foreach (DbParameter param in executeParameters)
          {
            if (NeedShowParameter(param))
            {
              parameter = new CompletedEventParameter();
              parameter.Factory = ConnectionSupport.Factory;
              parameter.Connection = ConnectionSupport.CreateIDbConnection();
              parameter.ExecuteParameters = executeParameters;
              e.Parameter = parameter;
              break;
            }
          }
        }
      }

      base.OnCompleted(e);
    }

    /// <summary>
    /// Copies type, value and size from the cached parameter; a null on either side does nothing.
    /// </summary>
    protected virtual void SetupParameterSettings(IDataParameter parameter, IDataParameter cacheParameter)
    {
      if (parameter == null || cacheParameter == null)
        return;

      DbParameter toParameter = (DbParameter)parameter;
      DbParameter fromParameter = (DbParameter)cacheParameter;
      toParameter.DbType = fromParameter.DbType;
      toParameter.Value = fromParameter.Value;
      toParameter.Size = fromParameter.Size; 
    }

    /// <summary>
    /// Opens the parameters dialog in after-execution mode with the executed values.
    /// </summary>
    private void CompletedOperation(object sender, AsyncOperationEventArgs e)
    {
      if (isDisposed)
        return;

      CompletedEventParameter parameter = e.Parameter as CompletedEventParameter;
      if (parameter != null)
      {
        IParametersControl paramsControl = ServiceManager.GetContainer(ConnectionSupport.Provider).Resolve<IParametersControl>();
        paramsControl.Connection = parameter.Connection;
        paramsControl.AfterExecute = true;
        ParametersForm form = new ParametersForm(parameter.ExecuteParameters, paramsControl);
        form.ShowDialog(ServiceManager.MainWindow);
      }
    }

    #endregion

    #region ShowData
    public event EventHandler BeforeShowData;
    public event EventHandler<ShowDataEventArgs> ShowData;
    public event EventHandler<StatementExecutingEventArgs> StatementExecuting;
    public event EventHandler<StatementExecutingEventArgs> StatementExecutingSync;
    public event EventHandler<DataTableOpenedEventArgs> AfterDataTableOpened;
    public event EventHandler<MultiTablesModeEventArgs> MultiTablesModeAsk;
    public event EventHandler<SchemaTableAcquiredEventArgs> SchemaTableAcquired;

    /// <summary>
    /// Does nothing once disposed, even if a marshalled call arrives late.
    /// </summary>
    private void ShowDataInternal(object sender, ShowDataEventArgs e)
    {
      if (isDisposed)
        return;

      if (ShowData != null)
        ShowData(sender, e);      
    }

    private void OnSchemaTableAcquiredInternal(object sender, SchemaTableAcquiredEventArgs e)
    {
      if (this.SchemaTableAcquired != null)
        this.SchemaTableAcquired(sender, e);
    }

    /// <summary>
    /// Raised directly on the main thread or in nested runs, otherwise posted asynchronously
    /// without waiting.
    /// </summary>
    private void OnSchemaTableAcquired(object sender, DataTable schemaTable)
    {
      if (this.inMainThread || this.nested)
        this.OnSchemaTableAcquiredInternal(this, new SchemaTableAcquiredEventArgs(schemaTable));
      else
        this.Target.BeginInvoke(new EventHandler<SchemaTableAcquiredEventArgs>(this.OnSchemaTableAcquiredInternal), new object[] { this, new SchemaTableAcquiredEventArgs(schemaTable) });
    }

    #endregion

    #region Virtual

    /// <summary>
    /// Applies cached settings by parameter name; names not in the cache keep their values.
    /// </summary>
    private void LoadParametersFromCache(IDataParameterCollection parameters)
    {
      if (parameters == null || parametersCache == null)
        return;
      foreach (IDataParameter param in parameters)
      {
        IDataParameter cacheParameter;
        if (parametersCache.TryGetValue(param.ParameterName, out cacheParameter))
          SetupParameterSettings(param, cacheParameter);
      }
    }

    /// <summary>
    /// Replaces the whole cache with the current parameter objects themselves, keyed by name, so
    /// later edits to those objects show in the cache.
    /// </summary>
    private void SaveParametersToCache(IDataParameterCollection parameters)
    {
      if (parameters == null)
        return;
      if (parametersCache == null)
        parametersCache = new Dictionary<string, IDataParameter>(parameters.Count);
      else
        parametersCache.Clear();

      foreach (IDataParameter param in parameters)
        parametersCache[param.ParameterName] = param;
    }

    /// <summary>
    /// Hook for readers returning several cursors; returning false makes ReadDataTable build a
    /// single table.
    /// </summary>
    protected virtual bool OpenMultipleCursors(IList<DataTable> dataTables,
                                     DbParameterCollection parameters,
                                     IDataReader reader)
    {
      return false;
    }

    /// <summary>
    /// Hook for procedure-type statements; null means there is nothing to read.
    /// </summary>
    protected virtual IDataReader ProcessExtendedStatement()
    {
      return null;
    }

    /// <summary>
    /// Called in AcquireDbConnection for every connection handed out; RemoveInfoMessageHandler is
    /// called in EndScriptExecution and ExecuteFile.
    /// </summary>
    protected virtual void AddInfoMessageHandler(IDbConnection connection)
    {
    }

    protected virtual void RemoveInfoMessageHandler(IDbConnection connection)
    {
    }

    protected IError OutputInfoMessage(string infoMessage)
    {
      infoMessage = MiscUtils.RemoveEmptyLines(infoMessage);

      string caption = (infoMessageType == ErrorCategory.Error ||
                        infoMessageType == ErrorCategory.FatalError) ?
                        GlossaryRes.Error : GlossaryRes.Warning;

      caption = caption + ": " + infoMessage;

      IError error = null;
      if (Moniker != "" && Moniker != null)
      {
        int line = statementInfo.SqlStatement.LineNumber + statementInfo.ScriptPosition.Y + 1;
        int column = statementInfo.SqlStatement.LinePosition + 1;
        if (column == 1)
          column += statementInfo.ScriptPosition.X;

        error = AddError(infoMessageType, infoMessage, Moniker, line, column, errorProvider, connectionSupport);
        ServiceManager.Output.OutputErrorString("General", Moniker + ": " + caption, error);
      }
      else
        ServiceManager.Output.OutputString("General", caption, false);

      return error;
    }

    /// <summary>
    /// Zero-width variant of AddError.
    /// </summary>
    protected IError AddError(ErrorCategory category, string description, string moniker, int line, int character,
      IErrorProvider errorProvider, IDataConnectionSupport support)
    {
      return AddError(category, description, moniker, line, character, 0, errorProvider, support);
    }

    /// <summary>
    /// While a query is being tuned the error gets an empty range; without a provider it goes to
    /// the global error list tagged with EditorFactoryId, otherwise the provider creates it.
    /// </summary>
    protected IError AddError(ErrorCategory category, string description, string moniker, int line, int character,
      int errorWidth, IErrorProvider errorProvider, IDataConnectionSupport support)
    {
      TextSpan range = TextSpan.Empty;
      if (!IsTuneQueryExecuting)
        range = new TextSpan(character, line, character + errorWidth, line);

      IError error;
      if (errorProvider == null)
      {
        error = new Devart.Shell.Common.Error(null, category, description, moniker, range);
        error.EditorFactoryId = EditorFactoryId;
        ServiceManager.ErrorList.Add(error);
      }
      else
        error = errorProvider.AddError(category, description, moniker, range);

      return error;
    }

    protected void ErrorLineCorrection(ref int errorLine, ref int errorPosition,
                                       StatementInfo statementInfo, bool isDbException)
    {
      if (statementInfo == null || (!isDbException && statementInfo.SqlStatement == null))
        return;

      int line = errorLine;
      int column = errorPosition;
      if (statementInfo.SqlStatement != null)
      {
        if (!savingSourceObject)
          line += statementInfo.SqlStatement.LineNumber;
        if (errorLine == 0)
          column += statementInfo.SqlStatement.LinePosition;
      }

      if (line == 0)
        column += statementInfo.ScriptPosition.X;

      line += statementInfo.ScriptPosition.Y + 1;
      // Negative columns become 0 and any other column becomes 1-based.
      column = (column >= 0 ? column + 1 : 0);

      errorLine = line;
      errorPosition = column;
    }

    /// <summary>
    /// The base places the error at the statement start with the current infoMessageType;
    /// subclasses can parse positions from the message.
    /// </summary>
    protected virtual IList ProcessErrorParsing(StatementInfo statementInfo,
                                              string exceptionMessage, Exception e)
    {
      int errorLine = 0;
      int errorPosition = 0;

      ArrayList list = new ArrayList();
      ErrorLineCorrection(ref errorLine, ref errorPosition,
                           statementInfo, e is DbException);      

      IError error = AddError(infoMessageType, exceptionMessage, Moniker,
        errorLine, errorPosition, errorProvider, connectionSupport);
      if (error != null)
        list.Add(error);

      return list;
    }

    /// <summary>
    /// A continuable error shows the list once, at the first error; a stopping error shows the
    /// list, navigates the editor (not in nested runs) and selects the first error.
    /// </summary>
    protected virtual void ShowErrorList(IError error, bool canContinue)
    {
      if (error == null || string.IsNullOrEmpty(moniker) || !NavigateToError) 
        return;

      if (canContinue && firstError == null && NeedShowErrorList)       
        ServiceManager.ErrorList.Window.ShowNoActivate();

      if (firstError == null)
        firstError = error;

      if (canContinue)
        return;

      if (NeedShowErrorList)
        ServiceManager.ErrorList.Window.ShowNoActivate();

      if (ErrorProvider != null && !nested)
        ErrorProvider.NavigateToError(firstError);

      ServiceManager.ErrorList.SelectError(firstError);
    }

    /// <summary>
    /// Returns the first error even when the output level filters it out; at level None it stops
    /// before recording anything and returns null.
    /// </summary>
    protected IError OutputErrorMessages(IList errors)
    {
      IError firstError = null;
      foreach (Devart.Shell.Common.Error error in errors)
      {
        if (OutputLevel == OutputLevel.None)
          break;

        if (firstError == null)
          firstError = error;

        if (SkipOutputError(error.Category))
          continue;

        string message;
        if (error.Category != ErrorCategory.RuntimeError)
        {
          if (error.Line > 0)
            message = string.Format(SR.ErrorWithPosition, error.Line, error.Column, error.Description);
          else
            message = string.Format(DbErrorsRes.ErrorGeneral, error.Description);
        }
        else
          message = error.Description;

        // Single-statement runs prefix the moniker, since the output has no group header naming
        // the document.
        if (StatementCount <= 1)
          message = Moniker + ": " + message;

        ServiceManager.Output.OutputErrorString("General", message, error);
        // After an error line is written, later messages do not activate the output window.
        activateOutput = false;
      }

      return firstError;
    }

    // This method cannot be called internally by another executor
    // and it should called not on main thread
    private bool SkipOutputError(ErrorCategory category)
    {
      if (outputLevel == OutputLevel.None)
        return true;
      else if (outputLevel == OutputLevel.Errors)
        return category == ErrorCategory.Warning || category == ErrorCategory.RuntimeError;
      else if (outputLevel == OutputLevel.Warnings)
        return category == ErrorCategory.RuntimeError;
      else
        return false;
    }

    // This method cannot be called internally by another executor
    // and it should called on main thread
    private bool ProcessUnhandledException(Exception e)
    {
      ServiceManager.HandleException(this, e);
      return false;
    }

    /// <summary>
    /// Reports an execution error and returns true when the script should continue with the next
    /// statement.
    /// </summary>
    private bool ProcessError(Exception e)
    {
      if (isDisposed)
      {
        return false;
      }
      else if (e is NullReferenceException && !CancelRequested)
      {
        ServiceManager.HandleException(this, e);
        return false;
      }
      else if (e is InvalidOperationException && !connectionSupport.IsOpen && errorProvider is IDocument)
      {
        lock (this)
          base.DoCancel();
        return false;
      }

      bool isFatalError = ConnectionSupport.IsFatalError(e);
      IError firstError = null;      
      string exceptionMessage = null;
      if (CancelRequested)
      {
        // After a cancel, the BDE shell reports nothing; other shells show "execution stopped" as
        // a warning.
        if (ServiceManager.Shell.IdeType == IdeType.BDE)
          return false;

        exceptionMessage = SR.SqlDocument_ExecutionStopped;
        infoMessageType = ErrorCategory.Warning;
      }
      else
      {
        if (e is OperationCanceledException)
          return false;

        exceptionMessage = MiscUtils.RemoveEmptyLines(e.Message);
        infoMessageType = ErrorCategory.Error;
      }

      // With a moniker errors go to the error list with positions; otherwise a plain output line
      // is written, plus a message box when raised off the main thread.
      if (!CancelRequested && !string.IsNullOrEmpty(moniker))
      { 
        IList list = ProcessErrorParsing(statementInfo, exceptionMessage, e);
        firstError = OutputErrorMessages(list);
      }
      else
      {
        OutputMessage(OutputMessageType.PaneOutput, OutputLevel.Errors, "General", exceptionMessage, activateOutput, true);
        if (!CancelRequested && !inMainThread && ShowErrorMessages)
          ServiceManager.Messages.ShowError(null, e);
      }

      // Only non-fatal errors without a pending cancel may continue.
      bool ext = !isFatalError && !CancelRequested;

      if (ext)
      {
        // Counts the statements still to run. Example: a top-level run of 5 statements failing at
        // index 1 gives 5 - 1 - 1 = 3.
        int remainingStatements =
          (totalStatementCount != StatementCount) ?
          totalStatementCount - 1 - statementInfo.SqlStatementIndex :
          StatementCount - statementInfo.SqlStatementIndex;
        --remainingStatements;

        // Stops when the StopOnError option or the internal flag is set, or when nothing remains
        // outside a nested run; otherwise asks Stop (0), Continue (1) or Ignore All (2), assuming
        // Continue when messages are hidden.
        if (!stopOnError.Value && !internalStopOnError && (remainingStatements > 0 || nested))
        {
          if (!InternalIgnoreAllErrors)
          {
            int button = ShowErrorMessages ? ServiceManager.Messages.ShowCustomMessage(
              null, String.Format(SR.SqlExecutor_CanContinue, Moniker, e.Message),
              Application.SafeTopLevelCaptionFormat, new string[]
              {
                SR.Stop, SR.Continue, GlossaryRes.IgnoreAllErrors},
                0, 1, MessageBoxIcon.Exclamation
                ) : 1;

            internalIgnoreAllErrors = (button == 2);
            userIgnoreAllErrors = internalIgnoreAllErrors;
            ext = button > 0;
            if (!ext)
              Cancel();
          }
        }
        else
          ext = false;
      }

      ShowErrorList(firstError, ext);

      return ext;
    }

    /// <summary>
    /// Hook for SetValue; every value is accepted here.
    /// </summary>
    protected virtual bool CheckValue(DbParameter param, object value)
    {
      return true;
    }

    /// <summary>
    /// Hook deciding whether a statement needs a connection; in this class every statement does.
    /// </summary>
    protected virtual bool NeedConnection(ISqlStatement statement)
    {
      return true;
    }

    /// <summary>
    /// Raised directly on the main thread or in nested runs, otherwise posted asynchronously.
    /// </summary>
    protected void OnShowData(IList<DataTable> dataTables)
    {
      if (inMainThread || nested)
        ShowDataInternal(this, new ShowDataEventArgs(dataTables));
      else
        Target.BeginInvoke(new EventHandler<ShowDataEventArgs>(ShowDataInternal), new object[] { this, new ShowDataEventArgs(dataTables) });
    }

    /// <summary>
    /// StatementExecutingSync always runs on the calling thread; StatementExecuting runs inline on
    /// the main or current thread, otherwise asynchronously, polling every second until it finishes
    /// or cancel is requested.
    /// </summary>
    protected virtual void OnStatementExecuting(object sender, StatementExecutingEventArgs e)
    {
      if (StatementExecutingSync != null)
        StatementExecutingSync(sender, e);

      if (inMainThread || inCurrentThread)
      {
        if (StatementExecuting != null)
          StatementExecuting(sender, e);
      }
      else
      {
        IAsyncResult res = FireAsync(StatementExecuting, new object[] { sender, e });
        if (res != null)
          while (!CancelRequested && WaitHandle.WaitAny(new WaitHandle[] { res.AsyncWaitHandle }, 1000, false) == WaitHandle.WaitTimeout)
          {
          }
      }
    }

    /// <summary>
    /// With no subscriber paging is chosen; a subscriber is invoked synchronously on the UI thread.
    /// </summary>
    private void OnMultiTablesModeAsk(ref MultiTablesMode multiTablesMode)
    {
      if (MultiTablesModeAsk != null)
      {
        MultiTablesModeEventArgs args = new MultiTablesModeEventArgs();
        if (ServiceManager.SyncInvoke.InvokeRequired)
          ServiceManager.SyncInvoke.Invoke(MultiTablesModeAsk, new object[] { this, args });
        else
          MultiTablesModeAsk(this, args);
        multiTablesMode = args.UsePaginalMode ? MultiTablesMode.Paginal : MultiTablesMode.Fill;
      }
      else
        multiTablesMode = MultiTablesMode.Paginal;
    }

    /// <summary>
    /// Drops messages above the current output level; the General pane is activated only while
    /// activateGeneralPane allows it, and activating another pane stops later General activation.
    /// </summary>
    protected void OutputMessage(OutputMessageType messageType, OutputLevel messageLevel, string pane, string message, bool activateOutput, bool activatePane)
    {
 
      if (outputLevel < messageLevel)
        return;

      if (activateOutput)
        ServiceManager.Windows.ShowWindowThreadSafe(ServiceManager.Output.Window, false);

      // Activate messages pane only once
      if (pane == "General")
      {
        if (!activateGeneralPane)
          activatePane = false;
      } 
      else if (activatePane)
        activateGeneralPane = false;

      if (messageType == OutputMessageType.PaneStartGroup)
        ServiceManager.Output.StartGroup(pane, message, activatePane);
      else if (messageType == OutputMessageType.PaneFinishGroup)
        ServiceManager.Output.EndGroup(pane, message, activatePane);
      else
        ServiceManager.Output.OutputString(pane, message, activatePane);
    }
    #endregion

    /// <summary>
    /// DDL and USE statements get no parsed parameters; the others get fresh parameters from the
    /// command text, overlaid by name with the execution values.
    /// </summary>
    protected virtual void TuneParameters(IDataParameterCollection parameters)
    {
      // For DDL and Assignment statements do not create parameters in common way
      if (statementInfo.SqlStatement.StatementType != SqlStatementType.Create &&
          statementInfo.SqlStatement.StatementType != SqlStatementType.Drop &&
          statementInfo.SqlStatement.StatementType != SqlStatementType.Use)
        command.CreateParameters();
      else
        command.Parameters.Clear();

      InitializeParameters(command.Parameters, parameters);
    }

    protected static string GetLineByNumber(string statement, int line)
    {
      int offset = -1;
      int upperEnd = 0;
      for (int i = 1; i < line; i++)
        offset = statement.IndexOf('\n', offset + 1);

      if (offset < statement.Length - 1)
        offset++;

      upperEnd = offset < statement.Length ? statement.IndexOf('\n', offset) : statement.Length - 1;
      if (upperEnd < 0)
        upperEnd = statement.Length - 1;

      return statement.Substring(offset, upperEnd - offset + 1);
    }

    /// <summary>
    /// Replaces each same-named parameter with a clone of the cached one; cached names not present
    /// are ignored, and an empty target returns at once.
    /// </summary>
    internal static void InitializeParameters(IDataParameterCollection parameters, IList parametersCache)
    {
      if (parameters.Count == 0)
        return;

      // SQLHints wizard doesn't fill cached parameters, so there is no need to continue
      if (parametersCache == null)
        return;

      for (int i = 0; i < parametersCache.Count; i++)
      {
        int index = parameters.IndexOf(((IDbDataParameter)parametersCache[i]).ParameterName);
        if (index > -1)
          parameters[index] = ((ICloneable)parametersCache[i]).Clone();
      }
    }

    /// <summary>
    /// An external connection is used as is, without locking or a database switch; otherwise the
    /// connection support is opened, a connection locked and switched to Database.
    /// </summary>
    private IDbConnection AcquireDbConnection()
    {
      IDbConnection connection = null;

      if (externalConnection != null)
      {
        connection = externalConnection;
      }
      else if (connectionSupport != null)
      {
        connectionSupport.OpenFromAsyncOperation(this);
        connection = connectionSupport.LockIDbConnection(null);

        PrepareDatabase(connection);
      }

      if (connection != null)
        AddInfoMessageHandler(connection);

      return connection;
    }

    /// <summary>
    /// Switches the connection to the database chosen by USE or set through the Database property.
    /// </summary>
    private void PrepareDatabase(IDbConnection connection)
    {
      connectionSupport.ChangeDatabase(connection, this.database);
    }


    #region IPropertyProvider

    /// <summary>
    /// Names recognised by GetProperty; the current statement and executed count are read-only in
    /// SetProperty.
    /// </summary>
    public virtual bool IsPropertySupported(string propertyName)
    {
      return propertyName == "ExternalConnection" ||
             propertyName == "IgnoreAllErrors" ||
             propertyName == "PropertyStopOnError" ||
             propertyName == "PutSqlToOutput" ||
             propertyName == "ShowErrorMessages" ||
             propertyName == "OutputLevel" ||
             propertyName == "ExecuteNonQuery" ||
             propertyName == "ReturnActualError" ||
             propertyName == "ReadonlyResult" ||
             propertyName == "ActivateErrorList" ||
             propertyName == "PropertyEnforceKeyInfo" ||
             propertyName == "PropertyCurrentStatement" ||
             propertyName == "PropertyExecutedCount";
    }

    /// <summary>
    /// Unknown names throw ArgumentException.
    /// </summary>
    public virtual object GetProperty(string propertyName)
    {
      if (propertyName == "PutSqlToOutput")
        return this.PutSqlToOutput;
      else if (propertyName == "ExternalConnection")
        return this.ExternalConnection;
      else if (propertyName == "IgnoreAllErrors")
        return this.IgnoreAllErrors;
      else if (propertyName == "PropertyStopOnError")
        return this.stopOnError;
      else if (propertyName == "ShowErrorMessages")
        return this.ShowErrorMessages;
      else if (propertyName == "OutputLevel")
        return this.OutputLevel;
      else if (propertyName == "ExecuteNonQuery")
        return this.ExecuteNonQuery;
      else if (propertyName == "ReturnActualError")
        return this.returnActualError;
      else if (propertyName == "ReadonlyResult")
        return this.readonlyResult;
      else if (propertyName == "ActivateErrorList")
        return this.NeedShowErrorList;
      else if (propertyName == "PropertyEnforceKeyInfo")
        return this.enforceKeyInfo;
      else if (propertyName == "PropertyCurrentStatement")
        return this.CurrentStatement;
      else if (propertyName == "PropertyExecutedCount")
        return this.ExecutedCount;
      else
        throw new ArgumentException(string.Format(PropertyProvider_UnknownProperty, propertyName));
    }

    /// <summary>
    /// Values are cast directly, so a wrong type throws InvalidCastException; read-only and unknown
    /// names throw ArgumentException.
    /// </summary>
    public virtual void SetProperty(string propertyName, object value)
    {
      if (propertyName == "PutSqlToOutput")
        this.PutSqlToOutput = (bool)value;
      else if (propertyName == "ExternalConnection")
        this.ExternalConnection = (IDbConnection)value;
      else if (propertyName == "IgnoreAllErrors")
        this.IgnoreAllErrors = (bool)value;
      else if (propertyName == "PropertyStopOnError")
        this.stopOnError = (bool)value;
      else if (propertyName == "ShowErrorMessages")
        this.ShowErrorMessages = (bool)value;
      else if (propertyName == "OutputLevel")
        this.OutputLevel = (OutputLevel)value;
      else if (propertyName == "ForciblyShowParameters")
        this.ForciblyShowParameters = (bool)value;
      else if (propertyName == "PropertyProgressText")
        this.ProgressText = (string)value;
      else if (propertyName == "ExecuteNonQuery")
        this.ExecuteNonQuery = (bool)value;
      else if (propertyName == "ReturnActualError")
        this.returnActualError = (bool)value;
      else if (propertyName == "ReadonlyResult")
        this.readonlyResult = (bool)value;
      else if (propertyName == "ActivateErrorList")
        this.NeedShowErrorList = (bool)value;
      else if (propertyName == "PropertyEnforceKeyInfo")
        this.enforceKeyInfo = (bool)value;
      else if (propertyName == "PropertyCurrentStatement")
        throw new ArgumentException(string.Format("The property {0} is readonly", propertyName));
      else if (propertyName == "PropertyExecutedCount")
        throw new ArgumentException(string.Format("The property {0} is readonly", propertyName));
      else
        throw new ArgumentException(string.Format(PropertyProvider_UnknownProperty, propertyName));
    }

    #endregion
  }
}
