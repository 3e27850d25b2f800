/*
 * Implements a SQLite command on top of the shared DBCommand base. It scans the command text for
 * SQLite placeholders, keeps a user-facing parameter collection plus a flat list of the bound
 * input parameters, and turns each execution into a ScriptExecutor that a SQLiteDataReader reads
 * from. ApplyCommandText snapshots the current parameters into preparedParams and then rebuilds
 * the collection from the placeholders found, reusing snapshot entries that match by name.
 * Execution runs CreateExecutionHandle and then CreateReader, and the executor's AutoCommit flag
 * carries the scroll choice between them. parameterCollection and preparedParams are created
 * together on first access, so they are either both null or both set.
 */
using System;
using System.Text;
using System.Data;
using System.ComponentModel;
using System.Collections;
using System.Data.Common;
using System.ComponentModel.Design.Serialization;

using Devart.Common;
using Devart.Common.Devart.Data.SQLite1141465;

namespace Devart.Data.SQLite
{
    /// <include file='doc/include/SQLiteCommand.xml' path='doc/class[@name="SQLiteCommand"]/*'/>
    [
    DesignerAttribute("Devart.Data.SQLite.Design.SQLiteCommandDesigner, Devart.Data.SQLite.Design"),
    ToolboxItem(true),
    DesignTimeVisible(true),
    TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design"),
    ResDescription("DbCommand_Description"),
    DesignerSerializer("Devart.Data.SQLite.Design.SQLiteCommandSerializer, Devart.Data.SQLite.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")
    ]
    class SQLiteCommand : DBCommand, ICloneable
    {
        /// <summary>
        /// Connection the command runs on. CreateExecutionHandle, CreateReader, BuildCommandText
        /// and PoolManager dereference it without a null check, so a connection must be assigned
        /// before any of them run.
        /// </summary>
        private SQLiteConnection sqliteConnection;

        /// <summary>
        /// Created lazily by GetParameters. It holds the parameters the user sees, and RewriteSql
        /// rebuilds it from the placeholders in the text.
        /// </summary>
        private SQLiteParameterCollection parameterCollection;

        /// <summary>
        /// Flat list of the collection's input parameters, refilled by RebuildBoundParameters.
        /// CreateReader hands it to the executor as its Parameters, and RewriteSql reads it as the
        /// snapshot to copy parameters from.
        /// </summary>
        private ArrayList preparedParams;

        /// <summary>
        /// Row id read from the statement handle after each CreateReader. GetRecordCount returns
        /// it, and it stays 0 until the first reader is created.
        /// </summary>
        private long lastInsertedRowId;

        /// <summary>
        /// True until the first non-null connection is assigned through DbConnection. At that point
        /// the provider's command defaults are applied once and the flag turns false.
        /// </summary>
        private bool useMonitor = true;

        /// <summary>
        /// Set to true by the CommandTimeout setter, so that SetActiveConnection knows an explicit
        /// timeout exists and does not replace it with the connection default.
        /// </summary>
        private bool commandTimeoutDefault = false;

        /// <include file='doc/include/SQLiteCommand.xml' path='doc/method[@name="ctor_"]/*'/>
        public SQLiteCommand()
            : base()
        {
            // Every constructor forces UpdatedRowSource to None, after any other property has been
            // set.
            UpdatedRowSource = UpdateRowSource.None;
        }

        /// <include file='doc/include/SQLiteCommand.xml' path='doc/method[@name="ctor_String"]/*'/>
        public SQLiteCommand(string sqliteText)
            : base()
        {
            CommandText = sqliteText;
            UpdatedRowSource = UpdateRowSource.None;
        }

        /// <include file='doc/include/SQLiteCommand.xml' path='doc/method[@name="ctor_String_Connection"]/*'/>
        public SQLiteCommand(string sqliteText, SQLiteConnection sqliteConnection)
            : base()
        {
            CommandText = sqliteText;
            // Uses SetActiveConnection rather than the DbConnection property, so the
            // connection-change hook runs and the connection's default timeout can be applied.
            SetActiveConnection(sqliteConnection);
            UpdatedRowSource = UpdateRowSource.None;
        }

