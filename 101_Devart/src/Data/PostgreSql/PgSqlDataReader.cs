/*
 * Reads PostgreSQL result sets for ADO.NET and serves them as typed column values and schema
 * tables. A PgSqlResultReader executes the command and buffers or streams rows. This class pages
 * rows in through ReadInternal and decodes each field through the PgSqlField built for its column.
 * For sequential access, the sequential* fields track how far the current row's stream has been
 * read, so columns must be read in increasing order. GetSchemaTable combines the parsed SQL text,
 * an optional catalog query and the wire column descriptions, and caches one table per result set.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using Devart.Common;
using Devart.Common.Devart.Data.PostgreSql94180;

namespace Devart.Data.PostgreSql
{
  #region PgSqlDataReader

  /// <exclude/>
  internal class PgSqlDataReader : DataReaderBase, IDataReader
  {
    /// <summary>
    /// Used to mark columns as read-only and row-version in schema tables. It is compared against
    /// the column's type cast to PgSqlType.
    /// </summary>
    private const PgSqlType OidType = (PgSqlType)26;

    #region Fields
    /// <summary>
    /// Null when the reader was built from a bare PostgreSqlConnection. Every use of monitoring,
    /// error events and UnregisterReader checks for null first.
    /// </summary>
    private PgSqlConnection connection;
    private PostgreSqlConnection internalConnection;
    /// <summary>
    /// Owns the protocol-level state for every result set of the command: columns, buffered rows,
    /// the current result index and the stream position.
    /// </summary>
    private PgSqlResultReader resultReader;
    /// <summary>
    /// Holds built schema tables indexed by result-set position. BuildSchemaTable returns entry N
    /// when the reader is on result N and that entry already exists.
    /// </summary>
    private ArrayList schemaTables;
    private int recordsAffected;
    /// <summary>
    /// The row inside the current buffered batch. It is -1 before the first Read, and ReadInternal
    /// sets it to 0 when a new batch is fetched.
    /// </summary>
    private int rowIndex;
    /// <summary>
    /// When this is 0 on the paging path, ReadInternal grows the batch size adaptively. Any other
    /// value is used as a fixed batch size.
    /// </summary>
    private int fetchSize;
    private string commandText;
    private CommandType commandType;
    /// <summary>
    /// One SQL text per result set, taken either from ParseCommandTexts or from the cursor fetch
    /// commands. BuildSchemaTable indexes it with the current result index.
    /// </summary>
    private string[] commandTexts;
    /// <summary>
    /// Held through a WeakReference so the reader does not keep the command reachable.
    /// </summary>
    private WeakReference commandReference;
    private PgSqlField[] fields;
    /// <summary>
    /// Counts adaptive refills. Each refill asks for fetchCount * 100 rows, capped at 1000.
    /// </summary>
    private int fetchCount;
    /// <summary>
    /// The number of bytes, or for GetChars characters, already consumed from the current
    /// sequential column.
    /// </summary>
    private long sequentialPosition;
    /// <summary>
    /// The index of the column that the sequential stream is positioned on. Columns before it can
    /// no longer be read.
    /// </summary>
    private int sequentialColumn;
    private bool eof = true;
    /// <summary>
    /// Bytes left in the current sequential column. -1 means the column has not been started, and 0
    /// means it is exhausted or NULL.
    /// </summary>
    private long sequentialRemaining = -1L;
    /// <summary>
    /// Lets the first sequential Read report a row without calling FetchMore. It is reset for each
    /// new result set.
    /// </summary>
    private bool firstRead = true;
    /// <summary>
    /// The length header of the current sequential column. -2 means the header is not read yet, and
    /// -1 means the value is NULL.
    /// </summary>
    private int sequentialLength = -2;
    #endregion

    /// <summary>
    /// Captures the command's text, type, fetch size and connection up front, so schema building
    /// and paging do not need the command later.
    /// </summary>
    internal PgSqlDataReader(PgSqlCommand command, PgSqlResultReader reader, CommandBehavior behavior) : base(behavior)
    {
      this.commandText = command.CommandText;
      this.resultReader = reader;
      this.commandType = command.CommandType;
      this.fetchSize = command.GetFetchSize();
      this.connection = command.Connection;
      this.internalConnection = this.connection.GetInternalConnection();
      this.schemaTables = new ArrayList();
      this.rowIndex = -1;
      this.commandReference = new WeakReference(command);
    }

    /// <summary>
    /// Builds a reader over a raw server connection with no PgSqlConnection. It uses a fixed fetch
    /// size of 100, and Close rolls back on the internal connection instead of unregistering.
    /// </summary>
    internal PgSqlDataReader(PostgreSqlConnection serverConnection, PgSqlResultReader reader) : base(CommandBehavior.Default)
    {
      this.resultReader = reader;
      this.fetchSize = 100;
      this.connection = null;
      this.internalConnection = serverConnection;
      this.schemaTables = new ArrayList();
      this.rowIndex = -1;
    }

    /// <summary>
    /// The finalizer passes false, so Dispose is told it runs outside an explicit Dispose call.
    /// </summary>
    ~PgSqlDataReader()
    {
      this.Dispose(false);
    }

    /// <summary>
    /// Explicit IDisposable implementation that routes to the shared Dispose(true) path.
    /// </summary>
    void IDisposable.Dispose() => this.Dispose(true);

    [System.Runtime.CompilerServices.SpecialName]
    internal PgSqlConnection GetConnection() => this.connection;

    [System.Runtime.CompilerServices.SpecialName]
    internal PgSqlResultReader GetResultReader() => this.resultReader;

    /// <summary>
    /// Guards metadata access: the reader must be open and the index must be below the current
    /// result's column count. It does not require a current row.
    /// </summary>
    private void CheckColumn(int index)
    {
      if (this.closed) throw new InvalidOperationException(string.Format(ExceptionMessages.Get("DataReaderClosed"), "access column"));
      if (this.resultReader == null || index >= this.resultReader.ColumnCount()) throw new IndexOutOfRangeException();
    }

    /// <summary>
    /// Guards value access. On top of the CheckColumn rules, the result must contain rows,
    /// otherwise an InvalidOperationException is thrown.
    /// </summary>
    private void CheckData(int index, string operation)
    {
      if (this.closed) throw new InvalidOperationException(string.Format(ExceptionMessages.Get("DataReaderClosed"), operation));
      if (this.resultReader == null || index >= this.resultReader.ColumnCount()) throw new IndexOutOfRangeException();
      if (this.resultReader == null || this.resultReader.HasNoRows()) throw new InvalidOperationException(ExceptionMessages.Get("DataReaderNoData"));
    }

    /// <summary>
    /// Passing 0 selects adaptive paging on the simple-query path unless results are fully
    /// buffered.
    /// </summary>
    internal void Initialize() => this.LoadResultSet(0);

    /// <summary>
    /// Must run before any Read. It configures how many rows the first execution pulls, starts
    /// execution, then builds field decoders and opens the reader.
    /// </summary>
    internal void LoadResultSet(int size)
    {
      try
      {
        // On the extended-query path the fetch size from the constructor is kept. Only the
        // simple-query path recomputes it here.
        if (!this.resultReader.UsesExtendedQuery())
        {
          this.fetchCount = 0;
          // Fully buffered results read everything at once, so the page size is set to 0.
          // Otherwise the caller's size applies, where 0 means adaptive.
          if (this.resultReader.BufferResults())
            this.fetchSize = 0;
          else
            this.fetchSize = size;
          // SchemaOnly needs just column descriptions, so buffering is turned off and only one
          // record is requested.
          if (this.HasBehavior(CommandBehavior.SchemaOnly))
          {
            this.resultReader.SetBufferResults(false);
            this.fetchSize = 1;
            this.resultReader.SetRecordTotal(1);
          }
        }

        // Applied on both paths, so an extended query uses the command's fetch size or the
        // constructor's 100.
        this.resultReader.SetRecordTotal(this.fetchSize);
        // A server cursor is used only for streaming sequential access. InternalIsSequentialAccess
        // excludes SchemaOnly.
        this.resultReader.SetUsesCursor(this.InternalIsSequentialAccess);
        this.resultReader.Execute();
      }
      catch (Exception exception)
      {
        // On failure the protocol's buffers are drained before the exception is rethrown.
        this.resultReader.Protocol().DrainBuffers();
        throw exception;
      }

      this.fields = this.CreateFields(this.resultReader.GetColumns());
      // recordsAffected is taken from RowIndex() right after execution. It is not updated by later
      // reads or result sets.
      this.recordsAffected = this.resultReader.RowIndex();
      this.closed = false;
      this.eof = false;
    }

    /// <summary>
    /// SequentialAccess counts only when SchemaOnly is not also set. With both flags, nothing is
    /// read, so there is no row stream to track.
    /// </summary>
    private bool InternalIsSequentialAccess
    {
      get
      {
        if (this.HasBehavior(CommandBehavior.SequentialAccess))
          return !this.HasBehavior(CommandBehavior.SchemaOnly);

        return false;
      }
    }

    /// <summary>
    /// Builds one PgSqlField decoder per wire column, in column order. If the result has no column
    /// descriptions, it returns null.
    /// </summary>
    private PgSqlField[] CreateFields(ColumnDescriptor[] columns)
    {
      PgSqlField[] result = null;
      if (columns != null)
      {
        // Extended type codes apply only with a PgSqlConnection whose server version is known and
        // whose normalized version compares as a string at or above "08.01".
        bool extendedTypes = this.connection != null && this.connection.GetInternalConnection().ServerVersion != null && !(string.Compare(this.connection.GetInternalConnection().NormalizedVersion, "08.01") < 0);
        result = new PgSqlField[columns.Length];
        for (int i = 0; i < columns.Length; i++)
        {
          if (extendedTypes)
          {
            // Rewrites the descriptor's DataType in place before the type mapping, so codes 30 and
            // 1028 map as 10001 and 1186 maps as 10000.
            if (columns[i].DataType == 30 || columns[i].DataType == 1028)
              columns[i].DataType = 10001;
            else if (columns[i].DataType == 1186)
              columns[i].DataType = 10000;
          }

          // Each field gets the mapped PgSqlType, the raw type OID, whether FormatCode is 0, and
          // the internal connection it decodes against.
          result[i] = PgSqlField.Create(this.connection, DataTypeMap.ToPgSqlType(columns[i].DataType, this.connection), columns[i].TypeOid, columns[i].FormatCode == 0, this.internalConnection);
        }
      }

      return result;
    }

    /// <summary>
    /// Rewinds to before the first row of the current batch without touching the protocol stream.
    /// </summary>
    internal void ResetRowIndex() => this.rowIndex = -1;

    /// <exclude/>
    public override void Close()
    {
      // These three resets run even on a repeated Close, so every later value access fails the
      // closed or no-row checks.
      this.fields = null;
      this.rowIndex = -1;
      this.eof = true;
      if (!this.closed)
      {
        this.closed = true;
        // The result reader is disposed before the connection is unregistered or closed.
        if (this.resultReader != null)
          this.resultReader.Dispose();
        if (this.connection != null)
        {
          this.connection.UnregisterReader(this);
          // The connection itself is closed only when the command asked for
          // CommandBehavior.CloseConnection.
          if (!this.HasBehavior(CommandBehavior.CloseConnection))
            return;
          this.connection.Close();
        }
        else
        {
          // A reader built on a raw server connection ends by calling Rollback2 on it.
          if (this.internalConnection != null)
            this.internalConnection.Rollback2();
        }
      }
    }

    /// <exclude/>
    public override bool Read()
    {
      // When a PgSqlConnection exists, the read runs inside its monitor scope so tracing brackets
      // the call. Readers on a raw server connection skip this.
      if (this.GetConnection() != null)
      {
        using (this.GetConnection().Monitor().EnterScope())
        {
          return this.ReadInternal();
        }
      }

      return this.ReadInternal();
    }

    /// <summary>
    /// Advances one row. It first serves rows already buffered in the current batch, then the
    /// sequential stream, then a fresh batch from the server.
    /// </summary>
    private bool ReadInternal()
    {
      // SchemaOnly readers never produce rows, even if the server sent some.
      if ((this.GetBehavior() & CommandBehavior.SchemaOnly) != 0)
        return false;
      if (this.InternalIsSequentialAccess)
      {
        // Each new row starts its sequential stream at column 0 with no column header read.
        this.sequentialColumn = 0;
        this.ResetSequentialState();
      }

      bool hasRow;
      try
      {
        base.Read();
        // An empty result returns false without changing eof or firstRead.
        if (this.resultReader.HasNoRows())
          return false;
        // A row is still left in the current batch, for example rowIndex 2 with RowCount 5 moves
        // to row 3.
        if (this.rowIndex < this.resultReader.RowCount() - 1)
        {
          this.rowIndex++;
          hasRow = true;
        }
        else if (this.InternalIsSequentialAccess && (this.firstRead || this.resultReader.FetchMore()))
        {
          hasRow = true;
        }
        else if (this.resultReader.BufferResults())
          hasRow = false;
        else
        {
          // Picks the next batch size. With fetchSize 0, the refills request 100, 200 and so on up
          // to 1000, and stay at 1000 from the tenth refill on.
          int count = this.fetchSize;
          if (count == 0)
          {
            this.fetchCount++;
            count = this.fetchCount * 100;
            if (count > 1000)
              count = 1000;
          }

          // The new batch is read from its first row, so rowIndex resets to 0 before LoadResult
          // fills it.
          this.rowIndex = 0;
          this.resultReader.SetRecordTotal(count);
          try
          {
            hasRow = this.resultReader.LoadResult();
          }
          catch (PgSqlException exception)
          {
            // A PgSqlException with ErrorCode "34000" while loading is treated as the end of rows.
            // Any other error propagates.
            if (exception.ErrorCode == "34000")
              hasRow = false;
            else
              throw;
          }
        }
      }
      catch (Exception exception)
      {
        // Any failure is traced and handed to HandleFatalError before the error events run and the
        // exception is rethrown.
        MonitorTrace.TraceException(exception, this.internalConnection);
        PgSqlException pgSqlException = exception as PgSqlException;
        this.internalConnection.HandleFatalError(exception);
        if (this.GetConnection() != null)
        {
          this.GetConnection().Monitor().TraceError(this, TraceCategory.DataReader, TraceEventKind.Error, exception);
          if (pgSqlException != null)
            this.connection.OnError(this, pgSqlException.ErrorData);
        }

        throw;
      }

      // eof records the last Read outcome for IsEndOfData. firstRead turns off after the first
      // Read that gets this far.
      this.eof = !hasRow;
      this.firstRead = false;
      return hasRow;
    }

    /// <exclude/>
    public override bool NextResult()
    {
      // Same monitor-scope wrapping as Read.
      if (this.GetConnection() != null)
      {
        using (this.GetConnection().Monitor().EnterScope())
        {
          return this.NextResultInternal();
        }
      }

      return this.NextResultInternal();
    }

    /// <summary>
    /// Moves the result reader to the next result set. On success it resets row position, eof and
    /// the first-read flag, and rebuilds the field decoders for the new columns.
    /// </summary>
    private bool NextResultInternal()
    {
      base.NextResult();
      try
      {
        bool hasResult = this.resultReader.MoveNextResultSet();
        if (hasResult)
        {
          this.eof = false;
          this.firstRead = true;
          this.rowIndex = -1;
          // Fields must be rebuilt here because typed getters index fields by the new result's
          // ordinals.
          this.fields = this.CreateFields(this.resultReader.GetColumns());
        }

        return hasResult;
      }
      catch (Exception exception)
      {
        // Errors are traced and raised on the connection's error event before they are rethrown.
        // The reader state is left as it was.
        if (this.GetConnection() != null)
        {
          this.GetConnection().Monitor().TraceError(this, TraceCategory.DataReader, TraceEventKind.Error, exception);
          if (exception is PgSqlException)
            this.connection.OnError(this, ((PgSqlException)exception).ErrorData);
        }

        throw;
      }
    }

    /// <exclude/>
    public override DataTable GetSchemaTable() => this.BuildSchemaTable(true);

    /// <summary>
    /// Quoted or null identifiers go through UnQuoteName. Others are lowered, for example Orders
    /// becomes orders, to compare against catalog names.
    /// </summary>
    private static string NormalizeIdentifier(string name)
    {
      if (PgSqlUtils.IsQuoted(name) || name == null)
        return PgSqlUtils.UnQuoteName(name);
      return name.ToLower();
    }

    /// <summary>
    /// Doubles single quotes for use inside a SQL literal, for example it's becomes it''s. It
    /// returns null for null.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
      return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Builds the schema table for the current result set. It parses the SQL to find source tables
    /// and selected columns, and can query the catalog for key and nullability details. It then
    /// lines the rows up with the actual wire columns.
    /// </summary>
    internal DataTable BuildSchemaTable(bool checkDefaults)
    {
      // The cached table for this result index is returned whatever checkDefaults is.
      if (this.schemaTables.Count > this.resultReader.CurrentIndex())
        return (DataTable)this.schemaTables[this.resultReader.CurrentIndex()];
      DataTable schemaTable = new DataTable("SchemaTable");
      DataColumnCollection columns = schemaTable.Columns;
      DataColumn baseColumnNameColumn = columns.Add(SchemaColumnNames.BaseColumnName, typeof(string));
      DataColumn columnOrdinalColumn = columns.Add(SchemaColumnNames.ColumnOrdinal, typeof(int));
      DataColumn columnSizeColumn = columns.Add(SchemaColumnNames.ColumnSize, typeof(int));
      DataColumn numericPrecisionColumn = columns.Add(SchemaColumnNames.NumericPrecision, typeof(short));
      DataColumn numericScaleColumn = columns.Add(SchemaColumnNames.NumericScale, typeof(short));
      DataColumn dataTypeColumn = columns.Add(SchemaColumnNames.DataType, typeof(object));
      DataColumn providerTypeColumn = columns.Add(SchemaColumnNames.ProviderType, typeof(int));
      DataColumn isLongColumn = columns.Add(SchemaColumnNames.IsLong, typeof(bool));
      DataColumn allowDBNullColumn = columns.Add(SchemaColumnNames.AllowDBNull, typeof(bool));
      DataColumn isReadOnlyColumn = columns.Add(SchemaOptionalColumnNames.IsReadOnly, typeof(bool));
      DataColumn isRowVersionColumn = columns.Add(SchemaOptionalColumnNames.IsRowVersion, typeof(bool));
      DataColumn isUniqueColumn = columns.Add(SchemaColumnNames.IsUnique, typeof(bool));
      DataColumn isKeyColumn = columns.Add(SchemaColumnNames.IsKey, typeof(bool));
      DataColumn isAutoIncrementColumn = columns.Add(SchemaOptionalColumnNames.IsAutoIncrement, typeof(bool));
      DataColumn baseSchemaNameColumn = columns.Add(SchemaColumnNames.BaseSchemaName, typeof(string));
      DataColumn baseCatalogNameColumn = columns.Add(SchemaOptionalColumnNames.BaseCatalogName, typeof(string));
      DataColumn baseTableNameColumn = columns.Add(SchemaColumnNames.BaseTableName, typeof(string));
      DataColumn columnNameColumn = columns.Add(SchemaColumnNames.ColumnName, typeof(string));
      DataColumn isExpressionColumn = columns.Add(SchemaColumnNames.IsExpression, typeof(bool));
      columns.Add(SchemaColumnNames.ColumnMapping, typeof(string));
      DataColumn defaultValueColumn = columns.Add(SchemaOptionalColumnNames.DefaultValue, typeof(string));
      DataColumn providerSpecificDataTypeColumn = columns.Add(SchemaOptionalColumnNames.ProviderSpecificDataType, typeof(Type));
      // An empty statement that only owns the PartCollection built in the non-text branch and
      // after a failed catalog query.
      SelectStatement statement = new SelectStatement();
      QualifiedNameCollection tables = null;
      PartCollection parts = null;
      string version = this.internalConnection.NormalizedVersion;
      // For non-text commands, each ';'-separated entry of commandText is taken as a table name
      // for the matching result set.
      if (this.commandType != CommandType.Text)
      {
        if (this.commandTexts == null)
          this.commandTexts = this.commandText.Split(new char[] { ';' });
        if (this.commandTexts == null)
          return null;
        tables = new QualifiedNameCollection(statement, "from ");
        parts = new PartCollection(statement, "select ", true);
        if (this.commandTexts[this.resultReader.CurrentIndex()] == null)
          return null;
        // A dotted name supplies schema and table from its last two parts. For example,
        // "sales.orders" gives Database "sales" and Name "orders".
        string[] nameParts = this.commandTexts[this.resultReader.CurrentIndex()].Split(new char[] { '.' });
        QualifiedName tableName = new QualifiedName((string)null, (string)null, (string)null);
        NamePart part = new NamePart(string.Empty, (string)null, (string)null, (string)null, string.Empty, (string)null, 0, 0);
        if (nameParts.Length == 1)
          tableName.Name = PgSqlUtils.UnQuoteName(nameParts[0]);
        else
        {
          tableName.Database = PgSqlUtils.UnQuoteName(nameParts[nameParts.Length - 2]);
          tableName.Name = PgSqlUtils.UnQuoteName(nameParts[nameParts.Length - 1]);
          part.Schema(tableName.Database);
        }

        tableName.Alias = tableName.Alias;
        // The select part's Schema ends as the table name, which is what the "*" expansion below
        // matches against a table's Alias or Name.
        part.Schema(tableName.Name);
        part.Name("*");
        tables.AddItem(tableName);
        parts.AddPart(part);
      }
      else
      {
        SelectStatement parsed = null;
        StringComparison comparison = StringComparison.InvariantCultureIgnoreCase;
        // FETCH ALL FROM, WITH and EXECUTE texts are not parsed, so they leave tables null and
        // skip the catalog query.
        if (!this.commandText.StartsWith("FETCH ALL FROM ", comparison) && !this.commandText.TrimStart(new char[0]).StartsWith("WITH ", comparison) && !this.commandText.TrimStart(new char[0]).StartsWith("EXECUTE ", comparison))
        {
          if (this.commandTexts == null)
            this.ParseCommandTexts();
          if (this.commandTexts != null)
          {
            string text = this.commandTexts[this.resultReader.CurrentIndex()];
            // A text the SELECT parser rejects simply yields no table info. It does not raise.
            try
            {
              parsed = (this.commandType == CommandType.StoredProcedure) ? null : SelectStatement.Parse(text, SqlDialect.PostgreSql);
            }
            catch
            {
              parsed = null;
            }
          }
        }

        if (parsed != null)
        {
          tables = parsed.FromList();
          parts = parsed.SelectList();
          // Table and column identifiers are normalized so they match the lower-case names stored
          // in the catalog and returned in its rows.
          for (int i = 0; i < tables.Count; i++)
          {
            QualifiedName table = tables[i];
            table.Name = NormalizeIdentifier(table.Name);
            table.Database = NormalizeIdentifier(table.Database);
            table.Alias = NormalizeIdentifier(table.Alias);
            table.Server = NormalizeIdentifier(table.Server);
          }

          for (int i = 0; i < parts.Count; i++)
          {
            NamePart part = parts.Item(i);
            part.Name(NormalizeIdentifier(part.Name()));
            part.Schema(NormalizeIdentifier(part.Schema()));
            part.Alias(NormalizeIdentifier(part.Alias()));
            part.Database(NormalizeIdentifier(part.Database()));
          }

          // With no FROM tables or no select items, there is nothing to look up in the catalog.
          if (parsed.FromList().Count == 0 || parsed.SelectList().Count == 0)
          {
            tables = null;
            parts = null;
          }
        }
      }

      // The catalog query runs only for KeyInfo, when source tables are known, the server version
      // string is at least "07.03", and the command is not a stored procedure.
      if (this.HasBehavior(CommandBehavior.KeyInfo) && tables != null && version.CompareTo("07.03") >= 0 && this.commandType != CommandType.StoredProcedure)
      {
        string oldColumnsQuery = "SELECT DISTINCT a.attname as fieldname, a.attnum  as fieldordinal, a.atttypid as datatype, a.atttypmod as fieldmod,a.attnotnull as isnull, c.relname as tablename, n.nspname as schema,  false as iskey, false as isunique, d.adsrc  as defvalue, a.atttypid as basetype  FROM pg_namespace n inner join pg_class c  on c.relnamespace = n.oid inner join pg_attribute a on c.oid = a.attrelid left join pg_attrdef d on d.adrelid = a.attrelid and d.adnum =a.attnum  WHERE  a.attisdropped = false  AND c.relkind = 'r'  AND a.attnum > 0 AND ";
        string indexQuery = "SELECT c.relname, i.indkey, i.indisprimary, i.indisunique\nFROM pg_class c INNER JOIN pg_index i ON i.indrelid = c.oid\nWHERE ";
        string columnsQuery = "SELECT a.attname as fieldname, a.attnum  as fieldordinal, a.atttypid as datatype, a.atttypmod as fieldmod, a.attnotnull as isnull, c.relname as tablename,n.nspname as schema, CASE WHEN exists(select null from pg_constraint c1 where c1.conrelid = c.oid and c1.contype = 'p' and a.attnum = ANY (c1.conkey)) THEN true ELSE false END as iskey, CASE WHEN exists(select null from pg_constraint c1 where c1.conrelid = c.oid and c1.contype = 'u' and a.attnum = ANY (c1.conkey)) THEN true ELSE false END as isunique, pg_get_expr(d.adbin, d.adrelid)  as defvalue, CASE WHEN t.typtype = 'd' THEN t.typbasetype ELSE a.atttypid END as basetype FROM   pg_namespace n inner join pg_class c  on c.relnamespace = n.oid inner join pg_attribute a on c.oid = a.attrelid  left join pg_attrdef d on d.adrelid = a.attrelid and d.adnum =a.attnum  left join pg_type t on t.oid = a.atttypid  WHERE  a.attisdropped = false AND c.relkind = 'r'  AND a.attnum > 0 AND ";
        string identityColumnsQuery = "SELECT a.attname as fieldname, a.attnum  as fieldordinal, a.atttypid as datatype, a.atttypmod as fieldmod, a.attnotnull as isnull, c.relname as tablename,n.nspname as schema, CASE WHEN exists(select null from pg_constraint c1 where c1.conrelid = c.oid and c1.contype = 'p' and a.attnum = ANY (c1.conkey)) THEN true ELSE false END as iskey, CASE WHEN exists(select null from pg_constraint c1 where c1.conrelid = c.oid and c1.contype = 'u' and a.attnum = ANY (c1.conkey)) THEN true ELSE false END as isunique, pg_get_expr(d.adbin, d.adrelid)  as defvalue, CASE WHEN t.typtype = 'd' THEN t.typbasetype ELSE a.atttypid END as basetype, CASE WHEN a.attidentity = 'a' THEN true ELSE false END as IsAutoIncrement FROM   pg_namespace n inner join pg_class c  on c.relnamespace = n.oid inner join pg_attribute a on c.oid = a.attrelid  left join pg_attrdef d on d.adrelid = a.attrelid and d.adnum =a.attnum  left join pg_type t on t.oid = a.atttypid  WHERE  a.attisdropped = false AND c.relkind = 'r'  AND a.attnum > 0 AND ";
        StringBuilder query;
        // Picks the catalog query by version string. Below "07.04" uses the query with fixed iskey
        // and isunique. From "10.00" on, the query also returns IsAutoIncrement. Versions in
        // between get the constraint-based query without it.
        if (string.Compare(version, "07.04") < 0)
          query = new StringBuilder(oldColumnsQuery);
        else if (string.Compare(version, "10.00") >= 0)
          query = new StringBuilder(identityColumnsQuery);
        else
          query = new StringBuilder(columnsQuery);
        // Each table becomes "(c.relname LIKE 'name' AND n.nspname LIKE schema)", where schema is
        // current_schema() if none was written. For example, orders and sales.items give two
        // clauses joined by OR.
        string filterFormat = "(c.relname LIKE '{0}' AND n.nspname LIKE {1})";
        string filter = string.Empty;
        for (int i = 0; i < tables.Count; i++)
        {
          QualifiedName table = tables[i];
          string schema = ConnectionStringHelper.IsEmpty(table.Database) ? "current_schema()" : "'" + EscapeLiteral(table.Database) + "'";
          if (filter != string.Empty)
            filter += " OR ";
          filter += string.Format(filterFormat, EscapeLiteral(table.Name), schema);
        }

        // Ordering by table and attribute number keeps the catalog rows for each table in column
        // order for the Select calls below.
        filter = "(" + filter + ") ORDER BY tablename, fieldordinal;";
        query.Append(filter);
        // May hand back a different connection when this one is busy. Its original state is
        // recorded so it can be restored afterwards.
        PgSqlConnection schemaConnection = PgSqlUtils.GetCloneIfConnectionIsBusy(this.connection);
        PgSqlDataAdapter adapter = null;
        PgSqlCommand command = null;
        DataTable columnInfo = null;
        ConnectionState state = schemaConnection.State;
        try
        {
          if (schemaConnection.State != ConnectionState.Open)
            schemaConnection.Open();
          command = schemaConnection.CreateCommand();
          command.CommandText = query.ToString();
          adapter = new PgSqlDataAdapter(command);
          columnInfo = new DataTable();
          // Case-sensitive matching keeps the later fieldname and tablename filters exact.
          columnInfo.CaseSensitive = true;
          command.Prepare();
          adapter.Fill(columnInfo);
        }
        catch
        {
          // A failed catalog query leaves no catalog rows, so every column is built from the wire
          // description below.
          parts = new PartCollection(statement, "select ", true);
        }
        finally
        {
          // Resources are released here only for versions at or above "07.04". Older servers keep
          // the command and connection open for the index query further down.
          if (string.Compare(version, "07.04") >= 0)
          {
            if (adapter != null)
              adapter.Dispose();
            if (command != null)
              command.Dispose();
            schemaConnection.RestoreState(state);
            schemaConnection = null;
          }
        }

        // Ordinals count catalog rows across all select parts, so "a, *" numbers a first and then
        // every expanded column.
        int ordinalCounter = 0;
        for (int partIndex = 0; partIndex < parts.Count; partIndex++)
        {
          NamePart part = parts.Item(partIndex);
          DataRow[] infoRows = null;
          // A "*" part expands to every catalog column of all tables, or only of the table whose
          // alias or name matches its qualifier.
          if (part.Name() == "*")
          {
            string tableFilter = "";
            if (part.Schema() == "")
            {
              foreach (QualifiedName table in tables)
              {
                if (tableFilter != "")
                  tableFilter += " OR ";
                tableFilter += string.Format("tablename = '{0}'", table.Name);
              }
            }
            else
            {
              foreach (QualifiedName table in tables)
                if (string.Compare(table.Alias, part.Schema(), true) == 0 || string.Compare(table.Name, part.Schema(), true) == 0)
                {
                  tableFilter = string.Format("tablename = '{0}'", table.Name);
                  break;
                }
            }

            // DataTable.Select with an empty filter returns every catalog row.
            infoRows = columnInfo.Select(tableFilter);
          }
          else
          {
            // A named column is matched by field name, and also by table when it is qualified by a
            // known alias or table name.
            string columnFilter = string.Format("fieldname = '{0}'", part.Name());
            if (!ConnectionStringHelper.IsEmpty(part.Schema()))
            {
              foreach (QualifiedName table in tables)
                if (string.Compare(table.Alias, part.Schema(), true) == 0 || string.Compare(table.Name, part.Schema(), true) == 0)
                {
                  columnFilter += string.Format(" and tablename = '{0}'", table.Name);
                  break;
                }
            }

            infoRows = columnInfo.Select(columnFilter);
          }

          foreach (DataRow info in infoRows)
          {
            DataRow row = schemaTable.NewRow();
            // Geometry and geography OIDs of the connection are reported as type 17 for size and
            // CLR-type purposes.
            int baseType = Convert.ToInt32(info["basetype"]);
            if (this.internalConnection != null)
              if (baseType == this.internalConnection.GeometryOid || baseType == this.internalConnection.GeographyOid)
                baseType = 17;
            PgSqlType pgType = (PgSqlType)baseType;
            int precision, scale, size;
            this.GetColumnSize(baseType, (int)info["fieldmod"], out precision, out scale, out size);
            // An aliased select item keeps its alias as BaseColumnName. The real attribute name
            // still goes to ColumnName.
            row[SchemaColumnNames.BaseColumnName] = part.Alias() != string.Empty ? part.Alias() : info["fieldname"];
            row[SchemaColumnNames.ColumnOrdinal] = ordinalCounter++;
            row[SchemaColumnNames.ColumnSize] = size;
            row[SchemaColumnNames.NumericPrecision] = precision;
            row[SchemaColumnNames.NumericScale] = scale;
            bool useProviderTypes = false;
            if (this.internalConnection != null)
              useProviderTypes = this.internalConnection.Options.UseProviderTypes();
            row[SchemaColumnNames.DataType] = PgSqlUtils.PgSqlTypeToType(baseType, useProviderTypes);
            int dataType = Convert.ToInt32(info["datatype"]);
            if (this.internalConnection != null)
              if (dataType == this.internalConnection.GeometryOid || dataType == this.internalConnection.GeographyOid)
                dataType = 17;
            row[SchemaColumnNames.ProviderType] = (int)DataTypeMap.GetProviderType(dataType, true);
            row[SchemaColumnNames.IsLong] = pgType == PgSqlType.ByteA;
            // The catalog's isnull column carries attnotnull, so nullability is its negation.
            row[SchemaColumnNames.AllowDBNull] = !(bool)info["isnull"];
            // Oid-typed columns, and all columns of a query over more than one table, are marked
            // read-only.
            row[SchemaOptionalColumnNames.IsReadOnly] = pgType == OidType || tables != null && tables.Count > 1;
            row[SchemaOptionalColumnNames.IsRowVersion] = pgType == OidType;
            row[SchemaColumnNames.IsUnique] = info["isunique"];
            row[SchemaColumnNames.IsKey] = info["iskey"];
            row[SchemaColumnNames.BaseSchemaName] = info["schema"];
            row[SchemaOptionalColumnNames.BaseCatalogName] = this.connection.Database;
            row[SchemaColumnNames.BaseTableName] = info["tablename"];
            row[SchemaColumnNames.ColumnName] = info["fieldname"];
            row[SchemaColumnNames.IsExpression] = part.Expression() != null && part.Expression() != string.Empty;
            row[SchemaColumnNames.ColumnMapping] = part.Alias() != string.Empty;
            // With checkDefaults, a default that does not parse as the column type is blanked. For
            // example, nextval('seq'::regclass) on an Int column fails int.TryParse and becomes
            // DBNull.
            if (checkDefaults && info["defvalue"] != null && info["defvalue"] != DBNull.Value)
            {
              if (this.IsValidDefaultValue(info["defvalue"].ToString(), pgType))
                row[SchemaOptionalColumnNames.DefaultValue] = info["defvalue"];
              else
                row[SchemaOptionalColumnNames.DefaultValue] = DBNull.Value;
            }
            else
              row[SchemaOptionalColumnNames.DefaultValue] = info["defvalue"];
            // On Redshift, auto-increment is detected from a default starting with "identity"(.
            // From version 10.00 the catalog flag is used. Otherwise it is false.
            if (this.internalConnection.IsRedshift)
              row[SchemaOptionalColumnNames.IsAutoIncrement] = info["defvalue"] != null && info["defvalue"] != DBNull.Value && info["defvalue"].ToString().StartsWith("\"identity\"(");
            else if (string.Compare(version, "10.00") >= 0)
              row[SchemaOptionalColumnNames.IsAutoIncrement] = (bool)info["IsAutoIncrement"];
            else
              row[SchemaOptionalColumnNames.IsAutoIncrement] = false;
            row[SchemaOptionalColumnNames.ProviderSpecificDataType] = PgSqlUtils.PgSqlTypeToPgSqlType(baseType, version);
            schemaTable.Rows.Add(row);
          }
        }

        // Servers below "07.04" get their key and unique flags from pg_index instead, because
        // their catalog query returns false for both.
        if (string.Compare(version, "07.04") < 0)
        {
          try
          {
            string indexFilter = string.Empty;
            string indexFilterFormat = "c.relname LIKE '{0}'";
            for (int i = 0; i < tables.Count; i++)
            {
              QualifiedName table = tables[i];
              if (indexFilter != string.Empty)
                indexFilter += " OR ";
              indexFilter += string.Format(indexFilterFormat, EscapeLiteral(table.Name));
            }

            indexFilter = "(" + indexFilter + ")";
            command.CommandText = indexQuery + indexFilter;
            adapter = new PgSqlDataAdapter(command);
            columnInfo = new DataTable();
            adapter.Fill(columnInfo);
          }
          catch
          {
            // A failed index query leaves the key flags as the column query set them.
            columnInfo = new DataTable();
          }
          finally
          {
            if (adapter != null)
              adapter.Dispose();
            if (command != null)
              command.Dispose();
            // The connection is closed only when results are not fully buffered.
            if (!this.resultReader.BufferResults())
              schemaConnection.Close();
          }

          foreach (DataRow info in columnInfo.Rows)
          {
            string relationName = (string)info["relname"];
            // A primary index makes its columns keys but not unique. A unique non-primary index
            // makes them both keys and unique.
            bool isKey = (bool)info["indisprimary"] || (bool)info["indisunique"];
            bool isUnique = !(bool)info["indisprimary"] && (bool)info["indisunique"];
            Array keyColumns = null;
            if (string.Compare(version, "07.04") < 0)
            {
              short[] indexKeys = (short[])info["indkey"];
              keyColumns = Array.CreateInstance(typeof(int), indexKeys.Length);
              for (int i = 0; i < indexKeys.Length; i++)
                keyColumns.SetValue(indexKeys[i], i);
            }
            else
              keyColumns = PgSqlUtils.ParseArrayType((string)info["indkey"], typeof(int));
            // A schema row is flagged when it belongs to the index's table and ColumnOrdinal + 1
            // appears in the index key list, which is read as 1-based attribute numbers.
            foreach (DataRow row in schemaTable.Rows)
              if ((string)row[SchemaColumnNames.BaseTableName] == relationName && Array.IndexOf(keyColumns, (int)row[SchemaColumnNames.ColumnOrdinal] + 1, 0, keyColumns.Length) != -1)
              {
                row[SchemaColumnNames.IsUnique] = isUnique;
                row[SchemaColumnNames.IsKey] = isKey;
              }
          }
        }
      }

      int unnamedIndex = 1;
      // When the catalog pass covered fewer rows than the result has columns, the table is rebuilt
      // in wire order. Catalog rows are reused where they match, and the rest are synthesized.
      if (schemaTable.Rows.Count < this.FieldCount && this.commandType != CommandType.StoredProcedure)
      {
        string tableName = null;
        string schemaName = null;
        string text;
        if (this.commandTexts == null)
          text = this.commandText;
        else
          text = this.commandTexts[this.resultReader.CurrentIndex()];
        // TableDirect commands are parsed as SELECT * FROM the table so the single source table
        // can be found.
        if (this.commandType == CommandType.TableDirect)
          text = "SELECT * FROM " + this.commandText;
        SelectStatement sourceStatement;
        try
        {
          sourceStatement = SelectStatement.Parse(text, SqlDialect.Basic);
        }
        catch
        {
          sourceStatement = null;
        }

        if (sourceStatement != null && sourceStatement.FromList().Count == 1)
        {
          schemaName = PgSqlUtils.UnQuoteName(sourceStatement.FromList()[0].Database);
          tableName = PgSqlUtils.UnQuoteName(sourceStatement.FromList()[0].Name);
          // A single named table with no schema is reported under "public". Otherwise, or with
          // several tables, the base names stay empty.
          if (tableName != string.Empty && tableName != null && (schemaName == null || schemaName == string.Empty))
            schemaName = "public";
        }
        else
        {
          schemaName = "";
          tableName = "";
        }

        // Catalog rows are saved as value arrays before Clear so they can be put back in wire
        // order.
        ArrayList knownRows = new ArrayList();
        for (int i = 0; i < schemaTable.Rows.Count; i++)
          knownRows.Add(schemaTable.Rows[i].ItemArray);
        schemaTable.Rows.Clear();
        int nameIndex = schemaTable.Columns.IndexOf(baseColumnNameColumn.ColumnName);
        int providerTypeIndex = schemaTable.Columns.IndexOf(providerTypeColumn.ColumnName);
        int ordinalIndex = schemaTable.Columns.IndexOf(columnOrdinalColumn.ColumnName);
        for (int ordinal = 0; ordinal < this.FieldCount; ordinal++)
        {
          string name = this.GetName(ordinal);
          int typeModifier = this.resultReader.GetColumn(ordinal).TypeModifier;
          int dataType = this.resultReader.GetColumn(ordinal).DataType;
          int tableOid = this.resultReader.GetColumn(ordinal).TableOid;
          PgSqlType pgType = (PgSqlType)dataType;
          int providerType = (int)DataTypeMap.GetProviderType((int)pgType, true);
          Type specificType = PgSqlUtils.PgSqlTypeToPgSqlType(dataType, version);
          int precision, scale, size;
          this.GetColumnSize(dataType, typeModifier, out precision, out scale, out size);
          DataRow row = null;
          bool found = false;
          // A saved row is reused for a wire column when its BaseColumnName equals the column
          // name, ignoring case, and its ProviderType matches. Its ordinal is then corrected, and
          // it is removed so it cannot match twice.
          for (int i = 0; i < knownRows.Count; i++)
          {
            object[] values = (object[])knownRows[i];
            if (string.Compare((string)values[nameIndex], name, true) == 0 && (int)values[providerTypeIndex] == providerType)
            {
              values[ordinalIndex] = ordinal;
              schemaTable.Rows.Add(values);
              knownRows.RemoveAt(i);
              found = true;
              break;
            }
          }

          if (!found)
          {
            row = schemaTable.NewRow();
            row[baseColumnNameColumn] = name;
            row[columnOrdinalColumn] = ordinal;
            row[numericPrecisionColumn] = precision;
            row[numericScaleColumn] = scale;
            row[columnSizeColumn] = size;
            row[dataTypeColumn] = this.GetFieldType(ordinal);
            row[providerTypeColumn] = providerType;
            row[isLongColumn] = pgType == PgSqlType.ByteA;
            row[allowDBNullColumn] = true;
            row[isReadOnlyColumn] = pgType == OidType;
            row[isRowVersionColumn] = pgType == OidType;
            row[isUniqueColumn] = false;
            row[isKeyColumn] = false;
            row[isAutoIncrementColumn] = false;
            row[baseCatalogNameColumn] = this.connection.Database;
            row[baseTableNameColumn] = tableName;
            row[baseSchemaNameColumn] = schemaName;
            row[columnNameColumn] = name;
            row[isExpressionColumn] = false;
            row[defaultValueColumn] = DBNull.Value;
            row[providerSpecificDataTypeColumn] = specificType;
            // Server-named "?column?" results, columns with table OID 0 on protocols other than
            // 2.0, and columns with no known table lose their base names and become read-only.
            if (name.Trim() == "?column?" || (tableOid == 0 && this.internalConnection.ProtocolLevel != ProtocolVersion.Ver20 || schemaName == string.Empty && tableName == string.Empty))
            {
              if (name.Trim() == "?column?")
              {
                // Unnamed columns are numbered in order, for example two of them become ?column1?
                // and ?column2?.
                row[baseColumnNameColumn] = string.Format("?column{0}?", unnamedIndex);
                unnamedIndex++;
              }

              row[baseCatalogNameColumn] = "";
              row[baseTableNameColumn] = "";
              row[baseSchemaNameColumn] = "";
              row[columnNameColumn] = "";
              row[isReadOnlyColumn] = true;
            }

            schemaTable.Rows.Add(row);
          }
        }
      }
      else if (schemaTable.Rows.Count < this.FieldCount)
      {
        for (int ordinal = 0; ordinal < this.FieldCount; ordinal++)
        {
          string name = this.GetName(ordinal);
          int typeModifier = this.resultReader.GetColumn(ordinal).TypeModifier;
          int dataType = this.resultReader.GetColumn(ordinal).DataType;
          int tableOid = this.resultReader.GetColumn(ordinal).TableOid;
          PgSqlType pgType = (PgSqlType)dataType;
          int providerType = (int)DataTypeMap.GetProviderType((int)pgType, true);
          Type specificType = PgSqlUtils.PgSqlTypeToPgSqlType(dataType, version);
          int precision, scale, size;
          this.GetColumnSize(dataType, typeModifier, out precision, out scale, out size);
          DataRow row = null;
          row = schemaTable.NewRow();
          row[baseColumnNameColumn] = name;
          row[columnOrdinalColumn] = ordinal;
          row[numericPrecisionColumn] = precision;
          row[numericScaleColumn] = scale;
          row[columnSizeColumn] = size;
          row[dataTypeColumn] = this.GetFieldType(ordinal);
          row[providerTypeColumn] = providerType;
          row[isLongColumn] = pgType == PgSqlType.ByteA;
          row[allowDBNullColumn] = true;
          row[isReadOnlyColumn] = pgType == OidType;
          row[isRowVersionColumn] = pgType == OidType;
          row[isUniqueColumn] = false;
          row[isKeyColumn] = false;
          row[isAutoIncrementColumn] = false;
          row[baseCatalogNameColumn] = this.connection.Database;
          row[baseTableNameColumn] = "";
          row[baseSchemaNameColumn] = "";
          row[columnNameColumn] = name;
          row[isExpressionColumn] = false;
          row[defaultValueColumn] = DBNull.Value;
          row[providerSpecificDataTypeColumn] = specificType;
          if (name.Trim() == "?column?" || tableOid == 0 && this.internalConnection.ProtocolLevel != ProtocolVersion.Ver20)
          {
            if (name.Trim() == "?column?")
            {
              row[baseColumnNameColumn] = string.Format("?column{0}?", unnamedIndex);
              unnamedIndex++;
            }

            row[baseCatalogNameColumn] = "";
            row[baseTableNameColumn] = "";
            row[baseSchemaNameColumn] = "";
            row[columnNameColumn] = "";
            row[isReadOnlyColumn] = true;
          }

          schemaTable.Rows.Add(row);
        }
      }

      // Appending places this table at the index of the current result set, provided earlier
      // results were cached in order.
      this.schemaTables.Add(schemaTable);
      return schemaTable;
    }

    /// <summary>
    /// Checks whether catalog default text parses as the column's type. A parser exception, the Row
    /// type, or an unlisted type gives false. Text-like and binary types always pass.
    /// </summary>
    private bool IsValidDefaultValue(string value, PgSqlType type)
    {
      try
      {
        switch (type)
        {
          case PgSqlType.BigInt:
            long longValue;
            return long.TryParse(value, out longValue);
          case PgSqlType.Int:
            int intValue;
            return int.TryParse(value, out intValue);
          case PgSqlType.SmallInt:
            short shortValue;
            return short.TryParse(value, out shortValue);
          case PgSqlType.Boolean:
            bool boolValue;
            return bool.TryParse(value, out boolValue);
          case PgSqlType.Box:
            PgSqlBox.Parse(value);
            return true;
          case PgSqlType.Circle:
            PgSqlCircle.Parse(value);
            return true;
          case PgSqlType.Date:
          case PgSqlType.TimeStamp:
          case PgSqlType.TimeStampTZ:
            PgSqlUtils.PgSqlTimeStampConvert(value, type);
            return true;
          case PgSqlType.Time:
          case PgSqlType.TimeTZ:
            PgSqlUtils.PgSqlTimeConvert(value, type);
            return true;
          case PgSqlType.Double:
            Convert.ToDouble(value);
            return true;
          case PgSqlType.Interval:
            PgSqlInterval.Parse(value);
            return true;
          case PgSqlType.LSeg:
            PgSqlLSeg.Parse(value);
            return true;
          case PgSqlType.Line:
            // From server version "09.04" a line default is parsed as a line. Earlier versions
            // parse it as a line segment.
            if (this.internalConnection.NormalizedVersion.CompareTo("09.04") >= 0)
              PgSqlLine.Parse(value);
            else
              PgSqlLSeg.Parse(value);
            return true;
          case PgSqlType.Numeric:
            Convert.ToDecimal(value);
            return true;
          case PgSqlType.Money:
            Convert.ToDecimal(value);
            return true;
          case PgSqlType.Path:
            PgSqlPath.Parse(value);
            return true;
          case PgSqlType.Point:
            PgSqlPoint.Parse(value);
            return true;
          case PgSqlType.Polygon:
            PgSqlPolygon.Parse(value);
            return true;
          case PgSqlType.MacAddr8:
          case PgSqlType.MacAddr:
            PgSqlMacAddress.Parse(value);
            return true;
          case PgSqlType.Inet:
          case PgSqlType.CIdr:
            PgSqlInet.Parse(value);
            return true;
          case PgSqlType.Real:
            Convert.ToSingle(value);
            return true;
          case PgSqlType.Row:
            return false;
          case PgSqlType.ByteA:
          case PgSqlType.Char:
          case PgSqlType.VarChar:
          case PgSqlType.Xml:
          case PgSqlType.Json:
          case PgSqlType.JsonB:
            return true;
          case PgSqlType.Bit:
          case PgSqlType.VarBit:
            PgSqlField.ParseBitString(value);
            return true;
          case PgSqlType.Uuid:
            new Guid(value);
            return true;
          case PgSqlType.IntRange:
            PgSqlInt32Range.Parse6(value);
            return true;
          case PgSqlType.BigIntRange:
            PgSqlInt64Range.Parse5(value);
            return true;
          case PgSqlType.NumericRange:
            PgSqlNumericRange.Parse4(value);
            return true;
          case PgSqlType.TimeStampRange:
            PgSqlTimestampRange.Parse7(value);
            return true;
          case PgSqlType.TimeStampTZRange:
            PgSqlTimestampTzRange.Parse3(value);
            return true;
          case PgSqlType.DateRange:
            PgSqlDateRange.Parse2(value);
            return true;
          default:
            return false;
        }
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Derives precision, scale and size from a type code and its modifier. A modifier of -1 or
    /// below leaves the defaults 0, 0 and -1.
    /// </summary>
    private void GetColumnSize(int dataType, int typeModifier, out int precision, out int scale, out int size)
    {
      precision = 0;
      scale = 0;
      size = -1;
      switch (dataType)
      {
        // For these codes the modifier includes a 4-byte overhead, so a modifier of 54 gives size
        // 50.
        case 25:
        case 114:
        case 142:
        case 1042:
        case 1043:
        case 3802:
        {
          if (typeModifier > -1)
            size = typeModifier - 4;
          return;
        }

        // For these codes the modifier is the precision itself.
        case 1083:
        case 1114:
        case 1184:
        case 1266:
        {
          if (typeModifier > -1)
            precision = typeModifier;
          return;
        }

        // For these codes the modifier is the size itself.
        case 1560:
        case 1562:
        {
          if (typeModifier > -1)
            size = typeModifier;
          return;
        }

        case 1700:
        {
          if (typeModifier <= -1)
            return;
          // Precision sits in the high 16 bits and scale in the low 16 bits, after subtracting 4.
          // For example, 655366 - 4 = 655362 gives precision 10 and scale 2.
          precision = (typeModifier - 4) >> 16 & 0xffff;
          scale = (typeModifier - 4) & 0xffff;
          return;
        }

        case 1186:
        case 10000:
        {
          // Only the low 16 bits count, and a result above 0x7fff is reset to 0. For example,
          // 131071 has low bits 65535 and so gives precision 0.
          if (typeModifier > -1)
            precision = typeModifier & 0xffff;
          if (precision <= 0x7fff)
            return;
          precision = 0;
          return;
        }
      }

      // Reached only for codes not listed above, since every listed case returns first.
      precision = 0;
      scale = 0;
      size = -1;
    }

    /// <exclude/>
    public override Type GetProviderSpecificFieldType(int i)
    {
      // Returns the CLR type of the field decoder, so it follows the type mapping made in
      // CreateFields.
      this.CheckColumn(i);
      return this.fields[i].GetClrType();
    }

    /// <exclude/>
    public override object GetProviderSpecificValue(int i)
    {
      this.CheckData(i, "GetProviderSpecificValue");
      int offset;
      int length;
      // In sequential mode, this reads the column from the stream and so consumes it.
      byte[] data = this.GetFieldData(i, out offset, out length);
      return this.fields[i].ConvertValue(data, offset, length);
    }

    /// <exclude/>
    public override int GetProviderSpecificValues(object[] values)
    {
      this.CheckNotClosed("GetProviderSpecificValues");
      this.CheckHasRow();
      // Copies as many values as the smaller of FieldCount and the array length. For example, 5
      // columns and a 3-slot array fill 3 and return 3.
      int count = this.FieldCount;
      if (values.Length < count)
        count = values.Length;
      for (int i = 0; i < count; i++)
        values[i] = this.GetProviderSpecificValue(i);
      return count;
    }

    /// <exclude/>
    public override string GetName(int i)
    {
      this.CheckColumn(i);
      return this.resultReader.GetColumn(i).Name;
    }

    /// <exclude/>
    public override Type GetFieldType(int i)
    {
      // The .NET type is chosen from the column's wire DataType, using provider-specific types
      // when the connection options ask for them.
      this.CheckColumn(i);
      bool useProviderTypes = false;
      if (this.internalConnection != null)
        useProviderTypes = this.internalConnection.Options.UseProviderTypes();
      return PgSqlUtils.PgSqlTypeToType(this.resultReader.GetColumn(i).DataType, useProviderTypes);
    }

    internal PgSqlType GetColumnType(int i)
    {
      this.CheckColumn(i);
      // Reports the decoder's PgSqlType, which reflects the remapping done in CreateFields.
      return this.fields[i].GetFieldType();
    }

    /// <exclude/>
    public override string GetDataTypeName(int i)
    {
      this.CheckColumn(i);
      // The connection's geometry and geography OIDs are named first. Known enum values use their
      // upper-cased enum name, and everything else goes to DataTypeMap.
      int typeOid = this.resultReader.GetColumn(i).TypeOid;
      if (this.internalConnection != null && typeOid == this.internalConnection.GeometryOid)
        return "GEOMETRY";
      if (this.internalConnection != null && typeOid == this.internalConnection.GeographyOid)
        return "GEOGRAPHY";
      if (Enum.IsDefined(typeof(PgSqlType), typeOid))
        return ((PgSqlType)typeOid).ToString().ToUpper();
      return DataTypeMap.GetTypeName(typeOid);
    }

    /// <summary>
    /// When the result reader can build cursor names, its fetch commands replace commandTexts for
    /// schema building.
    /// </summary>
    internal bool TryLoadCommandTexts()
    {
      if (this.resultReader.BuildCursorNames())
      {
        this.commandTexts = this.resultReader.GetFetchCommands();
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns the raw bytes plus offset and length for column i of the current row. A length of -1
    /// marks NULL.
    /// </summary>
    private byte[] GetFieldData(int i, out int offset, out int length)
    {
      byte[] data = null;
      // A sequential read seeks to the column, reads exactly its length, and then moves past it,
      // so the same column cannot be read again.
      if (this.InternalIsSequentialAccess)
      {
        this.SeekColumn(i);
        length = this.sequentialLength;
        data = this.resultReader.ReadBytes(length, out offset);
        this.ResetSequentialState();
        this.sequentialColumn++;
      }
      else
        data = this.resultReader.GetFieldBytes(this.rowIndex, i, out offset, out length);
      return data;
    }

    /// <summary>
    /// Moves the sequential stream forward to column i and reads its length header if it is not
    /// read yet. Going backwards throws.
    /// </summary>
    private void SeekColumn(int i)
    {
      if (i < this.sequentialColumn)
        throw new InvalidOperationException(ExceptionMessages.Get("NonSequentialColumnAccess", i, this.sequentialColumn));
      if (i > this.sequentialColumn)
      {
        int skip = i - this.sequentialColumn;
        this.sequentialColumn += skip;
        // When the current column was already started, one fewer column is passed to SkipRows and
        // the partial state is cleared.
        if (this.sequentialRemaining >= 0)
        {
          skip--;
          this.ResetSequentialState();
        }

        this.resultReader.SkipRows(skip);
      }

      // The length header is read once per column. A NULL value (-1) leaves 0 bytes remaining.
      if (this.sequentialLength == -2)
      {
        this.sequentialLength = this.resultReader.ReadCount();
        this.sequentialRemaining = this.sequentialLength == -1 ? 0 : this.sequentialLength;
      }
    }

    internal int[] GetOidVector(int i)
    {
      this.CheckData(i, "GetOidVector");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      // A NULL field returns null instead of an empty array.
      if (length == -1)
        return null;
      return this.fields[i].GetInt32Array(data, offset, length);
    }

    internal short[] GetInt2Vector(int i)
    {
      this.CheckData(i, "GetInt2Vector");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1)
        return null;
      return this.fields[i].GetInt16Array(data, offset, length);
    }

    /// <exclude/>
    public override string GetString(int i)
    {
      this.CheckData(i, "GetString");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      // NULL gives null, while a zero-length value decodes to whatever the field's GetString
      // returns.
      if (length == -1 || data == null)
        return null;
      return this.fields[i].GetString(data, offset, length);
    }

    public string GetString(string name) => this.GetString(this.GetOrdinal(name));

    /// <exclude/>
    public override short GetInt16(int i)
    {
      this.CheckData(i, "GetInt16");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      // From here on, typed getters return the type's default for both NULL and zero-length data,
      // for example 0 here.
      if (length == -1 || length == 0)
        return 0;
      return this.fields[i].GetInt16(data, offset, length);
    }

    /// <exclude/>
    public override int GetInt32(int i)
    {
      this.CheckData(i, "GetInt32");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return 0;
      return this.fields[i].GetInt32(data, offset, length);
    }

    /// <exclude/>
    public override long GetInt64(int i)
    {
      this.CheckData(i, "GetInt64");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return 0L;
      return this.fields[i].GetInt64(data, offset, length);
    }

    /// <exclude/>
    public override double GetDouble(int i)
    {
      this.CheckData(i, "GetDouble");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return 0;
      return this.fields[i].GetDouble(data, offset, length);
    }

    /// <exclude/>
    public override float GetFloat(int i)
    {
      this.CheckData(i, "GetFloat");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return 0f;
      return this.fields[i].GetFloat(data, offset, length);
    }

    /// <exclude/>
    public override decimal GetDecimal(int i)
    {
      this.CheckData(i, "GetDecimal");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return Decimal.Zero;
      return this.fields[i].GetNumericDecimal(data, offset, length);
    }

    /// <exclude/>
    public override DateTime GetDateTime(int i)
    {
      this.CheckData(i, "GetDateTime");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return DateTime.MinValue;
      return this.fields[i].GetDateTime(data, offset, length);
    }

    /// <exclude/>
    public TimeSpan GetTimeSpan(int i)
    {
      this.CheckData(i, "GetTimeSpan");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return TimeSpan.Zero;
      return this.fields[i].GetTimeSpan(data, offset, length);
    }

    /// <exclude/>
    public TimeSpan GetTimeSpan(string name) => this.GetTimeSpan(this.GetOrdinal(name));

    /// <exclude/>
    public override byte GetByte(int i)
    {
      this.CheckData(i, "GetByte");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return 0;
      return this.fields[i].ReadByteValue(data, offset, length);
    }

    /// <exclude/>
    public override char GetChar(int i)
    {
      this.CheckData(i, "GetChar");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return '\0';
      return this.fields[i].GetChar(data, offset, length);
    }

    /// <exclude/>
    public override bool GetBoolean(int i)
    {
      this.CheckData(i, "GetBoolean");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return false;
      return this.fields[i].GetBoolean(data, offset, length);
    }

    /// <exclude/>
    public override Guid GetGuid(int i)
    {
      this.CheckData(i, "GetGuid");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return Guid.Empty;
      // The field's general GetValue result is cast to Guid. A NULL or empty field gives
      // Guid.Empty.
      return (Guid)this.fields[i].GetValue(data, offset, length);
    }

    /// <exclude/>
    public override DateTimeOffset GetDateTimeOffset(int i)
    {
      this.CheckData(i, "GetDateTimeOffset");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return DateTimeOffset.MinValue;
      return this.fields[i].GetDateTimeOffset(data, offset, length);
    }

    /// <exclude/>
    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
    {
      this.CheckData(i, "GetBytes");
      // In sequential mode only ByteA columns can be streamed in chunks. Other types throw
      // InvalidCastException.
      if (this.InternalIsSequentialAccess)
      {
        if (this.fields[i].GetFieldType() != PgSqlType.ByteA)
          throw new InvalidCastException(ExceptionMessages.Get("NonBlobColumn", this.GetName(i)));
        return this.ReadBytesSequential(i, fieldOffset, buffer, bufferOffset, length);
      }

      int offset;
      int dataLength;
      byte[] data = this.GetFieldData(i, out offset, out dataLength);
      if (dataLength == -1 || dataLength == 0)
        return 0L;
      // Extended-query results are decoded to bytes first and copied from that array. Simple-query
      // data is copied straight from the raw buffer through CopyBytes.
      if (this.GetResultReader().UsesExtendedQuery())
      {
        byte[] bytes = this.fields[i].GetBytes(data, offset, dataLength);
        int bytesLength = bytes.Length;
        // A length of zero or less, or a null buffer, returns the total byte count so callers can
        // size their buffer.
        if (length <= 0)
          return bytesLength;
        if (buffer == null)
          return bytesLength;
        // The request is clipped at the end of the data. For example, 10 bytes, fieldOffset 6 and
        // length 8 copy 4.
        if (fieldOffset + length > bytesLength)
          length = bytesLength - (int)fieldOffset;
        // If the destination cannot hold the clipped length, nothing is copied and 0 is returned.
        if (buffer.Length - bufferOffset < length)
          return 0L;
        System.Buffer.BlockCopy(bytes, (int)fieldOffset, buffer, bufferOffset, length);
      }
      else
      {
        int rawLength = dataLength;
        if (length <= 0)
          return rawLength;
        if (buffer == null)
          return rawLength;
        if (fieldOffset + length > rawLength)
          length = rawLength - (int)fieldOffset;
        if (buffer.Length - bufferOffset < length)
          return 0L;
        this.fields[i].CopyBytes(data, offset + (int)fieldOffset, buffer, bufferOffset, length);
      }

      return length;
    }

    /// <exclude/>
    public override long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length)
    {
      this.CheckData(i, "GetChars");
      if (this.InternalIsSequentialAccess)
      {
        // Sequential GetChars accepts only Text, Char and VarChar columns.
        if (this.fields[i].GetFieldType() != PgSqlType.Text && this.fields[i].GetFieldType() != PgSqlType.Char && this.fields[i].GetFieldType() != PgSqlType.VarChar)
          throw new InvalidCastException(ExceptionMessages.Get("NonCharColumn", this.GetName(i)));
        return this.ReadCharsSequential(i, fieldOffset, buffer, bufferOffset, length);
      }

      int offset;
      int dataLength;
      byte[] data = this.GetFieldData(i, out offset, out dataLength);
      data = this.fields[i].GetBytes(data, offset, dataLength);
      // Characters are counted with the session's encoding over the decoded bytes. That count is
      // returned when no buffer or no positive length is given.
      int charCount = this.internalConnection.Session.GetEncoding().GetCharCount(data);
      if (buffer == null || length <= 0)
        return charCount;
      if (fieldOffset + length > charCount)
        length = charCount - (int)fieldOffset;
      this.internalConnection.Session.GetEncoding().GetChars(data, (int)fieldOffset, length, buffer, bufferOffset);
      return length;
    }

    /// <exclude/>
    public PgSqlCompositeType GetPgSqlValue(int i)
    {
      this.CheckColumn(i);
      // Needs no current row. It looks up the composite type description from the column's
      // DataType on the connection.
      return PgSqlCompositeType.GetById(this.resultReader.GetColumn(i).DataType, this.connection);
    }

    /// <exclude/>
    public PgSqlCompositeType GetPgSqlValue(string name) => this.GetPgSqlValue(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlBlob GetPgSqlBlob(int i)
    {
      this.CheckData(i, "GetPgSqlBlob");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return null;
      // The field's decoded bytes are wrapped in a PgSqlBlob. A NULL or empty value gives null.
      return new PgSqlBlob(this.fields[i].GetBytes(data, offset, length));
    }

    /// <exclude/>
    public PgSqlBlob GetPgSqlBlob(string name) => this.GetPgSqlBlob(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlString GetPgSqlText(int i)
    {
      this.CheckData(i, "GetPgSqlText");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return null;
      return new PgSqlString(this.fields[i].GetString(data, offset, length));
    }

    /// <exclude/>
    public PgSqlString GetPgSqlText(string name) => this.GetPgSqlText(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlBox GetPgSqlBox(int i)
    {
      this.CheckData(i, "GetPgSqlBox");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlBox.Null;
      return this.fields[i].GetBox(data, offset, length);
    }

    /// <exclude/>
    public PgSqlBox GetPgSqlBox(string name) => this.GetPgSqlBox(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlCircle GetPgSqlCircle(int i)
    {
      this.CheckData(i, "GetPgSqlCircle");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlCircle.Null;
      return this.fields[i].GetCircle(data, offset, length);
    }

    /// <exclude/>
    public PgSqlCircle GetPgSqlCircle(string name) => this.GetPgSqlCircle(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlInterval GetPgSqlInterval(int i)
    {
      this.CheckData(i, "GetPgSqlInterval");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlInterval.Null;
      return this.fields[i].GetInterval(data, offset, length);
    }

    /// <exclude/>
    public PgSqlInterval GetPgSqlInterval(string name) => this.GetPgSqlInterval(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlTimeStamp GetPgSqlTimeStamp(string name) => this.GetPgSqlTimeStamp(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlTimeStamp GetPgSqlTimeStamp(int i)
    {
      this.CheckData(i, "GetPgSqlTimeStamp");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlTimeStamp.Null;
      return this.fields[i].GetDate(data, offset, length);
    }

    /// <exclude/>
    public PgSqlTime GetPgSqlTime(string name) => this.GetPgSqlTime(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlTime GetPgSqlTime(int i)
    {
      this.CheckData(i, "GetPgSqlTime");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlTime.Null;
      return this.fields[i].GetTime(data, offset, length);
    }

    /// <exclude/>
    public PgSqlLSeg GetPgSqlLSeg(int i)
    {
      this.CheckData(i, "GetPgSqlLSeg");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlLSeg.Null;
      return this.fields[i].GetLineSegment(data, offset, length);
    }

    /// <exclude/>
    public PgSqlLSeg GetPgSqlLSeg(string name) => this.GetPgSqlLSeg(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlLine GetPgSqlLine(int i)
    {
      this.CheckData(i, "GetPgSqlLine");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlLine.NullValue;
      return this.fields[i].GetLine(data, offset, length);
    }

    /// <exclude/>
    public PgSqlLine GetPgSqlLine(string name) => this.GetPgSqlLine(this.GetOrdinal(name));

    /// <exclude/>
    public BitArray GetBitArray(int i)
    {
      this.CheckData(i, "GetBitArray");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return null;
      return this.fields[i].GetBitArray(data, offset, length);
    }

    /// <exclude/>
    public BitArray GetBitArray(string name) => this.GetBitArray(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlPath GetPgSqlPath(int i)
    {
      this.CheckData(i, "GetPgSqlPath");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlPath.Null;
      return this.fields[i].GetPath(data, offset, length);
    }

    /// <exclude/>
    public PgSqlPath GetPgSqlPath(string name) => this.GetPgSqlPath(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlRow GetPgSqlRow(int i)
    {
      this.CheckData(i, "GetPgSqlRow");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return null;
      return this.fields[i].GetRow(data, offset, length);
    }

    /// <exclude/>
    public PgSqlRow GetPgSqlRow(string name) => this.GetPgSqlRow(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlCursor GetPgSqlCursor(int i)
    {
      this.CheckData(i, "GetPgSqlCursor");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return null;
      // The column's text is used as a cursor name on this reader's connection.
      return new PgSqlCursor(this.fields[i].GetString(data, offset, length), this.connection);
    }

    /// <exclude/>
    public PgSqlCursor GetPgSqlCursor(string name) => this.GetPgSqlCursor(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlPoint GetPgSqlPoint(int i)
    {
      this.CheckData(i, "GetPgSqlPoint");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlPoint.Null;
      return this.fields[i].GetPoint(data, offset, length);
    }

    /// <exclude/>
    public PgSqlPoint GetPgSqlPoint(string name) => this.GetPgSqlPoint(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlPolygon GetPgSqlPolygon(int i)
    {
      this.CheckData(i, "GetPgSqlPolygon");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlPolygon.Null;
      return this.fields[i].GetPolygon(data, offset, length);
    }

    /// <exclude/>
    public PgSqlPolygon GetPgSqlPolygon(string name) => this.GetPgSqlPolygon(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlMacAddress GetPgSqlMacAddr(int i)
    {
      this.CheckData(i, "PgSqlMacAddr");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlMacAddress.Null;
      return this.fields[i].GetMacAddress(data, offset, length);
    }

    /// <exclude/>
    public PgSqlMacAddress GetPgSqlMacAddr(string name) => this.GetPgSqlMacAddr(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlInet GetPgSqlInet(int i)
    {
      this.CheckData(i, "PgSqlInet");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlInet.Null;
      return this.fields[i].GetInetAddress(data, offset, length);
    }

    /// <exclude/>
    public PgSqlInet GetPgSqlInet(string name) => this.GetPgSqlInet(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlInt32Range GetPgSqlIntRange(int i)
    {
      this.CheckData(i, "GetPgSqlIntRange");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlInt32Range.Empty;
      return this.fields[i].GetIntRange(data, offset, length);
    }

    /// <exclude/>
    public PgSqlInt32Range GetPgSqlIntRange(string name) => this.GetPgSqlIntRange(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlInt64Range GetPgSqlBigIntRange(int i)
    {
      this.CheckData(i, "PgSqlBigIntRange");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlInt64Range.Empty;
      return this.fields[i].GetBigIntRange(data, offset, length);
    }

    /// <exclude/>
    public PgSqlInt64Range GetPgSqlBigIntRange(string name) => this.GetPgSqlBigIntRange(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlNumericRange GetPgSqlNumericRange(int i)
    {
      this.CheckData(i, "PgSqlNumericRange");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlNumericRange.Empty;
      return this.fields[i].GetNumericRange(data, offset, length);
    }

    /// <exclude/>
    public PgSqlNumericRange GetPgSqlNumericRange(string name) => this.GetPgSqlNumericRange(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlTimestampRange GetPgSqlTimeStampRange(int i)
    {
      this.CheckData(i, "PgSqlTimeStampRange");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlTimestampRange.Empty;
      return this.fields[i].GetTimestampRange(data, offset, length);
    }

    /// <exclude/>
    public PgSqlTimestampRange GetPgSqlTimeStampRange(string name) => this.GetPgSqlTimeStampRange(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlTimestampTzRange GetPgSqlTimeStampTZRange(int i)
    {
      this.CheckData(i, "PgSqlTimeStampTZRange");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlTimestampTzRange.Empty;
      return this.fields[i].GetTimestampTZRange(data, offset, length);
    }

    /// <exclude/>
    public PgSqlTimestampTzRange GetPgSqlTimeStampTZRange(string name) => this.GetPgSqlTimeStampTZRange(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlDateRange GetPgSqlDateRange(int i)
    {
      this.CheckData(i, "PgSqlDateRange");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlDateRange.Empty;
      return this.fields[i].GetDateRange(data, offset, length);
    }

    /// <exclude/>
    public PgSqlDateRange GetPgSqlDateRange(string name) => this.GetPgSqlDateRange(this.GetOrdinal(name));

    /// <exclude/>
    public PgSqlArray GetPgSqlArray(int i)
    {
      this.CheckData(i, "GetPgSqlArray");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return PgSqlArray.Empty;
      return this.fields[i].GetArray(data, offset, length);
    }

    /// <exclude/>
    public PgSqlArray GetPgSqlArray(string name) => this.GetPgSqlArray(this.GetOrdinal(name));

    /// <exclude/>
    public LargeObjectStream GetPgSqlLargeObject(int i)
    {
      this.CheckData(i, "GetPgSqlLargeObject");
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || length == 0)
        return LargeObjectStream.Empty;
      // The field is read as a 32-bit value and passed, with the connection, to open a
      // LargeObjectStream.
      return new LargeObjectStream(this.connection, this.fields[i].GetInt32(data, offset, length));
    }

    /// <exclude/>
    public LargeObjectStream GetPgSqlLargeObject(string name) => this.GetPgSqlLargeObject(this.GetOrdinal(name));

    /// <exclude/>
    public override object GetValue(int i)
    {
      this.CheckData(i, "GetValue");
      // Without field decoders there is nothing to convert with, so a PgSqlException is thrown.
      if (this.fields == null || this.fields.Length == 0)
        throw new PgSqlException(ExceptionMessages.Get("CannotConvert"));
      int offset;
      int length;
      byte[] data = this.GetFieldData(i, out offset, out length);
      if (length == -1 || data == null)
        return DBNull.Value;
      object value = this.fields[i].GetValue(data, offset, length);
      // A decoder that returns null for present data still yields DBNull.Value.
      if (value == null)
        return DBNull.Value;
      return value;
    }

    /// <exclude/>
    public override int GetValues(object[] values)
    {
      // Same count rule as GetProviderSpecificValues, but filled through GetValue, so NULLs become
      // DBNull.Value.
      this.CheckNotClosed("GetValues");
      this.CheckHasRow();
      int count = this.FieldCount;
      if (values.Length < count)
        count = values.Length;
      for (int i = 0; i < count; i++)
        values[i] = this.GetValue(i);
      return count;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected override bool HasRecord() => !this.resultReader.HasNoRows();

    /// <exclude/>
    public override int RecordsAffected
    {
      get => this.recordsAffected;
    }

    /// <exclude/>
    public override bool HasRows
    {
      get => !this.resultReader.HasNoRows();
    }

    /// <exclude/>
    [System.Runtime.CompilerServices.SpecialName]
    public override bool IsEndOfData()
    {
      // A closed reader, or a result with no buffered rows, counts as ended. Otherwise the last
      // Read outcome decides.
      if (!this.IsClosed && this.resultReader.RowCount() != 0)
        return this.eof;
      return true;
    }

    /// <exclude/>
    public override int FieldCount
    {
      get
      {
        this.CheckNotClosed("FieldCount");
        return this.resultReader.ColumnCount();
      }
    }

    /// <exclude/>
    public override bool IsDBNull(int ordinal)
    {
      // In sequential mode, this checks the column's length header without consuming its bytes. A
      // later getter on the same column reuses that header.
      if (this.InternalIsSequentialAccess)
      {
        this.CheckNotClosed("IsDBNull");
        this.CheckHasRow();
        this.SeekColumn(ordinal);
        return this.sequentialLength == -1;
      }

      return base.IsDBNull(ordinal);
    }

    /// <summary>
    /// Splits commandText into one text per statement, with comments skipped. A token whose Start
    /// is 1010 ends the current text, and one whose Start is 2028 begins collecting; tokens in
    /// between are appended.
    /// </summary>
    internal void ParseCommandTexts()
    {
      Tokenizer tokenizer = new Tokenizer(this.commandText, PgSqlConnectionDefaults.Keywords, PgSqlConnectionDefaults.Symbols, ParseOptions.SkipComments);
      string current = string.Empty;
      ArrayList texts = new ArrayList();
      bool inStatement = false;
      Token token;
      do
      {
        token = tokenizer.NextToken();
        if (token.Start == 1010)
        {
          inStatement = false;
          if (current != string.Empty)
          {
            texts.Add(current);
            current = string.Empty;
          }
        }

        if (token.Start == 2028)
        {
          inStatement = true;
          current += token.Value;
        }
        else if (inStatement)
          current += token.Value;
      }
      while (token.Kind != SqlTokenKind.EndOfText);
      bool hasRest = current != string.Empty;
      // commandTexts is set only when at least one text was collected, so it stays null for input
      // with no recognized statement.
      if (texts.Count >= 1 | hasRest)
      {
        if (current != string.Empty)
          texts.Add(current);
        this.commandTexts = new string[texts.Count];
        texts.CopyTo(this.commandTexts, 0);
      }
    }

    /// <summary>
    /// Streams a ByteA column in chunks. Reads must move forward through columns and byte offsets,
    /// and a null buffer returns the remaining byte count.
    /// </summary>
    private long ReadBytesSequential(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
    {
      if (length < 0)
        throw new IndexOutOfRangeException(ExceptionMessages.Get("InvalidDataLength", length));
      if (buffer != null && buffer.Length == 0)
        return 0L;
      if (bufferOffset < 0 || (buffer != null && bufferOffset >= buffer.Length))
        throw new ArgumentOutOfRangeException(ExceptionMessages.Get("InvalidDestinationBufferIndex", buffer.Length, bufferOffset), "bufferOffset");
      if (buffer != null && length + bufferOffset > buffer.Length)
        throw new IndexOutOfRangeException(ExceptionMessages.Get("InvalidBufferSizeOrIndex", length, bufferOffset));
      if (this.sequentialColumn > i)
        throw new InvalidOperationException(ExceptionMessages.Get("NonSequentialColumnAccess", i, this.sequentialColumn));
      int skip;
      // Moving on to a later column skips the columns in between and resets the per-column state.
      if (this.sequentialColumn < i)
      {
        skip = i - this.sequentialColumn;
        this.resultReader.SkipRows(skip);
        this.sequentialColumn += skip;
        this.ResetSequentialState();
      }

      // On first touch, the length header is read, or reused if IsDBNull already read it. A NULL
      // value becomes 0 bytes remaining.
      if (this.sequentialRemaining == -1)
      {
        if (this.sequentialLength == -2)
        {
          this.sequentialRemaining = this.GetResultReader().ReadCount();
          this.sequentialLength = (int)this.sequentialRemaining;
        }

        this.sequentialRemaining = this.sequentialLength;
        if (this.sequentialRemaining == -1)
          this.sequentialRemaining = 0;
      }

      if (this.sequentialRemaining == 0)
        return 0L;
      if (buffer == null)
        return this.sequentialRemaining;
      // Offsets cannot go back. After reading 40 bytes, a request at offset 30 throws.
      if (fieldOffset < this.sequentialPosition)
        throw new InvalidOperationException(ExceptionMessages.Get("NonSeqByteAccess", fieldOffset, this.sequentialPosition, "GetBytes"));
      long count = fieldOffset - this.sequentialPosition;
      // An offset past the remaining data returns 0 without reading.
      if (count > this.sequentialRemaining && this.sequentialRemaining > -1)
        return 0L;
      // A gap between the last read position and the requested offset is skipped in the stream
      // before reading.
      if (count > 0)
      {
        int skipped;
        count = this.resultReader.GetBinaryLength((int)count, out skipped);
        this.sequentialPosition += count;
        this.sequentialRemaining -= skipped;
      }

      // Reads up to the smaller of what is left and what was asked. For example, 60 bytes left and
      // a request for 40 reads 40, leaving 20.
      count = this.sequentialRemaining < length ? this.sequentialRemaining : length;
      count = this.resultReader.ReadBinary(buffer, bufferOffset, (int)count);
      this.sequentialPosition += count;
      this.sequentialRemaining -= count;
      return count;
    }

    /// <summary>
    /// Text counterpart of ReadBytesSequential. Position is counted in characters, while the
    /// remaining amount is counted in bytes taken from the stream.
    /// </summary>
    private long ReadCharsSequential(int i, long fieldOffset, char[] buffer, int bufferOffset, int length)
    {
      if (length < 0)
        throw new IndexOutOfRangeException(ExceptionMessages.Get("InvalidDataLength", length));
      if (buffer != null && buffer.Length == 0)
        return 0L;
      if (bufferOffset < 0 || (buffer != null && bufferOffset >= buffer.Length))
        throw new ArgumentOutOfRangeException(ExceptionMessages.Get("InvalidDestinationBufferIndex", buffer.Length, bufferOffset), "bufferOffset");
      if (buffer != null && length + bufferOffset > buffer.Length)
        throw new IndexOutOfRangeException(ExceptionMessages.Get("InvalidBufferSizeOrIndex", length, bufferOffset));
      if (this.sequentialColumn > i)
        throw new InvalidOperationException(ExceptionMessages.Get("NonSequentialColumnAccess", i, this.sequentialColumn));
      int skip;
      if (this.sequentialColumn < i)
      {
        skip = i - this.sequentialColumn;
        this.resultReader.SkipRows(skip);
        this.sequentialColumn += skip;
        this.ResetSequentialState();
      }

      if (this.sequentialRemaining == -1)
      {
        if (this.sequentialLength == -2)
        {
          this.sequentialRemaining = this.GetResultReader().ReadCount();
          this.sequentialLength = (int)this.sequentialRemaining;
        }
        else
          this.sequentialRemaining = this.sequentialLength;
        if (this.sequentialRemaining == -1)
          this.sequentialRemaining = 0;
      }

      if (this.sequentialRemaining == 0)
        return 0L;
      if (buffer == null)
        return this.sequentialRemaining;
      if (fieldOffset < this.sequentialPosition)
        throw new InvalidOperationException(ExceptionMessages.Get("NonSeqByteAccess", fieldOffset, this.sequentialPosition, "GetChars"));
      long count = fieldOffset - this.sequentialPosition;
      if (count > this.sequentialRemaining && this.sequentialRemaining > -1)
        return 0L;
      if (count > 0)
      {
        // A forward gap is skipped in characters, and the position advances by the count the
        // reader returns.
        count = this.resultReader.GetCharCount((int)count);
        this.sequentialPosition += count;
      }

      int bytesRead;
      count = this.resultReader.ReadChars(buffer, bufferOffset, length, out bytesRead);
      this.sequentialPosition += count;
      // A read that yields no characters and no bytes marks the column exhausted. Otherwise only
      // the bytes consumed are subtracted.
      if (count == 0 && bytesRead == 0)
        this.sequentialRemaining = 0L;
      else
        this.sequentialRemaining -= bytesRead;
      return count;
    }

    /// <summary>
    /// Restores the sentinels for a column not yet started: position 0, remaining -1 and length -2,
    /// meaning the header is unread.
    /// </summary>
    private void ResetSequentialState()
    {
      this.sequentialPosition = 0L;
      this.sequentialRemaining = -1L;
      this.sequentialLength = -2;
    }
  }

  #endregion PgSqlDataReader
}
