/*
 * Runs a database stored procedure or function for a document as an asynchronous operation.
 * Prepare must run first on the UI thread: it takes the procedure's connection support, rebuilds
 * the command's parameters from the server and, if any input parameter exists, asks the user for
 * values. DoWork then runs the command on a locked connection, loads each result set into a data
 * table and hands the tables to the document's Data view. It also builds a timed success message.
 * Completion and failure are passed back to the UI through stored delegates, where output
 * parameters or the message are shown. The command is created once and reused, so input values
 * from one run seed the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Common.AsyncOperation;
using Devart.Shell.Common;

using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Utils;

using DevExpress.XtraEditors;

namespace Devart.SytaTor
{
    public class ProcedureExecutor : AsyncUIOperation, IProcedureExecutor, IAsyncOperation, IDisposable
    {
        /// <summary>
        /// Success or failure text from the last run; HandleCompleted shows it only while
        /// _showResultMessage is still true.
        /// </summary>
        private string _resultMessage;
        /// <summary>
        /// Bound once in the constructor so FireAsync can pass completion, failure and table
        /// display back to the UI thread.
        /// </summary>
        private readonly Action<AsyncOperationEventArgs> _completedHandler;
        private readonly Action<AsyncExceptionEventArgs> _failedHandler;
        private readonly ShowResultDataDelegate _showResultDataHandler;
        private readonly IIocContainer _container;
        private IDocument _document;
        private IDbCommandExtension _command;
        private IDbProcedure _procedure;
        private IDataConnectionSupport _connectionSupport;
        private EventHandler<ShowDataEventArgs> _showData;
        /// <summary>
        /// Cleared when result tables or output parameters are shown, or when a cancelled run ends
        /// in a database error, so no message box is shown on top of them; Prepare sets it back to
        /// true.
        /// </summary>
        private bool _showResultMessage = true;
        /// <summary>
        /// ConnectionSupport is not set here, so Command must not be read before Prepare assigns
        /// it.
        /// </summary>
        public ProcedureExecutor(IIocContainer container, IDocument document)
        {
            this._document = document;
            this._container = container;
            this._completedHandler = this.HandleCompleted;
            this._failedHandler = this.HandleFailed;
            this._showResultDataHandler = this.ShowResultData;
        }
        public IDbProcedure Procedure
        {
            get { return this._procedure; }
            set { this._procedure = value; }
        }
        public IDocument Document
        {
            get { return this._document; }
            set { this._document = value; }
        }
        /// <summary>The parameters left on the command by the last run, or null before the first.</summary>
        public IList Parameters
        {
            get { return this._command != null ? this._command.Parameters : null; }
        }
        protected IDataConnectionSupport ConnectionSupport
        {
            get { return this._connectionSupport; }
            set { this._connectionSupport = value; }
        }
        protected IDbCommandExtension Command
        {
            // Built on first read through ConnectionSupport, so that first read must follow
            // Prepare; later runs reuse the same command and its parameters.
            get { return this._command ?? (this._command = this.CreateCommand()); }
        }
        private bool ShowOutParams
        {
            get
            {
                IPropertyProvider of = this._document as IPropertyProvider;
                // True when the document offers no property provider or does not support the
                // setting; otherwise the stored boolean is read.
                return of == null || !of.IsPropertySupported("ShowOutParams") || (bool)of.GetProperty("ShowOutParams");
            }
            set
            {
                // When the document cannot hold the setting the write is dropped, and the getter
                // keeps returning true.
                IPropertyProvider of = this._document as IPropertyProvider;
                if (of != null && of.IsPropertySupported("ShowOutParams"))
                {
                    of.SetProperty("ShowOutParams", value);
                }
            }
        }
        public event EventHandler<ShowDataEventArgs> ShowData
        {
            add
            {
                // Lock-free add: combine with the current list, then swap it in with
                // CompareExchange, retrying if another thread changed the field meanwhile, so no
                // subscription is lost.
                EventHandler<ShowDataEventArgs> eventHandler = this._showData;
                EventHandler<ShowDataEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<ShowDataEventArgs> value2 = (EventHandler<ShowDataEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<ShowDataEventArgs>>(ref this._showData, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<ShowDataEventArgs> eventHandler = this._showData;
                EventHandler<ShowDataEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<ShowDataEventArgs> value2 = (EventHandler<ShowDataEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler<ShowDataEventArgs>>(ref this._showData, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }
        /// <summary>
        /// Returns false when a subclass vetoes the run or the user cancels the dialog; true means
        /// the command has its text and parameter values and DoWork may run.
        /// </summary>
        public bool Prepare()
        {
            if (!this.CanExecuteProcedure())
            {
                return false;
            }
            // The procedure object must also implement IConnectionProvider, or this cast throws.
            this.ConnectionSupport = ((IConnectionProvider)this.Procedure).ConnectionSupport;
            this._showResultMessage = true;
            this._resultMessage = string.Empty;
            this.ConnectionSupport.Open();
            // The connection is locked only long enough to discover parameters against the
            // procedure's database; DoWork locks one again for execution.
            IDbConnectionExtension connection = this.ConnectionSupport.LockConnection(
                this._container.Resolve<LockConnectionContext>(this._container).SetDatabase(
                    DbObjectUtils.GetDatabaseName(this.Procedure), null));
            try
            {
                this.PrepareCommand(connection);
                // At most one dialog appears, at the first Input or InputOutput parameter, and it
                // edits the whole collection; a procedure with only output or return parameters
                // gets no dialog.
                foreach (IDataParameter param in this.Command.Parameters)
                {
                    if (param.Direction == ParameterDirection.Input || param.Direction == ParameterDirection.InputOutput)
                    {
                        ParametersControl control = (ParametersControl)this._container.Resolve<IParametersControl>(this.ConnectionSupport);
                        control.StoredProcedure = true;
                        if (!this.ShowParametersDialog(this.Procedure.FullName, this.Command.Parameters, control))
                        {
                            return false;
                        }
                        // Entered values go back onto the procedure's own parameters, where
                        // PrepareCommand finds them first on the next run.
                        ProcedureExecutor.CopyInputValues(this.Command.Parameters, this.Procedure.Parameters);
                        break;
                    }
                }
            }
            finally
            {
                // Also runs on the cancel return, so the lock is always released and the command
                // never keeps a reference to an unlocked connection.
                this.ConnectionSupport.UnlockConnection(connection);
                this.Command.Connection = null;
            }
            return true;
        }
        protected virtual bool CanExecuteProcedure()
        {
            return true;
        }
        protected override void DoWork()
        {
            // Cancellation is checked between each slow step. The thrown
            // OperationCanceledException passes through the finally block, which releases the
            // connection.
            if (base.CancelRequested)
            {
                throw new OperationCanceledException();
            }
            long startTime = MiscUtils.StartTiming();
            double num;
            IDataReader dataReader = null;
            try
            {
                this.Command.Connection = this.LockConnection();
                // A null lock result is treated as cancellation.
                if (this.Command.Connection == null)
                {
                    throw new OperationCanceledException();
                }
                if (base.CancelRequested)
                {
                    throw new OperationCanceledException();
                }
                base.StatusText = DbStringsRes.ProcedureExecuting;
                dataReader = this.Command.ExecuteReader();
                // Only the time until ExecuteReader returns is measured, rounded to milliseconds;
                // reading the result sets is not included.
                num = Math.Round(MiscUtils.FinishTiming(startTime), 3);
                if (base.CancelRequested)
                {
                    throw new OperationCanceledException();
                }
                // When there are no columns, for example when only output parameters come back, no
                // table view is opened and the success message remains to be shown.
                if (!dataReader.IsClosed && dataReader.FieldCount > 0)
                {
                    base.StatusText = string.Empty;
                    List<DataTable> tables = new List<DataTable>();
                    this.ReadTables(tables, dataReader);
                    if (base.CancelRequested)
                    {
                        throw new OperationCanceledException();
                    }
                    this.ShowTables(tables);
                }
                if (base.CancelRequested)
                {
                    throw new OperationCanceledException();
                }
            }
            catch (Exception ex)
            {
                // A database error caused by cancelling the running command is swallowed, and the
                // message is suppressed, so cancelling ends quietly without the success text
                // below.
                if (base.CancelRequested && ex is DbException)
                {
                    this._showResultMessage = false;
                    return;
                }
                InvalidCastException ex2 = ex as InvalidCastException;
                // A bad parameter value (InvalidCastException) or a MessageException is rethrown
                // as a MessageException that starts with the execute-failed header. The same text
                // is written to the General output pane, and every other exception propagates
                // unchanged.
                if (ex2 != null || ex is MessageException)
                {
                    this._resultMessage = string.Format(CultureInfo.CurrentCulture, SR.SqlExecutor_SPExecuteFailed, this.Procedure.Name);
                    string text = (ex2 != null) ? SR.InvalidParameterValue : ex.Message;
                    ServiceManager.Output.OutputString("General", this._resultMessage + " " + text, false);
                    throw new MessageException(this._resultMessage + Environment.NewLine + Environment.NewLine + text, ex);
                }
                throw;
            }
            finally
            {
                if (dataReader != null)
                {
                    // The reader is closed before the connection is unlocked because it still uses
                    // that connection.
                    dataReader.Close();
                }
                IDbConnectionExtension dbConnectionExtension = this.Command.Connection as IDbConnectionExtension;
                if (dbConnectionExtension != null)
                {
                    // Teardown order: subclass hook, then info-message unhook, then unlock, then
                    // detach from the command.
                    this.BeforeConnectionUnlocked();
                    this.RemoveInfoMessageHandler(dbConnectionExtension);
                    this.ConnectionSupport.UnlockConnection(dbConnectionExtension);
                    this.Command.Connection = null;
                }
            }
            string format = this.Procedure.IsFunction ? SR.SqlExecutor_SFExecuteSucceeded : SR.SqlExecutor_SPExecuteSucceeded;
            // A duration under one millisecond rounds to zero and is reported as unknown time; for
            // example, 0.0004 s gives the unknown text and 1.23456 s gives 1.235.
            this._resultMessage = (num < 0.001)
                ? string.Format(CultureInfo.CurrentCulture, format, this.Procedure.FullName, SR.StatementInfo_UnknownTime)
                : string.Format(CultureInfo.CurrentCulture, format, this.Procedure.FullName, num);
            ServiceManager.Output.OutputString("General", this._resultMessage, false);
        }
        protected virtual void BeforeConnectionUnlocked()
        {
        }
        protected override void DoCancel()
        {
            base.DoCancel();
            // Marks the operation cancelled and then asks the connection support to cancel the
            // running command; the resulting database error is absorbed in DoWork.
            this.Command.Cancel(this.ConnectionSupport);
        }
        private IDbCommandExtension CreateCommand()
        {
            // Parameter checking is off and the type is StoredProcedure; the command text stays
            // empty until PrepareCommand fills it.
            IDbCommandExtension dbCommandExtension = this.ConnectionSupport.CreateCommand(string.Empty);
            dbCommandExtension.ParameterCheck = false;
            dbCommandExtension.CommandType = CommandType.StoredProcedure;
            return dbCommandExtension;
        }
        /// <summary>
        /// Loops until the reader closes. Result sets without columns are skipped with NextResult,
        /// and each other result set is loaded into a new table by Open, which must advance or
        /// close the reader for the loop to end.
        /// </summary>
        private void ReadTables(IList<DataTable> tables, IDataReader reader)
        {
            while (!reader.IsClosed)
            {
                if (reader.FieldCount < 1)
                {
                    reader.NextResult();
                }
                else
                {
                    IDbDataTable dbDataTable = this._container.Resolve<IDbDataTable>(this.ConnectionSupport);
                    dbDataTable.GetInfo().Schema = reader.GetSchemaTable();
                    // The table keeps the command as its source, but refresh is disabled because
                    // the data came from one execution.
                    dbDataTable.SelectCommand = this.Command;
                    dbDataTable.GetInfo().CanRefreshData = false;
                    // Tables are numbered in reading order: the glossary word for table followed
                    // by 1, then 2, and so on.
                    dbDataTable.TableName = GlossaryRes.Table + (tables.Count + 1).ToString(CultureInfo.CurrentCulture);
                    try
                    {
                        dbDataTable.Open(reader);
                        dbDataTable.FillForDisplay();
                    }
                    catch (Exception ex)
                    {
                        // A load failure during cancellation is reported as cancellation, not as
                        // an error.
                        if (base.CancelRequested)
                        {
                            throw new OperationCanceledException();
                        }
                        if (ServiceManager.GetService<IErrorReportService>().IsMessageException(this, ex))
                        {
                            throw;
                        }
                        // Any other failure is wrapped with diagnostics: the connection string
                        // without password keys, connection state, schema presence, HasRows and
                        // server version. The reader must implement IDbDataReader for this cast.
                        throw new Exception(new StringBuilder()
                            .AppendLine("connection : " + ProcedureExecutor.HidePassword(this.ConnectionSupport.ConnectionString))
                            .AppendLine(string.Format("state {0}", this.Command.Connection.State))
                            .AppendLine(string.Format("Schema is null: {0}", reader.GetSchemaTable() == null))
                            .AppendLine(string.Format("has rows: {0}", ((IDbDataReader)reader).HasRows))
                            .AppendLine("server: " + this.ConnectionSupport.ServerVersion)
                            .ToString(), ex);
                    }
                    tables.Add((DataTable)dbDataTable);
                }
            }
            // With several result sets every table is made read-only and key information is not
            // fetched later; a single table keeps its defaults.
            if (tables.Count > 1)
            {
                foreach (DataTable table in tables)
                {
                    table.GetInfo().ReadOnly = true;
                    table.GetInfo().GetKeyInfoLater = false;
                }
            }
        }
        /// <summary>
        /// Both the Password and Pwd keys are removed, and DbConnectionStringBuilder matches keys
        /// regardless of case. A string the builder cannot parse yields empty text, so the
        /// diagnostics never include the raw string.
        /// </summary>
        private static string HidePassword(string connectionString)
        {
            try
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = connectionString;
                builder.Remove("Password");
                builder.Remove("Pwd");
                return builder.ConnectionString;
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
        }
        protected virtual bool IgnoreReturnValue
        {
            get { return false; }
        }
        protected virtual bool NeedShowParameter(IDataParameter param)
        {
            // Output and InputOutput parameters always count; a return value counts unless a
            // subclass ignores it. This decides both the post-run dialog and whether the checkbox
            // is enabled before the run.
            return param.Direction == ParameterDirection.Output
                || param.Direction == ParameterDirection.InputOutput
                || (param.Direction == ParameterDirection.ReturnValue && !this.IgnoreReturnValue);
        }
        protected override void OnCompleted(AsyncOperationEventArgs e)
        {
            // Handled directly on the main thread, otherwise marshalled; base.OnCompleted is
            // called in both cases.
            if (this.inMainThread)
            {
                this.HandleCompleted(e);
            }
            else
            {
                base.FireAsync(this._completedHandler, new object[]
                {
                    e
                });
            }
            base.OnCompleted(e);
        }
        private void HandleCompleted(AsyncOperationEventArgs e)
        {
            // Cancelled runs skip output parameters. Showing them clears _showResultMessage, so
            // the message box below then stays hidden.
            bool bringWindowForward = !e.AsyncOperation.CancelRequested && this.ShowOutputParameters();
            if (this._showResultMessage && !string.IsNullOrEmpty(this._resultMessage))
            {
                ServiceManager.Messages.ShowInformation(ServiceManager.MainWindow, this._resultMessage, new object[]
                {
                    this.Procedure.FullName
                });
                bringWindowForward = true;
            }
            // The document window comes forward after either the output dialog or the message box.
            if (bringWindowForward)
            {
                IWindow window = this._document.Window;
                if (window != null)
                {
                    window.Show();
                }
            }
        }
        protected override void OnFailed(AsyncExceptionEventArgs e)
        {
            // Off the current thread the failure is marshalled; either way it ends in
            // ServiceManager.HandleException.
            if (this.inCurrentThread)
            {
                this.HandleFailed(e);
                return;
            }
            base.FireAsync(this._failedHandler, new object[]
            {
                e
            });
        }
        private void HandleFailed(AsyncExceptionEventArgs e)
        {
            ServiceManager.HandleException(this, e.Exception);
        }
        private void PrepareCommand(IDbConnection connection)
        {
            // The command needs its text and connection before RecreateParameters can query the
            // server.
            this.Command.CommandText = this.Procedure.GetCommandText(CommandType.StoredProcedure);
            this.Command.Connection = connection;
            // Input values are taken from the old command parameters and from the procedure before
            // the collection is rebuilt. Each new Input parameter gets the procedure's value first
            // and the command's value second: for @id with procedure value 5 and command value 7,
            // the result is 5.
            IDictionary<string, object> commandValues = ProcedureExecutor.GetInputValues(this.Command.Parameters);
            IDictionary<string, object> procedureValues = ProcedureExecutor.GetInputValues(this.Procedure.Parameters);
            ProcedureExecutor.RecreateParameters(this.Command);
            if (commandValues.Count > 0 || procedureValues.Count > 0)
            {
                this.Command.Parameters.Cast<IDataParameter>()
                    .Where(delegate(IDataParameter p) { return p.Direction == ParameterDirection.Input; })
                    .ForEach(delegate(IDataParameter p)
                    {
                        object obj;
                        if (procedureValues.TryGetValue(p.ParameterName, out obj) || commandValues.TryGetValue(p.ParameterName, out obj))
                        {
                            p.Value = obj;
                        }
                    });
            }
        }
        private void ShowTables(IList<DataTable> tables)
        {
            // Tables are shown on the main thread directly; from the worker they are marshalled
            // through the stored delegate.
            if (this.inMainThread)
            {
                this.ShowTablesCore(tables);
                return;
            }
            base.FireAsync(this._showResultDataHandler, new object[]
            {
                tables
            });
        }
        private void ShowTablesCore(IList<DataTable> tables)
        {
            this.ShowResultData(tables);
        }
        private void ShowResultData(IList<DataTable> tables)
        {
            // The grid takes the place of the message box for this run.
            this._showResultMessage = false;
            // The document must have a view named "Data" whose control implements IDataView.
            IDocumentView documentView = this._document.Views["Data"];
            this._document.Window.ActiveView = documentView;
            ((IDataView)documentView.Control).ViewData(tables);
            this.OnShowData(tables);
        }
        private void OnShowData(IList<DataTable> tables)
        {
            EventHandler<ShowDataEventArgs> eventHandler = this._showData;
            if (eventHandler != null)
            {
                eventHandler(this, new ShowDataEventArgs(tables));
            }
        }
        /// <summary>
        /// True only when the dialog was shown, so HandleCompleted brings the window forward; the
        /// dialog opens at most once, at the first parameter that qualifies.
        /// </summary>
        private bool ShowOutputParameters()
        {
            if (!this.ShowOutParams)
            {
                return false;
            }
            foreach (IDataParameter param in this.Command.Parameters)
            {
                if (this.NeedShowParameter(param))
                {
                    this._showResultMessage = false;
                    IParametersControl control = this._container.Resolve<IParametersControl>(this.ConnectionSupport);
                    control.AfterExecute = true;
                    this.ShowParametersDialog(this.Procedure.FullName, this.Command.Parameters, control);
                    return true;
                }
            }
            return false;
        }
        private bool ShowParametersDialog(string procedureName, IDataParameterCollection parameters, IParametersControl control)
        {
            bool confirmed;
            using (ParametersForm parametersForm = new ParametersForm(parameters, control))
            {
                // Before execution the checkbox is enabled only if some parameter would be shown
                // afterwards; after execution it stays disabled. The user's choice is written back
                // to the document setting.
                parametersForm.ShowOutParamsVisible = true;
                parametersForm.ShowOutParamsEnabled = false;
                if (!control.AfterExecute)
                {
                    foreach (IDataParameter param in parameters)
                    {
                        if (this.NeedShowParameter(param))
                        {
                            parametersForm.ShowOutParamsEnabled = true;
                        }
                    }
                }
                parametersForm.ShowOutParams = this.ShowOutParams;
                parametersForm.SetProcedureName(procedureName);
                // Modal over the main window; any result other than Cancel counts as confirmation.
                confirmed = (parametersForm.ShowDialog(ServiceManager.MainWindow) != DialogResult.Cancel);
                this.ShowOutParams = parametersForm.ShowOutParams;
            }
            return confirmed;
        }
        private IDbConnection LockConnection()
        {
            // The connection is opened before locking; the info-message hook is attached only to a
            // lock that succeeded.
            this.ConnectionSupport.Open();
            IDbConnectionExtension dbConnectionExtension = this.ConnectionSupport.LockConnection(
                this._container.Resolve<LockConnectionContext>(this._container).SetDatabase(
                    DbObjectUtils.GetDatabaseName(this.Procedure), null));
            if (dbConnectionExtension != null)
            {
                this.AddInfoMessageHandler(dbConnectionExtension);
            }
            return dbConnectionExtension;
        }
        private static IDictionary<string, object> GetInputValues(System.Collections.ICollection parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                return new Dictionary<string, object>();
            }
            // Keeps Input parameters whose value is not null, keyed by name; DBNull.Value is not
            // null and is kept. ToDictionary throws if two parameters share a name.
            return parameters.Cast<IDataParameter>()
                .Where(delegate(IDataParameter p) { return p.Direction == ParameterDirection.Input && p.Value != null; })
                .ToDictionary(delegate(IDataParameter p) { return p.ParameterName; },
                              delegate(IDataParameter p) { return p.Value; });
        }
        private static void RecreateParameters(IDbCommandExtension command)
        {
            // Parameters are cleared and recreated from the server. An ArgumentException becomes a
            // generic internal-server-error message, and an InvalidOperationException keeps its
            // own text.
            command.Parameters.Clear();
            try
            {
                command.CreateParameters();
            }
            catch (ArgumentException)
            {
                throw new MessageException(SR.InternalServerError_Procedure, true);
            }
            catch (InvalidOperationException ex)
            {
                throw new MessageException(ex.Message, ex);
            }
        }
        private static void CopyInputValues(IDataParameterCollection commandParameters, IDbObjectCollection procedureParameters)
        {
            foreach (IDataParameter dataParameter in procedureParameters)
            {
                if (commandParameters.Contains(dataParameter.ParameterName))
                {
                    IDbDataParameter dbDataParameter = (IDbDataParameter)commandParameters[dataParameter.ParameterName];
                    // Only parameters that exist on the command by name and are Input on both
                    // sides are copied.
                    if (dbDataParameter.Direction == dataParameter.Direction && dataParameter.Direction == ParameterDirection.Input)
                    {
                        dataParameter.Value = dbDataParameter.Value;
                    }
                }
            }
        }
        protected virtual void AddInfoMessageHandler(IDbConnection connection)
        {
        }
        protected virtual void RemoveInfoMessageHandler(IDbConnection connection)
        {
        }
        protected IError OutputInfoMessage(string infoMessage, ErrorCategory infoMessageType, bool outputOnly)
        {
            // The error list is shown and empty lines are removed. Error and Debug get the error
            // prefix, Warning gets the warning prefix and other types get none; a warning "x"
            // becomes "Warning: x".
            ServiceManager.ErrorList.Window.Show();
            infoMessage = MiscUtils.RemoveEmptyLines(infoMessage);
            string prefix;
            switch (infoMessageType)
            {
                case ErrorCategory.Error:
                case ErrorCategory.Debug:
                    prefix = GlossaryRes.Error;
                    break;
                case ErrorCategory.Warning:
                    prefix = GlossaryRes.Warning;
                    break;
                default:
                    prefix = string.Empty;
                    break;
            }
            string message = prefix;
            if (message.Length > 0)
            {
                message += ": ";
            }
            message += infoMessage;
            IError result = null;
            // Unless outputOnly, a document with a moniker gets an error-list entry and a linked
            // output line prefixed by the moniker. Otherwise the text is written plainly, and null
            // is returned.
            if (!outputOnly && !string.IsNullOrEmpty(this._document.Moniker))
            {
                result = this.AddError(infoMessageType, infoMessage, this._document.Moniker);
                ServiceManager.Output.OutputErrorString("General", this._document.Moniker + ": " + message, result);
            }
            else
            {
                ServiceManager.Output.OutputString("General", message, false);
            }
            if (outputOnly)
            {
                // For outputOnly the Output tool window is also brought forward.
                ServiceManager.Windows.FindToolWindow(ToolWindows.Output).Show();
            }
            return result;
        }
        protected IError AddError(ErrorCategory category, string description, string moniker)
        {
            // The entry has no source object and an empty text span.
            Error error = new Error(null, category, description, moniker, new TextSpan());
            ServiceManager.ErrorList.Add(error);
            return error;
        }
        public void Dispose()
        {
            // Unfinished work is cancelled first; the command is disposed only if it was ever
            // created, and reading the field avoids creating one.
            if (!base.IsDone)
            {
                base.Cancel();
            }
            IDbCommandExtension command = this._command;
            if (command != null)
            {
                command.Dispose();
            }
        }
        private delegate void ShowTableDelegate(DataTable table);
    }
}
