/*
 * Provides PostgreSQL parts built on Devart.Common bases: a script runner, a bulk loader, typed
 * loader columns, design-time converters, an error reporter, and protocol and text constants.
 * PgSqlScript tokenizes SQL from a string, stream or reader and hands each statement to Executed
 * handlers, which may supply a reader and a ScriptAction. PgSqlLoader writes rows as COPY data.
 * Columns are set by hand or by FillColumnsFromSchema, and each row is filled with SetValue and
 * encoded by WriteRow into a buffer of CopyData messages. Load, which Dispose also runs, sends the
 * end marker and CopyDone and reads the server's reply, raising the Error event before rethrowing
 * a failure.
 */
using System;

namespace Devart.Data.PostgreSql {
    [System.ComponentModel.Designer("Devart.Data.PostgreSql.Design.PgSqlScriptDesigner, Devart.Data.PostgreSql.Design")]
    [Devart.Common.ResourceKey("DbScript_Description")]
    internal class PgSqlScript : Devart.Common.ScriptBase {
        /// <summary>
        /// Multicast Executed handler list, changed only through AddExecuted and RemoveExecuted. It
        /// is null when no handler is attached, and ExecuteReader then just returns Continue.
        /// </summary>
        private PgSqlExecuteEventHandler executed;

        public PgSqlScript() :
            this((string)null, (PgSqlConnection)null) {
        }

        public PgSqlScript(string sql) :
            this(sql, (PgSqlConnection)null) {
        }

        /// <summary>
        /// The sql string and connection are passed on unchanged, including null, so a script can
        /// be created empty and given its connection later.
        /// </summary>
        public PgSqlScript(string sql, PgSqlConnection connection) :
            base(new Devart.Common.Tokenizer(sql, PgSqlConnectionDefaults.Keywords, PgSqlConnectionDefaults.Delimiters, Devart.Common.ParseOptions.SkipComments | Devart.Common.ParseOptions.SkipWhitespace)) {
            this.Connection(connection);
            ConnectionString(sql);
        }

        public PgSqlScript(System.IO.Stream stream) :
            this(stream, (PgSqlConnection)null) {
        }

        public PgSqlScript(System.IO.TextReader reader) :
            this(reader, (PgSqlConnection)null) {
        }

        /// <summary>
        /// The stream is wrapped in a StreamReader that uses EncodingHelper.DefaultEncoding, so the
        /// script bytes are decoded with that encoding. Use the TextReader overload to decode with
        /// another one.
        /// </summary>
        public PgSqlScript(System.IO.Stream stream, PgSqlConnection connection) :
            base(new Devart.Common.Tokenizer(new System.IO.StreamReader(stream, EncodingHelper.DefaultEncoding), PgSqlConnectionDefaults.Keywords, PgSqlConnectionDefaults.Delimiters, Devart.Common.ParseOptions.SkipComments | Devart.Common.ParseOptions.SkipWhitespace)) {
            this.Connection(connection);
        }

