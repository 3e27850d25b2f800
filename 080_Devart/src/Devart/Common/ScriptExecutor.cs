/*
 * Splits a SQL script into statements and runs them one at a time against an IDbConnection,
 * raising an event after each statement or on a failure. A derived class supplies the parsing
 * through ReadStatement. Statements are either streamed straight from the lexer or parsed once
 * into a cached StatementCollection that is walked by execIndex. Each statement calls back into
 * ExecuteStatement, and RunStatement there creates, runs and disposes a command. Reloading or
 * changing the script bumps Version, which makes SqlStatement objects created earlier throw when
 * they are used.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Threading;

namespace Devart.Common
{
    /// <summary>
    /// Provides the capability to parse and execute SQL script/statement from .sql script or a string.
    /// </summary>
    internal abstract class ScriptExecutor : Component
    {
        /// <summary>
        /// Every Invalidate increments this. Each SqlStatement copies it at creation and compares
        /// it on use, so any statement parsed before the script changed becomes unusable.
        /// </summary>
        internal uint Version = 0;
        private const int DefaultCommandTimeout = 30;

        protected readonly Lexer Script;
        /// <summary>
        /// Null until GetStatements parses the whole script. While it is null, Execute reads
        /// statements straight from the lexer; once it is set, Execute indexes into it with
        /// execIndex.
        /// </summary>
        private StatementCollection statements = null;
        /// <summary>
        /// Set by Abort, and by Cancel through Abort. Execute combines it into its result, so the
        /// run loop stops after the current statement.
        /// </summary>
        private bool halt = false;
        private IDbConnection connection = null;
        private int execIndex = 0;
        /// <summary>
        /// Reader opened by LoadFile and owned by this instance. It is closed by a later LoadFile
        /// and by Dispose. Readers passed to LoadStream or LoadReader are not tracked here.
        /// </summary>
        private StreamReader sr = null;
        /// <summary>
        /// Holds the command only while RunStatement is executing it, so that Cancel has something
        /// to cancel. Otherwise it is null.
        /// </summary>
        private IDbCommand _command;
        private string _siteName;
        private ClientEventHandler _executionError;
        private ParserEventHandler _executionCompleted;
        private int _commandTimeout = DefaultCommandTimeout;
        /// <summary>
        /// Becomes true only when SetCommandTimeout actually changes the value. Until then
        /// GetCommandTimeout prefers the connection-based default.
        /// </summary>
        protected bool timeoutOverridden = false;

        protected ScriptExecutor(Lexer script)
        {
            this.Script = script;
        }

        /// <summary>
        /// Reads the next statement from the script.
        /// </summary>
        protected abstract bool ReadStatement(out SqlStatement statement);

        /// <summary>
        /// Closes the file reader and any live command before the base component disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Close();
            base.Dispose(disposing);
        }

        private void Close()
        {
            if (sr != null)
                sr.Close();
            if (_command != null)
                _command.Dispose();
        }

        #region Public methods

        /// <summary>
        /// Executes all the SQL statements contained in the script.
        /// </summary>
        public void Execute()
        {
            // Clears a halt left by an earlier Abort or Cancel. Without this, a previously
            // cancelled script would stop after its first statement.
            halt = false;
            ConnectionHelper.CheckConnection(connection);
            Reset();
            IDataReader reader = null;
            while (Execute(true, out reader)) /* Skip statements */ ;
        }

        public void LoadStream(Stream s)
        {
            // The stream is wrapped with the system default encoding. The new reader is not stored
            // in sr, so Dispose does not close it.
            Script.SetReader(new StreamReader(s, System.Text.Encoding.Default));
            Invalidate();
        }

        public void LoadFile(string s)
        {
            // Closes a reader from an earlier LoadFile before opening the new file, so repeated
            // loads do not leave files open.
            if (sr != null)
            {
                sr.Close();
                sr = null;
            }
            sr = new StreamReader(s, System.Text.Encoding.Default);
            Script.SetReader(sr);
            Invalidate();
        }

        public void LoadReader(TextReader tr)
        {
            Script.SetReader(tr);
            Invalidate();
        }

        /// <summary>
        /// Runs only the next statement and hands back its reader. It returns false when nothing is
        /// left or execution was halted. Successive calls step through the script.
        /// </summary>
        public bool Open(out IDataReader tr)
        {
            return Execute(false, out tr);
        }

        /// <summary>
        /// Produces one step of execution. It takes the next statement from the lexer, or from the
        /// cached collection, and runs it either as a non-query (skip) or as a reader.
        /// </summary>
        private bool Execute(bool skip, out IDataReader tr)
        {
            ConnectionHelper.CheckConnection(connection);
            tr = null;

            SqlStatement st = null;
            bool res = false;
            try
            {
                // Without a cached collection, the lexer is advanced directly. Once ReadStatement
                // leaves st null, the step reports false and iteration ends.
                if (statements == null)
                    ReadStatement(out st);
                else if (execIndex < statements.Count)
                {
                    st = statements[execIndex];
                    execIndex++;
                }
                if (st != null)
                {
                    if (skip)
                        st.Execute();
                    else
                        tr = st.ExecuteReader();
                    res = true;
                }
            }
            catch (Exception ex)
            {
                string commandText;
                long startOffset, length;
                int lineNumber, linePosition;
                SqlStatementKind statementType;

                SetExecutionError(st, out commandText, out startOffset, out length, out lineNumber, out linePosition, out statementType);

                // The error args get the offset and length cast to int. When st is null, for
                // example because ReadStatement threw, every position value is -1.
                StatementErrorEventArgs executionError = new StatementErrorEventArgs(ex, commandText, (int)startOffset, (int)length, lineNumber, linePosition, statementType);
                RaiseError(executionError);

                // A handler that calls SetHandled(true) lets the script continue with the next
                // statement. Otherwise the original exception is rethrown with its stack intact.
                if (executionError.IsHandled())
                    res = true;
                else
                    throw;
            }

            // A halt set during this statement, through Abort or Cancel, turns a success into
            // false. No executed event is raised for it, and the caller's loop stops.
            res &= !halt;
            if (res)
                RaiseStatementExecuted(st);

            return res;
        }

        #endregion Public methods

        #region ScriptExecutor overridable methods

        /// <summary>
        /// Rewinds to the first statement: the lexer in streaming mode, or the index in cached
        /// mode.
        /// </summary>
        public virtual void Reset()
        {
            if (statements == null)
                Script.Reset();
            else
                execIndex = 0;
        }

        /// <summary>
        /// Called on every script reload. It makes all outstanding SqlStatement objects stale and
        /// drops the cache, so the next GetStatements parses the script again.
        /// </summary>
        protected virtual void Invalidate()
        {
            Version++;
            if (statements != null)
                statements.Clear();
            statements = null;
        }

        /// <summary>
        /// Statements of kind Ignore are skipped: RunStatement creates no command for them and
        /// returns a null reader.
        /// </summary>
        protected virtual bool ShouldExecute(SqlStatement st)
        {
            return st.GetKind() != SqlStatementKind.Ignore;
        }

        protected void Abort()
        {
            halt = true;
        }

        /// <summary>
        /// Copies the field first, so that RunStatement's finally clearing it concurrently cannot
        /// turn the call into a null dereference. It then halts so no further statements run.
        /// </summary>
        public virtual void Cancel()
        {
            IDbCommand command = _command;
            if (command != null)
                command.Cancel();
            Abort();
        }

        /// <summary>
        /// Creates a new instance of SqlStatement class.
        /// </summary>
        /// <param name="position">Offset in the whole text</param>
        /// <param name="length">Length of the SQL statement</param>
        /// <param name="lineNumber">Line number of the SQL statement in text</param>
        /// <param name="linePosition">Position in the line of the SQL statement text</param>
        /// <param name="commandText">Command text</param>
        /// <returns></returns>
        protected SqlStatement CreateStatement(int position, int length, int lineNumber, int linePosition, string commandText, SqlStatementKind statementType)
        {
            // The statement captures the current Version here, so it stays valid only until the
            // next Invalidate.
            return new SqlStatement(this, position, length, lineNumber, linePosition, commandText, statementType);
        }

        internal IDataReader ExecuteStatement(SqlStatement st, bool skip)
        {
            return RunStatement(st, skip);
        }

        /// <summary>
        /// This method should be called to actually execute the SQL statement parsed earlier. Descendants may override it to suit specific DB APIs
        /// </summary>
        /// <param name="st">An SQL statement to execute.</param>
        /// <param name="skip">A flag indicating whether the statement should be executed without returning records.</param>
        /// <returns>An IDataReader object where the records that could be returned by the statement will be placed</returns>
        protected virtual IDataReader RunStatement(SqlStatement st, bool skip)
        {
            IDataReader tr;
            // DecideAction lets a derived class handle the statement on the client. Broken returns
            // whatever reader DecideAction produced without contacting the server. Closed returns
            // that reader as well and also halts the rest of the script. Open sends the statement
            // to the server.
            switch (DecideAction(st, out tr))
            {
                case ConnectionState2.Broken:
                    break;
                case ConnectionState2.Closed:
                    Abort();
                    break;
                case ConnectionState2.Open:
                    // The command is published in _command before it runs, so Cancel can reach it
                    // during ExecuteNonQuery or ExecuteReader.
                    if (ShouldExecute(st))
                    {
                        try
                        {
                            _command = CreateCommand2();
                            _command.CommandTimeout = GetCommandTimeout();
                            PrepareCommand(_command);

                            _command.CommandText = st.GetText();
                            if (skip)
                                _command.ExecuteNonQuery();
                            else
                                tr = _command.ExecuteReader();
                        }
                        finally
                        {
                            // Runs even when execution throws, so a failed statement never leaves
                            // a command in _command for a later Cancel.
                            if (_command != null)
                            {
                                _command.Dispose();
                                _command = null;
                            }
                        }
                    }
                    break;
            }
            return tr;
        }

        /// <summary>
        /// Creates a new instance of IDbCommand interface.
        /// </summary>
        /// <returns>A IDbCommand object</returns>
        protected virtual IDbCommand CreateCommand2()
        {
            return GetConnection().CreateCommand();
        }

        /// <summary>
        /// This method is called immediately prior to statement execution. Descendants may override it to implement client-side semantics of some statements or to bypass a statement.
        /// </summary>
        /// <param name="st">An SQL statement that is to be executed next.</param>
        /// <param name="tr">A result set that is provided by a statement handled on the client side</param>
        /// <returns>The action to take for the statement. If ConnectionState2.Open is returned, the statement is sent to the server.</returns>
        protected virtual ConnectionState2 DecideAction(SqlStatement st, out IDataReader tr)
        {
            tr = null;
            return ConnectionState2.Open;
        }

        /// <summary>
        /// Maps a fixed set of token.Line values to statement kinds. Any other value yields
        /// Unknown.
        /// </summary>
        protected virtual SqlStatementKind ClassifyError(TokenInfo token)
        {
            SqlStatementKind statementType = SqlStatementKind.Unknown;
            switch (token.Line)
            {
                case 2028:
                    statementType = SqlStatementKind.ChangeDB;
                    break;
                case 2029:
                    statementType = SqlStatementKind.GO;
                    break;
                case 2031:
                    statementType = SqlStatementKind.Select;
                    break;
                case 2030:
                    statementType = SqlStatementKind.Insert;
                    break;
                case 2025:
                    statementType = SqlStatementKind.Update;
                    break;
                case 2027:
                    statementType = SqlStatementKind.Delete;
                    break;
                case 2026:
                    statementType = SqlStatementKind.Create;
                    break;
                case 2034:
                    statementType = SqlStatementKind.Drop;
                    break;
                case 2035:
                    statementType = SqlStatementKind.Alter;
                    break;
                case 2032:
                    statementType = SqlStatementKind.Grant;
                    break;
                case 2033:
                    statementType = SqlStatementKind.Revoke;
                    break;
            }
            return statementType;
        }

        protected virtual StatementCollection CreateStatementCollection()
        {
            return new StatementCollection();
        }

        internal string GetStatementText(SqlStatement st)
        {
            return ExtractStatementText(st);
        }

        /// <summary>
        /// Returns the text of a statement taken from the script text.
        /// </summary>
        /// <param name="st">SQL statement parsed from the script</param>
        /// <returns>The SQL statement text</returns>
        protected virtual string ExtractStatementText(SqlStatement st)
        {
            // Slices the statement out of GetScriptText by its stored offset and length. A null
            // statement gives an empty string.
            if (st != null)
                return GetScriptText().Substring(st.GetStartOffset(), st.GetLength());
            else
                return string.Empty;
        }

        /// <summary>
        /// This method is called when the connection changes.
        /// </summary>
        protected virtual void OnConnectionChanged()
        {
        }

        #endregion ScriptExecutor overridable methods

        #region Public properties

        public IDbConnection GetConnection()
        {
            return connection;
        }

        /// <summary>
        /// The connection-change hook runs on every assignment, even when the same connection is
        /// set again.
        /// </summary>
        public void SetConnection(IDbConnection value)
        {
            connection = value;
            OnConnectionChanged();
        }

        /// <summary>
        /// Gets the text of the script.
        /// </summary>
        public virtual string GetScriptText()
        {
            // A missing source text is reported as an empty string, never null.
            string s = Script.GetSourceText();
            if (s == null)
                return "";
            else
                return s;
        }

        /// <summary>
        /// Sets the text of the script.
        /// </summary>
        public virtual void SetScriptText(string value)
        {
            // Setting identical text does nothing, so statements already obtained stay valid.
            // Different text invalidates them.
            if (Script.GetSourceText() != value)
            {
                Script.SetSourceText(value);
                Invalidate();
            }
        }

        /// <summary>
        /// Gets the statements included into the script.
        /// </summary>
        public StatementCollection GetStatements()
        {
            // Cached parsing is refused while the lexer holds a reader, as it does after LoadFile,
            // LoadStream or LoadReader.
            if (Script.GetReader() != null)
                throw new InvalidOperationException();

            // Parses the whole script once, from its start, and keeps the result until the next
            // Invalidate. Later calls return the same collection.
            if (statements == null)
            {
                statements = CreateStatementCollection();
                Script.Reset();
                SqlStatement s;
                while (ReadStatement(out s))
                {
                    statements.AddStatement(s);
                }

                // A fresh parse also restarts execution at the first cached statement.
                execIndex = 0;
            }
            return statements;
        }

        public int GetCommandTimeout()
        {
            // Uses the overridable default only when a connection is set and no explicit value has
            // been set. On a new instance with no connection, this gives 30.
            if (!timeoutOverridden && GetConnection() != null)
                return GetDefaultCommandTimeout();
            else
                return _commandTimeout;
        }

        public void SetCommandTimeout(int value)
        {
            if (value < 0)
                throw new ArgumentException(Messages.GetString("InvalidCommandTimeout", value));
            // Setting the value it already holds does not count as an override. For example,
            // SetCommandTimeout(30) on a new instance leaves the connection default in effect.
            if (_commandTimeout != value)
            {
                _commandTimeout = value;
                timeoutOverridden = true;
            }
        }

        protected virtual int GetDefaultCommandTimeout()
        {
            return _commandTimeout;
        }
        #endregion Public properties

        #region Private methods

        private void PrepareCommand(object command)
        {
            // Only command types that expose a Name property are touched; any other command is
            // left unnamed.
            PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(command).Find("Name", false);
            if (propertyDescriptor != null)
                if (ConnectionHelper.IsNullOrEmpty(GetSiteName()))
                {
                    // With no site name, the command is named after the short class name plus the
                    // hash code. For example, "A.B.MyScript" with hash 42 gives "MyScript42".
                    string s = GetType().FullName;
                    int i = s.LastIndexOfAny(new[] {'.'});
                    propertyDescriptor.SetValue(command, s.Substring(i + 1, s.Length - i - 1) + GetHashCode().ToString());
                }
                else
                    propertyDescriptor.SetValue(command, GetSiteName());
        }

        #endregion Private methods

        #region Notification methods

        public void AddError(ClientEventHandler handler)
        {
            // A lock-free subscribe: if another thread replaced the delegate between the read and
            // the exchange, CompareExchange returns that newer value and the combine is retried
            // against it.
            ClientEventHandler current = _executionError;
            ClientEventHandler previous;
            do
            {
                previous = current;
                ClientEventHandler combined = (ClientEventHandler)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref _executionError, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }

        public void RemoveError(ClientEventHandler handler)
        {
            ClientEventHandler current = _executionError;
            ClientEventHandler previous;
            do
            {
                previous = current;
                ClientEventHandler remaining = (ClientEventHandler)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref _executionError, remaining, previous);
            } while (!ReferenceEquals(current, previous));
        }

        public void AddStatementExecuted(ParserEventHandler handler)
        {
            ParserEventHandler current = _executionCompleted;
            ParserEventHandler previous;
            do
            {
                previous = current;
                ParserEventHandler combined = (ParserEventHandler)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref _executionCompleted, combined, previous);
            } while (!ReferenceEquals(current, previous));
        }

        public void RemoveStatementExecuted(ParserEventHandler handler)
        {
            ParserEventHandler current = _executionCompleted;
            ParserEventHandler previous;
            do
            {
                previous = current;
                ParserEventHandler remaining = (ParserEventHandler)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref _executionCompleted, remaining, previous);
            } while (!ReferenceEquals(current, previous));
        }

        /// <summary>
        /// Gets the script name.
        /// </summary>
        public string GetSiteName()
        {
            // A sited component reports the site's name. Otherwise it reports the stored name, or
            // an empty string if none was set.
            return Site != null ? Site.Name : _siteName == null ? string.Empty : _siteName;
        }

        /// <summary>
        /// Sets the script name.
        /// </summary>
        public void SetSiteName(string value)
        {
            // Ignored while the component is sited, because the site's name takes precedence.
            if (Site == null)
                _siteName = value ?? string.Empty;
        }

        /// <summary>
        /// Extracts a statement's position data for the event args. With a null statement,
        /// everything is -1 or null.
        /// </summary>
        private static void SetExecutionError(SqlStatement st, out string commandText, out long startOffset, out long length, out int lineNumber, out int linePosition, out SqlStatementKind statementType)
        {
            commandText = null;
            startOffset = -1;
            length = -1;
            lineNumber = -1;
            linePosition = -1;
            statementType = (SqlStatementKind)(-1);
            if (st != null)
            {
                commandText = st.GetText();
                lineNumber = st.GetLine();
                linePosition = st.GetColumn();
                statementType = st.GetKind();
                // Non-negative offsets and lengths pass through unchanged. A negative one has the
                // constant added, so -1 becomes 4294967293.
                startOffset = st.GetStartOffset() >= 0 ? st.GetStartOffset() : 4294967294L + st.GetStartOffset();
                length = st.GetLength() >= 0 ? st.GetLength() : 4294967294L + st.GetLength();
            }
        }

        protected void RaiseError(StatementErrorEventArgs e)
        {
            // Reads the field once so a handler removed concurrently cannot leave it null at the call.
            ClientEventHandler handler = this._executionError;
            if (handler != null)
                handler(this, e);
        }

        protected void RaiseStatementExecuted(SqlStatement st)
        {
            // The position data is built only when someone is subscribed, which avoids the work of
            // the CheckRelevance calls otherwise.
            ParserEventHandler handler = _executionCompleted;
            if (handler != null)
            {
                string commandText;
                long startOffset, length;
                int lineNumber, linePosition;
                SqlStatementKind statementType;
                SetExecutionError(st, out commandText, out startOffset, out length, out lineNumber, out linePosition, out statementType);
                handler(this, new StatementExecutedEventArgs(commandText, startOffset, length, lineNumber, linePosition, statementType));
            }
        }

        #endregion Notification methods
    }
}
