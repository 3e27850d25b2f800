/*
 * Runs SQL Server statements for the shared SqlExecutor pipeline, adding server-specific parameter
 * checks, paging decisions, result-set loading and error reporting. OnStatementExecuting
 * classifies each statement first, and its single-result flag then steers three things: paging,
 * whether OpenMultipleCursors loads each result set into its own table, and whether user errors
 * are raised as info messages during ExecuteReader. Errors from exceptions and from info messages
 * both go through HandleErrors. HandleErrors maps severity to a category and uses GetErrorPosition
 * and ErrorLineCorrection to place each error in the statement text. Info messages that arrive off
 * the UI thread are posted to Target and throttled by a shared counter and wait handle.
 * TrackAffectedRecords forces a reader even for non-queries so that RecordsAffected can be
 * captured.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data.SqlServer;
using Devart.SytaTor.Data;
using Devart.SytaTor.Properties;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor.SqlServer
{
    /// <summary>
    /// Overrides hooks of SqlExecutor, so the base class decides when each of them runs; the fields
    /// below carry state from one hook to the next within a statement.
    /// </summary>
    public class MsSqlExecutor : SqlExecutor
    {
        /// <summary>
        /// Signaled when the count of posted but unfinished info-message handlers falls to zero, so
        /// a throttled background thread in OnInfoMessage can resume.
        /// </summary>
        private readonly ManualResetEvent infoMessagesWhaiter = new ManualResetEvent(false);
        /// <summary>
        /// Number of HandleOnInfoMessageFinish calls posted to Target and not yet finished; it is
        /// read and changed only through Interlocked.
        /// </summary>
        private int infoMessageCounter;
        /// <summary>
        /// Recomputed for each statement in OnStatementExecuting; when true it disables
        /// multiple-cursor loading, allows paging and keeps user errors out of info messages.
        /// </summary>
        private bool containsSingleResult;
        private bool trackAffectedRecords;
        /// <summary>
        /// Set from the reader in ExecuteReader, and set to 0 when no reader was produced.
        /// </summary>
        private int recordsAffected;
        private SqlServerQueryExecOptionGroup queryExecuteOptions;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MsSqlExecutor()
            : base()
        {
            // The command used for parameter work is a SQL Server command, so parameters built
            // through it are SqlParameter objects, which InternalOnStart relies on when it casts
            // them.
            paramCommand = new SqlCommand();
            // Key information is requested by default; CommandExecuteReader retries without it if
            // the key-info attempt fails.
            ReaderBehavior |= CommandBehavior.KeyInfo;
            StatementInfo.DistinctDmlStatus = false;
        }

        public bool TrackAffectedRecords
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return trackAffectedRecords; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { trackAffectedRecords = value; }
        }
        
        public int RecordsAffected
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return recordsAffected; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { recordsAffected = value; }
        }

        public SqlServerQueryExecOptionGroup QueryExecuteOptions
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return queryExecuteOptions; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { queryExecuteOptions = value; }
        }

        protected override bool KeyInfoNeeded
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Key info is wanted when no parsed statement exists or when it is a SELECT,
                // UPDATE or DELETE, and it is also wanted whenever the base class asks for it.
                return base.KeyInfoNeeded || statementInfo.SqlStatement == null ||
                statementInfo.SqlStatement.StatementType == Devart.Common.SqlStatementType.Select ||
                statementInfo.SqlStatement.StatementType == Devart.Common.SqlStatementType.Update ||
                statementInfo.SqlStatement.StatementType == Devart.Common.SqlStatementType.Delete;
            }
        }

        protected override bool ExecuteNonQuery
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return base.ExecuteNonQuery && !TrackAffectedRecords; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { base.ExecuteNonQuery = value; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ValidateParameter(SqlParameter parameter)
        {
            // Output and return-value parameters carry no input value, so they are not checked.
            if (parameter.Direction == ParameterDirection.Output ||
                    parameter.Direction == ParameterDirection.ReturnValue)
                return;

            // Copies the type, value and type names into a System.Data.SqlClient parameter so that
            // client library's own checks can be applied to the value.
            System.Data.SqlClient.SqlParameter p = new System.Data.SqlClient.SqlParameter();

            p.SqlDbType = parameter.SqlType;
            p.Value = parameter.Value;
            p.Direction = ParameterDirection.Input;

            p.UdtTypeName = parameter.UdtTypeName;
            p.TypeName = parameter.TypeName;

            var v = p.SqlValue;

            // The check is reached through reflection on a non-public instance method named
            // "Validate"; if the method is not found, validation is skipped and the parameter
            // counts as valid.
            MethodInfo mtd = typeof (System.Data.SqlClient.SqlParameter).GetMethod("Validate",
                BindingFlags.NonPublic | BindingFlags.Instance);

            if (mtd == null)
                return;
            try
            {
                mtd.Invoke(p, new object[] { 0, true });
            }
            catch (TargetInvocationException e)
            {
                // Unwraps the reflection wrapper so that callers such as InternalOnStart report
                // the message of the real validation error.
                throw e.InnerException ?? e;
            }
            
        }

        protected override Guid EditorFactoryId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return ModuleGuids.ModuleIds.ModuleIdDataProvider;
            }
        }

        protected override bool InternalIgnoreAllErrors
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return true; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void DoCancel()
        {
            // Cancels the running database command before the base class does its own cancel
            // handling.
            command.Cancel();
            base.DoCancel();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool StatementCanBePaginal(StatementInfo statement)
        {
            // Paging is allowed only for statements that OnStatementExecuting found to return a
            // single result.
            return base.StatementCanBePaginal(statement) && containsSingleResult;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnStatementExecuting(object sender, StatementExecutingEventArgs e)
        {
            Tracer.WriteErrorLine("statementInfo is null - {0}, statementInfo.SqlStatement is null - {1}", statementInfo == null, statementInfo != null && statementInfo.SqlStatement == null);
            // Reset before each statement so that a flag left over from the previous statement
            // cannot leak into this one.
            containsSingleResult = false;
            if (SqlBatchAnalyzer.ContainsSingleResult(CurrentStatement.Text))
            {
                // A single-result statement that is not a SELECT gets a page length of 0, while a
                // single-result SELECT is marked as a simple query; a statement with several
                // results is never a simple query.
                if (CurrentStatement.StatementType != SqlStatementType.Select)
                {
                    PageLength = 0;
                }
                else
                {
                    statementInfo.SimpleQuery = true;
                }
                containsSingleResult = true;
            }
            else
            {
                statementInfo.SimpleQuery = false;
            }
            // The base handler runs last so that it sees the page length and SimpleQuery values
            // set above.
            base.OnStatementExecuting(sender, e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool OpenMultipleCursors(IList<DataTable> dataTables,
            DbParameterCollection parameters, IDataReader reader)
        {
            // Returning false leaves single-result statements to the base class; only multi-result
            // batches are loaded here.
            if (containsSingleResult)
                return false;

            // Loads one table per result set and keeps going until the reader reports that it is
            // closed, so opening and filling the tables must eventually close it after the last
            // set.
            while (!reader.IsClosed)
            {
                var dataTable = ConnectionSupport.CreateDataTable();
                dataTable.SelectCommand = command;
                // Tables are numbered from 1 in arrival order; for example, the third result set
                // becomes GlossaryRes.Table followed by "3".
                dataTable.TableName = GlossaryRes.Table + (dataTables.Count + 1).ToString(CultureInfo.CurrentCulture);
                dataTable.ExtendedProperties["Schema"] = reader.GetSchemaTable();
                if (!string.IsNullOrEmpty(Database))
                    dataTable.ExtendedProperties["Database"] = Database;

                dataTable.Open(reader);
                dataTable.Fill();

                dataTables.Add((DataTable)dataTable);

                // Refresh is turned off whenever more result sets follow or more than one table
                // exists, so only a lone table from a single result set can refresh its data.
                if ((!reader.IsClosed || dataTables.Count > 1))
                    dataTable.ExtendedProperties["CanRefreshData"] = false;

                if (!reader.IsClosed || KeyInfoNeeded)
                    ((DbDataTable)dataTable).MissingSchemaAction = System.Data.MissingSchemaAction.Add;
                    
                // Each table keeps the command object it was given; the field gets a clone so the
                // next table receives its own command.
                command = ConnectionSupport.CloneCommand(command);
            }
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object GetProperty(string propertyName)
        {
            switch (propertyName)
            {
                // String keys expose the two tracking properties; any other name is passed on to
                // the base class.
                case "TrackAffectedRecords":
                    return TrackAffectedRecords;
                case "RecordsAffected":
                    return RecordsAffected;
                default:
                    return base.GetProperty(propertyName);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetProperty(string propertyName, object value)
        {
            switch (propertyName)
            {
                // Only TrackAffectedRecords can be set by name; RecordsAffected falls through to
                // the base class. The cast requires a boxed bool, so any other value, including
                // null, throws.
                case "TrackAffectedRecords":
                    TrackAffectedRecords = (bool)value;
                    break;
                default:
                    base.SetProperty(propertyName, value);
                    break;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool IsPropertySupported(string propertyName)
        {
            switch (propertyName)
            {
                case "TrackAffectedRecords":
                case "RecordsAffected":
                    return true;
                default:
                    return base.IsPropertySupported(propertyName);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool InternalOnStart()
        {
            // Parameter checks run only after the base start succeeds; otherwise the method
            // returns false straight away.
            if (base.InternalOnStart())
            {
                if (Parameters != null)
                    foreach (SqlParameter parameter in Parameters)
                    {
                        try
                        {
                            // Checks parameters in order and stops at the first failure. That
                            // failure is added to the error list with its name and message, and
                            // execution does not start.
                            ValidateParameter(parameter);
                        }
                        catch (Exception e)
                        {
                            AddError(ErrorCategory.Error, string.Format(MsSqlSR.ParamValidationFailed,
                                parameter.ParameterName, e.Message), Moniker, 0, 0, ErrorProvider, ConnectionSupport);
                            // The error list window is brought forward only for a named target at
                            // verbose output level.
                            if (!string.IsNullOrEmpty(Moniker) && OutputLevel == OutputLevel.Verbose)
                                ServiceManager.ErrorList.Window.Activate();
                            return false;
                        }
                    }
                return true;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void FilterPaginalErrors(Exception e)
        {
            var se = e as SqlException;
            if (se == null)
                return;
            
            // sp_cursoropen - SP name, 16945 - number of corresponding message in the database
            for (int i = se.Errors.Count - 1; i >= 0; i--)
            {
                if (se.Errors[i].Procedure != null && se.Errors[i].Procedure.ToLowerInvariant() == "sp_cursoropen" && se.Errors[i].Number == 16945)
                {
                    se.Errors.RemoveAt(i);
                    return;
                }
            }
        }        

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool IsExceptionPaginal(Exception e)
        {
            // Errors that the base class or the page-statement exception already mark as paging
            // failures come first, and any other non-SqlException counts as a normal failure.
            if (base.IsExceptionPaginal(e) || e is InvalidPageStatementException)
                return true;
            var se = e as SqlException;
            if (se == null)
                return false;

            switch (se.Number)
            {
                case 156:
                    return true;

                // The rule depends on the server version number; for example, 10500000 gives true
                // and 11000000 gives false.
                case 16945:
                    // if this error is thrown on MS SQL 2012 and higher, pagination is rejected
                    return ConnectionSupport.ServerInformation.ServerVersionNumber < 11000000;

                case 35370:
                    return true;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IDataReader ExecuteReader(IDbCommandExtension statementCommand, ref bool usePaginalMode)
        {
            var connection = statementCommand.Connection as SqlConnection;
            bool saveInformFlag = false;
            if (connection != null)
            {
                // The connection's current setting is saved here and restored in the outer finally
                // block, whatever the execution does.
                saveInformFlag = connection.FireInfoMessageEventOnUserErrors;
                // Turned on only for multi-result statements whose output level is not Silent.
                connection.FireInfoMessageEventOnUserErrors = !containsSingleResult && OutputLevel != OutputLevel.Silent;
            }
            
            IDataReader reader = null;
            try
            {
                if (ExecuteNonQuery)
                {
                    statementCommand.ExecuteNonQuery();
                }
                else
                {
                    try
                    {
                        // The flag is forced on for the executor's own command connection during
                        // the read, and the saved value is restored in the inner finally block.
                        if (TrackAffectedRecords)
                        {
                            var tempCommand = (SqlConnection)command.Connection;
                            var saveFlag = tempCommand.FireInfoMessageEventOnUserErrors;
                            tempCommand.FireInfoMessageEventOnUserErrors = true;
                            try
                            {
                                reader = base.ExecuteReader(statementCommand, ref usePaginalMode);
                            }
                            finally
                            {
                                tempCommand.FireInfoMessageEventOnUserErrors = saveFlag;
                            }
                        }
                        else 
                            reader = base.ExecuteReader(statementCommand, ref usePaginalMode);
                    }
                    catch (Exception e)
                    {
                        // For a non-fatal page-statement failure with returnActualError set, the
                        // statement is run once more without paging, then cancelled and closed at
                        // once; the original exception is rethrown in every case.
                        if (returnActualError && e is InvalidPageStatementException &&
                            !ConnectionSupport.IsFatalError(e))
                        {
                            var reader1 = statementCommand.ExecuteReader();
                            statementCommand.Cancel();
                            reader1.Close();

                        }
                        throw;
                    }

                    // Captures the affected-record count before the reader can be discarded below.
                    RecordsAffected = (reader != null ? reader.RecordsAffected : 0);
                    // When the reader was created only to read the count, it is cancelled, closed
                    // and replaced with null, so the caller sees the same result as a non-query.
                    if (base.ExecuteNonQuery && reader != null)
                    {
                        command.Cancel();
                        reader.Close();
                        reader = null;
                    }
                }
            }
            finally
            {
                if (connection != null)
                    connection.FireInfoMessageEventOnUserErrors = saveInformFlag;
            }

            if (reader != null)
            {
                // A query that returns no columns yields null instead of an empty reader.
                if (reader.FieldCount == 0 && StatementInfo.IsQuery)
                {
                    reader.Close();
                    reader = null;
                }
                if (reader != null)
                {
                    try
                    {
                        // A reader that reports no rows gets one Read call; if that call throws,
                        // the reader is closed before the exception propagates.
                        if (!((IDbDataReader)reader).HasRows)
                            reader.Read();
                    }
                    catch
                    {
                        reader.Close();
                        throw;
                    }
                }
            }

            return reader;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IDataReader CommandExecuteReader(IDbCommandExtension statementCommand, bool withKeyInfo)
        {
            IDataReader result = null;
            // During the key-info attempt, error processing is suppressed, so OnInfoMessage only
            // sets HasError instead of reporting messages.
            if (withKeyInfo)
                BeginSuppressErrorProcessing();
            try
            {
                try
                {
                    result = base.CommandExecuteReader(statementCommand, withKeyInfo);
                }
                catch (SqlException e)
                {
                    statementInfo.HasError = true;
                    // With key info, an "Incorrect syntax" error (number 156) is swallowed so the
                    // plain retry below can run; every other error, and any error without key
                    // info, is rethrown with HasError set.
                    if (e.Number != 156/*Incorrect syntax*/ || !withKeyInfo)
                        throw;
                }
            }
            finally
            {
                if (withKeyInfo)
                    EndSuppressErrorProcessing();
            }
            // A failed key-info attempt, whether it threw or reported through info messages, is
            // retried without key info. Any open reader is closed first and HasError is cleared
            // before the retry.
            if (withKeyInfo && statementInfo.HasError)
            {
                if (result != null && !result.IsClosed)
                    result.Close();
                statementInfo.HasError = false;
                result = base.CommandExecuteReader(statementCommand, false);
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void AddInfoMessageHandler(IDbConnection connection)
        {
            var conn = connection as SqlConnection;
            if (conn != null)
            {
                // Only SQL Server connections get the handler, and other connections are ignored.
                // Add and remove must be paired, because each subscription delivers the event once
                // more.
                conn.InfoMessage += OnInfoMessage;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void RemoveInfoMessageHandler(IDbConnection connection)
        {
            var conn = connection as SqlConnection;
            if (conn != null)
            {
                conn.InfoMessage -= OnInfoMessage;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IList ProcessErrorParsing(StatementInfo statementInfo, string exceptionMessage, Exception e)
        {
            // handling MS SQL error
            var sqle = e as SqlException;
            if (sqle != null && !(sqle is InvalidPageStatementException))
            {
                // During a cancel, an exception with exactly two errors and a Number and State of
                // 0 skips HandleErrors and goes to the base parsing; every other SqlException,
                // except page-statement exceptions, is turned into errors here.
                if (CancelRequested && sqle.Errors.Count == 2 && sqle.Number == 0 && sqle.State == 0)
                    {}
                else
                    return HandleErrors(sqle.Errors);
            }
            return base.ProcessErrorParsing(statementInfo, exceptionMessage, e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnInfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            // While errors are suppressed, the first error with a Class above 10 only marks the
            // statement as failed, and nothing is output.
            if (IsErrorProcessingSuppressed)
            {
                foreach (SqlError err in e.Errors)
                {
                    // Class includes errors that have a severity level greater than or equal to 10.
                    if (err.Class > 10)
                    {
                        statementInfo.HasError = true;
                        return;
                    }
                }
            }
            
            var errors = HandleErrors(e.Errors);
            // Messages are hidden for every statement except the last one of the batch, unless a
            // cancel has been requested.
            var hideMessages = !CancelRequested && StatementInfo.SqlStatementIndex < StatementCount - 1;
            // On the UI thread the messages are handled at once. From another thread they are
            // posted to Target asynchronously.
            if (!Target.InvokeRequired)
            {
                HandleOnInfoMessageFinish(errors, hideMessages);
            }
            else
            {
                // wait while previous messages will be printed
                // if infoMessageCounter is >= 10 then app makes 10 pauses for 10 second at max
                if (Interlocked.CompareExchange(ref infoMessageCounter, 0, 0) >= 10)
                {
                    infoMessagesWhaiter.Reset();
                    if (Interlocked.CompareExchange(ref infoMessageCounter, 0, 0) > 0)
                        infoMessagesWhaiter.WaitOne(10000);
                }
                Interlocked.Increment(ref infoMessageCounter);
                Target.BeginInvoke(new Action<IList, bool>(HandleOnInfoMessageFinish), errors, hideMessages);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleOnInfoMessageFinish(IList errors, bool hideMessages)
        {
            IError firstError = null;
            // Messages are written to the error output only when a moniker names the target; the
            // error list is still updated either way.
            if (!string.IsNullOrEmpty(Moniker))
                firstError = OutputErrorMessages(errors);

            ShowErrorList(firstError, hideMessages);
            // This pairs with the increment made before BeginInvoke; direct calls on the UI thread
            // also decrement.
            if (Interlocked.Decrement(ref infoMessageCounter) == 0)
                infoMessagesWhaiter.Set();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IList HandleErrors(SqlErrorCollection errors)
        {
            var result = new List<IError>();

            foreach (SqlError error in errors)
            {
                int line = 0;
                int pos = 0;
                int count = 0;
                var category = ErrorCategory.None;

                // Class 0 maps to Message and classes 1 to 10 to Warning. Class 11 and above maps
                // to Error, or to Syntax when the error names a procedure, and marks the statement
                // as failed.
                if (error.Class < 11)
                {
                    category = error.Class > 0 ? ErrorCategory.Warning : ErrorCategory.Message;
                }
                else
                {
                    category = string.IsNullOrEmpty(error.Procedure) ? ErrorCategory.Error : ErrorCategory.Syntax;
                    StatementInfo.HasError = true;
                }

                if (string.IsNullOrEmpty(error.Procedure) || error.Class <= 16)
                {
                    line = error.LineNumber - 1;
                }
                else
                {
                    line = 0;
                }

                // Position is refined from the quoted symbol in the message only when no cancel is
                // requested and a parsed statement exists; error 102 also accepts tokens that
                // contain the symbol.
                if (!CancelRequested && statementInfo.SqlStatement != null)
                {
                    GetErrorPosition(
                        StatementInfo.StatementText, 
                        error.Message, 
                        ref line, ref pos, ref count, 
                        error.Number == 102);
                }
            
                ErrorLineCorrection(ref line, ref pos, StatementInfo, false);

                // Plain messages that contain the verification mark are raised to warnings.
                if (category == ErrorCategory.Message && error.Message.Contains(MsSqlSR.VerificationMark))
                    category = ErrorCategory.Warning;

                bool silent = string.IsNullOrEmpty(Moniker);
                // Procedure errors are prefixed with the procedure name, giving text such as
                // "Procedure name. message".
                var errorMsg = string.IsNullOrEmpty(error.Procedure) ? error.Message : string.Format(CultureInfo.CurrentCulture,
                    "{0} {1}. {2}", GlossaryRes.Procedure, error.Procedure, error.Message);

                if (!silent)
                {
                    var outputError = AddError(category, errorMsg, Moniker, line, pos, count, ErrorProvider, ConnectionSupport);
                    if (outputError != null)
                        result.Add(outputError);
                }
                
                // Without a moniker, nothing goes to the error list and each message goes to the
                // General output; with a moniker, only Class 0 messages are also written there.
                if (silent || error.Class == 0)
                {
                    OutputMessage(OutputMessageType.General, OutputLevel.Information, "General", errorMsg, activateOutput, true);

                    // A message box is shown only for errors of class 11 and above, off the main
                    // thread, when no cancel is requested and ShowErrorMessages is set.
                    if (!CancelRequested && !inMainThread && ShowErrorMessages && error.Class >= 11)
                        ServiceManager.Messages.ShowError(null, error.Message);
                }
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Lexer GetLexer(string text)
        {
            return new Lexer(text, 
                LexerTables.LexerSymbols.Keywords, LexerTables.LexerSymbols.CaseSensitiveKeywords, LexerBehavior.Default);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void TuneQueryExecution(IDbConnectionExtension connection)
        {
            // Backup-reader connections get no execution options; every other connection has
            // QueryExecuteOptions applied through the helper.
            if (connection is Devart.SqlBackupReader.SqlBackupConnection)
                return;
            
            SqlServerQueryExecOptionGroupHelper.TuneQueryExecution(this.ConnectionSupport, connection, QueryExecuteOptions);
        }

        // lineNumber - line number in the code with error when you expand the error message
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void LocateScriptError(DbScript script, string errorMessage, out int lineNumber, out int vResStart, out int vResEnd, bool matchingMode)
        {
            // All outputs start at 0, so the search begins from the first line of the script.
            lineNumber = vResStart = vResEnd = 0;
            var st = new StatementInfo { StatementText = script.ScriptText, SqlStatement = script.Statements[0] };

            // The search itself always runs with matching off, and matchingMode only affects the
            // line correction that follows.
            GetErrorPosition(script.ScriptText, errorMessage, ref lineNumber, ref vResStart, ref vResEnd, false);
            ErrorLineCorrection(ref lineNumber, ref vResStart, st, matchingMode);
        }
        
        /// <summary>
        /// Finds the position of an error in MS SQL text.
        /// </summary>
        /// <param name="sql">full text</param>
        /// <param name="errMsg">error message text</param>
        /// <param name="line">row number, input and output parameter</param>
        /// <param name="posChar">the position of the symbol in the row that was the reason for the error, output parameter</param>
        /// <param name="errLength">the length of the error sequence of characters, output parameter</param>
        /// <param name="matchingMode">whether a token that contains the quoted symbol of the error message also matches</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void GetErrorPosition(string sql, string errMsg, ref int line, ref int posChar, ref int errLength, bool matchingMode = false)
        {
            // With empty text or an empty message, the outputs keep the values that the caller
            // passed in.
            if (string.IsNullOrEmpty(sql) || string.IsNullOrEmpty(errMsg))
                return;

            string errorSym = string.Empty;

            #region Define error symbol (like "'Customers'" -> "Customers")

            // Takes the text between the first and last single quote, or between double quotes if
            // no single-quoted pair exists. For example, "Invalid object name 'dbo.Customers'."
            // gives dbo.Customers.
            char[] quotes = new[] { '\'', '\"' };
            for (int i = 0; i < quotes.Length; i++)
            {
                int start = errMsg.IndexOf(quotes[i]);
                int end = -1;
                if (start >= 0)
                {
                    end = errMsg.LastIndexOf(quotes[i]);
                    if (start < end)
                    {
                        start++;
                        errorSym = errMsg.Substring(start, end - start);
                        break;
                    }
                }
            }

            // A leading @ is dropped, so a symbol quoted as '@id' is searched for as id.
            errorSym = errorSym.TrimStart('@');

            #endregion

            #region Search in stored procedure code defined line and position of source of error, first step

            int tokenPosition = 0;
            int Pos = -1;
            int i1 = 0;
            // The first step lexes only the reported line. Pos keeps the start of that line's
            // first token.
            Lexer lex = new Lexer(GetLineByNumber(sql, line + 1), LexerTables.LexerSymbols.Keywords, LexerTables.LexerSymbols.CaseSensitiveKeywords, LexerBehavior.Default);
            while (lex.GetNextToken().Type != TokenType.EndOfStream)
            {
                if (Pos < 0)
                    Pos = lex.Current.StartPosition;

                // A single matching token sets posChar to its start and leaves errLength
                // unchanged. A second match instead marks the line from its first token to its
                // end.
                if (string.Compare(lex.Current.ToString(), errorSym, StringComparison.InvariantCultureIgnoreCase) == 0
                    || (matchingMode && lex.Current.ToString().Contains(errorSym)))
                {
                    posChar = lex.Current.StartPosition;
                    i1++;
                    if (i1 > 1)
                    {
                        posChar = Pos < 0 ? 0 : Pos;
                        errLength = lex.Text.Length - posChar;
                        break;
                    }
                }
            }

            #endregion

            // Any match on the reported line ends the search, and the second step runs only when
            // the symbol was not found there.
            if (i1 > 0)
                return;

            #region Search in stored procedure code defined line and position of source of error, second step

            lex.Text = sql;
            // The second step searches the whole text, starting at its first token; errLength is
            // reset because the first step may have set it.
            tokenPosition = lex.GetNextToken().StartPosition;
            errLength = 0;

            if (!string.IsNullOrEmpty(errorSym))
            {
                int b = tokenPosition;
                int secondPosition = -1;
                i1 = 0;
                for (; b < sql.Length - 1; b++)
                {
                    // The search is ordinal and case-sensitive. Matches that touch a letter or
                    // digit on either side are skipped, so id is not found inside ids.
                    b = sql.IndexOf(errorSym, b, StringComparison.Ordinal);
                    if (b < 0)
                        break;
                    bool detected = true;
                    if (b > 0 && char.IsLetterOrDigit(sql[b - 1]))
                        detected = false;
                    int endPart = b + errorSym.Length - 1;
                    if (detected && endPart < sql.Length - 1 && char.IsLetterOrDigit(sql[endPart + 1]))
                        detected = false;

                    if (detected)
                    {
                        if (i1 == 0)
                            secondPosition = b;
                        i1++;
                    }
                    // On the second whole-word match, errLength runs from the first match to the
                    // end of the text and the scan stops.
                    if (i1 > 1)
                    {
                        errLength = lex.Text.Length - secondPosition;
                        break;
                    }
                }

                if (secondPosition >= 0)
                    tokenPosition = secondPosition;

                if (tokenPosition >= 0)
                {
                    int l = 0;
                    int column = 0;
                    // Converts the character offset into a zero-based line and column by counting
                    // newline characters.
                    for (int a = 0; a < tokenPosition; a++)
                    {
                        if (sql[a] == '\n')
                        {
                            l++;
                            column = 0;
                        }
                        else
                            column++;
                    }

                    // The result is used only when the match lies on or after the reported line; a
                    // match on an earlier line leaves line and posChar as they were.
                    if (l >= line)
                    {
                        string[] arrLine = sql.Split('\n');
                        line = l;

                        // With zero or several matches, the column moves to the first non-blank
                        // character of that line and errLength covers the rest of the line. With
                        // exactly one match, the column of the match is kept.
                        if (i1 != 1)
                        {
                            int a = 0;
                            for (; a < column; a++)
                            {
                                if (!char.IsWhiteSpace(arrLine[line][a]))
                                    break;
                            }
                            column = a;
                            errLength = arrLine[line].Length - a;
                        }

                        posChar = column;
                    }

                }
            }

            #endregion
        }
    }
}