        /// <include file='doc/include/SQLiteCommand.xml' path='doc/method[@name="ctor_String_Connection_Transaction"]/*'/>
        public SQLiteCommand(string sqliteText, SQLiteConnection sqliteConnection, SqliteTransaction sqliteTransaction)
            : base()
        {
            CommandText = sqliteText;
            SetActiveConnection(sqliteConnection);
            Transaction = sqliteTransaction;
            UpdatedRowSource = UpdateRowSource.None;
        }

        /// <include file='doc/include/SQLiteCommand.xml' path='doc/method[@name="ctor_String_Transaction"]/*'/>
        public SQLiteCommand(string sqliteText, SqliteTransaction sqliteTransaction)
            : base()
        {
            CommandText = sqliteText;
            // The connection is taken from the transaction itself, so the command and the
            // transaction share one connection.
            SetActiveConnection(sqliteTransaction.GetConnection());
            Transaction = sqliteTransaction;
            UpdatedRowSource = UpdateRowSource.None;
        }

        /// <summary>
        /// Calls internal implementation of the base.DesignTimeInitialize().
        /// </summary>
        protected override void DesignTimeInitialize() {
            // Design-time setup goes through RebindParameters so that the bound list is rebuilt
            // after the base initialization.
            RebindParameters();
        }

        /// <summary>
        /// Runs base design-time initialization and, when a collection exists, refreshes
        /// preparedParams. The parameter collection's CheckCommand calls this.
        /// </summary>
        internal void RebindParameters() {
            base.DesignTimeInitialize();
            if (parameterCollection != null) {
                RebuildBoundParameters();
            }
        }

        /// <summary>
        /// Exposes the base OnParametersChanged notification to the rest of the assembly.
        /// </summary>
        internal void ClearState() {
            OnParametersChanged();
        }

        /// <summary>
        /// Notifies the connection that a statement begins.
        /// </summary>
        protected override void BeginStatement() {
            ((DBPooling)GetActiveConnection()).BeginCommand(this);
        }

        /// <summary>
        /// Notifies the connection that a statement ends.
        /// </summary>
        protected override void EndStatement() {
            GetActiveConnection().EndCommand(this);
        }