        public PgSqlScript(System.IO.TextReader reader, PgSqlConnection connection) :
            base(new Devart.Common.Tokenizer(reader, PgSqlConnectionDefaults.Keywords, PgSqlConnectionDefaults.Delimiters, Devart.Common.ParseOptions.SkipComments | Devart.Common.ParseOptions.SkipWhitespace)) {
            this.Connection(connection);
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Connection() is dereferenced without a check, so calling this with no connection
        /// attached throws NullReferenceException. Every command is created on that connection with
        /// UseExtendedProtocol and KeepConnectionOpen set to true before it is returned.
        /// </summary>
        protected override System.Data.IDbCommand CreateCommand() {
            PgSqlCommand command = this.Connection().CreateCommand();
            command.SetUseExtendedProtocol(true);
            command.SetKeepConnectionOpen(true);
            return command;
        }

        /// <summary>
        /// When timeoutApplied is false and a connection is attached whose Options are a
        /// PgSqlConnectionOptions, copies that CommandTimeout onto the script. With other options
        /// types, or with no connection, nothing changes.
        /// </summary>
        protected override void SyncFromServer() {
            if (!timeoutApplied && this.Connection() != null) {
                PgSqlConnectionOptions options = this.Connection().Options as PgSqlConnectionOptions;
                if (options != null) {
                    this.SetCommandTimeout(options.CommandTimeout());
                    timeoutApplied = false;
                }
            }
        }

        /// <summary>
        /// Typed view of the connection held by the base class; the cast throws
        /// InvalidCastException if the base holds a connection of another type.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public PgSqlConnection Connection() {
            return (PgSqlConnection)this.GetConnection();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Connection(PgSqlConnection connection) {
            base.SetConnection(connection);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public override string ConnectionString() {
            return base.ConnectionString();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public override void ConnectionString(string value) {
            base.ConnectionString(value);
        }

        protected override int GetRecordsAffected() {
            if (this.Connection() != null && this.Connection().Options != null) {
                return ((PgSqlConnectionOptions)this.Connection().Options).CommandTimeout();
            }
            else {
                return base.GetRecordsAffected();
            }
        }

        /// <summary>
        /// Does not run the statement itself. It raises Executed with the statement's text, start
        /// and end offsets, line, column and statement type, then returns whatever reader and
        /// ScriptAction the handlers left in the args. All handlers share one args object, so the
        /// last one to set Reader or Action wins. With no handlers the reader stays null and
        /// Continue is returned.
        /// </summary>
        protected override Devart.Common.ScriptAction ExecuteReader(Devart.Common.ScriptStatement statement, out System.Data.IDataReader reader) {
            reader = null;
            Devart.Common.ScriptAction action = Devart.Common.ScriptAction.Continue;
            if (executed != null) {
                PgSqlExecuteEventArgs args = new PgSqlExecuteEventArgs(statement.Text(), statement.StartOffset(), statement.EndOffset(), statement.LineNumber(), statement.ColumnNumber(), statement.StatementType());
                executed(this, args);
                reader = args.Reader();
                return args.Action;
            }
            else {
                return action;
            }
        }

        /// <summary>
        /// Lock-free add: the handler is combined with a snapshot of executed, and CompareExchange
        /// stores the result only if executed still holds that snapshot. If another thread changed
        /// the field meanwhile, the loop retries with the newer value, so no concurrent add or
        /// remove is lost.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void AddExecuted(PgSqlExecuteEventHandler handler) {
            PgSqlExecuteEventHandler current = executed;
            PgSqlExecuteEventHandler previous;
            do {
                previous = current;
                PgSqlExecuteEventHandler combined = (PgSqlExecuteEventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref executed, combined, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Uses the same compare-and-swap loop as AddExecuted, with Delegate.Remove. Removing a
        /// handler that is not attached leaves the list as it was, and removing the last one sets
        /// executed back to null.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveExecuted(PgSqlExecuteEventHandler handler) {
            PgSqlExecuteEventHandler current = executed;
            PgSqlExecuteEventHandler previous;
            do {
                previous = current;
                PgSqlExecuteEventHandler combined = (PgSqlExecuteEventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref executed, combined, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Read-only EventArgs view of a ScriptMessage. Each getter forwards to the wrapped message on
    /// every read, so a null message makes any getter throw NullReferenceException.
    /// </summary>
    internal sealed class ServerMessageArgs : System.EventArgs {
        private Devart.Common.ScriptMessage message;

        internal ServerMessageArgs(Devart.Common.ScriptMessage message) {
            this.message = message;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string Message() {
            return message.Message();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public long StartOffset() {
            return message.StartOffset();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public long EndOffset() {
            return message.EndOffset();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int Severity() {
            return message.Severity();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int ErrorCode() {
            return message.ErrorCode();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public System.Data.StatementType Category() {
            return message.Category();
        }
    }

    [System.ComponentModel.TypeConverter(typeof(PgSqlColumnConverter))]
    internal class PgSqlColumn2 : Devart.Common.ColumnBase {
        private PgSqlType dataType = PgSqlType.VarChar;

        public PgSqlColumn2() {
        }

        public PgSqlColumn2(string name, PgSqlType dataType) :
            this(name, dataType, 0) {
        }

        public PgSqlColumn2(string name, PgSqlType dataType, int size) :
            this(name, dataType, size, 0, 0) {
        }

        public PgSqlColumn2(string name, PgSqlType dataType, int size, int precision, int scale) :
            base(name, size, precision, scale) {
            this.dataType = dataType;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public PgSqlType DataType() {
            return dataType;
        }

        /// <summary>
        /// Changing the type does not clear a stored size. A size set while the type was VarChar
        /// reappears if the type is later switched back to Char or VarChar.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void DataType(PgSqlType value) {
            dataType = value;
        }

        /// <summary>
        /// For any type other than Char or VarChar, the getter reports 0 and the setter drops the
        /// value. Example: a VarChar column given Size 50 reports 50, and the same column switched
        /// to Int reports 0. Code that sets both must set DataType first, as FillColumnsFromSchema
        /// does.
        /// </summary>
        public override int Size { get {
            if (dataType != PgSqlType.Char && dataType != PgSqlType.VarChar) {
                return 0;
            }
            else {
                return base.Size;
            }
        }
            set {
            if (dataType == PgSqlType.Char || dataType == PgSqlType.VarChar) {
                base.Size = value;
            }
        } }
    }

    [System.Reflection.DefaultMember("Item")]
    [System.ComponentModel.ListBindable(false)]
    internal class PgSqlColumnCollection : Devart.Common.ColumnCollectionBase {
        [System.Runtime.CompilerServices.SpecialName]
        public PgSqlColumn2 Item(int index) {
            return (PgSqlColumn2)this.GetItem(index);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Item(int index, PgSqlColumn2 column) {
            base.SetItem(index, column);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public PgSqlColumn2 Item(string name) {
            return (PgSqlColumn2)this.GetItem(name);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Item(string name, PgSqlColumn2 column) {
            base.SetItem(name, column);
        }

        /// <summary>
        /// The size passed here is kept only when dataType is Char or VarChar, as PgSqlColumn2.Size
        /// decides; precision and scale are kept as given.
        /// </summary>
        public int Add(string name, PgSqlType dataType, int size, int precision, int scale) {
            PgSqlColumn2 column = new PgSqlColumn2(name, dataType, size, precision, scale);
            return this.Add(column);
        }
    }

    [System.ComponentModel.Design.Serialization.DesignerSerializer("Devart.Data.PostgreSql.Design.PgSqlLoaderSerializer, Devart.Data.PostgreSql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
    [Devart.Common.ResourceKey("DbLoader_Description")]
    [System.ComponentModel.Designer("Devart.Data.PostgreSql.Design.PgSqlLoaderDesigner, Devart.Data.PostgreSql.Design")]
    internal sealed partial class PgSqlLoader : Devart.Common.ConnectionBase2 {
        /// <summary>
        /// Text is the default value returned by Mode; WriteRow and FinishCopy choose between text
        /// and binary rows by the textMode field.
        /// </summary>
        private PgSqlLoaderMode mode = PgSqlLoaderMode.Text;
        /// <summary>
        /// Outgoing COPY bytes not yet sent. On protocol 3.0 it holds one CopyData message: the
        /// type byte at offset 0, a length placeholder at offsets 1 to 4, then the encoded rows.
        /// </summary>
        private System.IO.MemoryStream buffer;
        /// <summary>
        /// Current row, one slot per column, filled by SetValue and read by WriteRow. Slots are not
        /// cleared after a row is written, so a column not set again keeps its previous value in
        /// the next row.
        /// </summary>
        private object[] values;
        private PgSqlCommand command;
        /// <summary>
        /// Load treats an open reader as a COPY still in progress and sends the end of data only in
        /// that case.
        /// </summary>
        private PgSqlDataReader reader;
        /// <summary>
        /// Set once a CopyData header has been written into buffer; FlushBuffer clears it, so the
        /// next row starts a new message.
        /// </summary>
        private bool copyStarted;
        private bool textMode;
        /// <summary>
        /// dateStyle and encoding are handed to the PgSqlUtils converters when values are turned
        /// into bytes or text.
        /// </summary>
        private string dateStyle;
        private System.Text.Encoding encoding;
        private bool truncate;
        /// <summary>
        /// Custom format strings for DateTime.ToString; CompactDateTimeFormat has no separators, so
        /// it yields 14 digits.
        /// </summary>
        internal const string DateFormat = "yyyy-MM-dd";
        internal const string TimeFormat = "HH:mm:ss";
        internal const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        internal const string CompactDateTimeFormat = "yyyyMMddHHmmss";

        /// <summary>
        /// The table name defaults to the empty string and the connection to null;
        /// FillColumnsFromSchema checks both before it uses them.
        /// </summary>
        public PgSqlLoader() :
            this(string.Empty) {
        }

        public PgSqlLoader(string tableName) :
            this(tableName, (PgSqlConnection)null) {
        }

        public PgSqlLoader(string tableName, PgSqlConnection connection) {
            this.TableName(tableName);
            this.Connection(connection);
        }

        /// <summary>
        /// Disposing finishes any COPY still in progress by calling Load. Every exception from it,
        /// including one left unhandled by Error handlers, is swallowed so that base disposal
        /// always runs; call Load directly to observe failures.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                if (disposing) {
                    Load();
                }
            }
            catch {
            }
            base.Dispose(disposing);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public PgSqlConnection Connection() {
            return (PgSqlConnection)this.GetConnection();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Connection(PgSqlConnection connection) {
            base.SetConnection(connection);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string TableName() {
            return base.GetTableName();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void TableName(string value) {
            base.SetTableName(value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public PgSqlLoaderMode Mode() {
            return mode;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Mode(PgSqlLoaderMode value) {
            mode = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool Truncate() {
            return truncate;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Truncate(bool value) {
            truncate = value;
        }

        /// <summary>
        /// Null-safe: returns false when the collection is null or empty.
        /// </summary>
        private bool HasColumns() {
            if (this.Columns() != null) {
                return this.Columns().Count > 0;
            }
            return false;
        }

        /// <summary>
        /// Null-safe clear; does nothing when no collection exists.
        /// </summary>
        private void ClearColumns() {
            if (this.Columns() != null) {
                this.Columns().Clear();
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public PgSqlColumnCollection Columns() {
            return (PgSqlColumnCollection)this.GetColumns();
        }

        /// <summary>
        /// loading is cleared before anything else, so any later call, including the one from
        /// Dispose, returns at once. Only while the reader is open does FinishCopy send the end
        /// marker and CopyDone. Server replies are then read with ReadMessages on the simple
        /// protocol or with ReceiveUntilReady on the extended one. The finally block closes the
        /// reader on success and on failure.
        /// </summary>
        public override void Load() {
            if (!loading) {
                return;
            }
            loading = false;
            if (reader != null && !reader.IsClosed) {
                try {
                    this.FinishCopy();
                    if (!this.command.GetUseExtendedProtocol()) {
                        this.Connection().GetInternalConnection().ServerConnection.ReadMessages(true, true);
                    }
                    else {
                        this.Connection().GetInternalConnection().ServerConnection.ReceiveUntilReady(false);
                    }
                }
                catch (System.Exception ex) {
                    // The loader state is dropped first. If HandleFatalError returns true, the
                    // exception is rethrown without raising Error. Otherwise Error handlers
                    // receive it, as null in the args when it is not a PgSqlException, and it is
                    // rethrown unless one of them sets Handled.
                    this.Cleanup();
                    if (this.Connection().GetInternalConnection().HandleFatalError(ex)) {
                        throw ex;
                    }
                    else {
                        LoaderErrorEventArgs args = new LoaderErrorEventArgs(ex as PgSqlException);
                        LoaderErrorEventHandler handler = (LoaderErrorEventHandler)Events[Devart.Common.ConnectionBase2.ErrorEventKey];
                        if (handler != null) {
                            handler(this, args);
                        }
                        if (!args.Handled()) {
                            throw ex;
                        }
                    }
                }
                finally {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Resets the loader to its idle state. buffer and command are dereferenced without null
        /// checks, so this must only run while a load is set up. The reader is not closed here, so
        /// callers close it themselves.
        /// </summary>
        private void Cleanup() {
            loading = false;
            buffer.Close();
            buffer = null;
            values = null;
            command.Dispose();
            command = null;
            copyStarted = false;
        }

        /// <summary>
        /// Makes the base collection a PgSqlColumnCollection, which the cast in Columns() relies
        /// on.
        /// </summary>
        protected override Devart.Common.ColumnCollectionBase CreateColumnCollection() {
            return new PgSqlColumnCollection();
        }

        /// <summary>
        /// Names are quoted only when PgSqlUtils.QuoteIfNeed finds it necessary. Columns are stored
        /// already quoted by CreateColumn and FillColumnsFromSchema.
        /// </summary>
        protected override string QuoteName(string name) {
            return PgSqlUtils.QuoteIfNeed(name);
        }

        protected override string UnQuoteName(string name) {
            return PgSqlUtils.UnQuoteName(name);
        }

        /// <summary>
        /// The CLR type is mapped through PgSqlUtils.TypeToPgSqlType. The two-argument constructor
        /// is used, so size, precision and scale start at 0.
        /// </summary>
        protected override Devart.Common.ColumnBase CreateColumn(string name, System.Type type) {
            return new PgSqlColumn2(this.QuoteName(name), PgSqlUtils.TypeToPgSqlType(type));
        }

        /// <summary>
        /// Replaces the columns with the table's writable ones. The quoted table name is run as a
        /// TableDirect command with SchemaOnly and KeyInfo, so only metadata is read.
        /// </summary>
        public override void FillColumnsFromSchema() {
            this.CheckConnection();
            this.CheckTableName();
            this.Columns().Clear();
            // The using block disposes the schema command only after the inner finally has closed
            // its reader.
            using (PgSqlCommand schemaCommand = new PgSqlCommand()) {
                schemaCommand.CommandText = this.QuoteTableName(this.TableName());
                schemaCommand.CommandType = System.Data.CommandType.TableDirect;
                schemaCommand.SetConnection(this.Connection());
                PgSqlDataReader schemaReader = schemaCommand.ExecuteDataReader(System.Data.CommandBehavior.SchemaOnly | System.Data.CommandBehavior.KeyInfo);
                try {
                System.Data.DataTable schemaTable = schemaReader.BuildSchemaTable(false);
                for (int i = 0; i < schemaTable.Rows.Count; i++) {
                    // ProviderType holds the server's type id, which is mapped to a PgSqlType
                    // using the connection's type information.
                    PgSqlType dataType = DataTypeMap.GetPgSqlType((int)schemaTable.Rows[i]["ProviderType"], this.Connection());
                    // A column is kept unless it is Int or BigInt and its default starts with
                    // nextval( or IsAutoIncrement is true; such columns are left for the server to
                    // fill. Example: an integer id defaulting to nextval(...) is skipped, while a
                    // text column with the same default is kept because the type test already
                    // passes.
                    if ((dataType != PgSqlType.Int && dataType != PgSqlType.BigInt || (schemaTable.Rows[i][Devart.Common.SchemaOptionalColumnNames.DefaultValue] == System.DBNull.Value || !schemaTable.Rows[i][Devart.Common.SchemaOptionalColumnNames.DefaultValue].ToString().StartsWith("nextval(")) && (schemaTable.Rows[i][Devart.Common.SchemaOptionalColumnNames.IsAutoIncrement] == System.DBNull.Value || !(bool)schemaTable.Rows[i][Devart.Common.SchemaOptionalColumnNames.IsAutoIncrement]))) {
                        PgSqlColumn2 column = new PgSqlColumn2();
                        // The type is set before Size because the Size setter discards the value
                        // for types other than Char and VarChar.
                        column.DataType(dataType);
                        column.ParameterName = (this.QuoteName((string)schemaTable.Rows[i]["ColumnName"]));
                        column.Size = (int)schemaTable.Rows[i]["ColumnSize"];
                        // NumericPrecision and NumericScale are unboxed as short, so the schema
                        // table must hold Int16 values there, or InvalidCastException is thrown.
                        column.Precision = (int)(short)schemaTable.Rows[i]["NumericPrecision"];
                        column.Scale = (short)schemaTable.Rows[i]["NumericScale"];
                        this.Columns().Add(column);
                    }
                }
                }
                finally {
                    schemaReader.Close();
                }
            }
        }

        /// <summary>
        /// Only the upper bound is checked here; a negative index still fails at the array with
        /// IndexOutOfRangeException. The value is stored as given and converted only when WriteRow
        /// encodes the row.
        /// </summary>
        public override void SetValue(int index, object value) {
            this.CheckStarted();
            if (index >= this.Columns().Count) {
                throw new System.IndexOutOfRangeException("Column with index " + index + " does not exist.");
            }
            values[index] = value;
        }

        /// <summary>
        /// Encodes the current values as one COPY row in a scratch stream, then appends it to
        /// buffer, opening a CopyData message first if none is open.
        /// </summary>
        public override void WriteRow() {
            this.CheckStarted();
            this.BeginCopyData();
            System.IO.MemoryStream row = new System.IO.MemoryStream();
            // Text COPY format puts columns on one line separated by tab (9) and ends the row with
            // a newline (10). Embedded CR, LF and tab are backslash-escaped below so they cannot
            // end the field or the row early, and a backslash is doubled so it is not read as an
            // escape.
            if (textMode) {
                for (int i = 0; i < this.Columns().Count; i++) {
                    string text;
                    try {
                        // A conversion failure abandons the COPY. Loader state is dropped, an open
                        // reader is closed, and the original exception is rethrown with its stack
                        // trace intact.
                        text = PgSqlUtils.ParamValueToStr(this.encoding, this.Columns().Item(i).DataType(), this.values[i], false, false);
                    }
                    catch (System.Exception) {
                        this.Cleanup();
                        if (this.reader != null && !this.reader.IsClosed) {
                            this.reader.Close();
                        }
                        throw;
                    }
                    // A null conversion result is written as the four letters NULL, with no
                    // escaping.
                    if (text == null) {
                        text = "NULL";
                    }
                    else {
                        System.Text.StringBuilder escaped = new System.Text.StringBuilder();
                        int length = text.Length;
                        for (int j = 0; j < length; j++) {
                            switch (text[j]) {
                                case '\r':
                                    escaped.Append('\\');
                                    escaped.Append('\r');
                                    continue;
                                case '\n':
                                    escaped.Append('\\');
                                    escaped.Append('\n');
                                    continue;
                                case '\t':
                                    escaped.Append('\\');
                                    escaped.Append('\t');
                                    continue;
                                case '\\':
                                    escaped.Append('\\');
                                    escaped.Append('\\');
                                    continue;
                                default:
                                    escaped.Append(text[j]);
                                    continue;
                            }
                        }
                        text = escaped.ToString();
                    }
                    byte[] bytes;
                    // Escaped text is written as UTF-8 when the connection is Unicode and in
                    // EncodingHelper.DefaultEncoding otherwise, whatever encoding was used for the
                    // conversion.
                    if (Connection().Unicode) {
                        bytes = System.Text.Encoding.UTF8.GetBytes(text);
                    }
                    else {
                        bytes = EncodingHelper.DefaultEncoding.GetBytes(text);
                    }
                    row.Write(bytes, 0, bytes.Length);
                    // Tabs go only between fields, so n columns give n minus 1 tabs and one
                    // trailing newline.
                    if (i != this.Columns().Count - 1) {
                        row.WriteByte(9);
                    }
                }
                row.WriteByte(10);
            }
            else {
                // A binary row is a 16-bit field count, then a 32-bit length and the value bytes
                // for each column, with the counts big-endian through ReverseBytes. Example: 3
                // columns give the header bytes 00 03, and a 4-byte value gives 00 00 00 04
                // followed by the data.
                row.Write(this.ReverseBytes(System.BitConverter.GetBytes((short)(this.Columns().Count))), 0, 2);
                for (int i = 0; i < this.Columns().Count; i++) {
                    if (this.Columns().Item(i) != null) {
                        byte[] data;
                        try {
                            // The server's IntegerDatetimes setting is passed to the converter
                            // along with dateStyle and encoding.
                            data = PgSqlUtils.ParamValueToBytes(this.dateStyle, this.encoding, this.Columns().Item(i).DataType(), this.values[i], 0, this.Connection().GetInternalConnection().IntegerDatetimes);
                        }
                        catch (System.Exception) {
                            this.Cleanup();
                            if (this.reader != null && !this.reader.IsClosed) {
                                this.reader.Close();
                            }
                            throw;
                        }
                        // A null value, or a null entry in the column list, is written as length
                        // -1 with no data bytes.
                        if (data == null) {
                            row.Write(this.ReverseBytes(System.BitConverter.GetBytes(-1)), 0, 4);
                        }
                        else {
                            row.Write(this.ReverseBytes(System.BitConverter.GetBytes(data.Length)), 0, 4);
                            row.Write(data, 0, data.Length);
                        }
                    }
                    else {
                        row.Write(this.ReverseBytes(System.BitConverter.GetBytes(-1)), 0, 4);
                    }
                }
            }
            // GetBuffer returns the whole backing array, which can be longer than the data, so
            // only row.Length bytes are copied.
            this.buffer.Write(row.GetBuffer(), 0, (int)row.Length);
            // The check runs after the append and compares this row's size with the room left
            // below bufferSize. Example: with bufferSize 8192, Position 8000 after the append and
            // a 300-byte row, 300 > 192, so the buffer is sent; a 100-byte row would not send it.
            // The buffer can therefore grow past bufferSize before it is flushed.
            if (row.Length > this.bufferSize - this.buffer.Position) {
                this.FlushBuffer();
            }
        }

        /// <summary>
        /// On protocol 3.0, starts a CopyData message. The byte 100 matches
        /// PgSqlMessageCodes.CopyDataCode, and four bytes are skipped for the length that
        /// FlushBuffer fills in later. On other protocols rows go out with no framing. The header
        /// is written once per message, until FlushBuffer clears copyStarted.
        /// </summary>
        private void BeginCopyData() {
            if (!this.copyStarted) {
                if (this.Connection().Protocol == ProtocolVersion.Ver30) {
                    this.buffer.WriteByte(100);
                    this.buffer.Position += 4;
                }
                this.copyStarted = true;
            }
        }

        /// <summary>
        /// Sends the open CopyData message, or nothing if none was started. The length excludes the
        /// type byte but counts its own four bytes, and it is written big-endian at offset 1.
        /// Example: 1 type byte, 4 length bytes and 20 row bytes make 25 bytes, so 24 goes in the
        /// header. Afterwards the buffer is emptied and copyStarted is cleared.
        /// </summary>
        private void FlushBuffer() {
            if (!this.copyStarted) {
                return;
            }
            if (this.Connection().Protocol == ProtocolVersion.Ver30) {
                byte[] length = System.BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((int)(this.buffer.Length - 1)));
                long position = this.buffer.Position;
                this.buffer.Position = 1L;
                this.buffer.Write(length, 0, 4);
                this.buffer.Position = position;
            }
            this.command.Connection.GetInternalConnection().Session.WriteBytes(this.buffer.ToArray());
            this.command.Connection.GetInternalConnection().Session.FlushOutputBuffer();
            this.buffer.Position = 0L;
            this.buffer.SetLength(0L);
            this.copyStarted = false;
        }

        /// <summary>
        /// Ends the data stream. The end marker is appended to a CopyData message, which is opened
        /// if needed, that message is sent, and then CopyDone follows on protocol 3.0. Text mode
        /// uses the bytes 92, 46, 10, that is backslash, period and newline. Binary mode uses a
        /// 16-bit field count of -1 as its trailer.
        /// </summary>
        private void FinishCopy() {
            this.BeginCopyData();
            if (this.textMode) {
                this.buffer.WriteByte(92);
                this.buffer.WriteByte(46);
                this.buffer.WriteByte(10);
            }
            else {
                this.buffer.Write(this.ReverseBytes(System.BitConverter.GetBytes((short)(-1))), 0, 2);
            }
            this.FlushBuffer();
            if (this.Connection().Protocol == ProtocolVersion.Ver30) {
                // CopyDone is the byte 99, which matches PgSqlMessageCodes.CopyDoneCode, followed
                // by a length of 4 that counts only the length field because the message has no
                // body.
                this.buffer.WriteByte(99);
                byte[] length = System.BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(4));
                this.buffer.Write(length, 0, 4);
            }
            // On protocols other than 3.0 the buffer is empty here, so this step only flushes the
            // session's output.
            this.command.Connection.GetInternalConnection().Session.WriteBytes(this.buffer.ToArray());
            this.command.Connection.GetInternalConnection().Session.FlushOutputBuffer();
            this.buffer.Position = 0L;
            this.buffer.SetLength(0L);
        }

        /// <summary>
        /// Reverses the array in place and returns it. BitConverter produces host byte order, so on
        /// a little-endian host this gives the big-endian order the COPY data uses. Example:
        /// (short)3 gives 03 00, reversed to 00 03; -1 is FF FF FF FF either way.
        /// </summary>
        private byte[] ReverseBytes(byte[] bytes) {
            int length = bytes.Length;
            for (int i = 0; i < length / 2; i++) {
                byte temp = bytes[i];
                bytes[i] = bytes[length - i - 1];
                bytes[length - i - 1] = temp;
            }
            return bytes;
        }

        /// <summary>
        /// Splits on dots and quotes each part separately, so schema.table becomes two quoted parts
        /// joined by a dot. Only the first two parts are used.
        /// </summary>
        private string QuoteTableName(string name) {
            string[] parts = name.Split('.');
            if (parts.Length <= 1) {
                return PgSqlUtils.QuoteIfNeed(name);
            }
            else {
                return PgSqlUtils.QuoteIfNeed(parts[0]) + "." + PgSqlUtils.QuoteIfNeed(parts[1]);
            }
        }

        /// <summary>
        /// Error handlers are kept in the component's Events list under ErrorEventKey, the same key
        /// Load reads when it raises Error.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void AddError(LoaderErrorEventHandler handler) {
            Events.AddHandler(Devart.Common.ConnectionBase2.ErrorEventKey, handler);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveError(LoaderErrorEventHandler handler) {
            Events.RemoveHandler(Devart.Common.ConnectionBase2.ErrorEventKey, handler);
        }
    }

    /// <summary>
    /// Passed to Error handlers by Load. Handled starts false, and Load rethrows unless a handler
    /// sets it to true.
    /// </summary>
    internal class LoaderErrorEventArgs : System.EventArgs {
        private bool handled;
        /// <summary>
        /// May be null, because Load passes the caught exception through an as cast to
        /// PgSqlException.
        /// </summary>
        private PgSqlException exception;

        internal LoaderErrorEventArgs(PgSqlException exception) {
            this.exception = exception;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public PgSqlException Exception() {
            return exception;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool Handled() {
            return handled;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Handled(bool value) {
            handled = value;
        }
    }

    /// <summary>
    /// Lets the designer serialize a PgSqlColumn2 as a call to its (string, PgSqlType, int, int,
    /// int) constructor.
    /// </summary>
    internal class PgSqlColumnConverter : System.ComponentModel.ExpandableObjectConverter {
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType) {
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Precision and scale are written as 0, so only the name, type and size are restored.
        /// Other values and destination types go to ExpandableObjectConverter, and a null
        /// destination type throws ArgumentException.
        /// </summary>
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType) {
            if (destinationType == null) {
                throw new System.ArgumentException("Invalid destination type");
            }
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) && value is PgSqlColumn2) {
                PgSqlColumn2 column = (PgSqlColumn2)value;
                System.Type[] types = new System.Type[5];
                types[0] = typeof(string);
                types[1] = typeof(PgSqlType);
                types[2] = typeof(int);
                types[3] = typeof(int);
                types[4] = typeof(int);
                System.Reflection.ConstructorInfo constructor = typeof(PgSqlColumn2).GetConstructor(types);
                if (constructor != null) {
                    object[] args = new object[5];
                    args[0] = column.ParameterName;
                    args[1] = column.DataType();
                    args[2] = column.Size;
                    args[3] = 0;
                    args[4] = 0;
                    return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constructor, args);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Singleton, reached through Instance. Errors and failures pass through unchanged. Cancel and
    /// abort are first wrapped in a PgSqlException with SQLSTATE 08006, the value PgSqlResources
    /// keeps as ConnectionFailureSqlState, with the original exception passed along.
    /// </summary>
    internal class PgSqlErrorHandler : Devart.Common.ErrorReporter {
        public static readonly PgSqlErrorHandler Instance = new PgSqlErrorHandler();

        private PgSqlErrorHandler() {
        }

        public override void ThrowForError(System.Exception exception) {
            base.ThrowForError(exception);
        }

        public override void ThrowForFailure(System.Exception exception) {
            base.ThrowForFailure(exception);
        }

        public override void ThrowForCancel(System.Exception exception) {
            PgSqlException error = new PgSqlException(exception.Message, "08006", exception);
            base.ThrowForCancel(error);
        }

        public override void ThrowForAbort(System.Exception exception) {
            PgSqlException error = new PgSqlException(exception.Message, "08006", exception);
            base.ThrowForAbort(error);
        }
    }

    internal class PgSqlParameterConverter : System.ComponentModel.ExpandableObjectConverter {
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType) {
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Each branch below chooses the shortest PgSqlParameter constructor that still records the
        /// parameter's non-default settings. If that constructor is not found, the method falls
        /// back to base.ConvertTo. Output and ReturnValue parameters never have their value
        /// serialized.
        /// </summary>
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType) {
            if (destinationType == null) {
                throw new System.ArgumentException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.GetString("Invalid_Dest_Type"));
            }
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) && value is PgSqlParameter) {
                PgSqlParameter parameter = (PgSqlParameter)value;
                // A named type takes precedence over every other setting and uses the (string,
                // string, direction, bool, string, version, object) constructor.
                if (parameter.GetTypeName() != null) {
                    System.Type[] types = new System.Type[7];
                    types[0] = typeof(string);
                    types[1] = typeof(string);
                    types[2] = typeof(System.Data.ParameterDirection);
                    types[3] = typeof(bool);
                    types[4] = typeof(string);
                    types[5] = typeof(System.Data.DataRowVersion);
                    types[6] = typeof(object);
                    System.Reflection.ConstructorInfo constructor = typeof(PgSqlParameter).GetConstructor(types);
                    if (constructor != null) {
                        object[] args = new object[7];
                        args[0] = parameter.ParameterName;
                        args[1] = parameter.GetTypeName();
                        args[2] = parameter.Direction;
                        args[3] = parameter.IsNullable;
                        args[4] = parameter.SourceColumn;
                        args[5] = parameter.SourceVersion;
                        args[6] = (parameter.Direction != System.Data.ParameterDirection.Output && parameter.Direction != System.Data.ParameterDirection.ReturnValue) ? parameter.Value : null;
                        return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constructor, args);
                    }
                }
                else if (parameter.SourceColumnNullMapping) {
                    System.Type[] types = new System.Type[11];
                    types[0] = typeof(string);
                    types[1] = typeof(PgSqlType);
                    types[2] = typeof(int);
                    types[3] = typeof(System.Data.ParameterDirection);
                    types[4] = typeof(bool);
                    types[5] = typeof(byte);
                    types[6] = typeof(byte);
                    types[7] = typeof(string);
                    types[8] = typeof(System.Data.DataRowVersion);
                    types[9] = typeof(bool);
                    types[10] = typeof(object);
                    System.Reflection.ConstructorInfo constructor = typeof(PgSqlParameter).GetConstructor(types);
                    if (constructor != null) {
                        object[] args = new object[11];
                        args[0] = parameter.ParameterName;
                        args[1] = parameter.GetPgSqlType();
                        args[2] = parameter.Size;
                        args[3] = parameter.Direction;
                        args[4] = parameter.IsNullable;
                        args[5] = (byte)0;
                        args[6] = (byte)0;
                        args[7] = parameter.SourceColumn;
                        args[8] = parameter.SourceVersion;
                        args[9] = parameter.SourceColumnNullMapping;
                        if (parameter.Direction != System.Data.ParameterDirection.Output && parameter.Direction != System.Data.ParameterDirection.ReturnValue) {
                            args[10] = parameter.Value;
                        }
                        return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constructor, args);
                    }
                }
                else if (parameter.SourceVersion != System.Data.DataRowVersion.Current || parameter.Scale != 0 || parameter.Precision != 0 || !parameter.IsNullable || parameter.Direction != System.Data.ParameterDirection.Input || ((parameter.Value != null && parameter.GetPgSqlType() != PgSqlType.VarChar) || (parameter.SourceColumn != string.Empty && parameter.Value != null) || (parameter.Size != 0 && parameter.Value != null))) {
                    System.Type[] types = new System.Type[10];
                    types[0] = typeof(string);
                    types[1] = typeof(PgSqlType);
                    types[2] = typeof(int);
                    types[3] = typeof(System.Data.ParameterDirection);
                    types[4] = typeof(bool);
                    types[5] = typeof(byte);
                    types[6] = typeof(byte);
                    types[7] = typeof(string);
                    types[8] = typeof(System.Data.DataRowVersion);
                    types[9] = typeof(object);
                    System.Reflection.ConstructorInfo constructor = typeof(PgSqlParameter).GetConstructor(types);
                    if (constructor != null) {
                        object[] args = new object[10];
                        args[0] = parameter.ParameterName;
                        args[1] = parameter.GetPgSqlType();
                        args[2] = parameter.Size;
                        args[3] = parameter.Direction;
                        args[4] = parameter.IsNullable;
                        args[5] = (byte)0;
                        args[6] = (byte)0;
                        args[7] = parameter.SourceColumn;
                        args[8] = parameter.SourceVersion;
                        args[9] = (parameter.Direction != System.Data.ParameterDirection.Output && parameter.Direction != System.Data.ParameterDirection.ReturnValue) ? parameter.Value : null;
                        return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constructor, args);
                    }
                }
                else if (parameter.SourceColumn != string.Empty) {
                    System.Type[] types = new System.Type[4];
                    types[0] = typeof(string);
                    types[1] = typeof(PgSqlType);
                    types[2] = typeof(int);
                    types[3] = typeof(string);
                    System.Reflection.ConstructorInfo constructor = typeof(PgSqlParameter).GetConstructor(types);
                    if (constructor != null) {
                        object[] args = new object[4];
                        args[0] = parameter.ParameterName;
                        args[1] = parameter.GetPgSqlType();
                        args[2] = parameter.Size;
                        args[3] = parameter.SourceColumn;
                        return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constructor, args);
                    }
                }
                else if (parameter.Size != 0) {
                    System.Type[] types = new System.Type[3];
                    types[0] = typeof(string);
                    types[1] = typeof(PgSqlType);
                    types[2] = typeof(int);
                    System.Reflection.ConstructorInfo constructor = typeof(PgSqlParameter).GetConstructor(types);
                    if (constructor != null) {
                        object[] args = new object[3];
                        args[0] = parameter.ParameterName;
                        args[1] = parameter.GetPgSqlType();
                        args[2] = parameter.Size;
                        return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constructor, args);
                    }
                }
                else if (parameter.GetPgSqlType() != PgSqlType.VarChar) {
                    System.Type[] types = new System.Type[2];
                    types[0] = typeof(string);
                    types[1] = typeof(PgSqlType);
                    System.Reflection.ConstructorInfo constructor = typeof(PgSqlParameter).GetConstructor(types);
                    if (constructor != null) {
                        object[] args = new object[2];
                        args[0] = parameter.ParameterName;
                        args[1] = parameter.GetPgSqlType();
                        return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constructor, args);
                    }
                }
                else {
                    System.Type[] types = new System.Type[2];
                    types[0] = typeof(string);
                    types[1] = typeof(object);
                    System.Reflection.ConstructorInfo constructor = typeof(PgSqlParameter).GetConstructor(types);
                    if (constructor != null) {
                        object[] args = new object[2];
                        args[0] = parameter.ParameterName;
                        args[1] = parameter.Value == null ? string.Empty : parameter.Value;
                        return new System.ComponentModel.Design.Serialization.InstanceDescriptor(constructor, args);
                    }
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Single-character message type tags of the PostgreSQL wire protocol; the loader writes
    /// CopyDataCode and CopyDoneCode as the raw bytes 100 and 99.
    /// </summary>
    internal class PgSqlMessageCodes {
        public const char DataRowCode = 'D';
        public const char AuthenticationCode = 'R';
        public const int ProtocolValue0 = 0;
        public const int ProtocolValue1 = 1;
        public const int ProtocolValue2 = 2;
        public const int ProtocolValue3 = 3;
        public const int ProtocolValue4 = 4;
        public const int ProtocolValue5 = 5;
        public const int ProtocolValue6 = 6;
        public const int ProtocolValue7 = 7;
        public const int ProtocolValue8 = 8;
        public const int ProtocolValue9 = 9;
        public const int ProtocolValue10 = 10;
        public const int ProtocolValue11 = 11;
        public const int ProtocolValue12 = 12;
        public const char BackendKeyDataCode = 'K';
        public const char BindCode = 'B';
        public const char CommandCompleteCode = 'C';
        public const char ParseCode = 'P';
        public const char EmptyQueryCode = 'I';
        public const char ErrorResponseCode = 'E';
        public const char FunctionCallCode = 'F';
        public const char FunctionCallResponseCode = 'V';
        public const char CopyInResponseCode = 'G';
        public const char NullTerminatorCode = '0';
        public const char NoticeResponseCode = 'N';
        public const char NotificationResponseCode = 'A';
        public const char QueryCode = 'Q';
        public const char ReadyForQueryCode = 'Z';
        public const char RowDescriptionCode = 'T';
        public const char TerminateCode = 'X';
        public const char CopyDataCode = 'd';
        public const char CopyDoneCode = 'c';
        public const char CopyFailCode = 'f';
        public const char CopyBothResponseCode = 'G';
        public const char CopyOutResponseCode = 'H';
        public const char ParameterStatusCode = 'S';
        public const char ParseCompleteCode = '1';
        public const char BindCompleteCode = '2';
        public const char CloseCompleteCode = '3';
        public const char ParameterDescriptionCode = 't';
        public const char PortalSuspendedCode = 's';
        public const char NoDataCode = 'n';
    }

    /// <summary>
    /// Constant strings: resource keys for ExceptionMessages lookups, command words, SQLSTATE
    /// codes, type names and format patterns.
    /// </summary>
    internal class PgSqlResources : Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages {
        internal const string ProtocolErrorKey = "InvalidProtocol";

        internal const string ProtocolValueErrorKey = "InvalidProtocolValue";

        internal const string UpdateStatusErrorKey = "Invald_Update_Status";

        internal const string InsertCommandText = "INSERT";

        internal const string DeleteCommandText = "DELETE";

        internal const string UpdateCommandText = "UPDATE";

        internal const string MoveCommandText = "MOVE";

        internal const string FetchAllFalseMessage = "FetchAll must be False";

        internal const string FetchAllTrueMessage = "FetchAll must be True";

        internal const string FetchSizeResourceKey = "PgSqlCommand_FetchSize";

        internal const string ConnectionFailureStatus = "CONNECTION FAILURE";

        internal const string ConnectionBusyStatus = "CONNECTION BUSY";

        /// <summary>
        /// 08006 is also the SQLSTATE that PgSqlErrorHandler gives to wrapped cancel and abort
        /// errors.
        /// </summary>
        internal const string ConnectionFailureSqlState = "08006";

        internal const string InvalidCatalogSqlState = "3D000";

        internal const string TooManyConnectionsSqlState = "53300";

        internal const string InfinityLiteral = "infinity";

        internal const string NameSeparator = ".";

        /// <summary>
        /// Format patterns for two values: with 1 and 5, ClosedRangeFormat gives [1,5],
        /// OpenRangeFormat gives (1,5) and AngleBracketPairFormat gives &lt;1,5&gt;.
        /// </summary>
        internal const string ClosedRangeFormat = "[{0},{1}]";

        internal const string OpenRangeFormat = "({0},{1})";

        internal const string PairFormat = "{0},{1}";

        internal const string AngleBracketPairFormat = "<{0},{1}>";

        internal const string BigIntTypeName = "bigint";

        internal const string BitTypeName = "bit";

        internal const string BooleanTypeName = "boolean";

        internal const string BoxTypeName = "box";

        internal const string ByteaTypeName = "bytea";

        internal const string CharTypeName = "char";

        internal const string CidrTypeName = "cidr";

        internal const string CircleTypeName = "circle";

        internal const string DateTypeName = "date";

        internal const string DoubleTypeName = "double precision";

        internal const string InetTypeName = "inet";

        internal const string IntegerTypeName = "integer";

        internal const string IntervalTypeName = "interval";

        internal const string LineTypeName = "line";

        internal const string LsegTypeName = "lseg";

        internal const string MacAddrTypeName = "macaddr";

        internal const string MacAddr8TypeName = "macaddr8";

        internal const string MoneyTypeName = "money";

        internal const string NumericTypeName = "numeric";

        internal const string PathTypeName = "path";

        internal const string PointTypeName = "point";

        internal const string PolygonTypeName = "polygon";

        internal const string Int4RangeTypeName = "int4range";

        internal const string Int8RangeTypeName = "int8range";

        internal const string NumRangeTypeName = "numrange";

        internal const string TsRangeTypeName = "tsrange";

        internal const string TsTzRangeTypeName = "tstzrange";

        internal const string DateRangeTypeName = "daterange";

        internal const string RealTypeName = "real";

        internal const string SmallIntTypeName = "smallint";

        internal const string TextTypeName = "text";

        internal const string XmlTypeName = "xml";

        internal const string JsonTypeName = "json";

        internal const string JsonBTypeName = "jsonb";

        internal const string TimeTypeName = "time";

        internal const string TimestampTypeName = "timestamp";

        internal const string TimestampTzTypeName = "timestamp with time zone";

        internal const string TimeTzTypeName = "time with time zone";

        internal const string BitVaryingTypeName = "bit varying";

        internal const string VarCharTypeName = "varchar";

        internal const string UuidTypeName = "uuid";

        internal const string CompositeTypeName = "composite";

        internal const string ParameterMissingKey = "ParameterMissing";

        internal const string ReturnValueName = "returnvalue";

        internal const string NotifyMessageKey = "NotifyMessage";

        internal const string InvalidSeekOriginMessage = "Invalid seek origin.";

        internal const string SeekBeyondRangeMessage = "Attempted to seek beyond range of stream.";

        internal const string NonNegativeRequiredMessage = "Non-negative number required.";

        internal const string ClosedLargeObjectMessage = "Cannot access a closed Large Object.";

        internal const string InvalidSslModeKey = "InvalidSslMode";

        internal const string InvalidSslModeValueKey = "InvalidSslModeValue";

        internal const string SslAuthenticationFailedKey = "AuthenticationFailedInSslMode";
    }

    /// <summary>
    /// Args for PgSqlScript.Executed; handlers set Reader and the inherited Action, and
    /// ExecuteReader returns both to the script.
    /// </summary>
    internal class PgSqlExecuteEventArgs : Devart.Common.ExecuteEventArgs {
        internal PgSqlExecuteEventArgs(string text, int startOffset, int endOffset, int lineNumber, int columnNumber, System.Data.StatementType statementType) :
            base(text, startOffset, endOffset, lineNumber, columnNumber, statementType) {
        }

        /// <summary>
        /// Casts the inherited dataReader. This class's setter only stores a PgSqlDataReader or
        /// null, and the cast accepts both.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public PgSqlDataReader Reader() {
            return (PgSqlDataReader)this.dataReader;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void Reader(PgSqlDataReader value) {
            dataReader = value;
        }
    }

    /// <summary>
    /// Byte values that are each a distinct single bit, so several can be combined with | and
    /// tested with &amp;.
    /// </summary>
    internal class PgSqlFlags {
        public const byte Flag1 = 1;
        public const byte Flag2 = 2;
        public const byte Flag4 = 4;
        public const byte Flag8 = 8;
        public const byte Flag16 = 16;
        public const byte Flag32 = 32;
        public const byte Flag64 = 64;
    }
}
