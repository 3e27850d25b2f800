/*
 * Wraps the IBM DB2 ADO.NET provider behind a CommandBase-derived command. When parameter checking
 * is on and the command type is Text, setting the command text scans it for placeholders and
 * rebuilds the parameter collection, keeping existing parameter objects that match by name.
 * Execution runs in two steps. BeginExecuteCore checks for an open connection, then picks or
 * creates a script runner and prepares it. ExecuteReaderCore, ExecuteNonQueryCore and
 * ExecuteXmlReaderCore then load parameters into that runner, mark the command active on the
 * connection while it runs, and trace before and after. Failures are wrapped, traced, raised
 * through the connection's error event, and followed by releasing a completed transaction before
 * rethrowing.
 */
namespace Devart.Data.DB2
{
    using IBM.Data.DB2;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Data;
    using System.Data.Common;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Transactions;
    using System.Xml;
    using global::Devart.Common;

    /// <summary>
    /// The designer and serializer are named by assembly-qualified strings, so the design-time
    /// assembly is loaded only when a designer asks for it.
    /// </summary>
    [Designer("Devart.Data.DB2.Design.DB2CommandDesigner, Devart.Data.DB2.Design"), DesignerSerializer("Devart.Data.DB2.Design.DB2CommandSerializer, Devart.Data.DB2.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"), LoaderDescription("DbCommand_Description")]
    internal class Db2Command : CommandBase, ICloneable
    {
        /// <summary>
        /// Created on first use by GetParameterCollection, and replaced whole by
        /// SetDB2ParameterCollection after a placeholder scan.
        /// </summary>
        private DB2ParameterCollection m_parameters = null;
        /// <summary>
        /// Backing field of DbConnection; ResolveParameters and GetCommandHandle read it directly
        /// rather than through the Connection property.
        /// </summary>
        private DB2Connection m_connection = null;
        /// <summary>
        /// Explicit transaction; the DbTransaction getter ignores it once it reports completion.
        /// </summary>
        private DB2Transaction m_transaction = null;
        /// <summary>
        /// Runner chosen by the latest CreateExecutor call; stays null until a first execution
        /// begins, so Cancel, Dispose and the End methods depend on it.
        /// </summary>
        private ScriptRunnerBase m_activeAdapter = null;
        /// <summary>
        /// True until provider command defaults have been applied once by the DbConnection setter;
        /// later connections do not reapply them.
        /// </summary>
        private bool m_shouldSerializeCommandTimeout = true;
        /// <summary>
        /// Set by the CommandTimeout setter so SetDb2Connection does not overwrite a timeout the
        /// caller chose.
        /// </summary>
        private bool m_isCommandTimeoutSet = false;

        public Db2Command()
        {
            // Set before any text is assigned, because SetCommandText only scans for placeholders
            // when the type is Text.
            CommandType = CommandType.Text;
        }

        public Db2Command(string commandText) : this(commandText, null, null)
        {
        }

        public Db2Command(string commandText, DB2Connection connection) : this(commandText, connection, null)
        {
        }

        /// <summary>
        /// Text is assigned before the connection, so any scan run here sees no connection
        /// settings, and ':' names are not taken as parameters at this point.
        /// </summary>
        public Db2Command(string commandText, DB2Connection connection, DB2Transaction transaction) : this()
        {
            this.SetCommandText(commandText);
            this.SetDb2Connection(connection);
            this.SetTransaction(transaction);
        }

        /// <summary>
        /// Closes the active runner before base disposal; any error from Close is swallowed so
        /// base.Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (m_activeAdapter != null)
                    m_activeAdapter.Close(true);
            }
            catch { }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The cast throws InvalidCastException if the base returns a reader of another type.
        /// </summary>
        public DB2DataReader ExecuteDataReader()
        {
            return (DB2DataReader)ExecuteReader();
        }

        public DB2DataReader ExecuteDataReaderWithBehavior(CommandBehavior behavior)
        {
            return (DB2DataReader)ExecuteReader(behavior);
        }