        /// <summary>
        /// Passes the opened reader to the connection.
        /// </summary>
        protected override void ApplyReader(DbDataReader reader) {
            ((DBPooling)GetActiveConnection()).AttachReader(reader);
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name. It returns -1 when the list is null or no
        /// name matches, and RewriteSql uses it to find a snapshot parameter to copy.
        /// </summary>
        private int FindParameter(ArrayList varList, string paramName) {
            if (varList == null)
                return -1;
            else {
                for (int i = 0; i < varList.Count; i++) {
                    SQLiteParameter variable = (SQLiteParameter)varList[i];
                    if (variable.ParameterName == paramName)
                        return i;
                }
                return -1;
            }
        }

        /// <include file='doc/include/SQLiteCommand.xml' path='doc/method[@name="Prepare"]/*'/>
        public override void Prepare() {
            // Prepare always runs with binding by name, and the caller's BindByName setting is
            // restored afterwards, even if base.Prepare throws.
            bool oldValue = BindByName;
            BindByName = true;
            try {
                base.Prepare();
            }
            finally {
                BindByName = oldValue;
            }
        }

        /// <summary>
        /// Scans the SQL statement and finds all parameters, identified by
        /// '@', ':', '$' or '?'.
        /// </summary>
        /// http://www.sqlite.org/c3ref/bind_blob.html
        /// <param name="sql">SQL statement to be scanned.</param>
        /// <returns>The text of the sql.</returns>
        internal string RewriteSql(string sql)
        {
            // The builder is only read and never edited, so the returned text equals the input, or
            // is empty for null input.
            System.Text.StringBuilder preprocessedSql = new System.Text.StringBuilder(sql);

            bool inLineComment = false;
            bool inMultilineComment = false;
            bool inSQLiteString = false;
            bool inSQLiteQuotedIdentifier = false;
            // A null sql gives length 0, so the loop is skipped and only the collection reset
            // below runs, leaving the command with no parameters.
            int i = 0, sqlLength = sql?.Length ?? 0;
            SQLiteParameterCollection addedParams = null;
            // Counts every placeholder taken, named or not. A bare '?' is named from this count,
            // so in '@a, ?' the '?' becomes "?2".
            int unnamedParam = 0;
            string currentParam = "";
            // Position in preparedParams used for positional binding: each bare '?' without a name
            // match takes the next snapshot entry, in order.
            int indexInPreparedParams = 0;
            while (i < sqlLength)
            {
                char ch = preprocessedSql[i];
                // Each case flips one lexical state. Placeholders are only taken when no comment,
                // string or quoted identifier is open.
                switch (ch)
                {
                    // Only newline ends a line comment; a carriage return alone does not.
                    case '\n':
                        inLineComment = false;
                        break;
                    // Backticks and double quotes share one flag, and it toggles whatever other
                    // state is open.
                    case '`':
                    case '\"':
                        inSQLiteQuotedIdentifier = !inSQLiteQuotedIdentifier;
                        break;
                    case '-':
                        // The lookahead checks i + 1 against the length, so a '-' as the last
                        // character starts nothing.
                        if (!inMultilineComment && !inSQLiteString && !inSQLiteQuotedIdentifier && i + 1 < sqlLength && preprocessedSql[i + 1] == '-')
                        {
                            inLineComment = true;
                        }
                        break;
                    case '/':
                        if (!inLineComment && !inSQLiteString && !inSQLiteQuotedIdentifier && i + 1 < sqlLength && preprocessedSql[i + 1] == '*')
                        {
                            inMultilineComment = true;
                        }
                        break;
                    // A doubled '' inside a string flips the flag twice, so the string state is
                    // unchanged after it.
                    case '\'':
                        if (!inLineComment && !inMultilineComment && !inSQLiteQuotedIdentifier)
                        {
                            inSQLiteString = !inSQLiteString;
                        }
                        break;
                    // Closing is detected at the '*', so the block-comment state turns false one
                    // character before the '/'.
                    case '*':
                        if (!inLineComment && !inSQLiteString && !inSQLiteQuotedIdentifier && inMultilineComment && i + 1 < sqlLength && preprocessedSql[i + 1] == '/')
                        {
                            inMultilineComment = false;
                        }
                        break;
                    case '@':
                    case '$':
                    case ':':
                    case '?':
                        if (!inLineComment && !inMultilineComment && !inSQLiteString && !inSQLiteQuotedIdentifier)
                        {
                            // start points just past the prefix character. The loop below extends
                            // i over ASCII letters, digits and underscores only.
                            int start = ++i;
                            while (i < sqlLength && (
                                ('0' <= preprocessedSql[i] && preprocessedSql[i] <= '9') // isDigit
                                || ('A' <= preprocessedSql[i] && preprocessedSql[i] <= 'Z') // isUpper
                                || ('a' <= preprocessedSql[i] && preprocessedSql[i] <= 'z') // isLower
                                || preprocessedSql[i] == '_'))
                            {
                                i++;
                            }

                            // A bare '@' or ':' with no name after it is not a placeholder, while
                            // a bare '$' or '?' still counts as one.
                            if (i > start || ch == '$' || ch == '?')
                            {
                                unnamedParam++;
                                switch (ch)
                                {
                                    // A '?' followed by a name keeps it with the prefix, so '?3'
                                    // stays "?3". A bare '?' becomes "?" plus the running count.
                                    case '?':
                                        currentParam = preprocessedSql.ToString(start, i - start);
                                        if (ConnectionHelper.HasText(currentParam))
                                            currentParam = "?" + currentParam;
                                        else
                                            currentParam = "?" + unnamedParam;
                                        break;
                                    // '$' and '@' keep their prefix in the name, so '@id' gives
                                    // "@id" and a bare '$' gives "$".
                                    case '$':
                                    case '@':
                                        currentParam = preprocessedSql.ToString(start - 1, i - start + 1);
                                        break;
                                    // ':' drops its prefix, so ':id' is named "id".
                                    case ':':
                                        currentParam = preprocessedSql.ToString(start, i - start);
                                        break;
                                    default:
                                        throw new InvalidOperationException();
                                }

                                // Temporary collection with no owning command. Found parameters
                                // gather here before they replace the real collection.
                                if (addedParams == null)
                                    addedParams = new SQLiteParameterCollection(null);

                                // Looks for a parameter of the same name in the snapshot taken
                                // before this scan, so a reused name keeps its value and type.
                                int preparedIndex = FindParameter(preparedParams, currentParam);
                                // With name binding off, a named placeholder that the snapshot
                                // already holds is skipped here. '?' placeholders never take this
                                // path.
                                if (!BindByName && preparedIndex != -1 && ch != '?')
                                    continue;

                                int index = addedParams.IndexOf(currentParam);
                                // A repeated named placeholder adds only one parameter, but every
                                // '?' adds its own entry.
                                if (index == -1 || ch == '?') {
                                    SQLiteParameter parameter;
                                    if (preparedIndex != -1) {
                                        // A copy is taken because ClearLastParamsOperations below
                                        // empties the snapshot and detaches its parameters from
                                        // the collection.
                                        parameter = ((SQLiteParameter)preparedParams[preparedIndex]).Copy();
                                    } else {
                                        // Positional binding: with name binding off, a '?' with no
                                        // name match takes the next snapshot entry in order. This
                                        // requires at least as many snapshot entries as there are
                                        // such placeholders.
                                        if (!BindByName && ch == '?') {
                                            parameter = ((SQLiteParameter)preparedParams[indexInPreparedParams]).Copy();
                                            if (parameter.ParameterName == "")
                                                parameter.ParameterName = currentParam; // if param without params
                                            indexInPreparedParams++;
                                        }
                                        else {
                                            parameter = CreateParameter();
                                            parameter.ParameterName = currentParam;
                                        }
                                    }
                                    // Resolves name clashes by renaming to "?" plus the count,
                                    // raising the count until the name is free. For example, "?1,
                                    // ?1" adds "?1" and renames the second to "?2".
                                    while (addedParams.Contains(parameter.ParameterName))
                                    {
                                        parameter.ParameterName = "?" + unnamedParam.ToString();
                                        unnamedParam += 1;
                                    }
                                    addedParams.AddParameter(parameter);
                                }
                            }
                        }
                        break;
                }
                i++;
            }

            // Empties the real collection and the snapshot; only the copies held in addedParams
            // survive.
            ClearLastParamsOperations();

            // The collection of parameters can be filled before any user call.
            // This mean that this collection will contain parameters from the
            // previus SQL statement.
            // For resolving mentioned problem, initially collection of parameters
            // is considered as redundant and then replaced by created from SQL.
            if (addedParams != null)
            {
                // Moves parameters in scan order into the command's own collection. Each is
                // removed first, so its owner is cleared before AddParameter sets the real
                // collection as owner.
                while (addedParams.Count > 0)
                {
                    SQLiteParameter parameter = addedParams.GetParameterAt(0);
                    addedParams.RemoveAt(0);
                    GetParameters().AddParameter(parameter);
                }
            }
            // Refills preparedParams from the new collection so the executor sees the rewritten
            // parameter set.
            RebuildBoundParameters();

            return preprocessedSql.ToString();
        }

        /// <summary>
        /// SQLite has no stored procedures, so both stored-procedure hooks throw
        /// NotSupportedException.
        /// </summary>
        protected override string BuildStoredProcedure(string name) {
            throw new NotSupportedException("Stored procedures are not supported in SQLite Server.");
        }

        protected override void PrepareStoredProcedure(string name) {
            throw new NotSupportedException("Stored procedures are not supported in SQLite Server.");
        }

        /// <summary>
        /// The order matters: the rebuild first captures the current parameters into
        /// preparedParams, and RewriteSql then uses them as its snapshot. The rewritten text itself
        /// is discarded.
        /// </summary>
        protected override void ApplyCommandText(string text) {
            RebuildBoundParameters();
            RewriteSql(text);
        }

        /// <summary>
        /// Appends LIMIT and OFFSET clauses to the SQL statement.
        /// </summary>
        /// <param name="sql">string containig a text of SQL statement.</param>
        /// <param name="firstRecord">First record of result set to return.</param>
        /// <param name="maxRecords">The upper limit of records that can be returned with the command.</param>
        /// <returns>A new SQL statement with limit sentence.</returns>
        private string BuildLimitSql(string sql, int firstRecord, int maxRecords)
        {
            // Zero means no limit and no skip. Negative values add no clause of their own either.
            // Example: 10 and 20 become "... LIMIT 20 OFFSET 10", while 5 and 0 become
            // "... LIMIT -1 OFFSET 5".
            if (maxRecords == 0 && firstRecord == 0) return sql;

            StringBuilder sqlBuilder = new StringBuilder(sql);

            if (maxRecords > 0){
                sqlBuilder.Append("\r\n LIMIT ");
                sqlBuilder.Append(maxRecords);
            }

            if (firstRecord > 0){
                // SQLite accepts OFFSET only after a LIMIT, and a negative LIMIT means no upper
                // bound, so -1 is written when only a skip is requested.
                if (maxRecords <= 0)
                    sqlBuilder.Append("\r\n LIMIT -1");
                sqlBuilder.Append("\r\n OFFSET ");
                sqlBuilder.Append(firstRecord);
            }

            return sqlBuilder.ToString();
        }

        /// <summary>
        /// Gives assembly-internal callers access to the protected BuildCommandText.
        /// </summary>
        internal string GetCommandText() {
            return BuildCommandText();
        }

        /// <include file='doc/include/DBCommand.xml' path='doc/method[@name="MonitorText"]/*'/>
        protected override string BuildCommandText()
        {
            // Obtains the native connection before the base builds the text; the returned handle
            // is not used here.
            sqliteConnection.GetNativeConnection();
            return base.BuildCommandText();
        }

        protected override IDisposable CreateExecutionHandle(bool scroll, int firstRecord, int maxRecords) {
            InternalConnection connection = sqliteConnection.GetNativeConnection();
            // Refreshes preparedParams from the current collection before each execution, so edits
            // made since the text was set are included.
            RebuildBoundParameters();
            // With name binding active the command text is rebuilt, but the returned text is not
            // kept.
            if (BindByName && !NoBindByName)
            {
                BuildCommandText();
            }
            SQLiteMonitor.TraceCommand(MonitorTracePoint.BeforeEvent, this, GetExecutionText());
            // Paging is applied here by appending LIMIT and OFFSET to the execution text through
            // BuildLimitSql.
            ScriptExecutor executor = new ScriptExecutor(connection, BuildLimitSql(GetExecutionText(), firstRecord, maxRecords));
            // A positive CommandTimeout is copied to ParameterOffset; zero or a negative value
            // leaves the executor's value unset here.
            if (CommandTimeout > 0)
                executor.ParameterOffset = CommandTimeout;
            executor.IsPrepared = BindByName;
            try {
                // Only non-scroll executions are prepared unbound here; CreateReader resets and
                // binds them later.
                if (!scroll)
                    executor.PrepareUnbound();
                SQLiteMonitor.TraceCommand(MonitorTracePoint.AfterEvent, this, GetExecutionText());
            }
            catch (Exception exception) {
                // Shared error path, also used in CreateReader and Cancel. It traces the
                // exception, lets the native connection handle it, passes ColumnDefinition
                // exceptions to the connection's RaiseError, then rethrows with the original
                // stack.
                InternalConnection errorConnection = GetActiveConnection().GetNativeConnection();
                SQLiteMonitor.TraceException(exception, errorConnection);
                ColumnDefinition sqliteException = exception as ColumnDefinition;
                errorConnection.HandleError(exception);
                if (sqliteException != null) 
                    sqliteConnection.RaiseError(this, sqliteException);
                throw;
            }
            // AutoCommit records the scroll choice for CreateReader: false means the executor must
            // be reset and bound there.
            executor.AutoCommit = scroll;
            return executor;
        }

        protected override DbDataReader CreateReader(CommandBehavior behavior, IDisposable executor, int firstRecord, int maxRecords) {
            InternalConnection connection = sqliteConnection.GetNativeConnection();
            // Refuses to read when the connection has a distributed transaction but no local one.
            if (connection.GetTransaction() == null && connection.GetDistributedTransaction() != null) {
                throw new InvalidOperationException(ErrorMessages.GetString("TransactionNotDisposed"));
            }
            ScriptExecutor sqliteExecutor = (ScriptExecutor)executor;
            try {
                // The executor receives the same list instance as preparedParams, not a copy.
                sqliteExecutor.Parameters = preparedParams;
                if (!sqliteExecutor.AutoCommit) {
                    sqliteExecutor.Reset();
                    sqliteExecutor.BindParameters();
                }
                SQLiteMonitor.TraceTimedCommand(MonitorTracePoint.BeforeEvent, this, sqliteExecutor.ScriptText, -1);
                if (CommandTimeout > 0)
                    sqliteExecutor.ParameterOffset = CommandTimeout;
                sqliteExecutor.IsPrepared = BindByName;
                SQLiteDataReader dr = new SQLiteDataReader(this, sqliteExecutor, behavior);
                dr.InitializeReader();
                sqliteExecutor.Invalidate();
                // Captured right after the reader is initialized, for GetRecordCount.
                lastInsertedRowId = sqliteExecutor.CurrentStatement.GetHandle().GetLastInsertRowId();
                SQLiteMonitor.TraceTimedCommand(MonitorTracePoint.AfterEvent, this, sqliteExecutor.ScriptText, -1);
                return dr;
            }
            catch (Exception exception) {
                InternalConnection errorConnection = sqliteConnection.GetNativeConnection();
                SQLiteMonitor.TraceException(exception, connection);
                ColumnDefinition sqliteException = exception as ColumnDefinition;
                errorConnection.HandleError(exception);
                if (sqliteException != null) 
                    sqliteConnection.RaiseError(this, sqliteException);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds preparedParams from the collection in order. It returns early when no
        /// collection exists and leaves the list empty for an empty collection.
        /// </summary>
        internal void RebuildBoundParameters()
        {
            if (parameterCollection == null)
                return;

            preparedParams.Clear();

            if (parameterCollection.Count == 0)
                return;

            for (int i = 0; i < parameterCollection.Count; i++)
            {
                SQLiteParameter param = parameterCollection.GetParameterAt(i);

                // Validate the parameter direction
                switch (param.Direction)
                {
                    // Input parameters are bound; any other direction stops the rebuild with
                    // NotSupportedException.
                    case ParameterDirection.Input:
                        preparedParams.Add(param);
                        break;
                    case ParameterDirection.InputOutput:
                        throw new NotSupportedException(
                            String.Format("Parameter {0} direction {1} is not supported.", param.ParameterName, param.Direction.ToString()));
                    case ParameterDirection.Output:
                    case ParameterDirection.ReturnValue:
                        throw new NotSupportedException(
                            String.Format("Parameter {0} direction {1} is not supported.", param.ParameterName, param.Direction.ToString()));
                }
            }
        }

        /// <summary>
        /// Interrupts the running statement.
        /// </summary>
        public override void Cancel() {
            try {
                InternalConnection connection = sqliteConnection.GetNativeConnection();
                // Cancel acts on the connection's native handle, not on a statement object of this
                // command.
                connection.GetHandle().Interrupt();
            }
            catch (Exception exception) {
                InternalConnection errorConnection = GetActiveConnection().GetNativeConnection();
                SQLiteMonitor.TraceException(exception, errorConnection);
                ColumnDefinition sqliteException = exception as ColumnDefinition;
                errorConnection.HandleError(exception);
                if (sqliteException != null) 
                    sqliteConnection.RaiseError(this, sqliteException);
                throw;
            }
        }

        //------------------------------------------------------------------
        // ExecuteReader overloads
        //------------------------------------------------------------------
        /// <overload />
        /// <include file='doc/include/SQLiteCommand.xml' path='doc/method[@name="ExecuteReader"][@type="SQLiteDataReader"]/*'/>
        public SQLiteDataReader ExecuteSQLiteReader() 
        {
            // Typed wrappers that cast the base result to SQLiteDataReader. The paging overload
            // passes firstRecord and maxRecords on to InternalExecuteReader.
            return (SQLiteDataReader)ExecuteReader(CommandBehavior.Default);
        }

        /// <overload />
        /// <include file='doc/include/SQLiteCommand.xml' path='doc/method[@name="ExecuteReader"][@type="SQLiteDataReader"]/*' />
        public SQLiteDataReader ExecuteSQLiteReader(CommandBehavior behavior)
        {
            return (SQLiteDataReader)ExecuteReader(behavior);
        }

        /// <overload />
        /// <include file='doc/include/SQLiteCommand.xml' path='doc/method[@name="ExecuteReader_commandBehavior_firstRecord_maxRecords"][@type="SQLiteDataReader"]/*' />
        public SQLiteDataReader ExecuteSQLiteReader(CommandBehavior behavior, int firstRecord, int maxRecords)
        {
            return (SQLiteDataReader)InternalExecuteReader(behavior, firstRecord, maxRecords);
        }

        /// <overload />
        /// <include file='doc/include/SQLiteCommand.xml' path='doc/method[@name="ExecuteReader_IAsyncResult"]/*' />
        public SQLiteDataReader EndSQLiteReader(IAsyncResult asyncResult)
        {
            return (SQLiteDataReader)EndExecuteReader(asyncResult);
        }

        //------------------------------------------------------------------
        // CreateParameter methods
        //------------------------------------------------------------------
        /// <overload/>
        /// <include file='doc/include/SQLiteCommand.xml' path='doc/method[@name="CreateParameter"][@type="SQLiteParameter"]/*'/>
        public new SQLiteParameter CreateParameter() 
        {
            // Returns an unattached parameter; it is not added to Parameters.
            return new SQLiteParameter();
        }

        /// <summary>
        /// Creates and returns a database parameter object.
        /// </summary>
        /// <returns>A database parameter object representing a SQLiteParameter class.</returns>
        protected override DbParameter CreateDbParameter() {
            // Routes the base DbCommand.CreateParameter to the typed factory.
            return CreateParameter();
        }

        /// <include file='doc/include/SQLiteCommand.xml' path='doc/property[@name="Clone"]/*'/>
        public SQLiteCommand CloneCommand() {
            // Builds a command on the same connection with text, type, timeout, visibility,
            // transaction, row source and binding mode copied. Each parameter is added as a Copy,
            // not the same object.
            SQLiteCommand command = new SQLiteCommand();
            command.SetActiveConnection(GetActiveConnection());
            command.CommandType = this.CommandType;
            command.CommandText = this.CommandText;
            command.CommandTimeout = this.CommandTimeout;
            command.DesignTimeVisible = this.DesignTimeVisible;
            command.Transaction = Transaction;
            command.UpdatedRowSource = UpdatedRowSource;
            foreach (SQLiteParameter param in GetParameters()) {
                command.GetParameters().AddParameter(param.Copy());
            }
            command.SetBindByName(BindByName);
            command.UpdatedRowSource = UpdatedRowSource;
            return command;
        }

        object ICloneable.Clone() {
            return CloneCommand();
        }

        protected override void ClearLastParamsOperations() {
            // Acts only once the collection exists; clearing it also detaches each parameter from
            // it.
            if (parameterCollection != null) {
                parameterCollection.Clear();
                preparedParams.Clear();
            }
        }

        /// <include file='doc/include/SQLiteCommand.xml' path='doc/property[@name="LastInsertedRowId"]/*'/>
        public long GetRecordCount()
        {
            return lastInsertedRowId; 
        }

        //------------------------------------------------------------------
        // Properties
        //------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the connection used by this command.
        /// </summary>
        protected override DbConnection DbConnection {
            get {
                return sqliteConnection;
            }
            set {
                // Unlike SetActiveConnection, this setter neither calls OnConnectionChange nor
                // applies the connection's default timeout.
                sqliteConnection = (SQLiteConnection)value;
                if (sqliteConnection != null && useMonitor) {
                    CommandDefaults.Apply(sqliteConnection.GetProvider().GetCommandDefaults(), this);
                    useMonitor = false;
                }
            }
        }

        /// <summary>
        /// Gets the collection of parameters.
        /// </summary>
        protected override DbParameterCollection DbParameterCollection {
            get {
                return GetParameters();
            }
        }

        /// <summary>
        /// Gets the active transaction of the connection.
        /// </summary>
        protected override DbTransaction DbTransaction {
            // An assigned value is not kept. Reads always come from the connection's active
            // transaction, or return null when there is no connection.
            get {
                if (sqliteConnection == null)
                    return null;
                else
                    return sqliteConnection.GetActiveTransaction();
            }
            set {
            }
        }

        /// <summary>
        /// Gets or sets the wait time before terminating the attempt to execute a command.
        /// </summary>
        public override int CommandTimeout {
            get { return base.CommandTimeout; }
            set {
                base.CommandTimeout = value;
                commandTimeoutDefault = true;
            }
        }

        /// <summary>
        /// Gets or sets the SQL statement.
        /// </summary>
        public override string CommandText {
            get {
                return base.CommandText;
            }
            set {
                base.CommandText = value;
            }
        }

        /// <summary>
        /// Gets or sets the command type.
        /// </summary>
        public override CommandType CommandType {
            get {
                return base.CommandType;
            }
            set {
                // StoredProcedure is rejected before the base sees it.
                if(value==CommandType.StoredProcedure)
                    throw new NotSupportedException("Stored procedures are not supported in SQLite Server.");
                base.CommandType = value;
            }
        }

        public SQLiteConnection GetActiveConnection()
        {
            return sqliteConnection;
        }

        public void SetActiveConnection(SQLiteConnection sqliteConnection) {
            // Assigning the same connection again does nothing.
            if (this.sqliteConnection != sqliteConnection) {
                // OnConnectionChange runs before the field is replaced.
                OnConnectionChange();
                this.sqliteConnection = sqliteConnection;
                if (!commandTimeoutDefault && this.sqliteConnection != null) {
                    SQLiteConnectionOptions options = this.sqliteConnection.GetOptions() as SQLiteConnectionOptions;
                    if (options != null) {
                        // This assignment goes through the CommandTimeout setter, which marks the
                        // timeout as explicit. The flag is reset right after, so later connection
                        // changes still apply their defaults.
                        CommandTimeout = options.GetDefaultCommandTimeout();
                        commandTimeoutDefault = false;
                    }
                }
            }
        }

        /// <include file='doc/include/SQLiteCommand.xml' path='doc/property[@name="Parameters"]/*'/>
        public SQLiteParameterCollection GetParameters()
        {
            // Creates the collection and preparedParams together. Other members test only
            // parameterCollection before touching preparedParams.
            if (parameterCollection == null) {
                parameterCollection = new SQLiteParameterCollection(this);
                preparedParams = new ArrayList();
            }
            return parameterCollection;
        }

        /// <include file='doc/include/DBCommand.xml' path='doc/property[@name="UpdatedRowSource"]/*'/>
        public override UpdateRowSource UpdatedRowSource
        {
            get { return base.UpdatedRowSource; }
            set { base.UpdatedRowSource = value; }
        }

        /// <summary>
        /// Gets the pool manager of the connection.
        /// </summary>
        protected override IPoolManager PoolManager
        {
            get { 
                // Requires a connection, since there is no null check.
                return sqliteConnection.GetPoolManager(); 
            }
        }

    }

}
