/*
 * Runs SQL text as a background operation: the text is split into statements, each statement is
 * executed on a locked or external connection, query results are fetched into data tables, and
 * messages, errors and output parameters are reported to the shell's output pane, error list and
 * dialogs. OnStart runs InternalOnStart on the UI thread, which clears old errors, may ask for
 * input parameters and reads options. DoWork then loops over the script's statements, or over the
 * single fragment statement, and sends every failure through ErrorProcessing, which decides
 * whether the run goes on. PerformAfterExecute releases the connection. OnDone and OnCompleted
 * build event payloads that the executor's own Done and Completed handlers turn into status text,
 * output group endings and an output-parameter dialog. Script files can run through a nested
 * executor that shares the parent's connection and feeds its tables back to the parent.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Collections;
using System.Data.Common;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;

using Devart.Common;

using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;

using Devart.Shell;
using Devart.Shell.Utils;

using Devart.SytaTor.Utils;

namespace Devart.SytaTor
{
    /// <summary>
    /// Management for the execution of SQL statements.
    /// </summary>
    public class SqlExecutor : AsyncUIOperation, ISqlExecutor, IAsyncSqlOperation, IAsyncUIOperation, IAsyncOperation, IDisposable, IPropertyProvider
    {
        /// <summary>
        /// Base payload of the Done event; ExecutionTime is the sum of execute and fetch times over
        /// all statements of the run, filled in by OnDone.
        /// </summary>
        public class DoneEventParameter
        {
            public double ExecutionTime { get; set; }
        }

        #region Private Classes

        /// <summary>
        /// Payload built by OnDone and read by SqlExecutor_Done. GroupTitle is set only when
        /// PerformBeforeExecute opened an output group, so the handler closes a group only in that
        /// case.
        /// </summary>
        private class DoneEventDetails : DoneEventParameter
        {
            public bool ActivateOutputPane;
            public string GroupTitle;
            public bool PutSqlToLog;
            public string StatusMessage;
        }

        /// <summary>
        /// Payload handed from OnCompleted to SqlExecutable_Completed when at least one executed
        /// parameter needs showing; it carries a newly created connection and the executed
        /// parameter collection for the after-execution parameters dialog.
        /// </summary>
        private class ParameterDisplayInfo
        {
            public IDatabaseProviderObjectFactory ProviderFactory;
            public IDbConnection Connection;
            public IDataParameterCollection Parameters2;
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Source of commands, scripts, data tables and connections. Assign it through
        /// ConnectionSupport so that command and script are rebuilt or rebound to match it.
        /// </summary>
        protected IDataConnectionSupport connectionSupport;
        /// <summary>
        /// When set, AcquireConnection returns this connection instead of locking one from
        /// connectionSupport, and neither the parameter-dialog cancel path nor PerformAfterExecute
        /// unlocks it. ExecuteFile gives each nested executor the parent's command connection here.
        /// </summary>
        private IDbConnection externalConnection;
        private IDataConsumer dataConsumer;
        /// <summary>
        /// Command used for the current statement. HandleIDataReader hands it to each result table
        /// and swaps in a clone, so this reference can change several times in one run.
        /// </summary>
        protected IDbCommandExtension command;
        /// <summary>
        /// Parsed script whose Statements DoWork walks; SetScriptText loads it with Sql or with
        /// fragmentText.
        /// </summary>
        private IDbScript script;
        /// <summary>
        /// Command that holds the parameters of the whole Sql text; the Parameters property and
        /// UpdateParameters work on it and lock on it.
        /// </summary>
        protected IDbCommandExtension paramCommand;
        /// <summary>
        /// Clone of command made on the first fragment run and then reused; its parameters are
        /// collected from fragmentText and become executeParameters for fragment runs.
        /// </summary>
        private IDbCommandExtension fragmentExecCommand;
        private IErrorProvider errorProvider;
        /// <summary>
        /// Editor range of the selected fragment. Its Location offsets statement and error
        /// positions, and IsErrorBelongsToFragment uses the whole range to choose which old errors
        /// to clear.
        /// </summary>
        private Rectangle fragmentRange;
        private string fragmentText;
        /// <summary>
        /// Chooses whether a run executes fragmentText or Sql; changing it through the property
        /// also resets fragmentRange and fragmentText.
        /// </summary>
        private bool isFragmentaryExecute;
        private string moniker;
        private bool navigateToError = true;
        private OutputLevel outputLevel = OutputLevel.All;
        private int pageLength;
        private int pageOffset;
        private bool putSqlToOutput = true;
        private bool showErrorMessages = true;
        /// <summary>
        /// Only read and written through GetProperty and SetProperty under the name
        /// "ReturnActualError".
        /// </summary>
        protected bool returnActualError = true;
        private string sql;

        /// <summary>
        /// When false, PerformAfterExecute leaves the locked connection locked after a run.
        /// </summary>
        protected bool unlockRequired = true;
        private bool activateErrorList = true;

        /// <summary>
        /// Per-statement state (statement, text, index, timing, record count, error flags) reused
        /// for every statement and read by result reporting, error positioning and OnDone.
        /// </summary>
        protected StatementInfo statementInfo = new StatementInfo();
        /// <summary>
        /// Names of the parameters that came from parsing command text rather than from the user;
        /// ReparseParameters removes only these before parsing again, and UpdateParameters restores
        /// old objects only for these names.
        /// </summary>
        protected ArrayList autoParameters = new ArrayList();
        private bool ignoreAllErrors;

        /// <summary>
        /// Set by the Sql setter so the parameter collection is rebuilt lazily on the next
        /// Parameters access or run.
        /// </summary>
        protected bool updateParameters;
        /// <summary>
        /// When true, result tables may keep fetching after the statement finishes, and
        /// CanReleaseConnection reports true.
        /// </summary>
        protected bool canKeepOpenedReaders;

        #region Handling Transaction info messages

        /// <summary>
        /// DoWork clears this before each statement; when it is true after execution, the
        /// statement's result is neither read nor reported. OnCompleted also checks it together
        /// with infoMessageType.
        /// </summary>
        protected bool hasInfoMessage;
        /// <summary>
        /// Category used by OutputInfoMessage and ProcessErrorParsing; ErrorProcessing sets it to
        /// Warning on cancel and to Error otherwise.
        /// </summary>
        protected ErrorCategory infoMessageType;

        #endregion

        /// <summary>
        /// Status text shown while running; InternalOnStart copies it to StatusText only when
        /// ParameterCheck is on.
        /// </summary>
        private string progressText = SR.SqlDocument_Executing;

        #region SqlExecutor Nested

        /// <summary>
        /// True for executors built by ExecuteFile. A nested executor writes no start group, never
        /// unlocks the connection, always fetches results at once, raises ShowData and
        /// SchemaTableAcquired synchronously, and offsets statement positions by FragmentRange.
        /// </summary>
        protected bool nested;

        /// <summary>
        /// Executor that runs the statements of a file in ExecuteFile; DoCancel forwards
        /// cancellation to it while it is running.
        /// </summary>
        protected SqlExecutor nestedExecutor;

        /// <summary>
        /// Delegates kept in fields so the nestedExecutorDone delegate can unsubscribe exactly the
        /// instances it subscribed, then clear them.
        /// </summary>
        protected EventHandler<StatementExecutingEventArgs> nestedExecutorStatementExecuting;
        protected EventHandler<AsyncOperationEventArgs> nestedExecutorCanceled;
        protected EventHandler<AsyncOperationEventArgs> nestedExecutorDone;
        protected EventHandler<ShowDataEventArgs> nestedExecutorShowData;
        #endregion

        /// <summary>
        /// Parameters the statements run with: fragmentExecCommand's for fragment runs,
        /// paramCommand's otherwise. CorrectParamRecords copies returned values back into it after
        /// each statement, and OnCompleted looks here for output parameters.
        /// </summary>
        protected IDataParameterCollection executeParameters;

        /// <summary>
        /// True once command.Connection holds a connection from AcquireConnection, either from the
        /// parameter dialog step or from SetCommandConnection; PerformAfterExecute resets it.
        /// </summary>
        protected bool connectionAcquired;

        /// <summary>
        /// Result tables of one run. Empty statements add a null entry so positions follow
        /// statement order; ProcessResult names and publishes the list and OnDone drops it.
        /// </summary>
        protected IList<DataTable> dataTables;
        /// <summary>
        /// Whether the output window should be brought up for messages of this run; computed per
        /// statement in DoWork and cleared once an error message has been written.
        /// </summary>
        protected bool activateOutput;
        protected bool activateGeneralPane;
        /// <summary>
        /// First error shown in the error list during the run. ShowErrorList navigates to it,
        /// DoWork resets it, and a non-null value suppresses the output-parameter dialog in
        /// OnCompleted.
        /// </summary>
        protected IError firstError;

        /// <summary>
        /// Both flags are set only during SaveSourceObject. The first suppresses the start group
        /// and the statement line offset in ErrorLineCorrection; the second makes ErrorProcessing
        /// stop on the first error.
        /// </summary>
        private bool savingObjectSource;
        private bool executingForSourceSaving;
        /// <summary>
        /// Set when PerformBeforeExecute opens an output group so that OnDone adds the matching
        /// group end to the Done payload.
        /// </summary>
        private bool outputActivityFlag;

        /// <summary>
        /// Filled from the StopOnError document option in InternalOnStart or by SetProperty;
        /// ErrorProcessing reads its Value.
        /// </summary>
        private Nullable<bool> theStopOnError;

        // additional Property to nested executor
        private bool internalIgnoreAllErrors;
        private bool showConnectionErrors;
        /// <summary>
        /// Statements counted for this run. For a nested executor it starts with the parent's
        /// remaining statements, so SimpleQuery and the remaining count in ErrorProcessing cover
        /// the whole script; OnDone resets it.
        /// </summary>
        private int totalStatementCount;
        /// <summary>
        /// Index the statement loop reached, stored by PerformAfterExecute.
        /// </summary>
        private int executedCount;
        private string database;

        /// <summary>
        /// Delegates created once in the constructor so Target.Invoke and BeginInvoke can marshal
        /// these calls to the UI thread.
        /// </summary>
        private ExceptionHandler errorProcessingHandler;
        private ExceptionHandler handleExceptionHandler;
        private StartHandler internalOnStartHandler;

        private bool isDisposed;
        /// <summary>
        /// Nesting counter raised by BeginSuppressErrorProcessing and lowered by
        /// EndSuppressErrorProcessing; only IsErrorProcessingSuppressed reads it.
        /// </summary>
        private int suppressErrorProcessing;
        /// <summary>
        /// Paging answer remembered across the statements of one executor: AskUser prompts once
        /// through ShowPaginalNavigationAsk, then the stored choice is reused.
        /// </summary>
        private PagingMode usepages = PagingMode.AskUser;
        private ISchemaObjectNameConverter nameConverter;
        private double exectime;
        private bool execNonQuery;
        private bool readonlyResult;
        private bool enforceKeyInfo;
        /// <summary>
        /// Parameters from the last parameter dialog accepted with OK, by name. SetUpParameters
        /// copies their type, value and size onto a fresh collection, and InternalOnStart counts a
        /// cached name as already having a value.
        /// </summary>
        Dictionary<string, IDataParameter> cachedOutParams;

        #endregion

        #region SqlExecutable
        /// <summary>
        /// Builds a top-level executor, that is, one that is not nested.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SqlExecutor()
            : this(false)
        {
        }
        /// <summary>
        /// The delegates are built once for marshalled calls. The executor subscribes to its own
        /// Done and Completed events so the status text, output group ending and parameter dialog
        /// are handled there. PrefetchRowCount 200 is the row index that fetch-later tables are
        /// read up to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected SqlExecutor(bool nested) : base()
        {
            errorProcessingHandler = new ExceptionHandler(ErrorProcessing);
            internalOnStartHandler = new StartHandler(InternalOnStart);
            handleExceptionHandler = new ExceptionHandler(MainThread_HandleException);

            Done += SqlExecutor_Done;    
            Completed += SqlExecutable_Completed;

            this.nested = nested;
            PrefetchRowCount = 200;
        }

        /// <summary>
        /// Free all allocated resources.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Releases the command and detaches the connection support and error provider.
            Dispose(true);
        }

        /// <summary>
        /// Setting ConnectionSupport to null clears the connections of command and script;
        /// isDisposed makes the Done, Completed and ShowData handlers and ErrorProcessing return
        /// early afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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

        public CommandBehavior ReaderBehavior { get; protected set; }

        /// <summary>
        /// Row index touched on fetch-later tables so that rows up to it are read before the rest
        /// is deferred.
        /// </summary>
        public int PrefetchRowCount { get; set; }

        /// <summary>
        /// Turns on parameter collection and prompting in InternalOnStart and parameter copying in
        /// DoWork, DoStatementExecute and OnCompleted.
        /// </summary>
        public bool ParameterCheck { get; set; }

        /// <summary>
        /// Allows DoWork to raise the output window for the first statement; DoWork combines it
        /// with the other conditions.
        /// </summary>
        public bool ActivateOutput { get; set; } = true;

        /// <summary>
        /// Under a lock, assigning the same value does nothing. Null unbinds command and script
        /// from their connections. A new support builds a probe command and script; when their
        /// runtime types match the existing ones, only the connection and timeout are copied and
        /// the existing objects, with any parameters on them, are kept.
        /// </summary>
        public virtual IDataConnectionSupport ConnectionSupport
        {
            get { lock (this) { return connectionSupport; } }
            set
            {
                lock (this)
                {
                    if (connectionSupport != value)
                    {
                        if (value == null)
                        {
                            if (command != null)
                                ((IDbCommand)command).Connection = null;
                            if (script != null)
                                script.Connection = null;
                        }
                        else
                        {
                            IDbCommandExtension commandInstance = value.CreateCommand(string.Empty);
                            // For example, switching between two supports that create commands of
                            // the same class keeps the current command and copies only its
                            // Connection and CommandTimeout; a different class replaces the
                            // command and turns off its own ParameterCheck.
                            if (command == null || command.GetType() != commandInstance.GetType())
                            {
                                command = commandInstance;
                                command.ParameterCheck = false;
                            }
                            else
                            {
                                ((IDbCommand)command).Connection = ((IDbCommand)commandInstance).Connection;
                                ((IDbCommand)command).CommandTimeout = ((IDbCommand)commandInstance).CommandTimeout;
                            }

                            IDbScript scriptInstance = value.CreateScript(string.Empty);
                            if (script == null || script.GetType() != scriptInstance.GetType())
                                script = scriptInstance;
                            else
                                script.Connection = scriptInstance.Connection;
                        }
                        connectionSupport = value;
                    }
                }
            }
        }

        public string ProgressText
        {
            get { return progressText; }
            set { progressText = value; }
        }

        /// <summary>
        /// A connection owned by the caller; the executor uses it but never unlocks it.
        /// </summary>
        public IDbConnection ExternalConnection
        {
            get { return this.externalConnection; }
            set { this.externalConnection = value; }
        }

        /// <summary>
        /// When set, query readers go to the consumer's AcceptReader instead of data tables, and
        /// BeginConsume and EndConsume bracket the run. Changing it while a run is in progress
        /// throws.
        /// </summary>
        public IDataConsumer DataConsumer
        {
            get { return dataConsumer; }
            set
            {
                if (!IsDone)
                    throw new System.InvalidOperationException("Consumer change during run is not supported");
                dataConsumer = value;
            }
        }

        public ISqlStatement CurrentStatement
        {
            get { return statementInfo == null ? null : statementInfo.SqlStatement; }
        }

        /// <summary>
        /// Locks paramCommand and recollects parameters from Sql first when the text has been set
        /// since the last collection.
        /// </summary>
        public virtual IDataParameterCollection Parameters
        {
            get
            {
                lock (paramCommand)
                {
                    if (updateParameters)
                        UpdateParameters();
                    return paramCommand.Parameters;
                }
            }
        }

        public IErrorProvider ErrorProvider
        {
            get { lock(this) { return errorProvider; } }
            set { lock(this) { errorProvider = value; } }
        }

        public int ExecutedCount
        {
            get { return executedCount;  }
        }

        /// <summary>
        /// Location of the selected fragment; also used by nested executors to offset reported
        /// statement positions.
        /// </summary>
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

        /// <summary>
        /// Shows the input-parameter dialog even when OutputLevel is not All.
        /// </summary>
        public bool ForciblyShowParameters { get; set; } = false;

        public string FragmentText
        {
            get { return fragmentText; }
            set { fragmentText = value; }
        }

        public ISqlStatement FragmentSqlStatement { get; set; }

        public bool IgnoreAllErrors
        {
            get { return ignoreAllErrors; }
            set { ignoreAllErrors = value; }
        }

        /// <summary>
        /// Changing the mode clears the range and text so stale fragment data is not reused in the
        /// other mode.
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
            get { lock (this) { return navigateToError; } }
            set { lock (this) { navigateToError = value; } }
        }

        public int PageLength
        {
            get { return pageLength; }
            set { pageLength = value; }
        }

        public int PageOffset
        {
            get { return pageOffset; }
            set { pageOffset = value; }
        }

        public bool PutSqlToOutput
        {
            get { lock (this) { return putSqlToOutput; } }
            set { lock (this) { putSqlToOutput = value; } }
        }

        public bool ShowErrorMessages
        {
            get { return showErrorMessages; }
            set { showErrorMessages = value; }
        }

        public bool ActivateErrorList
        {
            get { return activateErrorList; }
            set { activateErrorList = value; }
        }

        /// <summary>
        /// Throws while a run is in progress. Even when the text is unchanged, parameters are
        /// flagged for recollection.
        /// </summary>
        public string Sql
        {
            get { lock (this) { return sql; } }
            set
            {
                lock (this)
                {
                    if (!IsDone)
                        throw new AlreadyRunningException();

                    if (sql != value)
                    {
                        sql = value;
                    }

                    updateParameters = true;
                }
            }
        }

        public string Database
        {
            get { return database; }
            set { database = value; }
        }
        #endregion

        #region SqlExecutor
        /// <summary>
        /// True while at least one BeginSuppressErrorProcessing has not been matched by
        /// EndSuppressErrorProcessing.
        /// </summary>
        protected bool IsErrorProcessingSuppressed
        {
            get { return suppressErrorProcessing > 0; }
        }

        /// <summary>
        /// Makes CommandExecuteReader ask for CommandBehavior.KeyInfo, and makes DoWork mark
        /// non-paged tables with GetKeyInfoLater false.
        /// </summary>
        protected virtual bool KeyInfoNeeded
        {
            get { return enforceKeyInfo; }
        }

        /// <summary>
        /// Also true when nothing subscribes to ShowData, so statements are executed with
        /// ExecuteNonQuery and no reader when no one would receive the tables.
        /// </summary>
        protected virtual bool ExecuteNonQuery 
        {
            get { return execNonQuery || ShowData == null; }
            set { execNonQuery = value; }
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
        /// Resolved once from the provider's service container on first use; connectionSupport must
        /// be set by then.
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
        /// Runs the generated script synchronously through Invoke, then scans the global error list
        /// for Error or Exception entries owned by this executor's error provider and throws
        /// OperationCanceledException if one exists. With no error provider nothing can match, so
        /// no exception is thrown. The finally block clears both flags even when the run or the
        /// check throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void SaveSourceObject(ScriptGetter getScript, IDbObject dbObject, ISchemaComparisonOptions options)
        {
            savingObjectSource = true;
            try
            {
                executingForSourceSaving = true;
                Sql = getScript(options);
                Invoke();
                // Ищем фатальные ошибки, если есть - вылетаем
                for (int i = 0; i < ServiceManager.ErrorList.Count; i++)
                {
                    IError err = (IError)ServiceManager.ErrorList[i];
                    if ((err.Category == ErrorCategory.Error || err.Category == ErrorCategory.Exception)
                        && this.errorProvider != null
                        && this.errorProvider == err.ErrorProvider)
                    {
                        throw new System.OperationCanceledException();
                    }
                }
            }
            finally
            {
                savingObjectSource = false;
                executingForSourceSaving = false;
            }
        }

        protected bool CanReleaseConnection
        {
            get { return canKeepOpenedReaders; }
        }

        /// <summary>
        /// One when a single fragment statement is set, otherwise the script's statement count, and
        /// zero without a script.
        /// </summary>
        protected int StatementCount
        {
            get { return FragmentSqlStatement != null ? 1 : (script != null ? script.Statements.Count : 0); }
        }

        protected IDbScript Script
        {
            get { return script; }
        }

        /// <summary>
        /// The index is ignored when FragmentSqlStatement is set, so every loop pass gets that one
        /// statement.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ISqlStatement GetStatement(int index)
        {
            if (FragmentSqlStatement != null)
                return FragmentSqlStatement;
            if (script != null)
                return (ISqlStatement)script.Statements[index];
            return null;
        }

        /// <summary>
        /// Method passes back the outparameter's value if the parameter's name is set in the expression argument.
        /// </summary>
        /// <param name="expression">The parameter name</param>
        /// <returns>The parameter's value</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual object GetValue(string expression, DbParameter parameter)
        {
            if (parameter == null)
                throw new MessageException(SR.NoObjectError);
            return parameter.Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetScriptText(string text)
        {
            script.ScriptText = text;
        }
        #endregion

        #region System.EventHandlers
        public event EventHandler DatabaseListChanged;

        public event EventHandler DatabaseChanged;
        #endregion

        #region Devart.SytaTor.SqlExecutor
        public event EventHandler<SchemaTableAcquiredEventArgs> SchemaTableAcquired;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDbDataParameter CreateParameter()
        {
            return command.CreateParameter();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void RemoveInternalErrors()
        {
        }

        /// <summary>
        /// Finds the parameter by name in Parameters, which may recollect first, and passes null to
        /// the overload when the name is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object GetValue(string expression)
        {
            int index = Parameters.IndexOf(expression);
            return GetValue(expression, index == -1 ? null : (DbParameter)Parameters[index]);
        }

        /// <summary>
        /// Throws MessageException both when the name is unknown and when CheckValue rejects the
        /// value; the base CheckValue accepts everything.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void SetValue(string valName, object value)
        {
            int index = Parameters.IndexOf(valName);
            if (index < 0)
                throw new MessageException(SR.NoObjectError);
            DbParameter param = (DbParameter)Parameters[index];
            if (CheckValue(param, value))
            {
                param.Value = value;
            }
            else
                throw new MessageException();
        }

        /// <summary>
        /// Shows the provider's parameter control in a modal form. Any result other than OK returns
        /// false and leaves the cache unchanged; OK stores the parameters in cachedOutParams for
        /// the next run and reports whether the form changed them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ShowParametersDialog(IDataParameterCollection parameters, IDbConnection connection, ref bool hasParametersModified)
        {
            IParametersControl control = ServiceManager.GetContainer(ConnectionSupport.Provider).Resolve<IParametersControl>();
            control.Connection = connection;
            ParametersForm form = new ParametersForm(parameters, control);
            if (form.ShowDialog(ServiceManager.MainWindow) != System.Windows.Forms.DialogResult.OK)
                return false;
            ProcessParameterSettings(parameters);
            hasParametersModified = form.Modified;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void CollectParameters(IDbCommandExtension command)
        {
            ReparseParameters(command, false);
        }

        /// <summary>
        /// Removes only the parameters listed in autoParameters and empties that list; with
        /// justClear that is all. Otherwise the command text is parsed again, the new names become
        /// autoParameters, and every parameter kept from before is added back as a clone, replacing
        /// a parsed parameter of the same name. Example: parsed :a plus user-added :b, text now
        /// uses :a and :c; after the call the collection holds parsed :a and :c and a clone of :b.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void ReparseParameters(IDbCommandExtension command, bool justClear)
        {
            for (int i = command.Parameters.Count - 1; i >= 0; i--)
                if (autoParameters.IndexOf(((IDataParameter)command.Parameters[i]).ParameterName) > -1)
                    command.Parameters.RemoveAt(i);
            autoParameters.Clear();
            if (!justClear)
            {
                ArrayList oldParameters = new ArrayList(command.Parameters);
                command.CreateParameters();
                foreach (DbParameter parameter in command.Parameters)
                    autoParameters.Add(parameter.ParameterName);
                foreach (DbParameter parameter in oldParameters)
                {
                    int index = command.Parameters.IndexOf(parameter.ParameterName);
                    if (index < 0)
                        command.Parameters.Add(((ICloneable)parameter).Clone());
                    else
                        command.Parameters[index] = ((ICloneable)parameter).Clone();
                }
            }
        }

        /// <summary>
        /// Keeps values typed by the user across a reparse. A snapshot is taken before collecting;
        /// afterwards each old parameter whose name is still present and is an automatic one
        /// replaces the freshly parsed object. Example: old :id with value 5 and new text still
        /// using :id, so the old :id object with 5 is put back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void UpdateParameters()
        {
            ArrayList oldParameters = null;
            if (paramCommand.Parameters.Count > 0)
                oldParameters = new ArrayList(paramCommand.Parameters);

            paramCommand.CommandText = sql;
            CollectParameters(paramCommand);

            if (oldParameters != null)
                for (int i = 0; i < oldParameters.Count; i++)
                {
                    String paramName = ((IDataParameter)oldParameters[i]).ParameterName;
                    int paramIndex = paramCommand.Parameters.IndexOf(paramName);
                    if ((paramIndex >= 0) && (autoParameters.IndexOf(paramName) > -1))
                        paramCommand.Parameters[paramIndex] = oldParameters[i];
                }
            updateParameters = false;
        }

        /// <summary>
        /// InternalOnStart may show a dialog, so it runs on the UI thread through Target.Invoke
        /// when called from another thread; a false result cancels the start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnStart(CancelEventArgs e)
        {
            if (Target.InvokeRequired)
                e.Cancel = !(bool)Target.Invoke(internalOnStartHandler, null);
            else
                e.Cancel = !InternalOnStart();

            if (dataConsumer != null)
                dataConsumer.BeginConsume();

            base.OnStart(e);
        }

        /// <summary>
        /// Returns false and cancels the start when no connection support is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool InternalOnStart()
        {
            if (connectionSupport == null)
                return false;

            // A full run clears all errors of this document, by error provider or by moniker; a
            // fragment run clears only the errors that fall inside the fragment range.
            if (!string.IsNullOrEmpty(moniker))
            {
                if (!IsFragmentaryExecute)
                {
                    if (errorProvider != null)
                        ServiceManager.ErrorList.RemoveErrors(errorProvider);
                    else
                        ServiceManager.ErrorList.RemoveErrors(moniker);
                }
                else
                    ServiceManager.ErrorList.RemoveErrors(
                        delegate(IError error){return IsErrorBelongsToFragment(error);});
            }

            if (ParameterCheck)
            {
                if (updateParameters)
                    UpdateParameters();

                IDataParameterCollection Params = null;
                // The fragment command is cloned on the first fragment run and its text replaced
                // on later runs, so the fragment's parameters are parsed from fragmentText and not
                // from the whole Sql.
                if (IsFragmentaryExecute)
                {
                    command.CommandText = fragmentText;
                    if (fragmentExecCommand == null)
                        fragmentExecCommand = (IDbCommandExtension)((ICloneable) command).Clone();
                    else
                        fragmentExecCommand.CommandText = fragmentText;
                    CollectParameters(fragmentExecCommand);
                    Params = fragmentExecCommand.Parameters;
                }
                else
                {
                    command.CommandText = Sql;
                    Params = Parameters;
                }

                // Cached values from the last dialog are applied first, so a parameter whose name
                // is cached does not trigger the dialog again.
                if (outputLevel == OutputLevel.All || ForciblyShowParameters)
                {
                    SetUpParameters(Params);
                    for (int i = 0; i < Params.Count; i++)
                    {
                        DbParameter Param = (DbParameter)Params[i];
                        bool inStore = (cachedOutParams != null && cachedOutParams.ContainsKey(Param.ParameterName));
                        // hasValue is true when the value is null or DBNull; together with inStore
                        // it chooses whether the dialog is needed.
                        bool hasValue = Param.Value == null || Param.Value == DBNull.Value;
                        if (Param.Direction == ParameterDirection.Input)
                        {
                            // The dialog opens at the first input parameter with a null or DBNull
                            // value that is not cached, and for fragment runs at the first input
                            // parameter whatever its value. It opens at most once because OK
                            // breaks the loop and cancel returns.
                            if ((hasValue && !inStore) || isFragmentaryExecute)
                            {
                                // A connection is locked before the dialog so the parameter
                                // control can use it. After OK it stays in command.Connection with
                                // connectionAcquired true, and DoWork reuses it.
                                command.Connection = AcquireConnection();
                                if (command.Connection == null)
                                    return false;
                                connectionAcquired = true;
                                bool modifiedFlag = false;
                                if (ShowParametersDialog(Params, command.Connection, ref modifiedFlag))
                                    break;
                                // Cancel path: a locked connection is returned unless it is
                                // external, and the start is canceled by returning false.
                                if (connectionAcquired && ExternalConnection == null)
                                    ConnectionSupport.UnlockIDbConnection(command.Connection);
                                connectionAcquired = false;
                                command.Connection = null;
                                return false;
                            }
                        }
                    }
                }

                StatusText = ProgressText;
            }

            // Per-run copies: the ignore-all setting and two document options read from the shell
            // options; both option values are unboxed as bool.
            internalIgnoreAllErrors = ignoreAllErrors;
            showConnectionErrors = (bool)ServiceManager.Options.GetValue("Document", "RedirectToDataWindow");
            theStopOnError = (bool)ServiceManager.Options.GetValue("Document", "StopOnError");
            activateGeneralPane = true;

            return true;
        }

        /// <summary>
        /// Also cancels a nested executor that is still running a file statement.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DoCancel()
        {
            base.DoCancel();
            if (nestedExecutor != null && !nestedExecutor.IsDone)
                nestedExecutor.Cancel();
        }

        /// <summary>
        /// Worker-thread body. It sets the script text, counts statements, writes the start
        /// message, then for each statement raises StatementExecuting, binds a connection,
        /// executes, reads or closes the reader and reports the result. The finally block always
        /// names and publishes the tables and releases the connection, even after cancellation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DoWork()
        {
            firstError = null;

            // Chooses the parameter set that TuneParameters and CorrectParamRecords use for every
            // statement of this run.
            if (ParameterCheck)
                executeParameters = isFragmentaryExecute ? fragmentExecCommand.Parameters : paramCommand.Parameters;

            dataTables = new List<DataTable>();
            // Statement positions are relative to the executed text, so the fragment's location is
            // stored for error and message positioning.
            statementInfo.ScriptPosition = fragmentRange.Location; 
            SetScriptText(isFragmentaryExecute ? fragmentText : Sql);
            bool hasFetchConnection = false;

            int curstmt = 0;
            int stmtCount = StatementCount;
            this.exectime = 0;

            try
            {
                SetStmtCounters();
                PerformBeforeExecute(statementInfo.SimpleQuery);

                // A connection locked during the parameter dialog is switched to the selected
                // database before the first statement.
                if (connectionAcquired)
                    UpdateDatabase(command.Connection);

                for (; curstmt < stmtCount; curstmt++)
                {
                    IDataReader reader = null;
                    try
                    {
                        hasInfoMessage = false;
                        statementInfo.SqlStatement = GetStatement(curstmt);
                        // Subscribers may replace e.Text, and the replaced text is what runs.
                        StatementExecutingEventArgs e = GetStatementExecutingEventArgs(stmtCount);
                        OnStatementExecuting(this, e);

                        string stmt = e.Text;
                        // An empty text gives a null table entry so positions follow statement
                        // order; for example, three statements with an empty second one give
                        // tables [t1, null, t3].
                        if (string.IsNullOrEmpty(stmt))
                        {
                            ((List<DataTable>)dataTables).Add(null);
                            continue;
                        }

                        SetCommandConnection();

                        lock (this)
                            statementInfo.SqlStatementIndex = curstmt;

                        if (CancelRequested)
                            throw new System.OperationCanceledException();

                        statementInfo.StatementText = stmt;
                        statementInfo.SqlStatementIndex = curstmt;

                        bool allowpagination;
                        bool fetchLater;
                        reader = DoStatementExecute(out fetchLater, out allowpagination);
                        // The output window is raised only for the first statement, when the
                        // script has several statements or one non-query, and before any error.
                        this.activateOutput = ActivateOutput && curstmt == 0 && (stmtCount > 1 || !statementInfo.IsQuery) && firstError == null;

                        // A connection that this executor acquired but that has been closed
                        // meanwhile is treated as a cancellation.
                        if (CancelRequested || (connectionAcquired && !connectionSupport.IsOpen))
                            throw new System.OperationCanceledException();

                        // Only successful statements are checked for database switches or database
                        // list changes.
                        if (!statementInfo.HasError)
                            CheckDatabaseChange(statementInfo);

                        // info messages are told via event handler
                        if (hasInfoMessage)
                            continue;

                        // A reader from a non-query is only closed; query readers are handed to
                        // ReadExecutionResult.
                        if (reader != null)
                        {
                            if (statementInfo.IsQuery)
                            {
                                ReadExecutionResult(reader, fetchLater, ref hasFetchConnection, allowpagination);
                            }
                            else
                            {
                                if (!reader.IsClosed)
                                    reader.Close();
                            }
                        }

                        ReportStatementResult(statementInfo.SimpleQuery);

                        // Accumulates execute and fetch time over statements; OnDone reports the
                        // total as ExecutionTime.
                        exectime += (statementInfo.ExecuteTime + statementInfo.FetchTime);
                    }
                    catch (Exception ex)
                    {
                        // The statement is marked failed and its reader closed before error
                        // handling. When HandleError allows it, the loop goes on with the next
                        // statement.
                        statementInfo.HasError = true;
                        statementInfo.UserBreak = CancelRequested;
                        CloseReader(reader);

                        if (HandleError(ex))
                            continue;

                        // If cancel was requested and the error is the cancellation itself, or
                        // there is no support, or the support does not count the error as fatal,
                        // the cancel is acknowledged and surfaces as OperationCanceledException;
                        // any other error is rethrown as is.
                        if (CancelRequested)
                        {
                            if (ex is System.OperationCanceledException || ConnectionSupport == null || !ConnectionSupport.IsFatalError(ex))
                            {
                                AcknowledgeCancel();
                                throw new System.OperationCanceledException();
                            }
                        }
                        throw;
                    }
                }
            }
            finally
            {
                // With key info enforced, tables that were not filled in paginal mode are marked
                // so key information is not fetched later.
                if (KeyInfoNeeded)
                {
                    foreach (DataTable dataTable in dataTables)
                    {
                        if (dataTable != null)
                            if (!dataTable.ExtendedProperties.ContainsKey("PaginalModeUsed") || !(bool)dataTable.ExtendedProperties["PaginalModeUsed"])
                                dataTable.ExtendedProperties["GetKeyInfoLater"] = false;
                    }
                }

                // Runs when any entry exists, null placeholders included.
                if (dataTables.Count > 0)
                    ProcessResult();

                PerformAfterExecute(hasFetchConnection, curstmt);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void TuneQueryExecution(IDbConnectionExtension connection)
        {}

        /// <summary>
        /// Each call must be paired with EndSuppressErrorProcessing; ExecuteReader pairs them with
        /// try/finally around the page reader call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void BeginSuppressErrorProcessing()
        {
            suppressErrorProcessing++;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void EndSuppressErrorProcessing()
        {
            suppressErrorProcessing--;
        }

        /// <summary>
        /// Adds this run's statements to the total and marks a simple query when the total is at
        /// most one. Example: top-level single statement gives 0 + 1 = 1, so simple; a nested
        /// executor preset to 3 by its parent with 2 own statements gives 5, so not simple. Errors
        /// are reported on the UI thread and rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetStmtCounters()
        {
            try
            {
                totalStatementCount += StatementCount;
                statementInfo.SimpleQuery = totalStatementCount <= 1;
            }
            catch (Exception ex)
            {
                if (inMainThread)
                    MainThread_HandleException(ex);
                else
                    Target.BeginInvoke(handleExceptionHandler, new object[] { ex });

                throw;
            }
        }

        /// <summary>
        /// The start group and its log line are written only for multi-statement, top-level runs
        /// that are not saving a source, with a numeric output level above 1 and a non-empty Name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PerformBeforeExecute(bool simpleQuery)
        {
            if (!simpleQuery && !nested && !savingObjectSource && (int)OutputLevel > 1 && !string.IsNullOrEmpty(Name))
            {
                string message = string.Format(SR.SqlDocument_ExecutionStarted, Name);
                OutputMessage(OutputMessageType.Start, OutputLevel.Normal, "General", message, false, true);
                outputActivityFlag = true;
                if (PutSqlToOutput)
                    QueryHelper.OutputTextToSqlLog(OutputMessageType.Start, message, false, connectionSupport.ServerInformation);
            }
        }

        /// <summary>
        /// The table index passed is dataTables.Count, the number of entries produced so far.
        /// Nested executors shift line and column by FragmentRange, which ExecuteFile sets to the
        /// statement's position in the file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private StatementExecutingEventArgs GetStatementExecutingEventArgs(int stmtCount)
        {
            StatementExecutingEventArgs e = new StatementExecutingEventArgs(statementInfo.SqlStatement, dataTables.Count, stmtCount);
            if (nested)
            {
                Rectangle mr = FragmentRange;
                if (!mr.IsEmpty)
                {
                    e.LinePosition += FragmentRange.X;
                    e.LineNumber += FragmentRange.Y;
                }
            }
            return e;
        }

        /// <summary>
        /// The connection is locked lazily on the first statement that needs one and is kept for
        /// the rest of the run; a null connection acknowledges the cancel and stops the run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void SetCommandConnection()
        {
            if (!connectionAcquired && NeedConnection(statementInfo.SqlStatement))
            {
                this.command.Connection = AcquireConnection();
                if (command.Connection == null)
                {
                    AcknowledgeCancel();
                    throw new System.OperationCanceledException();
                }
                connectionAcquired = true;
                TuneQueryExecution((IDbConnectionExtension)command.Connection);
            }
        }

        /// <summary>
        /// True when the current statement is a SELECT, is the last statement and no tables have
        /// been collected, so its result will be the only table. The trace line records which
        /// reference is null before they are dereferenced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool SingleTable(StatementInfo statementInfo)
        {
            Devart.Shell.Utils.Tracer.WriteErrorLine("statementInfo is null - {0}, statementInfo.SqlStatement is null - {1}", statementInfo == null, statementInfo!= null && statementInfo.SqlStatement == null);
            return statementInfo.SqlStatement.StatementType == SqlStatementType.Select && statementInfo.SqlStatementIndex == StatementCount - 1 && dataTables.Count == 0;
        }

        /// <summary>
        /// fetchLater lets the table keep reading after execution; it needs a single-table result
        /// or permission to keep readers open. It is ruled out for nested executors and for
        /// transactions whose connection cannot be released.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IDataReader DoStatementExecute(out bool fetchLater, out bool usePaginalMode)
        {
            bool singleTable = SingleTable(statementInfo);
            bool mustFetchEarlier = nested || (connectionSupport.InTransaction && !CanReleaseConnection);
            fetchLater = (singleTable || canKeepOpenedReaders) && !mustFetchEarlier;

            IDataReader reader = null;
            if (statementInfo.SqlStatement.StatementType != SqlStatementType.Call)
            {
                command.CommandText = statementInfo.StatementText;
                if (ParameterCheck)
                    TuneParameters(executeParameters);

                if (CancelRequested)
                    throw new System.OperationCanceledException();

                usePaginalMode = StatementCanBePaginal(statementInfo);
                // Paging is asked about only for paginal statements with no page length set yet
                // and no deferred fetch. When early fetch is forced the answer is no pages without
                // a prompt; yes starts at offset 0 with the DataEditor PageLength option.
                if (usePaginalMode && PageLength == 0 && !fetchLater)
                {
                    if (usepages == PagingMode.AskUser)
                    {
                        if (mustFetchEarlier)
                            usepages = PagingMode.DontUsePages;
                        else
                            ShowPaginalNavigationAsk(ref usepages);
                    }
                    if (usepages == PagingMode.UsePages)
                    {
                        PageOffset = 0;
                        PageLength = (int)ServiceManager.Options.GetValue("DataEditor", "PageLength");
                    }
                    else
                        usePaginalMode = false;
                }

                reader = ExecuteReader(command, ref usePaginalMode);
            }
            else
            {
                usePaginalMode = false;
                reader = ProcessExtendedStatement();
            }
            CorrectParamRecords();
            return reader;
        }

        /// <summary>
        /// Copies clones of the command's parameters, which may now hold output values, into
        /// executeParameters by name; names that executeParameters does not have are ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CorrectParamRecords()
        {
            foreach (IDataParameter parameter in command.Parameters)
            {
                int index = executeParameters.IndexOf(parameter.ParameterName);
                if (index >= 0)
                    executeParameters[index] = ((ICloneable)parameter).Clone();
            }
        }

        /// <summary>
        /// BeforeShowData is raised on the main thread before any fetch; the fetch time covers both
        /// the data-table path and the consumer path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadExecutionResult(IDataReader reader, bool canFetchLater, ref bool hasFetchConnection, bool paginalModeUsed)
        {
            ExecuteInMainThread(BeforeShowData, new object[] { this, EventArgs.Empty });
            statementInfo.StartTiming();
            if (dataConsumer == null)
                HandleIDataReader(reader, canFetchLater, ref hasFetchConnection, paginalModeUsed);
            else
                statementInfo.Records = dataConsumer.AcceptReader(this, reader);
            statementInfo.FinishTiming(TimingMode.Fetch);
        }

        /// <summary>
        /// Builds one result table from the reader unless OpenMultipleCursors already handled it,
        /// then attaches the schema table when exactly one table was added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleIDataReader(IDataReader reader, bool fetchLater, ref bool hasFetchConnection, bool paginalModeUsed)
        {
            PreProcessReader(reader);

            DataTable schemaTable = reader.GetSchemaTable();
            MainThread_OnSchemaTableAcquired(this, schemaTable);

            int curCount = dataTables.Count;
            // The base OpenMultipleCursors returns false, so the normal single-table path runs.
            if (!OpenMultipleCursors(this.dataTables, (DbParameterCollection)command.Parameters, reader))
            {
                IDbDataTable dataTable = connectionSupport.CreateDataTable();
                dataTable.FetchFinished += new EventHandler(dataTable_FetchFinished);
                try
                {
                    // The table keeps the executed command for later fetching, so the executor
                    // switches to a clone and later statements do not disturb it.
                    dataTable.SelectCommand = command;
                    command = ConnectionSupport.CloneCommand(command);

                    if (paginalModeUsed)
                        dataTable.FetchAll = true;

                    if (readonlyResult)
                        dataTable.RetrieveAutoIncrementSeed = false;

                    dataTable.MissingSchemaAction = MissingSchemaAction.Add;
                    // Extended properties carry the reader and run context to later readers of the
                    // table, for example PaginalModeUsed, which the key-info step in DoWork
                    // checks.
                    dataTable.ExtendedProperties["DataReader"] = reader;
                    dataTable.ExtendedProperties["Database"] = Database;
                    dataTable.ExtendedProperties["PageLength"] = PageLength;
                    dataTable.ExtendedProperties["PageOffset"] = PageOffset;
                    dataTable.ExtendedProperties["StatementType"] = CurrentStatement.StatementType;
                    dataTable.ExtendedProperties["KeepConnection"] = false;
                    dataTable.ExtendedProperties["PaginalModeUsed"] = paginalModeUsed;

                    ProcessTableProperties(schemaTable, dataTable);
                    dataTable.Open(reader);
                    dataTable.Constraints.Clear();

                    if (CancelRequested || !connectionSupport.IsOpen)
                        throw new System.OperationCanceledException();

                    bool processed = OnDataTableOpened(dataTable);

                    if (!reader.IsClosed)
                    {
                        // Rows are prefetched only when OnDataTableOpened left fetching to the
                        // executor, the reader has rows, and fetchLater is set; otherwise the
                        // table is filled completely and the reader is closed.
                        if (processed && ((DbDataReader)reader).HasRows)
                        {
                            if (fetchLater)
                            {
                                #region Create Connection for remanining rows
                                // The first deferred table of the run keeps the connection in
                                // FetchConnection when it cannot be released; hasFetchConnection
                                // then keeps PerformAfterExecute from unlocking it.
                                if (!hasFetchConnection && !CanReleaseConnection)
                                {
                                    dataTable.ExtendedProperties["FetchConnection"] = ((IDbCommand)command).Connection;
                                    hasFetchConnection = true;
                                }
                                #endregion

                                try
                                {
                                    // Reading the item at PrefetchRowCount makes the table fetch
                                    // rows up to that index.
                                    _ = ((IListSource)dataTable).GetList()[this.PrefetchRowCount];
                                }
                                finally
                                {
                                    #region Close connection so far done
                                    // If the whole result arrived during the prefetch, the kept
                                    // connection is no longer needed, so the marker is removed and
                                    // the reader closed.
                                    if (hasFetchConnection && dataTable.IsFetchFinished)
                                    {
                                        hasFetchConnection = false;
                                        dataTable.ExtendedProperties.Remove("FetchConnection");
                                        if (reader != null && !reader.IsClosed)
                                            reader.Close();
                                    }
                                    #endregion
                                }
                            }
                            else
                            {
                                dataTable.Fill();
                                if (reader != null && !reader.IsClosed)
                                    reader.Close();
                            }
                        }
                        else
                        {
                            dataTable.Fill();
                            if (reader != null && !reader.IsClosed)
                                reader.Close();
                        }
                    }
                }
                finally
                {
                    dataTable.FetchFinished -= new EventHandler(dataTable_FetchFinished);
                }
                DataTable dt = (DataTable)dataTable;
                dataTables.Add(dt);
                // -1 means the table does not provide a record count.
                statementInfo.Records = dataTable.QueryRecordCount ? dataTable.RecordCount : -1;
                dataTable = null;
            }

            // Exactly one new table means a single result, so the schema table and column sizes
            // are applied; when several tables were added, this step is skipped.
            if (dataTables.Count - curCount == 1)
            {
                DataTable dt = ((List<DataTable>)dataTables)[curCount];
                dt.ExtendedProperties["Schema"] = schemaTable;
                MiscUtils.SetColumnSizes(dt, schemaTable);
            }
        }

        /// <summary>
        /// A simple query gets the executor Name as prefix, and only a simple non-query asks for
        /// its pane to be activated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportStatementResult(bool simpleQuery)
        {
            string message = statementInfo.ToString();
            if (simpleQuery && !string.IsNullOrEmpty(Name))
                message = Name + ": " + message;
            OutputMessage(OutputMessageType.Message, OutputLevel.Normal, "General", message, activateOutput, simpleQuery && !statementInfo.IsQuery);
        }

        /// <summary>
        /// Close errors are swallowed so the original statement error is the one handled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseReader(IDataReader reader)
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

        /// <summary>
        /// On the UI thread ErrorProcessing runs directly. From the worker thread a cancellation
        /// exception is not processed and returns false; other errors are marshalled synchronously
        /// and count only if no cancel was requested.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HandleError(Exception exception)
        {
            bool canContinue = false;
            if (!Target.InvokeRequired)
                canContinue = ErrorProcessing(exception);
            else if (!(exception is System.OperationCanceledException))
                canContinue = !CancelRequested && (bool)Target.Invoke(errorProcessingHandler, new object[] { exception });
            return canContinue;
        }

        /// <summary>
        /// One table gets the glossary table name; several get that name plus their one-based
        /// position, so [t1, null, t3] becomes Table1 and Table3 while the null stays. Tables are
        /// published through ShowData only when no data consumer takes readers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessResult()
        {
            try
            {
                string tableName = GlossaryRes.Table;
                if (dataTables.Count == 1 && dataTables[0] != null)
                    dataTables[0].TableName = tableName;
                else if (dataTables.Count > 1)
                {
                    for (int i = 0; i < dataTables.Count; i++)
                    {
                        if (dataTables[i] != null)
                            dataTables[i].TableName = tableName + (i + 1);
                    }
                }

                if (dataConsumer == null)
                    OnShowData(dataTables);
            }
            catch (Exception ex)
            {
                if (inMainThread)
                    MainThread_HandleException(ex);
                else
                    Target.BeginInvoke(handleExceptionHandler, new object[] { ex });
                // Failures are reported on the UI thread and then rethrown to end the run.
                throw;
            }
        }

        /// <summary>
        /// Top-level runs that own their connection unlock it unless a deferred fetch still holds
        /// it, and a failed statement unlocks it even then. The info-message handler is removed and
        /// parameters are cleared. The finally block always detaches the connection and records how
        /// far the loop got.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PerformAfterExecute(bool hasFetchConnection, int curstmt)
        {
            // Отменяем соединение текущей сессии
            try
            {
                if (command.Connection != null)
                {
                    RemoveInfoMessageHandler(command.Connection);
                    if (this.connectionSupport != null && this.externalConnection == null && !nested)
                    {
                        if (!hasFetchConnection || statementInfo.HasError)
                        {
                            if (unlockRequired)
                                ((DataConnectionSupport)ConnectionSupport).UnlockIDbConnection(command.Connection, true, true);
                        }
                    }
                }
                command.Parameters.Clear();
            }
            catch (System.Exception ex)
            {
                if (inMainThread)
                    MainThread_HandleException(ex);
                else
                    Target.BeginInvoke(handleExceptionHandler, new object[] { ex });
                throw;
            }
            finally
            {
                command.Connection = null;
                executedCount = curstmt;
                connectionAcquired = false;
            }
        }

        /// <summary>
        /// Only SELECT statements are offered paging in the base class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool StatementCanBePaginal(StatementInfo statement)
        {
            return statementInfo.SqlStatement.StatementType == SqlStatementType.Select;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void PreProcessReader(IDataReader reader)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void ProcessTableProperties(DataTable schemaTable, IDbDataTable table)
        {
        }

        /// <summary>
        /// Without subscribers, fetching stays with the executor. A subscriber that sets
        /// FetchingHandled makes this return false, and HandleIDataReader then fills the table
        /// fully instead of prefetching.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool OnDataTableOpened(IDbDataTable table)
        {
            if (AfterDataTableOpened == null)
                return true;
            DataTableOpenedEventArgs args = new DataTableOpenedEventArgs(table);
            AfterDataTableOpened(this, args);
            return !args.FetchingHandled;
        }

        /// <summary>
        /// The base returns no lexer; CheckDatabaseChange calls GetNextToken on whatever is
        /// returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual Lexer GetLexer(string text)
        {
            return null;
        }

        /// <summary>
        /// Keyword after CREATE, RENAME or DROP that marks a database-level statement.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool IsDatabaseSynonym(string lexem)
        {
            return string.Compare(lexem, "DATABASE", StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Same rebinding rule as the ConnectionSupport setter: keep a command of the same runtime
        /// type and copy connection and timeout, otherwise replace it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCommand(IDataConnectionSupport support)
        {
            IDbCommandExtension newCommand = support.CreateCommand(string.Empty);
            if (command == null || command.GetType() != newCommand.GetType())
            {
                command = newCommand;
                command.ParameterCheck = false;
            }
            else
            {
                ((IDbCommand)command).Connection = ((IDbCommand)newCommand).Connection;
                ((IDbCommand)command).CommandTimeout = ((IDbCommand)newCommand).CommandTimeout;
            }
        }

        /// <summary>
        /// Only CREATE, DROP, unknown and CALL statements are lexed. Example: "DROP DATABASE x"
        /// raises DatabaseListChanged; "USE sales" stores sales as Database and raises
        /// DatabaseChanged, and later connections are switched to it by UpdateDatabase.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void CheckDatabaseChange(StatementInfo statementInfo)
        {
            if (statementInfo.SqlStatement.StatementType == SqlStatementType.Create ||
                statementInfo.SqlStatement.StatementType == SqlStatementType.Drop ||
                statementInfo.SqlStatement.StatementType == SqlStatementType.Unknown ||
                statementInfo.SqlStatement.StatementType == SqlStatementType.Call)
            {
                Lexer lexer = GetLexer(statementInfo.StatementText);
                if (lexer.GetNextToken().Type == TokenType.AlphaNumeric)
                    switch (lexer.Current.ToString().ToUpperInvariant())
                    {
                        case "CREATE":
                        case "RENAME":
                        case "DROP":
                            if (IsDatabaseSynonym(lexer.GetNextToken().ToString()))
                                ExecuteInMainThread(DatabaseListChanged, new object[] { this, EventArgs.Empty });
                            break;
                        case "USE":
                            OnDatabaseChanged(lexer.GetNextToken().ToString());
                            break;
                    }
            }
        }

        /// <summary>
        /// Stores the new database and raises DatabaseChanged on the main thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnDatabaseChanged(string newDb)
        {
            database = newDb;
            ExecuteInMainThread(DatabaseChanged, new object[] { this, new EventArgs() });
        }

        /// <summary>
        /// Runs when a table finishes fetching: detaches the table's command from its connection
        /// unless KeepConnection is set, which HandleIDataReader always sets to false, and
        /// unsubscribes itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void dataTable_FetchFinished(object sender, EventArgs e)
        {
            IDbDataTable dataTable = sender as IDbDataTable;
            if (!(bool)dataTable.ExtendedProperties["KeepConnection"])
                dataTable.SelectCommand.Connection = null;
            dataTable.FetchFinished -= dataTable_FetchFinished;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void FilterPaginalErrors(Exception e)
        {
            // nop here
        }

        /// <summary>
        /// An InvalidOperationException from the page reader makes ExecuteReader drop paging and
        /// run the statement normally; other exceptions are rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool IsExceptionPaginal(Exception e)
        {
            return e is System.InvalidOperationException;
        }

        /// <summary>
        /// Tries the page reader first when paging is on, a page length is set and no consumer is
        /// used, with error processing suppressed and execute time measured. If that gives no
        /// reader, the statement runs as a non-query or a plain reader. IsQuery is set from
        /// FieldCount, and a non-query's negative count leaves Records unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual IDataReader ExecuteReader(IDbCommandExtension statementCommand, ref bool usePaginalMode)
        {
            IDataReader reader = null;

            if (usePaginalMode && pageLength > 0 && dataConsumer == null)
            {
                try
                {
                    statementInfo.StartTiming();
                    BeginSuppressErrorProcessing();
                    reader = statementCommand.ExecutePageReader(CommandBehavior.Default, pageOffset, pageLength);
                }
                catch (Exception ex)
                {
                    if (IsExceptionPaginal(ex))
                    {
                        usePaginalMode = false;
                    }
                    else
                    {
                        FilterPaginalErrors(ex);
                        throw;
                    }
                    Tracer.WriteException(ex);
                }
                finally
                {
                    EndSuppressErrorProcessing();
                    statementInfo.FinishTiming(TimingMode.Execute);
                }
            }

            if (reader == null)
            {
                statementInfo.StartTiming();
                try
                {
                    if (ExecuteNonQuery)
                    {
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
                statementInfo.IsQuery = reader.FieldCount > 0;
                statementInfo.Records = reader.RecordsAffected;
            }

            return reader;
        }

        /// <summary>
        /// Wraps a NullReferenceException thrown while executing with a report of the command and
        /// executor state; other exceptions pass through.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual IDataReader CommandExecuteReader(IDbCommandExtension statementCommand, bool withKeyInfo)
        {
            try
            { return statementCommand.ExecuteReader(withKeyInfo ? CommandBehavior.KeyInfo : CommandBehavior.Default); }
            catch(NullReferenceException ex)
            {
                if (statementCommand == null)
                    throw new ArgumentNullException("statementCommand is null", ex);
                if (statementCommand.Connection == null)
                {
                    StringBuilder stb = new StringBuilder();
                    stb.AppendLine("statementCommand.Connection == null");
                    stb.AppendLine("connectionAcquired = " + connectionAcquired.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    stb.AppendLine("isDisposed = " + isDisposed.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    stb.AppendLine("isFragment = " + isFragmentaryExecute.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    stb.AppendLine("Nested = " + nested.ToString(System.Globalization.CultureInfo.InvariantCulture));

                    if (object.ReferenceEquals(command, statementCommand))
                        stb.AppendLine("command == statementCommand");
                    else
                    {
                        stb.AppendLine("command != statementCommand");
                    }

                    stb.AppendLine("statementCommand.CommandText = " + statementCommand.CommandText);
                    stb.AppendLine("statementCommand.CommandType = " + statementCommand.CommandType);

                    throw new NullReferenceException(stb.ToString(), ex);
                }

                throw;
            }
        }

        /// <summary>
        /// The base class cannot run files; ExecuteFile needs an override that returns an executor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual SqlExecutor CreateExecutor(bool nested)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Copies the parent's settings, error provider and current connection to a nested
        /// executor, and presets its total to the parent's remaining statements. Example: 5
        /// statements with this call at index 1 gives 5 - 1 - 1 = 3. Only the first statement keeps
        /// the general pane activatable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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
            nestedExecutor.ExternalConnection = this.command.Connection;
            nestedExecutor.IgnoreAllErrors = InternalIgnoreAllErrors;
            nestedExecutor.internalIgnoreAllErrors = InternalIgnoreAllErrors;
            nestedExecutor.errorProvider = errorProvider;
            nestedExecutor.NavigateToError = NavigateToError;
            nestedExecutor.ShowErrorMessages = ShowErrorMessages;
            nestedExecutor.TotalStatementCount = totalStatementCount - 1 - statementInfo.SqlStatementIndex;
            if (this.statementInfo.SqlStatementIndex > 0)
                nestedExecutor.activateGeneralPane = false;
            IDocument document = ServiceManager.Documents.FindDocument(moniker);
            // An open, modified document for the file is saved first; a refused save cancels the
            // run.
            if (document != null && document.Modified &&
                !ServiceManager.Documents.SaveDocument(document, SaveOptions.SaveIfDirty, string.Empty))
                throw new System.OperationCanceledException();

            if (!connectionAcquired)
                throw new System.InvalidOperationException("Connection is not Acquired");

            // Reads the file with the system default encoding into a script bound to the parent's
            // connection.
            StreamReader sr = new StreamReader(moniker, System.Text.Encoding.Default);
            if (sr == null)
                return null;

            IDbScript script = ConnectionSupport.CreateScript(string.Empty);
            script.Connection = (IDbConnectionExtension)command.Connection;
            script.Open(sr);
            // Each file statement is run by the nested executor through Start(true), with handlers
            // attached per statement and detached by nestedExecutorDone. A cancellation cancels
            // the parent, other exceptions are traced and the next statement runs, and a closed
            // connection cancels the rest of the script.
            script.StatementExecute += delegate(object sender, DbStatementExecuteEventArgs e)
            {
                if (CancelRequested)
                {
                    e.StatementStatus = SqlStatementStatus.Canceled;
                    return;
                }
                e.StatementStatus = SqlStatementStatus.StatementPrepare;
                nestedExecutor.FragmentRange = new Rectangle(e.LinePosition, e.LineNumber, 0, 0);
                nestedExecutor.StatementExecuting += nestedExecutorStatementExecuting;
                nestedExecutor.Canceled += nestedExecutorCanceled;
                nestedExecutor.ShowData += nestedExecutorShowData;
                nestedExecutor.Done += nestedExecutorDone;
                string sql = e.Text;
                nestedExecutor.Sql = sql;
                try
                {
                    nestedExecutor.Start(true);
                }
                catch (System.OperationCanceledException)
                {
                    Cancel();
                }
                catch (Exception ex)
                {
                    Tracer.WriteException(ex);
                }

                if (((IDbConnection)((IDbScript)sender).Connection).State != ConnectionState.Open)
                    e.StatementStatus = SqlStatementStatus.Canceled;
            };
            // These delegates are assigned before script.Execute, so they exist when the
            // StatementExecute handler subscribes them.
            nestedExecutorStatementExecuting = delegate(object sender, StatementExecutingEventArgs e)
            {
                OnStatementExecuting(sender, e);
            };
            nestedExecutorCanceled = delegate { this.Cancel(); };
            // Only with parent subscribers: the nested tables are moved into the parent's list,
            // named "Table" plus the one-based position when the parent already has tables and
            // left unnamed otherwise.
            if (ShowData != null)
                nestedExecutorShowData = delegate(object sender, ShowDataEventArgs e)
                {
                    while (e.Tables.Count > 0)
                    {
                        DataTable dt = e.Tables[0];
                        e.Tables.RemoveAt(0);
                        string name = "";
                        if (dataTables.Count > 0)
                            name = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Table{0}", dataTables.Count + 1);
                        dt.TableName = name;
                        dataTables.Add(dt);
                    }
                };
            // Unsubscribes and clears the per-statement handlers; the parent adopts the nested
            // executor's connection if it has none.
            nestedExecutorDone = delegate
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
            };

            try
            {
                script.Execute();
            }
            finally
            {
                // Brings an "Ignore all" answer given in the nested executor back to the parent,
                // even when the script throws.
                internalIgnoreAllErrors = nestedExecutor.internalIgnoreAllErrors;
                if (sr != null)
                    sr.Close();
                RemoveInfoMessageHandler(script.Connection);
            }

            // everything is already fetched, so return null
            return null;
        }

        /// <summary>
        /// Output, input-output and return-value parameters are shown after execution.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool NeedShowParameter(DbParameter param)
        {
            return (param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.InputOutput ||
                        param.Direction == ParameterDirection.ReturnValue);
        }

        /// <summary>
        /// Builds the Done payload. An output group end is added only when a group was opened.
        /// "Script succeeded" is used for error-free multi-statement runs, the last statement's
        /// status otherwise. Per-run state is then reset and the consumer is ended.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDone(AsyncOperationEventArgs e)
        {
            DoneEventDetails parameter = new DoneEventDetails();
            parameter.ExecutionTime = exectime;
            if (outputActivityFlag)
            {
                outputActivityFlag = false;
                parameter.GroupTitle = string.Format(SR.SqlDocument_Done, Name);
                parameter.ActivateOutputPane = activateOutput;
                parameter.PutSqlToLog = PutSqlToOutput;
            }
            if (!statementInfo.HasError && StatementCount > 1)
                parameter.StatusMessage = SR.SqlDocument_ScriptSucceeded;
            else
                parameter.StatusMessage = statementInfo.StatusText;
            statementInfo.StatementText = string.Empty;
            statementInfo.SqlStatement = null;
            dataTables = null;
            totalStatementCount = 0;
            e.Parameter = parameter;
            if (dataConsumer != null)
                dataConsumer.EndConsume();
            base.OnDone(e);
        }

        /// <summary>
        /// Ends the output group opened for the run, optionally raising the output window and
        /// logging the end line; the status text is set only at OutputLevel.All.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SqlExecutor_Done(object sender, AsyncOperationEventArgs e)
        {
            if (isDisposed)
                return;

            DoneEventDetails parameter = (DoneEventDetails)e.Parameter;

            if (!string.IsNullOrEmpty(parameter.GroupTitle))
            {
                if (parameter.ActivateOutputPane)
                    ServiceManager.Windows.ShowWindowThreadSafe(ServiceManager.Output.Window, false);
                ServiceManager.Output.EndGroup("General", parameter.GroupTitle, false);
                if (parameter.PutSqlToLog)
                    QueryHelper.OutputTextToSqlLog(OutputMessageType.End, parameter.GroupTitle, false, null);
            }
            if (outputLevel == OutputLevel.All)
                ((AsyncUIOperation)e.AsyncOperation).StatusText = parameter.StatusMessage;
        }

        /// <summary>
        /// When no error was shown and no error-category info message was raised, the first
        /// parameter that NeedShowParameter accepts makes the payload carry the executed parameters
        /// and a new connection for the after-execution dialog.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnCompleted(AsyncOperationEventArgs e)
        {
            if (ParameterCheck)
            {
                ParameterDisplayInfo parameter = null;
                if (this.firstError == null)
                {
                    if (!hasInfoMessage || (infoMessageType != ErrorCategory.Error && infoMessageType != ErrorCategory.Exception))
                        foreach (DbParameter param in executeParameters)
                        {
                            if (NeedShowParameter(param))
                            {
                                parameter = new ParameterDisplayInfo();
                                parameter.ProviderFactory = ConnectionSupport.Factory;
                                parameter.Connection = ConnectionSupport.CreateIDbConnection();
                                parameter.Parameters2 = executeParameters;
                                e.Parameter = parameter;
                                break;
                            }
                        }
                }
            }
            base.OnCompleted(e);
        }

        /// <summary>
        /// Copies DbType, Value and Size from the cached parameter; returns silently when either is
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void SetupParameterSettings(IDataParameter parameter, IDataParameter cacheParameter)
        {
            if (parameter == null || cacheParameter == null)
                return;

            DbParameter dbParam = (DbParameter)parameter;
            DbParameter dbCacheParam = (DbParameter)cacheParameter;

            dbParam.DbType = dbCacheParam.DbType;
            dbParam.Value = dbCacheParam.Value;
            dbParam.Size = dbCacheParam.Size;
        }

        /// <summary>
        /// Shows the parameters form in after-execution mode when OnCompleted attached a
        /// ParameterDisplayInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SqlExecutable_Completed(object sender, AsyncOperationEventArgs e)
        {
            if (isDisposed)
                return;
            
            ParameterDisplayInfo parameter = e.Parameter as ParameterDisplayInfo;
            if (parameter != null)
            {
                IParametersControl control = ServiceManager.GetContainer(ConnectionSupport.Provider).Resolve<IParametersControl>();
                control.Connection = parameter.Connection;
                control.AfterExecute = true;
                ParametersForm form = new ParametersForm(parameter.Parameters2, control);
                form.ShowDialog(ServiceManager.MainWindow);
            }
        }

        /// <summary>
        /// Forwards to ShowData subscribers unless the executor was disposed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SqlExecutor_ShowData(object sender, ShowDataEventArgs e)
        {
            if (isDisposed || ShowData == null)
                return;
            if (ShowData != null)
                ShowData(sender, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSchemaTableAcquired(object sender, SchemaTableAcquiredEventArgs e)
        {
            if (SchemaTableAcquired != null)
                SchemaTableAcquired(sender, e);
        }

        /// <summary>
        /// Nested executors and the main thread raise the event synchronously; from a worker thread
        /// it is posted with BeginInvoke, so handlers may run after fetching has started.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MainThread_OnSchemaTableAcquired(object sender, DataTable e)
        {
            if (inMainThread || nested)
                OnSchemaTableAcquired(this, new SchemaTableAcquiredEventArgs(e));
            else
                Target.BeginInvoke(new EventHandler<SchemaTableAcquiredEventArgs>(OnSchemaTableAcquired),
                    new object[] { this, new SchemaTableAcquiredEventArgs(e) });
        }

        /// <summary>
        /// Applies cached dialog settings by name; parameters without a cached entry are left as
        /// they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetUpParameters(IDataParameterCollection parameters)
        {
            if (parameters == null || cachedOutParams == null)
                return;

            IDataParameter cacheParam;
            foreach (IDataParameter parameter in parameters)
                if (cachedOutParams.TryGetValue(parameter.ParameterName, out cacheParam))
                    SetupParameterSettings(parameter, cacheParam);
        }

        /// <summary>
        /// Replaces the whole cache with the dialog's parameter objects, keyed by name; with
        /// duplicate names the last one wins.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessParameterSettings(IDataParameterCollection parameters)
        {
            if (parameters == null)
                return;

            if (cachedOutParams == null)
                cachedOutParams = new Dictionary<string, IDataParameter>(parameters.Count);
            else
                cachedOutParams.Clear();

            foreach (IDataParameter parameter in parameters)
                cachedOutParams[parameter.ParameterName] = parameter;
        }
        #endregion

        #region Paginal tables

        /// <summary>
        /// Hook for results that produce several tables from one reader; returning true skips the
        /// single-table path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool OpenMultipleCursors(IList<DataTable> dataTables,
            DbParameterCollection parameters, IDataReader reader)
        {
            return false;
        }
        /// <summary>
        /// Hook for CALL statements; its reader is treated like any executed reader.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual IDataReader ProcessExtendedStatement()
        {
            return null;
        }
        #endregion

        #region Message handling
        /// <summary>
        /// Hooks called when a connection is acquired and released, for routing server info
        /// messages.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void AddInfoMessageHandler(IDbConnection connection)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RemoveInfoMessageHandler(IDbConnection connection)
        {
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IError OutputInfoMessage(string infoMessage)
        {
            infoMessage = MiscUtils.RemoveEmptyLines(infoMessage);

            string exceptionTypeDescription = (
                infoMessageType == ErrorCategory.Error ||
                infoMessageType == ErrorCategory.Exception) ? GlossaryRes.Error : GlossaryRes.Warning;
            exceptionTypeDescription = exceptionTypeDescription + ": " + infoMessage;

            IError error = null;
            if (Moniker != "" && Moniker != null)
            {
                int line = statementInfo.SqlStatement.LineNumber + statementInfo.ScriptPosition.Y + 1;
                int column = statementInfo.SqlStatement.LinePosition + 1;
                if (column == 1)
                    column += statementInfo.ScriptPosition.X;
                error = AddError(infoMessageType, infoMessage, Moniker, line, column, errorProvider, connectionSupport);
                ServiceManager.Output.OutputErrorString("General",
                    Moniker + ": " + exceptionTypeDescription, error);
            }
            else
                ServiceManager.Output.OutputString("General", exceptionTypeDescription, false);
            return error;
        }

        /// <summary>
        /// Zero-width error span at a single position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IError AddError(ErrorCategory category, string description, string moniker, int line, int character, IErrorProvider errorProvider, IDataConnectionSupport support)
        {
            return AddError(category, description, moniker, line, character, 0, errorProvider, support);
        }

        /// <summary>
        /// Without an error provider the error goes to the global error list with this executor's
        /// editor factory id; otherwise the provider creates it. The span covers errorWidth
        /// characters on one line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IError AddError(ErrorCategory category, string description, string moniker, int line, int character, int errorWidth, IErrorProvider errorProvider, IDataConnectionSupport support)
        {
            TextSpan span = new TextSpan(character, line, character + errorWidth, line);
            IError errorItem;
            if (errorProvider == null)
            {
                errorItem = new Error(null, category, description, moniker, span);
                errorItem.EditorFactoryId = this.EditorFactoryId;
                ServiceManager.ErrorList.Add(errorItem);
            }
            else
                errorItem = errorProvider.AddError(category, description, moniker, span);
            return errorItem;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void ErrorLineCorrection(ref int errorLine, ref int errorPosition, StatementInfo statementInfo, bool isDbException)
        {
            if (statementInfo == null || (!isDbException && statementInfo.SqlStatement == null))
                return;
            int l = errorLine, c = errorPosition;
            if (statementInfo.SqlStatement != null)
            {
                if (!savingObjectSource)
                    l += statementInfo.SqlStatement.LineNumber;
                if (errorLine == 0)
                    c += statementInfo.SqlStatement.LinePosition;
            }
            if (l == 0)
                c += statementInfo.ScriptPosition.X;
            l += (statementInfo.ScriptPosition.Y + 1);
            c = c >= 0 ? c + 1 : 0;
            errorLine = l;
            errorPosition = c;
        }

        /// <summary>
        /// Overridable; the base version adds one error at the corrected statement position
        /// carrying the whole message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual IList ProcessErrorParsing(StatementInfo statementInfo, string exceptionMessage, Exception exception)
        {
            int errorLine = 0, errorPosition = 0;
            ArrayList errors = new ArrayList();
            ErrorLineCorrection(ref errorLine, ref errorPosition, statementInfo, exception is System.Data.Common.DbException);
            IError error = AddError(infoMessageType, exceptionMessage, Moniker, errorLine, errorPosition, errorProvider, connectionSupport);
            if (error != null)
                errors.Add(error);
            return errors;
        }

        /// <summary>
        /// The first error opens the error list without focus when the run can continue and becomes
        /// the navigation target. When the run stops, the list is activated, top-level editors jump
        /// to the first error, and that error is selected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void ShowErrorList(IError error, bool canContinue)
        {
            if (error != null && !string.IsNullOrEmpty(Moniker) && NavigateToError)
            {
                if (canContinue && firstError == null)
                    ServiceManager.ErrorList.Window.ShowNoActivate();
                if (firstError == null)
                    firstError = error;
                if (!canContinue)
                {
                    if (ActivateErrorList)
                        ServiceManager.ErrorList.Window.Activate();
                    if (errorProvider != null && !nested)
                        errorProvider.NavigateToError(firstError);
                    ServiceManager.ErrorList.SelectError(firstError);
                }
            }
        }

        /// <summary>
        /// Returns the first error even when its category is filtered out. Errors with a positive
        /// line are formatted with line and column; single-statement runs get the moniker prefix.
        /// Writing any error clears activateOutput so later messages do not raise the output
        /// window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IError OutputErrorMessages(IList errors)
        {
            IError firstError = null;
            foreach (Error error in errors)
            {
                if (this.outputLevel == OutputLevel.Nothing)
                    break;
                if (firstError == null)
                    firstError = error;

                if (!SkipCategory(error.Category))
                {
                    string output;
                    if (error.Category != ErrorCategory.Message)
                    {
                        if (error.Line > 0)
                            output = string.Format(SR.ErrorWithPosition, error.Line, error.Column, error.Description);
                        else
                            output = string.Format(DbErrorsRes.ErrorGeneral, error.Description);
                    }
                    else
                        output = error.Description;
                    if (StatementCount <= 1)
                        output = Moniker + ": " + output;
                    ServiceManager.Output.OutputErrorString("General", output, error);
                    this.activateOutput = false;
                }
            }
            return firstError;
        }

        /// <summary>
        /// Nothing skips everything, Minimal skips warnings and messages, Label skips messages, and
        /// other levels skip nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SkipCategory(ErrorCategory category)
        {
            if (this.outputLevel == OutputLevel.Nothing)
                return true;
            if (this.outputLevel == OutputLevel.Minimal)
                return category == ErrorCategory.Warning || category == ErrorCategory.Message;
            else if (this.outputLevel == OutputLevel.Label)
                return category == ErrorCategory.Message;
            else
                return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool MainThread_HandleException(Exception ex)
        {
            ServiceManager.HandleException(this, ex);
            return false;
        }

        /// <summary>
        /// Decides whether the run continues after an error and writes it to the output pane and
        /// error list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ErrorProcessing(Exception exception)
        {
            if (isDisposed)
                return false;
            if (exception is System.NullReferenceException && !CancelRequested)
            {
                MainThread_HandleException(exception);
                return false;
            }

            // An InvalidOperationException with the connection closed and a document as error
            // provider ends the run quietly by canceling.
            if (exception is System.InvalidOperationException && !connectionSupport.IsOpen && this.errorProvider is IDocument)
            {
                lock (this) { base.DoCancel(); }
                return false;
            }

            bool fatal = ConnectionSupport.IsFatalError(exception);

            IError firstError = null;
            string exceptionMessage = null;
            // A requested cancel is reported as a warning, and outside GUI mode not at all;
            // without a cancel, OperationCanceledException is ignored and other errors are
            // reported as errors.
            if (this.CancelRequested)
            {
                if (ServiceManager.UIShell.GUIMode != GUIMode.GUI)
                    return false;
                exceptionMessage = SR.SqlDocument_ExecutionStopped;
                infoMessageType = ErrorCategory.Warning;
            }
            else
            {
                if (exception is System.OperationCanceledException)
                    return false;
                exceptionMessage = MiscUtils.RemoveEmptyLines(exception.Message);
                infoMessageType = ErrorCategory.Error;
            }

            if (!this.CancelRequested && !string.IsNullOrEmpty(Moniker))
            {
                IList errors = ProcessErrorParsing(statementInfo, exceptionMessage, exception);

                firstError = OutputErrorMessages(errors);
            }
            else
            {
                OutputMessage(OutputMessageType.Message, OutputLevel.Minimal, "General", exceptionMessage, activateOutput, true);

                if (!this.CancelRequested && !inMainThread && ShowErrorMessages)
                    ServiceManager.Messages.ShowError(null, exception);
            }

            bool canContinue = !fatal && !CancelRequested;

            if (canContinue)
            {
                int restStatementsCount;
                // Remaining statements after this one. Example, top-level with 5 statements
                // failing at index 1: 5 - 1 = 4, then 4 - 1 = 3. When the total differs from the
                // own count, as in a nested run, it is total - 1 - index - 1.
                restStatementsCount = (totalStatementCount != this.StatementCount ? totalStatementCount - 1 - statementInfo.SqlStatementIndex : this.StatementCount - statementInfo.SqlStatementIndex) - 1;

                // Stop-on-error, source saving or the last statement of a top-level run stop
                // without a prompt. Otherwise the prompt offers Stop (0), Continue (1) and Ignore
                // all (2), and Continue is assumed when messages are hidden.
                if (!theStopOnError.Value && !executingForSourceSaving)
                {
                    if (restStatementsCount > 0 || nested)
                    {
                        if (!InternalIgnoreAllErrors)
                        {
                            int result = ShowErrorMessages ? ServiceManager.Messages.ShowCustomMessage(null,
                                string.Format(SR.SqlExecutor_CanContinue, Moniker, exception.Message),
                                System.Windows.Forms.Application.SafeTopLevelCaptionFormat,
                                new string[] { SR.Stop, SR.Continue, GlossaryRes.IgnoreAllErrors },
                                0, 1, System.Windows.Forms.MessageBoxIcon.Warning) : 1;
                            internalIgnoreAllErrors = result == 2; // Ignore all
                            ignoreAllErrors = internalIgnoreAllErrors;
                            canContinue = result > 0;
                            if (!canContinue)
                                Cancel();
                        }
                    }
                    else
                        canContinue = false;
                }
                else
                    canContinue = false;
            }

            // Runs even when nothing was added to the error list; ShowErrorList ignores a null
            // error.
            ShowErrorList(firstError, canContinue);

            return canContinue;
        }

        /// <summary>
        /// Hook for SetValue; the base accepts any value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CheckValue(DbParameter param, object value)
        {
            return true;
        }

        /// <summary>
        /// Hook letting statements run without locking a connection; the base always needs one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool NeedConnection(ISqlStatement statement)
        {
            return true;
        }

        /// <summary>
        /// From a worker thread the tables are posted to the UI thread; nested and main-thread
        /// calls raise ShowData synchronously.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnShowData(IList<DataTable> dataTables)
        {
            if (inMainThread || nested)
                SqlExecutor_ShowData(this, new ShowDataEventArgs(dataTables));
            else
                Target.BeginInvoke(new EventHandler<ShowDataEventArgs>(SqlExecutor_ShowData),
                    new object[] { this, new ShowDataEventArgs(dataTables) });
        }

        /// <summary>
        /// Sync subscribers run first on the calling thread. Other subscribers run on the main
        /// thread; off that thread the worker polls the async call every 1000 ms until it ends or
        /// cancel is requested.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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
                IAsyncResult result = FireAsync(StatementExecuting, new object[] { sender, e });
                if (result != null)
                    while (!CancelRequested && result.AsyncWaitHandle.WaitOne(1000, false) == false) { }
            }
        }

        /// <summary>
        /// With no subscriber paging is used; a subscriber's answer is taken on the UI thread when
        /// needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPaginalNavigationAsk(ref PagingMode mode)
        {
            if (MultiTablesModeAsk != null)
            {
                MultiTablesModeEventArgs e = new MultiTablesModeEventArgs();
                if (((ISynchronizeInvoke)ServiceManager.SyncInvoke).InvokeRequired)
                    ((ISynchronizeInvoke)ServiceManager.SyncInvoke).Invoke(MultiTablesModeAsk, new object[] { this, e });
                else
                    MultiTablesModeAsk(this, e);
                mode = e.UsePaginalMode ? PagingMode.UsePages : PagingMode.DontUsePages;
            }
            else
                mode = PagingMode.UsePages;
        }

        /// <summary>
        /// Messages above the current output level are dropped. Activating any other pane stops the
        /// General pane from being activated for the rest of the run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OutputMessage(OutputMessageType messageType, OutputLevel messageLevel, string pane, string message, bool activateOutput, bool activatePane)
        {
            if (outputLevel < messageLevel)
                return;
            if (activateOutput)
                ServiceManager.Windows.ShowWindowThreadSafe(ServiceManager.Output.Window, false);
            if (pane == "General")
            {
                if (!this.activateGeneralPane)
                    activatePane = false;
            }
            else if (activatePane)
                this.activateGeneralPane = false;
            if (messageType == OutputMessageType.Start)
                ServiceManager.Output.StartGroup(pane, message, activatePane);
            else if (messageType == OutputMessageType.End)
                ServiceManager.Output.EndGroup(pane, message, activatePane);
            else
                ServiceManager.Output.OutputString(pane, message, activatePane);
        }

        /// <summary>
        /// CREATE, ALTER and DROP run without parameters; other statements reparse their own text,
        /// and the run's values are then copied in by name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void TuneParameters(IDataParameterCollection parameters)
        {
            if (statementInfo.SqlStatement.StatementType == SqlStatementType.Alter ||
                statementInfo.SqlStatement.StatementType == SqlStatementType.Create ||
                statementInfo.SqlStatement.StatementType == SqlStatementType.Drop)
                this.command.Parameters.Clear();
            else
                this.command.CreateParameters();
            CopyParameterValues(this.command.Parameters, (IList)parameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static string GetLineByNumber(string statement, int line)
        {
            int lastPos = -1;
            for (int i = 1; i < line; i++)
            {
                lastPos = statement.IndexOf('\n', lastPos + 1);
            }
            if (lastPos < statement.Length - 1)
                lastPos++;
            int nextPos = lastPos < statement.Length ? statement.IndexOf('\n', lastPos) : statement.Length - 1;
            if (nextPos < 0)
                nextPos = statement.Length - 1;
            return statement.Substring(lastPos, nextPos - lastPos + 1);
        }

        /// <summary>
        /// Replaces entries in myPars with clones of editor parameters of the same name; names
        /// missing from myPars are skipped, and an empty myPars is left untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CopyParameterValues(IDataParameterCollection myPars, IList editorPars)
        {
            if (myPars.Count == 0)
                return;
            if (editorPars != null)
            {
                for (int i = 0; i < editorPars.Count; i++)
                {
                    int index = myPars.IndexOf(((IDbDataParameter)editorPars[i]).ParameterName);
                    if (index > -1)
                        myPars[index] = ((ICloneable)editorPars[i]).Clone();
                }
            }
        }

        /// <summary>
        /// Returns the external connection when one is set; otherwise opens the support for this
        /// operation, locks a connection and switches it to Database. Any connection returned gets
        /// the info-message handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IDbConnection AcquireConnection()
        {
            IDbConnection connection = null;
            if (externalConnection != null)
                connection = externalConnection;
            else if (connectionSupport != null)
            {
                connectionSupport.OpenFromAsyncOperation(this);
                connection = connectionSupport.LockIDbConnection(null);
                UpdateDatabase(connection);
            }
            if (connection != null)
                AddInfoMessageHandler(connection);
            return connection;
        }

        /// <summary>
        /// Applies the executor's database to the given connection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateDatabase(IDbConnection connection)
        {
            connectionSupport.ChangeDatabase(connection, database);
        }
        #endregion

        #region DoCollectData
        public event EventHandler BeforeShowData;
        #endregion

        #region dataTableOpened, statementExecuting
        public event EventHandler<ShowDataEventArgs> ShowData;

        public event EventHandler<StatementExecutingEventArgs> StatementExecuting;

        public event EventHandler<StatementExecutingEventArgs> StatementExecutingSync;

        public event EventHandler<DataTableOpenedEventArgs> AfterDataTableOpened;

        public event EventHandler<MultiTablesModeEventArgs> MultiTablesModeAsk;
        #endregion

        #region ISupportProperty
        /// <summary>
        /// Names accepted by GetProperty; names are compared exactly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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
                propertyName == "PropertyEnforceKeyInfo";
        }

        /// <summary>
        /// PropertyStopOnError returns the nullable value, which is null until a run or SetProperty
        /// sets it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object GetProperty(string propertyName)
        {
            if (propertyName == "PutSqlToOutput")
                return this.PutSqlToOutput;
            if (propertyName == "ExternalConnection")
                return ExternalConnection;
            if (propertyName == "IgnoreAllErrors")
                return IgnoreAllErrors;
            if (propertyName == "PropertyStopOnError")
                return theStopOnError;
            if (propertyName == "ShowErrorMessages")
                return ShowErrorMessages;
            if (propertyName == "OutputLevel")
                return OutputLevel;
            if (propertyName == "ExecuteNonQuery")
                return ExecuteNonQuery;
            if (propertyName == "ReturnActualError")
                return returnActualError;
            if (propertyName == "ReadonlyResult")
                return readonlyResult;
            if (propertyName == "ActivateErrorList")
                return this.ActivateErrorList;
            if (propertyName == "PropertyEnforceKeyInfo")
                return enforceKeyInfo;
            throw new System.ArgumentException(string.Format("Unknown property name \"{0}\".", propertyName));
        }

        /// <summary>
        /// Values are cast directly to the member type, so a wrong type throws
        /// InvalidCastException; unknown names throw ArgumentException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void SetProperty(string propertyName, object value)
        {
            if (propertyName == "PutSqlToOutput")
            {
                this.PutSqlToOutput = (bool)value;
                return;
            }
            if (propertyName == "ExternalConnection")
            {
                ExternalConnection = (IDbConnection)value;
                return;
            }
            if (propertyName == "IgnoreAllErrors")
            {
                this.IgnoreAllErrors = (bool)value;
                return;
            }
            if (propertyName == "PropertyStopOnError")
            {
                theStopOnError = (bool)value;
                return;
            }
            if (propertyName == "ShowErrorMessages")
            {
                this.ShowErrorMessages = (bool)value;
                return;
            }
            if (propertyName == "OutputLevel")
            {
                OutputLevel = (OutputLevel)value;
                return;
            }
            if (propertyName == "ForciblyShowParameters")
            {
                ForciblyShowParameters = (bool)value;
                return;
            }
            if (propertyName == "PropertyProgressText")
            {
                ProgressText = (string)value;
                return;
            }
            if (propertyName == "ExecuteNonQuery")
            {
                this.ExecuteNonQuery = (bool)value;
                return;
            }
            if (propertyName == "ReturnActualError")
            {
                this.returnActualError = (bool)value;
                return;
            }
            if (propertyName == "ReadonlyResult")
            {
                this.readonlyResult = (bool)value;
                return;
            }
            if (propertyName == "ActivateErrorList")
            {
                this.ActivateErrorList = (bool)value;
                return;
            }
            if (propertyName == "PropertyEnforceKeyInfo")
            {
                this.enforceKeyInfo = (bool)value;
                return;
            }
            throw new System.ArgumentException(string.Format("Unknown property name \"{0}\".", propertyName));
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsErrorBelongsToFragment(IError error)
        {
            int line = error.Line - 1;
            int col = error.Column - 1;
            Point ptStart = new Point(this.fragmentRange.Left, this.fragmentRange.Top);
            Point ptEnd = new Point(
                fragmentRange.Left < fragmentRange.Right ? fragmentRange.Right : fragmentRange.Left + fragmentRange.Width,
                fragmentRange.Bottom);
            if ((errorProvider != null && errorProvider == (IErrorProvider)error.ErrorProvider ||
                error.Moniker == this.moniker))
            {
                if (line > ptStart.Y || (line == ptStart.Y && col >= ptStart.X))
                {
                    if (line < ptEnd.Y || (line == ptEnd.Y && col <= ptEnd.X))
                        return true;
                }
            }
            return false;
        }
    }
}