        public override int ExecuteNonQuery()
        {
            // The disposable returned by the begin step is the prepared runner itself; it is
            // passed on as the execution state.
            IDisposable m = BeginExecuteCore(true, 0, 0);
            return ExecuteNonQueryCore(CommandBehavior.Default, m, 0, 0);
        }

        public DB2DataReader ExecuteDataReaderRange(CommandBehavior behavior, int startRecord, int maxRecords) { return (DB2DataReader)ExecuteDbDataReader(behavior, startRecord, maxRecords); }
        /// <summary>
        /// Negative start positions are rejected here and again in ExecuteReaderCore; a 0/0 window
        /// means the whole result, for example startRecord 10 with maxRecords 5 reaches
        /// executor.ExecuteReader(10, 5).
        /// </summary>
        protected DbDataReader ExecuteDbDataReader(CommandBehavior behavior, int startRecord, int maxRecords)
        {
            if (startRecord < 0)
                throw new ArgumentException(ResourceMessages.GetString("DB2Command_StartRecordPositive"));
            return (DB2DataReader)ExecuteReaderForExtension(behavior, startRecord, maxRecords);
        }

        /// <summary>
        /// Uses the same begin step as the other executions, but ExecuteXmlReaderCore never calls
        /// CopyOutputParameters, so output parameters are not refreshed on this path.
        /// </summary>
        public XmlReader ExecuteXmlReader()
        {
            IDisposable m = BeginExecuteCore(true, 0, 0);
            return ExecuteXmlReaderCore(m);
        }

        /// <summary>
        /// Requires a runner left by an earlier begin step; without one, this throws before the
        /// base completion logic runs.
        /// </summary>
        public int EndExecuteNonQuery(IAsyncResult asyncResult)
        {
            if (m_activeAdapter == null)
                throw new InvalidOperationException();
            return base.EndExecuteNonQueryForExtension(asyncResult);
        }


        public DB2DataReader EndExecuteDataReader(IAsyncResult asyncResult)
        {
            if (m_activeAdapter == null)
                throw new InvalidOperationException();
            return (DB2DataReader)base.EndExecuteReaderForExtension(asyncResult);
        }

        /// <summary>
        /// Does nothing before the first execution, because no runner exists yet.
        /// </summary>
        public override void Cancel()
        {
            if (m_activeAdapter != null)
                m_activeAdapter.Cancel();
        }

        public DB2Parameter2 NewParameter()
        {
            return new DB2Parameter2();
        }

        /// <summary>
        /// Notifies the connection that this command has started; a missing connection is skipped
        /// silently.
        /// </summary>
        protected override void OnExecuteStarted()
        {
            if ((GetDb2Connection() != null))
                GetDb2Connection().BeginCommand(this);
        }

        /// <summary>
        /// Counterpart of OnExecuteStarted; the connection is told when the command ends.
        /// </summary>
        protected override void OnExecuteFinished()
        {
            if ((GetDb2Connection() != null))
                GetDb2Connection().EndCommand(this);
        }

        /// <summary>
        /// Gives internal callers access to the protected base reset.
        /// </summary>
        internal void ReleaseCommandState()
        {
            base.OnReset();
        }

        /// <summary>
        /// Registers each new reader with the connection.
        /// </summary>
        protected override void OnReaderReady(DbDataReader value)
        {
            if ((GetDb2Connection() != null))
                GetDb2Connection().AttachReader(value);
        }

        /// <summary>
        /// Returns early and leaves the collection untouched when the lexer reports one of the
        /// keyword codes checked by MayHaveNativeParameters. Otherwise it walks the text one
        /// character at a time, tracking comments, quotes and brackets, collects '?', '@' and, with
        /// BindByName, ':' placeholders, and passes the result to SetDB2ParameterCollection.
        /// </summary>
        protected override void ResolveParameters(string value)
        {
            // Scan command for parameters and create ParameterCollection if needed
            if (MayHaveNativeParameters(value))
            {
                return;
            }

            // The builder is only read here: indexed per character and sliced with ToString to
            // extract names. A null value yields an empty builder.
            StringBuilder commandStringBuilder = new StringBuilder(value);

            // Scanning states
            bool inComment = false;
            // Block comment, single-quoted string, double-quoted string and bracketed identifier;
            // a placeholder is recognised only while every state, plus inComment, is false.
            bool inCommentBlock = false;
            bool inString = false;
            bool inStringAlt = false;
            bool inSquareBrackets = false;

            // Main loop
            int i = 0;
            // Null text is treated as empty, so the loop is skipped and the collection ends up
            // null.
            int length = (value != null) ? value.Length : 0;
            // Stays null when no placeholder is found, which makes SetDB2ParameterCollection clear
            // the existing parameters.
            DB2ParameterCollection ParamColl = null;
            string ParamName = "";
            while (i < length)
            {
                char c = commandStringBuilder[i];
                switch (c)
                {
                    // Only a newline or a tab ends a "--" comment, so a tab part-way through a
                    // line resumes scanning for the rest of that line.
                    case '\n':
                    case '\t':
                        {
                            // new line
                            inComment = false;
                            break;
                        }
                    // Brackets are checked only against single-quoted strings, not against
                    // comments or double quotes.
                    case '[':
                        {
                            // start identifier in []
                            if (!inString)
                                inSquareBrackets = true;
                            break;
                        }
                    case ']':
                        {
                            // end identifier in []
                            if (!inString)
                                inSquareBrackets = false;
                            break;
                        }
                    // Only a pair "--" starts a line comment; the second '-' is visited next
                    // iteration with inComment already true and changes nothing.
                    case '-':
                        {
                            // may be start of oneline comment
                            if (!inComment && !inCommentBlock && !inString && !inStringAlt && !inSquareBrackets)
                            {
                                if (i + 1 < length && commandStringBuilder[i + 1] == '-')
                                    inComment = true;
                            }
                            break;
                        }
                    case '/':
                        {
                            // may be start of comment block
                            if (!inComment && !inCommentBlock && !inString && !inStringAlt && !inSquareBrackets)
                            {
                                if (i + 1 < length && commandStringBuilder[i + 1] == '*')
                                    inCommentBlock = true;
                            }
                            break;
                        }
                    // Each quote toggles the state, so a doubled quote toggles twice: in 'it''s'
                    // the state goes on, off, on, off and ends outside the string.
                    case '\'':
                        {
                            // start or end string
                            if (!inComment && !inCommentBlock && !inStringAlt && !inSquareBrackets)
                                inString = !inString;
                            break;
                        }
                    case '"':
                        {
                            // start or end other string type
                            if (!inComment && !inCommentBlock && !inString && !inSquareBrackets)
                                inStringAlt = !inStringAlt;
                            break;
                        }
                    case '*':
                        {
                            // may be end of comment block
                            if (!inComment && !inString && !inStringAlt && !inSquareBrackets)
                            {
                                if (inCommentBlock && i + 1 < length && commandStringBuilder[i + 1] == '/')
                                    inCommentBlock = false;
                            }
                            break;
                        }
                    // All three markers share this branch; the ':' marker is gated below by the
                    // connection's BindByName setting.
                    case ':':
                    case '?':
                    case '@':
                        {
                            // SQL parameter starts here
                            bool oracleMode = false;

                            // BindByName is read on every placeholder, so it takes its value from
                            // the connection attached at the time of the scan.
                            if (m_connection != null)
                            {
                                Db2ConnectionSettings opt = m_connection.ConnectionSettings;
                                if (opt != null)
                                    oracleMode = opt.BindByName;
                            }

                            // Without BindByName a colon is plain text, for example in time
                            // literals or casts.
                            if (c == ':' && !oracleMode)
                                break;
                            if (!inComment && !inCommentBlock && !inString && !inStringAlt && !inSquareBrackets)
                            {
                                // i now points just past the marker; the name is taken as a run of
                                // ASCII letters, digits and underscores.
                                int startPos = i = i + 1;
                                while (i < length)
                                {
                                    char cc = commandStringBuilder[i];
                                    if (('0' <= cc && cc <= '9') || ('A' <= cc && cc <= 'Z') || ('a' <= cc && cc <= 'z') || cc == '_')
                                        i++;
                                    else
                                        break;
                                }
                                // A named marker needs at least one name character, so "@ " is
                                // ignored, while a bare '?' always counts.
                                if (i > startPos || c == '?')
                                {
                                    switch (c)
                                    {
                                        case '?':
                                            ParamName = "?";
                                            break;
                                        case ':':
                                        case '@':
                                            // The name keeps its marker character: for "@id",
                                            // startPos points at 'i' and i stops after 'd', so the
                                            // slice starts at startPos - 1 with length 3, giving
                                            // "@id".
                                            ParamName = commandStringBuilder.ToString(startPos - 1, i - startPos + 1);
                                            break;
                                        default:
                                            throw new InvalidOperationException(ResourceMessages.GetString("ParamHolderNotSupported", c));
                                    }

                                    // get parameter
                                    if (ParamColl == null)
                                        ParamColl = new DB2ParameterCollection(null);
                                    int index = -1;
                                    // Each '?' becomes a new parameter, while a repeated name
                                    // reuses one: ":a ... :a" yields one parameter holding two
                                    // positions.
                                    if (c == '?')
                                        index = -1;
                                    else
                                        index = ParamColl.IndexOf(ParamName);
                                    DB2Parameter2 Param;
                                    if (index == -1)
                                    {
                                        Param = NewParameter();
                                        Param.ParameterName = ParamName;
                                        // Records the offset of the marker character in the text,
                                        // so every occurrence of the parameter can be located.
                                        Param.internalList.Add(startPos - 1);
                                        ParamColl.AddParameter(Param);
                                    }
                                    else
                                    {
                                        Param = ParamColl.GetParameterByIndex(index);
                                        Param.internalList.Add(startPos - 1);
                                    }
                                }
                            }
                            break;
                        }
                }
                i++;
            }
            // Hands over the scanned collection, or null, for merging with the current parameters.
            SetDB2ParameterCollection(ParamColl);
        }

        /// <summary>
        /// A true result means the scan in ResolveParameters is skipped entirely.
        /// </summary>
        private bool MayHaveNativeParameters(string commandText)
        {
            int index;
            return JavaHasVars(commandText, new int[] { 3002, 3003, 3005, 3006 }, out index);
        }

        /// <summary>
        /// Tokenizes the text with whitespace and comments skipped and parameter markers enabled,
        /// and compares the Line value of each keyword token against the codes in match. On the
        /// first hit, found holds that code and the method returns true; otherwise found stays -1.
        /// </summary>
        private static bool JavaHasVars(string commandText, int[] match, out int found)
        {
            Lexer tok = new Lexer(commandText, global::Devart.Data.DB2.Devart.Data.Utilities.LexerTables.SettingCodes, global::Devart.Data.DB2.Devart.Data.Utilities.LexerTables.KeywordCodes, LexerOptions.SkipWhitespace | LexerOptions.SkipComments | LexerOptions.ParameterMarkers);
            found = -1;

            TokenInfo t;
            while ((t = tok.NextToken()).Category != TokenType.EndOfFile)
            {
                if (t.Category == TokenType.Keyword)
                {
                    foreach (int m in match)
                    {
                        if (t.Line == m)
                        {
                            found = m;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        void SetDB2ParameterCollection(DB2ParameterCollection value)
        {
            if (value != null)
            {
                // remove CommandText parameters that do not exist anymore but preserve first ?
                for (int i = 0; i < GetParameterCollection().Count; i++)
                {
                    DB2Parameter2 PC = GetParameterCollection().GetParameterByIndex(i);
                    if (PC.ParameterName != "?" && value.Contains(PC.ParameterName))
                    {
                        PC.SetOwningCollection(null);
                        value.SetNamedParameter(PC);
                    }
                }
                for (int i = 0; i < value.Count; i++)
                {
                    DB2Parameter2 PC = value.GetParameterByIndex(i);
                    if (PC.ParameterName == "?")
                    {
                        if (i < GetParameterCollection().Count)
                        {
                            value.SetParameterAt(i, GetParameterCollection().GetParameterByIndex(i));
                        }
                    }
                }
                // Old parameters that did not match by name or '?' position are dropped along with
                // the old collection.
                m_parameters = value;
            }
            else
                ClearParameterState();
        }

        protected override DbParameter CreateDbParameter()
        {
            return NewParameter();
        }

        /// <summary>
        /// Empties the existing collection in place; a never-created collection stays null.
        /// </summary>
        protected override void ClearParameterState()
        {
            if (m_parameters != null)
            {
                m_parameters.Clear();
            }
        }

        /// <summary>
        /// Function calls need no rewriting for this provider, so the text passes through
        /// unchanged.
        /// </summary>
        protected override string BuildFunctionCallText(string commandText)
        {
            return commandText;
        }

        /// <summary>
        /// Traces the text, requires an open proxy connection, obtains a runner and prepares it
        /// only if it is not already prepared, then returns the runner as the execution state.
        /// </summary>
        protected override IDisposable BeginExecuteCore(bool prepare, int startRecord, int maxRecords)
        {
            try
            {
                Db2Monitor.TraceCommandText(MonitorTracePoint.BeforeEvent, this, GetCommandText());
                // Checked before a runner is chosen, so a closed connection leaves m_activeAdapter
                // as it was.
                Db2ProxyConnection connection = GetOpenConnection();
                ScriptRunnerBase executor = CreateExecutor(prepare, startRecord, maxRecords);
                // A runner taken from the execution queue may already be prepared, and is then not
                // prepared again.
                if (!executor.IsPrepared())
                    executor.Prepare(connection);
                Db2Monitor.TraceCommandText(MonitorTracePoint.AfterEvent, this, GetCommandText());
                return executor;
            }
            catch (Exception ex)
            {
                // Errors are wrapped before tracing, so the trace, the error event and the rethrow
                // all see the same exception object.
                Exception error = Db2BulkException.Wrap(ex);
                Db2Monitor.TraceError(error, this);
                DB2Connection db2Connection = GetDb2Connection();
                if (db2Connection != null)
                {
                    // Avoids raising a second error event while the connection is already raising
                    // one.
                    if (!db2Connection.IsRaisingError())
                        db2Connection.RaiseErrorEvent(error);
                    db2Connection.ReleaseCompletedTransaction();
                }
                // Throws the wrapper only when wrapping produced a new object; otherwise "throw;"
                // keeps the original stack trace.
                if (error != ex)
                    throw error;
                throw;
            }
        }

        /// <summary>
        /// Distinguishes a missing connection from one whose internal connection is not an open
        /// proxy, using separate messages.
        /// </summary>
        private Db2ProxyConnection GetOpenConnection()
        {
            if (GetDb2Connection() == null)
                throw new InvalidOperationException(ResourceMessages.GetString("ConnectionNotInit"));
            Db2ProxyConnection connection = GetDb2Connection().GetInternalConnection() as Db2ProxyConnection;
            if (connection == null)
                throw new InvalidOperationException(ResourceMessages.GetString("ConnNotOpen"));
            return connection;
        }

        /// <summary>
        /// A queued runner takes precedence; otherwise stored procedures get a ScriptRunner and
        /// every other command type gets a ScriptRunnerBase.
        /// </summary>
        private ScriptRunnerBase CreateExecutor(bool prepare, int startRecord, int maxRecords)
        {
            if (GetExecutor() != null)
            {
                m_activeAdapter = GetExecutor();
                return m_activeAdapter;
            }
            else
            {
                m_activeAdapter = CommandType == CommandType.StoredProcedure ? new ScriptRunner(this) : new ScriptRunnerBase(this);
                return m_activeAdapter;
            }
        }

        /// <summary>
        /// state must be the runner returned by BeginExecuteCore; the cast throws for anything
        /// else.
        /// </summary>
        protected override DbDataReader ExecuteReaderCore(CommandBehavior behavior, IDisposable state, int startRecord, int maxRecords)
        {
            try
            {
                ScriptRunnerBase executor = (ScriptRunnerBase)state;
                PrepareParameters(executor);
                Db2Monitor.TraceCommandEvent(MonitorTracePoint.BeforeEvent, this, GetCommandIdentifier(), -1);
                // The connection knows this command is active only during the runner call; the
                // finally block clears it on both success and failure.
                GetDb2Connection().SetActiveCommand(this);
                DB2DataReader reader;
                try
                {
                    // Only a 0/0 window uses the behavior overload. Any other window, such as 0
                    // and 10, goes to the range overload, which does not receive behavior.
                    if (startRecord == 0 && maxRecords == 0)
                    {
                        reader = executor.ExecuteReader(behavior);
                    }
                    else
                    {
                        if (startRecord < 0)
                            throw new ArgumentException(ResourceMessages.GetString("DB2Command_StartRecordPositive"));
                        reader = executor.ExecuteReader(startRecord, maxRecords);
                    }
                }
                finally
                {
                    GetDb2Connection().SetActiveCommand(null);
                }
                // Output values are copied from the native parameters after the reader has been
                // obtained.
                CopyOutputParameters(executor);
                Db2Monitor.TraceCommandEvent(MonitorTracePoint.AfterEvent, this, GetCommandIdentifier(), -1);
                return reader;
            }
            catch (Exception ex)
            {
                Exception error = Db2BulkException.Wrap(ex);
                Db2Monitor.TraceError(error, this);
                if (!GetDb2Connection().IsRaisingError())
                    GetDb2Connection().RaiseErrorEvent(error);
                GetDb2Connection().ReleaseCompletedTransaction();
                if (error != ex)
                    throw error;
                throw;
            }
        }

        /// <summary>
        /// Same sequence as the reader path, but the after-event trace carries the affected-row
        /// count instead of -1.
        /// </summary>
        protected int ExecuteNonQueryCore(CommandBehavior behavior, IDisposable state, int startRecord, int maxRecords)
        {
            try
            {
                ScriptRunnerBase executor = (ScriptRunnerBase)state;
                PrepareParameters(executor);
                Db2Monitor.TraceCommandEvent(MonitorTracePoint.BeforeEvent, this, GetCommandIdentifier(), -1);
                GetDb2Connection().SetActiveCommand(this);
                int result;
                try
                {
                    result = executor.ExecuteNonQuery();
                }
                finally
                {
                    GetDb2Connection().SetActiveCommand(null);
                }
                CopyOutputParameters(executor);
                Db2Monitor.TraceCommandEvent(MonitorTracePoint.AfterEvent, this, GetCommandIdentifier(), result);
                return result;
            }
            catch (Exception ex)
            {
                Exception error = Db2BulkException.Wrap(ex);
                Db2Monitor.TraceError(error, this);
                if (!GetDb2Connection().IsRaisingError())
                    GetDb2Connection().RaiseErrorEvent(error);
                GetDb2Connection().ReleaseCompletedTransaction();
                if (error != ex)
                    throw error;
                throw;
            }
        }

        /// <summary>
        /// Same sequence as the other paths, but output parameters are not copied back afterwards.
        /// </summary>
        protected XmlReader ExecuteXmlReaderCore(IDisposable state)
        {
            try
            {
                ScriptRunnerBase executor = (ScriptRunnerBase)state;
                PrepareParameters(executor);
                Db2Monitor.TraceCommandEvent(MonitorTracePoint.BeforeEvent, this, GetCommandIdentifier(), -1);
                GetDb2Connection().SetActiveCommand(this);
                XmlReader reader;
                try
                {
                    reader = executor.ExecuteXmlReader();
                }
                finally
                {
                    GetDb2Connection().SetActiveCommand(null);
                }
                Db2Monitor.TraceCommandEvent(MonitorTracePoint.AfterEvent, this, GetCommandIdentifier(), -1);
                return reader;
            }
            catch (Exception ex)
            {
                Exception error = Db2BulkException.Wrap(ex);
                Db2Monitor.TraceError(error, this);
                if (!GetDb2Connection().IsRaisingError())
                    GetDb2Connection().RaiseErrorEvent(error);
                GetDb2Connection().ReleaseCompletedTransaction();
                if (error != ex)
                    throw error;
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the runner's native list in collection order; CopyOutputParameters relies on
        /// that order to match native entries by index.
        /// </summary>
        private void PrepareParameters(ScriptRunnerBase executor)
        {
            executor.ResetParameters();
            foreach (DB2Parameter2 parameter in GetParameterCollection())
            {
                executor.GetNativeParameters().Add(parameter.ToNativeParameter());
            }
        }

        internal void CopyOutputParameters(ScriptRunnerBase executor)
        {
            for (int i = 0; i < GetParameterCollection().Count; i++)
            {
                DB2Parameter2 parameter = GetParameterCollection().GetParameterByIndex(i);
                if (parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.ReturnValue)
                {
                    IBM.Data.DB2.DB2Parameter nativeParameter = executor.GetNativeParameters()[i];
                    parameter.SetInnerParameter(nativeParameter);
                }
            }
        }

        /// <summary>
        /// Follows the designer ShouldSerialize convention and returns false without creating a
        /// collection when none exists.
        /// </summary>
        private bool ShouldSerializeParameters()
        {
            if (m_parameters != null)
                return m_parameters.Count > 0;
            else
                return false;
        }

        /// <summary>
        /// Copies the text, type, cloned parameters, connection, UpdatedRowSource and
        /// parameter-check setting; the transaction is not copied. The text is set while the clone
        /// still has the default Text type and no connection.
        /// </summary>
        public Db2Command CloneCommand()
        {
            Db2Command command = new Db2Command();
            command.SetCommandText(GetCommandText());
            command.CommandType = CommandType;
            foreach (DB2Parameter2 parameter in GetParameterCollection())
            {
                command.GetParameterCollection().AddParameter(parameter.CloneParameter());
            }
            command.SetDb2Connection(GetDb2Connection());
            command.UpdatedRowSource = UpdatedRowSource;
            command.SetParameterCheck(ParameterCheck);
            return command;
        }

        object ICloneable.Clone()
        {
            return CloneCommand();
        }

        /// <summary>
        /// Lets internal callers run Prepare.
        /// </summary>
        internal void ApplyPendingState()
        {
            Prepare();
        }

        /// <summary>
        /// Asks the native provider to derive parameters for a stored procedure and wraps
        /// DB2Exception in the bulk exception type. Return-value parameters are left out. Without a
        /// connection, the derived list stays empty.
        /// </summary>
        protected override void DeriveParametersFromFunction(string commandText)
        {
            SetCommandText(commandText);

            List<DB2Parameter2> derivedParameters = new List<DB2Parameter2>();

            try
            {
                if (m_connection != null)
                {
                    // Runs against the underlying native connection, bypassing this wrapper's
                    // execution path.
                    IBM.Data.DB2.DB2Command command = new IBM.Data.DB2.DB2Command(commandText, m_connection.GetNativeConnection().GetNativeConnection());
                    command.CommandType = CommandType.StoredProcedure;

                    IBM.Data.DB2.DB2CommandBuilder.DeriveParameters(command);

                    foreach (IBM.Data.DB2.DB2Parameter nativeParameter in command.Parameters)
                    {
                        if (nativeParameter.Direction != ParameterDirection.ReturnValue)
                        derivedParameters.Add(new DB2Parameter2(nativeParameter));
                    }
                }
            }
            catch (IBM.Data.DB2.DB2Exception Ex)
            {
                throw Db2BulkException.Wrap(Ex);
            }
            
            bool oldMode = ParameterCheck;

            // With checking on, the derived set is merged so existing same-named parameter objects
            // are kept; otherwise the collection is cleared and refilled.
            if (oldMode)
            {
                DB2ParameterCollection newParameters = new DB2ParameterCollection(null);
                foreach (DB2Parameter2 newParameter in derivedParameters)
                {
                    newParameters.AddParameter(newParameter);
                }
                this.SetDB2ParameterCollection(newParameters);
            }
            else
            {
                GetParameterCollection().Clear();
                foreach (DB2Parameter2 parameter in derivedParameters)
                {
                    GetParameterCollection().AddParameter(parameter);
                }
            }
        }

        /// <summary>
        /// Created on demand with this command as owner, unlike the ownerless collections built by
        /// a scan.
        /// </summary>
        public DB2ParameterCollection GetParameterCollection()
        {
            if (m_parameters == null)
                m_parameters = new DB2ParameterCollection(this);
            return m_parameters;
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get
            {
                return GetParameterCollection();
            }
        }

        /// <summary>
        /// Any assignment, including one made inside SetDb2Connection, marks the timeout as
        /// explicitly set.
        /// </summary>
        public override int CommandTimeout
        {
            get { return base.CommandTimeout; }
            set
            {
                base.CommandTimeout = value;
                m_isCommandTimeoutSet = true;
            }
        }

        public DB2Connection GetDb2Connection()
        {
            return (DB2Connection)Connection;
        }

        /// <summary>
        /// Assigning Connection goes through the DbConnection setter, which may apply provider
        /// defaults. If the timeout was never set explicitly, the connection settings supply it,
        /// and the flag is then reset because the CommandTimeout setter has just turned it on.
        /// </summary>
        public void SetDb2Connection(DB2Connection value)
        {
            Connection = value;
            if (!m_isCommandTimeoutSet && m_connection != null)
            {
                Db2ConnectionSettings options = m_connection.ConnectionSettings;
                if (options != null)
                {
                    CommandTimeout = options.GetCommandTimeout();
                    m_isCommandTimeoutSet = false;
                }
            }
        }

        public string GetCommandText()
        {
            return base.CommandText;
        }

        /// <summary>
        /// Scans only when parameter checking is on and the type is Text, so stored-procedure names
        /// are never parsed for placeholders.
        /// </summary>
        public void SetCommandText(string value)
        {
            base.CommandText = value;
            if (ParameterCheck && CommandType == CommandType.Text)
                ResolveParameters(value);
        }

        /// <summary>
        /// The setter applies provider command defaults once, on the first non-null connection;
        /// setting the same connection again skips the field update.
        /// </summary>
        protected override DbConnection DbConnection
        {
            get
            {
                return m_connection;
            }
            set
            {
                if ((value != m_connection))
                {
                    m_connection = (DB2Connection)value;
                }
                if (m_connection != null && m_shouldSerializeCommandTimeout)
                {
                    CommandDefaults.Apply(m_connection.GetProvider().GetCommandDefaults(), this);
                    m_shouldSerializeCommandTimeout = false;
                }
            }
        }

        /// <summary>
        /// Returns the explicit transaction while it is not completed, otherwise the connection's
        /// current transaction, or null when there is no connection.
        /// </summary>
        protected override DbTransaction DbTransaction
        {
            get
            {
                if ((m_transaction != null) && !m_transaction.IsCompleted())
                {
                    return m_transaction;
                }
                else if (m_connection == null)
                {
                    return null;
                }
           
                return m_connection.CurrentTransaction();
            }
            // Accepts only null or a DB2Transaction; any other transaction type throws
            // ArgumentException.
            set
            {
                var v = value as DB2Transaction;
                if ((v == null) && (value != null))
                    throw new ArgumentException("value");
                
                m_transaction = v;          
            }
        }

        public DB2Transaction GetTransaction()
        {
            return (DB2Transaction)Transaction;
        }

        public void SetTransaction(DB2Transaction value)
        {
            Transaction = value;
        }

        /// <summary>
        /// A queued execution item, when present, is the runner CreateExecutor reuses.
        /// </summary>
        internal ScriptRunnerBase GetExecutor()
        {
            return (ScriptRunnerBase)IndirectExecutionQueueItem;
        }

        /// <summary>
        /// The processed command text serves as the identifier in trace events.
        /// </summary>
        internal string GetCommandIdentifier()
        {
            return ProcessedCommandText;
        }

        /// <summary>
        /// The handle comes from the connection field, so a connection must be attached first.
        /// </summary>
        protected override CommandHandle GetCommandHandle()
        {
            return m_connection.GetCommandDescriptor();
        }
    }
}
