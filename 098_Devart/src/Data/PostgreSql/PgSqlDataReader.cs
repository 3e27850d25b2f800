using System;
using System.Data.Common;
using System.Data;
using System.IO;
using System.Collections;
using System.Text;
using Devart.Common;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// Reads rows of one or more result sets from an ActiveCommand and turns the raw column bytes
  /// into .NET and provider types. In SequentialAccess mode columns are read in place from the
  /// stream, so they must be asked for in rising order.
  /// </summary>
  internal class PgSqlDataReader : DbDataReaderBase, System.Data.IDataReader
  {
    /// <summary>
    /// Columns of this provider type are reported as read-only row-version columns in the schema
    /// table.
    /// </summary>
    private const PgSqlType OidType = (PgSqlType)26;

    private PgSqlConnection m_connection;
    private Connection2 m_conn;
    /// <summary>
    /// Holds the rows fetched so far, the column descriptions and the stream position. Close
    /// disposes it.
    /// </summary>
    private ActiveCommand m_loader;
    /// <summary>
    /// One cached schema DataTable per result set, stored by result set index, so GetSchemaTable
    /// builds each table only once.
    /// </summary>
    private ArrayList m_schemaTable;
    private int m_recordsAffected;
    /// <summary>
    /// Index of the current row in the chunk already fetched. It is -1 before the first Read and
    /// after Close or NextResult.
    /// </summary>
    private int m_rowIndex;
    /// <summary>
    /// Zero means "no fixed size": each later fetch grows in 100-row steps, capped at 1000 (see
    /// ReadInternal).
    /// </summary>
    private int m_fetchSize;
    private string m_query;
    private CommandType m_commandType;
    /// <summary>
    /// Statement texts, one per result set. They are filled lazily by BuildSchemaTable,
    /// ParseQueries or LoadQueries and are indexed by GetCurrentResultSet().
    /// </summary>
    private string[] m_stmt_arr;
    /// <summary>
    /// A weak reference, so the reader does not keep its command alive.
    /// </summary>
    private WeakReference m_commandRef;
    private PgSqlValue[] m_columnMap;
    /// <summary>
    /// Counts fetches made with a zero fetch size; it sets the size of the next chunk.
    /// </summary>
    private int m_chunkNumber;
    /// <summary>
    /// True while there is no current row (before the first fetch, after the last row, after
    /// Close). IsExhausted reads it.
    /// </summary>
    private bool m_rowsAffected = true;
    /// <summary>
    /// True until the first Read of each result set. In sequential mode the first row is already
    /// positioned and must not be fetched again.
    /// </summary>
    private bool m_hasPreFetch = true;

    /// <summary>
    /// Command-bound reader. The connection is kept so that Close can deregister the reader and,
    /// with CloseConnection, close the connection.
    /// </summary>
    internal PgSqlDataReader(PgSqlCommand command, ActiveCommand loader, CommandBehavior behavior)
      : base(behavior)
    {
      m_query = command.CommandText;
      m_loader = loader;
      m_commandType = command.CommandType;
      m_fetchSize = command.FetchSize;
      m_connection = command.GetConnection();
      m_conn = m_connection.GetTransactionalOrUnderlyingClient();
      m_schemaTable = new ArrayList();
      m_rowIndex = -1;
      m_commandRef = new WeakReference(command);
    }

    /// <summary>
    /// Reader without a PgSqlConnection. Close frees the Connection2 directly, and the
    /// connection-specific checks (server version, monitor events) are skipped.
    /// </summary>
    internal PgSqlDataReader(Connection2 connection, ActiveCommand loader)
      : base(CommandBehavior.Default)
    {
      m_loader = loader;
      m_fetchSize = 100;
      m_connection = null;
      m_conn = connection;
      m_schemaTable = new ArrayList();
      m_rowIndex = -1;
    }

    /// <summary>
    /// The finalizer passes false, so only unmanaged cleanup in the base Dispose runs during
    /// finalization.
    /// </summary>
    ~PgSqlDataReader()
    {
      Dispose(false);
    }

    void IDisposable.Dispose()
    {
      Dispose(true);
    }

    internal PgSqlConnection GetConnection()
    {
      return this.m_connection;
    }
    internal ActiveCommand GetResultSet()
    {
      return this.m_loader;
    }

    #region commontests handlers


    /// <summary>
    /// Checks only that the reader is open and the ordinal is below FieldCount. Metadata calls use
    /// it because they need no current row. A negative ordinal is not rejected here.
    /// </summary>
    private void CheckIndexBound(int ordinal)
    {
      if (isClosed)
        throw new InvalidOperationException(string.Format(ErrorMessages.GetString("DataReaderClosed"), "access column"));

      if (this.m_loader == null || ordinal >= m_loader.FieldCount)
        throw new IndexOutOfRangeException();
    }

    /// <summary>
    /// Stricter check for value getters: a current row must also exist. The reason text goes into
    /// the "closed" message.
    /// </summary>
    private void CheckIndexBound(int ordinal, string reason)
    {
      if (isClosed)
        throw new InvalidOperationException(string.Format(ErrorMessages.GetString("DataReaderClosed"), reason));

      if (this.m_loader == null || ordinal >= m_loader.FieldCount)
        throw new IndexOutOfRangeException();

      // Reading past the last row gives "no data" rather than a stale value.
      if (this.m_loader == null || this.m_loader.IsAfterLast)
        throw new InvalidOperationException(ErrorMessages.GetString("DataReaderNoData"));
    }

    #endregion


    internal void Prefetch()
    {
      FetchRows(0);
    }

    /// <summary>
    /// Sends the query and reads the first block of rows. A rowSetSize of 0 lets ReadInternal grow
    /// the chunk size step by step. Text-mode loaders keep the existing fetch size.
    /// </summary>
    internal void FetchRows(int rowSetSize)
    {
      try
      {
        if (!m_loader.IsText())
        {
          m_chunkNumber = 0;
          // When the loader already holds every row, a zero limit keeps any further fetch from
          // being requested.
          if (m_loader.HasAllRows())
            m_fetchSize = 0;
          else
            m_fetchSize = rowSetSize;

          // SchemaOnly needs just one row's metadata, so cursors are turned off and the limit is
          // set to a single row.
          if (IsCommandBehavior(CommandBehavior.SchemaOnly))
          {
            m_loader.setCursorSupported(false);
            m_fetchSize = 1;
            m_loader.SetLimitValue(1);
          }
        }

        m_loader.SetLimitValue(m_fetchSize);
        // The cursor is used only for sequential access, because streamed columns need the server
        // to hand out rows one by one.
        m_loader.SetCursorSupportedValue(SequentialAccess());
        m_loader.ReadFirstRowSet();
      }
      catch (Exception e)
      {
        // On failure the connection is released before rethrowing, so a failed open does not leave
        // it held by this reader.
        m_loader.GetConn().Free();
        throw e;
      }

      // The column map can be built only after the first row set has arrived, because the loader
      // supplies the column descriptions with it.
      m_columnMap = BuildColumnMap(m_loader.GetColumnMap());
      m_recordsAffected = m_loader.GetRowsAffected();
      isClosed = false;
      m_rowsAffected = false;
    }

    /// <summary>
    /// SchemaOnly overrides SequentialAccess, because no row data is read in that mode.
    /// </summary>
    private bool SequentialAccess()
    {
      return IsCommandBehavior(CommandBehavior.SequentialAccess) && !IsCommandBehavior(CommandBehavior.SchemaOnly);
    }

    /// <summary>
    /// Builds one PgSqlValue converter per column. Format 0 is passed as true to Create; the
    /// converter uses it to tell text columns from binary ones.
    /// </summary>
    private PgSqlValue[] BuildColumnMap(RowDescription[] map)
    {
      PgSqlValue[] columnMap = null;
      if (map != null)
      {
        // The version check is a plain string compare. It works only because versions are
        // zero-padded to a fixed width, so "08.01" orders below "10.00".
        bool is_new_time_allowed = (m_connection != null) && (m_connection.InternalConnection.ServerVersionInfo != null) && (string.Compare(m_connection.InternalConnection.GetServerVersion(), "08.01") >= 0);
        columnMap = new PgSqlValue[map.Length];
        for (int i = 0; i < map.Length; i++)
        {
          // On servers from "08.01" on, these type oids are mapped to the provider's own codes
          // 10000 and 10001 before type lookup. EvaluateCharDatatypeSpecifics treats 10000 like
          // 1186.
          if (is_new_time_allowed)
          {
            if ((map[i].type_oid == 30) || (map[i].type_oid == 1028))
              map[i].type_oid = 10001;
            else if (map[i].type_oid == 1186)
              map[i].type_oid = 10000;
          }
          columnMap[i] = PgSqlValue.Create(m_connection, PgSqlTypeMap.ToPgSqlType(map[i].type_oid, m_connection), map[i].raw_type, (map[i].format == 0), m_conn);

        }
      }
      return columnMap;
    }

    internal void ResetRowIndex()
    {
      m_rowIndex = -1;
    }

    /// <summary>
    /// Close may be called more than once. Only the first call disposes the loader and releases the
    /// connection; later calls just reset the row state.
    /// </summary>
    public override void Close()
    {
      m_columnMap = null;
      m_rowIndex = -1;
      m_rowsAffected = true;

      if (!isClosed)
      {
        isClosed = true;

        if (m_loader != null)
          m_loader.Dispose();

        // A command-bound reader deregisters from its connection. A reader built on a bare
        // Connection2 frees that connection instead.
        if (m_connection != null)
        {
          m_connection.RemoveReader(this);
          if (IsCommandBehavior(CommandBehavior.CloseConnection))
            m_connection.Close();
        }
        else
          if (m_conn != null)
            m_conn.Free();
      }
    }

    /// <summary>
    /// The monitor scope covers the whole read, so network time is counted as execution.
    /// </summary>
    public override bool Read()
    {
      if (GetConnection() != null)
      {
        using (GetConnection().Monitor.BeginExecute())
        {
          return ReadInternal();
        }
      }
      return ReadInternal();
    }
    /// <summary>
    /// Moves to the next row. It first steps within the chunk already fetched, then uses any
    /// prefetched sequential row, and only then asks the server for the next chunk.
    /// </summary>
    private bool ReadInternal()
    {
      // SchemaOnly readers never return rows.
      if ((base.Behavior & CommandBehavior.SchemaOnly) != 0)
        return false;

      // Each new row starts at column 0 with no length known, so leftover sequential state from
      // the previous row cannot leak over.
      if (SequentialAccess())
      {
        seqColumnNumber = 0;
        ResetSeqPosition();
      }

      bool retVal;
      try
      {
        base.Read();
        if (m_loader.IsAfterLast)
          return false;

        if (m_rowIndex < m_loader.GetDtSize() - 1)
        {
          m_rowIndex++;
          retVal = true;
        }
        else if (SequentialAccess() && (m_hasPreFetch || m_loader.HasUnknownColumns()))
        {
          retVal = true;
        }
        else if (m_loader.HasAllRows())
        {
          retVal = false;
        }
        else
        {
          int fchSize = m_fetchSize;
          // Chunk size grows with each fetch: 100, 200, … up to 1000. For example, the 3rd fetch
          // asks for 300 rows and the 12th for 1000.
          if (fchSize == 0)
          {
            m_chunkNumber++;

            fchSize = m_chunkNumber * 100;
            if (fchSize > 1000)
              fchSize = 1000;
          }

          // The new chunk replaces the old one, so the index starts over at its first row.
          m_rowIndex = 0;
          this.m_loader.SetLimitValue(fchSize);
          try
          {
            retVal = this.m_loader.LoadNextRow();
          }
          catch (PgSqlException e)
          {
            // The server reports this SQLSTATE when the cursor no longer exists. That case is
            // treated as the end of the rows, not as an error.
            if (e.PgSqlError.SqlState == "34000")
              retVal = false;
            else
              throw;
          }
        }
      }
      catch (Exception e)
      {
        // Errors are reported to the connection and the monitor, and PostgreSQL errors are also
        // raised as info messages, before the original exception is rethrown unchanged.
        ErrorUtil.CatchCommunicationsError(e, m_conn);
        PgSqlException ex = e as PgSqlException;
        m_conn.NotifyOnError(e);
        if (GetConnection() != null)
        {
          GetConnection().Monitor.NotifyOnError(this, EventLevel.ExecuteReader, EventCategory.Active, e);
          if (ex != null)
            m_connection.FireInfoMessageEvent(this, ex.PgSqlError);
        }
        throw;
      }
      // m_hasPreFetch is cleared only after a successful read, so a failed first Read still lets a
      // retry use the prefetched row.
      m_rowsAffected = !retVal;
      m_hasPreFetch = false;
      return retVal;
    }
    public override bool NextResult()
    {
      if (GetConnection() != null)
      {
        using (GetConnection().Monitor.BeginExecute())
        {
          return NextResultInternal();
        }
      }
      return NextResultInternal();
    }

    /// <summary>
    /// Moves to the next result set. On success the row index, the prefetch flag and the column map
    /// are reset for the new columns.
    /// </summary>
    private bool NextResultInternal()
    {
      base.NextResult();
      try
      {
        bool retVal = m_loader.LoadNextRowSet2();
        if (retVal)
        {
          m_rowsAffected = false;
          m_hasPreFetch = true;
          m_rowIndex = -1;

          m_columnMap = BuildColumnMap(m_loader.GetColumnMap());
        }

        return retVal;
      }
      catch (Exception e)
      {
        if (GetConnection() != null)
        {
          GetConnection().Monitor.NotifyOnError(this, EventLevel.ExecuteReader, EventCategory.Active, e);
          PgSqlException ex = e as PgSqlException;
          if (ex != null)
            m_connection.FireInfoMessageEvent(this, ex.PgSqlError);
        }
        throw;
      }
    }


    /// <summary>
    /// Return information about columns.
    /// </summary>
    /// <returns>Table with columns information</returns>
    public override DataTable GetSchemaTable()
    {
      return BuildSchemaTable(true);
    }

    /// <summary>
    /// Doubles single quotes so that a name can go inside a SQL string literal. Null is returned as
    /// null.
    /// </summary>
    private static string QuoteLiteral(string value)
    {
      return value == null ? value : value.Replace("'", "''");
    }

    /// <summary>
    /// Builds the schema table for the current result set. With KeyInfo it queries the pg_catalog
    /// tables for base-table details. Columns left unresolved get rows built from the wire
    /// description. withDefaults controls whether catalog defaults are checked against the column
    /// type.
    /// </summary>
    internal DataTable BuildSchemaTable(bool withDefaults)
    {
      // The cached table is reused. A path that returns early (a statement text is missing) does
      // not cache, so the next call builds the table again.
      if (m_schemaTable.Count > m_loader.GetCurrentResultSet())
      {
        return (DataTable)m_schemaTable[m_loader.GetCurrentResultSet()];
      }

      DataTable schemaTable = new DataTable("SchemaTable");

      DataColumnCollection columns = schemaTable.Columns;

      DataColumn columnName = columns.Add(SchemaColumnNames.ColumnName, typeof(string));
      DataColumn columnOrdinal = columns.Add(SchemaColumnNames.ColumnOrdinal, typeof(int));
      DataColumn columnSize = columns.Add(SchemaColumnNames.ColumnSize, typeof(int));
      DataColumn numericPrecision = columns.Add(SchemaColumnNames.NumericPrecision, typeof(short));
      DataColumn numericScale = columns.Add(SchemaColumnNames.NumericScale, typeof(short));
      DataColumn dataType = columns.Add(SchemaColumnNames.DataType, typeof(object));
      DataColumn providerType = columns.Add(SchemaColumnNames.ProviderType, typeof(int));
      DataColumn isLong = columns.Add(SchemaColumnNames.IsLong, typeof(bool));
      DataColumn allowDBNull = columns.Add(SchemaColumnNames.AllowDBNull, typeof(bool));
      DataColumn isReadOnly = columns.Add(SchemaColumnNamesExtended.IsReadOnly, typeof(bool));
      DataColumn isRowVersion = columns.Add(SchemaColumnNamesExtended.IsRowVersion, typeof(bool));
      DataColumn isUnique = columns.Add(SchemaColumnNames.IsUnique, typeof(bool));
      DataColumn isKeyColumn = columns.Add(SchemaColumnNames.IsKey, typeof(bool));
      DataColumn isAutoIncrement = columns.Add(SchemaColumnNamesExtended.IsAutoIncrement, typeof(bool));
      DataColumn columnBaseSchemaName = columns.Add(SchemaColumnNames.BaseSchemaName, typeof(string));
      DataColumn columnBaseCatalogName = columns.Add(SchemaColumnNamesExtended.BaseCatalogName, typeof(string));
      DataColumn baseTableName = columns.Add(SchemaColumnNames.BaseTableName, typeof(string));
      DataColumn baseColumnName = columns.Add(SchemaColumnNames.BaseColumnName, typeof(string));
      DataColumn isAliased = columns.Add(SchemaColumnNames.IsAliased, typeof(bool));
      columns.Add(SchemaColumnNames.IsExpression, typeof(string));
      DataColumn columnDefaultValue = columns.Add(SchemaColumnNamesExtended.DefaultValue, typeof(string));
      DataColumn columnETypeClr = columns.Add(SchemaColumnNamesExtended.ETypeClr, typeof(Type));

      PgSqlQueryParser parser = new PgSqlQueryParser();
      SchemaFromClause tableList = null;
      SchemaSelectClause columnExpList = null;
      string version = m_conn.GetServerVersion();

      // For a non-Text command the command text is taken as table names split by ';'. Each part
      // becomes a "select * from [schema.]table" description for the result set with that index.
      if (m_commandType != CommandType.Text)
      {
        if (this.m_stmt_arr == null)
        {
          this.m_stmt_arr = m_query.Split(';');
        }

        if (this.m_stmt_arr == null)
          return null;

        tableList = new SchemaFromClause(parser, "from ");
        columnExpList = new SchemaSelectClause(parser, "select ", true);
        if (this.m_stmt_arr[this.m_loader.GetCurrentResultSet()] == null)
          return null;
        // Only the last two dot-separated parts are used, as schema and table. For example
        // "db.s.t" gives schema "s" and table "t".
        string[] tableStr = this.m_stmt_arr[this.m_loader.GetCurrentResultSet()].Split('.');
        SchemaColumnInfo table = new SchemaColumnInfo(null, null, null);
        SchemaIndexInfo columnexp = new SchemaIndexInfo(string.Empty, null, null, null, string.Empty, null, 0, 0);
        if (tableStr.Length == 1)
        {
          table.TableName(PgSqlUtils.UnQuoteName((string)tableStr[0]));
        }
        else
        {
          table.SchemaName(PgSqlUtils.UnQuoteName((string)tableStr[tableStr.Length - 2]));
          table.TableName(PgSqlUtils.UnQuoteName((string)tableStr[tableStr.Length - 1]));
          columnexp.SchemaName(table.SchemaName());
        }
        table.Alias(table.Alias());
        columnexp.TableName(table.TableName());
        columnexp.ColumnName("*");
        tableList.AddTable(table);
        columnExpList.AddColumnExp(columnexp);
      }
      else
      {
        PgSqlQueryParser mdesc = null;
        StringComparison comp = StringComparison.InvariantCultureIgnoreCase;

        // Cursor fetches, WITH queries and EXECUTE statements are not parsed. Their columns come
        // from the wire description further down.
        if (!m_query.StartsWith("FETCH ALL FROM ", comp) &&
          !m_query.TrimStart().StartsWith("WITH ", comp) &&
          !m_query.TrimStart().StartsWith("EXECUTE ", comp)) //is not cursor
        {
          if (this.m_stmt_arr == null)
          {
            ParseQueries();
          }

          if (this.m_stmt_arr != null)
          {
            string curStmt = this.m_stmt_arr[this.m_loader.GetCurrentResultSet()];

            try
            {
              // A parse failure only means there is no base-table information. It must never make
              // GetSchemaTable throw.
              mdesc = m_commandType == CommandType.StoredProcedure ? null : PgSqlQueryParser.Analyze(curStmt, QueryOptions.ParseColumns);
            }
            catch
            {
              mdesc = null;
            }
          }
        }

        if (mdesc != null)
        {
          tableList = mdesc.TableList();
          columnExpList = mdesc.ColumnExpList();

          // Unquoted names are folded to lower case, quoted names are unquoted
          for (int i = 0; i < tableList.Count; i++)
          {
            if (PgSqlUtils.IsQuoted(tableList.GetTable(i).TableName()) || tableList.GetTable(i).TableName() == null)
              tableList.GetTable(i).TableName(PgSqlUtils.UnQuoteName(tableList.GetTable(i).TableName()));
            else
              tableList.GetTable(i).TableName(tableList.GetTable(i).TableName().ToLower());

            if (PgSqlUtils.IsQuoted(tableList.GetTable(i).SchemaName()) || tableList.GetTable(i).SchemaName() == null)
              tableList.GetTable(i).SchemaName(PgSqlUtils.UnQuoteName(tableList.GetTable(i).SchemaName()));
            else
              tableList.GetTable(i).SchemaName(tableList.GetTable(i).SchemaName().ToLower());

            if (PgSqlUtils.IsQuoted(tableList.GetTable(i).DbName()) || tableList.GetTable(i).DbName() == null)
              tableList.GetTable(i).DbName(PgSqlUtils.UnQuoteName(tableList.GetTable(i).DbName()));
            else
              tableList.GetTable(i).DbName(tableList.GetTable(i).DbName().ToLower());

            if (PgSqlUtils.IsQuoted(tableList.GetTable(i).Alias()) || tableList.GetTable(i).Alias() == null)
              tableList.GetTable(i).Alias(PgSqlUtils.UnQuoteName(tableList.GetTable(i).Alias()));
            else
              tableList.GetTable(i).Alias(tableList.GetTable(i).Alias().ToLower());
          }

          for (int i = 0; i < columnExpList.Count; i++)
          {
            if (PgSqlUtils.IsQuoted(columnExpList.GetColumnExp(i).ColumnName()) || columnExpList.GetColumnExp(i).ColumnName() == null)
              columnExpList.GetColumnExp(i).ColumnName(PgSqlUtils.UnQuoteName(columnExpList.GetColumnExp(i).ColumnName()));
            else
              columnExpList.GetColumnExp(i).ColumnName(columnExpList.GetColumnExp(i).ColumnName().ToLower());
            if (PgSqlUtils.IsQuoted(columnExpList.GetColumnExp(i).Alias()) || columnExpList.GetColumnExp(i).Alias() == null)
              columnExpList.GetColumnExp(i).Alias(PgSqlUtils.UnQuoteName(columnExpList.GetColumnExp(i).Alias()));
            else
              columnExpList.GetColumnExp(i).Alias(columnExpList.GetColumnExp(i).Alias().ToLower());
            if (PgSqlUtils.IsQuoted(columnExpList.GetColumnExp(i).DbName()) || columnExpList.GetColumnExp(i).DbName() == null)
              columnExpList.GetColumnExp(i).DbName(PgSqlUtils.UnQuoteName(columnExpList.GetColumnExp(i).DbName()));
            else
              columnExpList.GetColumnExp(i).DbName(columnExpList.GetColumnExp(i).DbName().ToLower());
            if (PgSqlUtils.IsQuoted(columnExpList.GetColumnExp(i).SchemaName()) || columnExpList.GetColumnExp(i).SchemaName() == null)
              columnExpList.GetColumnExp(i).SchemaName(PgSqlUtils.UnQuoteName(columnExpList.GetColumnExp(i).SchemaName()));
            else
              columnExpList.GetColumnExp(i).SchemaName(columnExpList.GetColumnExp(i).SchemaName().ToLower());
          }

          // If no table or no column expression was found, the catalog lookup is skipped entirely.
          if (mdesc.TableList().Count == 0 || mdesc.ColumnExpList().Count == 0)
          {
            tableList = null;
            columnExpList = null;
          }
        }
      }

      // The catalog lookup runs only with KeyInfo, on servers from "07.03" on, and not for stored
      // procedures.
      if (IsCommandBehavior(CommandBehavior.KeyInfo) && tableList != null && version.CompareTo("07.03") >= 0 && m_commandType != CommandType.StoredProcedure)
      {
        StringBuilder sb;
        string query1 = "SELECT DISTINCT a.attname as fieldname, a.attnum  as fieldordinal, a.atttypid as datatype, a.atttypmod as fieldmod,a.attnotnull as isnull, c.relname as tablename, n.nspname as schema,  false as iskey, false as isunique, d.adsrc  as defvalue, a.atttypid as basetype " +
           " FROM pg_namespace n inner join pg_class c  on c.relnamespace = n.oid inner join pg_attribute a on c.oid = a.attrelid left join pg_attrdef d on d.adrelid = a.attrelid and d.adnum =a.attnum " +
           " WHERE  a.attisdropped = false  AND c.relkind = 'r'  AND a.attnum > 0 AND ";

        string iskeycmd2 =
          "SELECT c.relname, i.indkey, i.indisprimary, i.indisunique\nFROM pg_class c INNER JOIN pg_index i ON i.indrelid = c.oid\nWHERE ";
        string query2 = "SELECT a.attname as fieldname, a.attnum  as fieldordinal, a.atttypid as datatype, a.atttypmod as fieldmod, a.attnotnull as isnull, c.relname as tablename,n.nspname as schema, " +
          "CASE WHEN exists(select null from pg_constraint c1 where c1.conrelid = c.oid and c1.contype = 'p' and a.attnum = ANY (c1.conkey)) THEN true ELSE false END as iskey, " +
          "CASE WHEN exists(select null from pg_constraint c1 where c1.conrelid = c.oid and c1.contype = 'u' and a.attnum = ANY (c1.conkey)) THEN true ELSE false END as isunique, " +
          "d.adsrc  as defvalue, CASE WHEN t.typtype = 'd' THEN t.typbasetype ELSE a.atttypid END as basetype, CASE WHEN a.attidentity = 'a' THEN true ELSE false END as IsAutoIncrement " +
          "FROM   pg_namespace n inner join pg_class c  on c.relnamespace = n.oid inner join pg_attribute a on c.oid = a.attrelid " +
          " left join pg_attrdef d on d.adrelid = a.attrelid and d.adnum =a.attnum " +
          " left join pg_type t on t.oid = a.atttypid " +
          " WHERE  a.attisdropped = false AND c.relkind = 'r'  AND a.attnum > 0 AND ";
        string query3 = "SELECT a.attname as fieldname, a.attnum  as fieldordinal, a.atttypid as datatype, a.atttypmod as fieldmod, a.attnotnull as isnull, c.relname as tablename,n.nspname as schema, " +
          "CASE WHEN exists(select null from pg_constraint c1 where c1.conrelid = c.oid and c1.contype = 'p' and a.attnum = ANY (c1.conkey)) THEN true ELSE false END as iskey, " +
          "CASE WHEN exists(select null from pg_constraint c1 where c1.conrelid = c.oid and c1.contype = 'u' and a.attnum = ANY (c1.conkey)) THEN true ELSE false END as isunique, " +
          "d.adsrc  as defvalue, CASE WHEN t.typtype = 'd' THEN t.typbasetype ELSE a.atttypid END as basetype " +
          "FROM   pg_namespace n inner join pg_class c  on c.relnamespace = n.oid inner join pg_attribute a on c.oid = a.attrelid " +
          " left join pg_attrdef d on d.adrelid = a.attrelid and d.adnum =a.attnum " +
          " left join pg_type t on t.oid = a.atttypid " +
          " WHERE  a.attisdropped = false AND c.relkind = 'r'  AND a.attnum > 0 AND ";
        // Picks the catalog query by server version. Before "07.04", keys and uniqueness come from
        // a separate pg_index query further down. From "10.00" on, attidentity also supplies
        // IsAutoIncrement. In between, pg_constraint supplies key and unique flags, and a domain
        // column reports its base type.
        if (string.Compare(version, "07.04") < 0)
          sb = new StringBuilder(query1);
        else if (string.Compare(version, "10.00") >= 0)
          sb = new StringBuilder(query2);
        else
          sb = new StringBuilder(query3);
        string wtable = "(c.relname LIKE '{0}' AND n.nspname LIKE {1})";
        string wtables = string.Empty;

        for (int i = 0; i < tableList.Count; i++)
        {
          var table = tableList.GetTable(i);

          // A table without a schema is looked up in current_schema().
          string schemaname = table.SchemaName() == string.Empty || table.SchemaName() == null ? "current_schema()" : "'" + QuoteLiteral(table.SchemaName()) + "'";
          if (wtables != string.Empty)
          {
            wtables += " OR ";
          }

          wtables += string.Format(wtable,
                                   QuoteLiteral(table.TableName()),
                                   schemaname);
        }
        // Rows are ordered by table and attribute number, so "*" expands in the table's own column
        // order.
        wtables = "(" + wtables + ") ORDER BY tablename, fieldordinal;";

        sb.Append(wtables);
        // The catalog query may run on a clone when this connection is busy reading, because the
        // open result would block a second command on it.
        PgSqlConnection conn = PgSqlUtils.GetCloneIfConnectionIsBusy(m_connection);
        PgSqlDataAdapter da = null;
        PgSqlCommand cmd = null;
        DataTable dt = null;
        ConnectionState state = conn.State;
        try
        {
          if (conn.State != ConnectionState.Open)
          {
            conn.Open();
          }
          cmd = conn.Undocumented_CreateCommand();
          cmd.CommandText = sb.ToString();
          da = new PgSqlDataAdapter(cmd);
          dt = new DataTable();
          dt.CaseSensitive = true;
          cmd.Prepare();
          da.Fill(dt);
        }
        catch
        {
          // A failed catalog query leaves no catalog rows, so every column is built from the wire
          // description below rather than raising an exception.
          columnExpList = new SchemaSelectClause(parser, "select ", true);
        }
        finally
        {
          // From "07.04" on, the command and connection are released at once. Before that they
          // stay alive for the pg_index query below, which disposes them itself.
          if (string.Compare(version, "07.04") >= 0)
          {
            if (da != null)
              da.Dispose();
            if (cmd != null)
              cmd.Dispose();
            conn.RestoreState(state);
            conn = null;
          }
        }

        // Ordinals are given in the order catalog rows are added, not by attribute number.
        var pos = 0;

        for (int i = 0; i < columnExpList.Count; i++)
        {
          var curColumn = columnExpList.GetColumnExp(i);
          DataRow[] dr = null;
          // "*" picks every catalog row of the named table. Without a table qualifier it picks the
          // rows of every listed table. A qualifier matches a table's alias or its name, ignoring
          // case.
          if (curColumn.ColumnName() == "*")
          {
            string searchstring = "";

            if (curColumn.TableName() == "")
            {
              foreach (SchemaColumnInfo curTable in tableList)
              {
                if (searchstring != "")
                {
                  searchstring += " OR ";
                }

                searchstring += string.Format("tablename = '{0}'", QuoteLiteral(curTable.TableName()));
              }
            }
            else
            {
              foreach (SchemaColumnInfo curTable in tableList)
              {
                if (string.Compare(curTable.Alias(), curColumn.TableName(), true) == 0 || string.Compare(curTable.TableName(), curColumn.TableName(), true) == 0)
                {
                  searchstring = string.Format("tablename = '{0}'", QuoteLiteral(curTable.TableName()));
                  break;
                }
              }
            }
            dr = dt.Select(searchstring);
          }
          else
          {
            string searchstring = string.Format("fieldname = '{0}'", QuoteLiteral(curColumn.ColumnName()));

            if (!string.IsNullOrEmpty(curColumn.TableName()))
            {
              foreach (SchemaColumnInfo curTable in tableList)
              {
                if (string.Compare(curTable.Alias(), curColumn.TableName(), true) == 0 || string.Compare(curTable.TableName(), curColumn.TableName(), true) == 0)
                {
                  searchstring += string.Format(" and tablename = '{0}'", QuoteLiteral(curTable.TableName()));
                  break;
                }
              }
            }
            dr = dt.Select(searchstring);
          }
          foreach (DataRow row in dr)
          {
            DataRow newRow = schemaTable.NewRow();
            int basetype = Convert.ToInt32(row["basetype"]);
            if (m_conn != null)
            {
              // Geometry and geography columns are reported as ByteA, because their values arrive
              // as raw bytes.
              if ((basetype == m_conn.GeometryOid) || (basetype == m_conn.GeographyOid))
                basetype = (int)PgSqlType.ByteA;
            }
            PgSqlType newBaseType = (PgSqlType)basetype;

            int ncm = 0, ncs = 0, csize = 0;
            EvaluateCharDatatypeSpecifics(basetype, (int)row["fieldmod"], out ncm, out ncs, out csize);

            // A column alias takes the place of the catalog column name.
            newRow[SchemaColumnNames.ColumnName] = (curColumn.Alias() != string.Empty) ? curColumn.Alias() : row["fieldname"];
            newRow[SchemaColumnNames.ColumnOrdinal] = pos++;
            newRow[SchemaColumnNames.ColumnSize] = csize;
            newRow[SchemaColumnNames.NumericPrecision] = ncm;
            newRow[SchemaColumnNames.NumericScale] = ncs;
            bool to_bytearray = false;
            if (m_conn != null)
            {
              to_bytearray = m_conn.MetaData.ByteArrayValue();
            }
            newRow[SchemaColumnNames.DataType] = PgSqlUtils.PgSqlTypeToType(basetype, to_bytearray);
            int datatype = Convert.ToInt32(row["datatype"]);
            if (m_conn != null)
            {
              if ((datatype == m_conn.GeometryOid) || (datatype == m_conn.GeographyOid))
                datatype = (int)PgSqlType.ByteA;
            }
            newRow[SchemaColumnNames.ProviderType] = (int)PgSqlTypeMap.ToPgSqlTypeOid(datatype, true);
            newRow[SchemaColumnNames.IsLong] = (newBaseType == PgSqlType.ByteA);
            newRow[SchemaColumnNames.AllowDBNull] = !(bool)row["isnull"];
            // With more than one table, such as a join, every column is read-only, since no single
            // base table can be updated.
            newRow[SchemaColumnNamesExtended.IsReadOnly] = (newBaseType == OidType || tableList != null && tableList.Count > 1);
            newRow[SchemaColumnNamesExtended.IsRowVersion] = (newBaseType == OidType);
            newRow[SchemaColumnNames.IsUnique] = row["isunique"];
            newRow[SchemaColumnNames.IsKey] = row["iskey"];
            newRow[SchemaColumnNames.BaseSchemaName] = row["schema"];
            newRow[SchemaColumnNamesExtended.BaseCatalogName] = m_connection.Database;
            newRow[SchemaColumnNames.BaseTableName] = row["tablename"];
            newRow[SchemaColumnNames.BaseColumnName] = row["fieldname"];
            newRow[SchemaColumnNames.IsAliased] = !(curColumn.ExplicitAlias() == null || curColumn.ExplicitAlias() == string.Empty);
            newRow[SchemaColumnNames.IsExpression] = (curColumn.Alias() != string.Empty);
            // A default is exposed only if it parses as a value of the column type. Expressions
            // such as function calls become DBNull. With withDefaults off, the raw default text is
            // copied unchecked.
            if (withDefaults && row["defvalue"] != null && row["defvalue"] != DBNull.Value)
            {
              if (IsAbleToGetColumnDefaultValue(row["defvalue"].ToString(), newBaseType))
              {
                // retrieve column's default value
                newRow[SchemaColumnNamesExtended.DefaultValue] = row["defvalue"];
              }
              else
              {
                newRow[SchemaColumnNamesExtended.DefaultValue] = DBNull.Value;
              }
            }
            else
            {
              newRow[SchemaColumnNamesExtended.DefaultValue] = row["defvalue"];
            }
            // On Redshift, identity columns show up only as a default starting with "identity"(.
            // The catalog flag is used on servers from "10.00" on, and older servers always report
            // false.
            if (m_conn.IsRedshift())
            {
              newRow[SchemaColumnNamesExtended.IsAutoIncrement] = (row["defvalue"] != null && row["defvalue"] != DBNull.Value && row["defvalue"].ToString().StartsWith("\"identity\"("));
            }
            else if (string.Compare(version, "10.00") >= 0)
              newRow[SchemaColumnNamesExtended.IsAutoIncrement] = (bool)row["IsAutoIncrement"];
            else
              newRow[SchemaColumnNamesExtended.IsAutoIncrement] = false;
            newRow[SchemaColumnNamesExtended.ETypeClr] = PgSqlUtils.PgSqlTypeToPgSqlType(basetype, version);

            schemaTable.Rows.Add(newRow);
          }
        }

        // Servers before "07.04" have no pg_constraint path. Key and unique flags come from
        // pg_index and are matched by attribute number, taken here as ColumnOrdinal + 1.
        if (string.Compare(version, "07.04") < 0)
        {
          try {
            string wtables2 = string.Empty;
            string wtable2 = "c.relname LIKE '{0}'";
            for (int i = 0; i < tableList.Count; i++)
            {
              var table = tableList.GetTable(i);

              if (wtables2 != string.Empty)
              {
                wtables2 += " OR ";
              }
              wtables2 += string.Format(wtable2,
                QuoteLiteral(table.TableName()));
            }
            wtables2 = "(" + wtables2 + ")";
            cmd.CommandText = iskeycmd2 + wtables2;
            da = new PgSqlDataAdapter(cmd);
            dt = new DataTable();
            da.Fill(dt);
          }
          catch
          {
            dt = new DataTable();
          }
          finally
          {
            if (da != null)
              da.Dispose();
            if (cmd != null)
              cmd.Dispose();
            // The connection is closed only while more rows are still to be fetched.
            if (!m_loader.HasAllRows()) conn.Close();
          }

          foreach (DataRow row in dt.Rows)
          {
            string tablename = (string)row["relname"];
            // Primary or unique indexes mark a column as a key. IsUnique is set only for unique
            // indexes that are not primary.
            bool unique = ((bool)row["indisprimary"] || (bool)row["indisunique"]);
            bool nonunique = !((bool)row["indisprimary"]) && ((bool)row["indisunique"]);
            Array indkey = null;
            if (string.Compare(version, "07.04") < 0)
            {
              // These servers send indkey as a short array, which is widened to Int32 so both
              // paths can use Array.IndexOf with int values.
              short[] old_indkey = (short[])row["indkey"];
              indkey = Array.CreateInstance(typeof(Int32), old_indkey.Length);

              for (int i = 0; i < old_indkey.Length; i++)
              {
                indkey.SetValue((Int32)old_indkey[i], i);
              }
            }
            else
              indkey = PgSqlUtils.ParseArrayType((string)row["indkey"], typeof(Int32));

            foreach (DataRow col in schemaTable.Rows)
            {
              if (
                  ((string)col[SchemaColumnNames.BaseTableName] == tablename) &&
                  Array.IndexOf(indkey, ((int)col[SchemaColumnNames.ColumnOrdinal] + 1), 0, indkey.Length) != -1
                 )
              {
                col[SchemaColumnNames.IsUnique] = nonunique;
                col[SchemaColumnNames.IsKey] = unique;
              }
            }
          }
        }
      }
      //emulation FieldCount for result set of union function calls
      int valueNumber = 1;
      // The catalog rows may number fewer than FieldCount, for example with functions, expressions
      // or a failed lookup. Then the table is rebuilt in wire order: each catalog row is kept
      // once, at the ordinal of the field with the same name (ignoring case) and provider type,
      // and every other field gets a row built from the wire description.
      if (schemaTable.Rows.Count < this.FieldCount && this.m_commandType != CommandType.StoredProcedure)
      {
        string curruntTableName = null;
        string curruntSchemaName = null;
        string command;

        if (this.m_stmt_arr == null)
        {
          command = m_query;
        }
        else
        {
          command = this.m_stmt_arr[this.m_loader.GetCurrentResultSet()];
        }
        if (this.m_commandType == CommandType.TableDirect)
        {
          command = ("SELECT * FROM " + m_query);
        }
        PgSqlQueryParser dummy_mdesc = null;
        try
        {
          dummy_mdesc = PgSqlQueryParser.Analyze(command, QueryOptions.ParseTables);
        }
        catch
        {
          dummy_mdesc = null;
        }

        if (dummy_mdesc != null && dummy_mdesc.TableList().Count == 1)
        {
          curruntSchemaName = PgSqlUtils.UnQuoteName(dummy_mdesc.TableList().GetTable(0).SchemaName());
          curruntTableName = PgSqlUtils.UnQuoteName(dummy_mdesc.TableList().GetTable(0).TableName());


          // A single table found without a schema is reported under "public".
          if (curruntTableName != string.Empty && curruntTableName != null && (curruntSchemaName == null || curruntSchemaName == string.Empty)) curruntSchemaName = "public";
        }
        else
        {
          curruntSchemaName = "";
          curruntTableName = "";
        }

        ArrayList orr = new ArrayList();

        // The catalog rows are taken out of the table so they can be put back in field order, each
        // used at most once.
        for (int pos = 0; pos < schemaTable.Rows.Count; pos++)
        {
          orr.Add(schemaTable.Rows[pos].ItemArray);
        }
        schemaTable.Rows.Clear();
        int columnNameOrdInBase = schemaTable.Columns.IndexOf(SchemaColumnNames.ColumnName);
        int pTypeOrdInBase = schemaTable.Columns.IndexOf(SchemaColumnNames.ProviderType);
        int oOrdInBase = schemaTable.Columns.IndexOf(SchemaColumnNames.ColumnOrdinal);
        for (int i = 0; i < this.FieldCount; i++)
        {
          string fieldName = this.GetName(i);
          Int32 cm = m_loader.GetColumnMap(i).Modifier;
          int typeOid = m_loader.GetColumnMap(i).type_oid;
          int tableOid = m_loader.GetColumnMap(i).table_oid;
          PgSqlType pgType = (PgSqlType)typeOid;
          int pType = ((int)PgSqlTypeMap.ToPgSqlTypeOid((int)pgType, true));
          Type eClrType = PgSqlUtils.PgSqlTypeToPgSqlType(typeOid, version);
          int ncm, ncs, csize;
          EvaluateCharDatatypeSpecifics(typeOid, cm, out ncm, out ncs, out csize);
          DataRow newRow = null;
          bool isFound = false;

          // if we have already constructed a row from a result set additional
          // rows returning columns from multiple table could be constructed from the original data source
          // we need to get rid of these rows.
          for (int j = 0; j < orr.Count; j++)
          {
            object[] inarr = (object[])orr[j];

            if ((string.Compare((string)(inarr[columnNameOrdInBase]), fieldName, true) == 0) && ((int)(inarr[pTypeOrdInBase])) == pType)
            {
              inarr[oOrdInBase] = i;
              schemaTable.Rows.Add(inarr);
              // Removing the matched row keeps a duplicate field name from matching the same
              // catalog row twice.
              orr.RemoveAt(j);
              isFound = true;
              break;
            }
          }
          if (!isFound) //add a new row
          {
            newRow = schemaTable.NewRow();
            newRow[SchemaColumnNames.ColumnName] = fieldName;
            newRow[SchemaColumnNames.ColumnOrdinal] = i;
            newRow[SchemaColumnNames.NumericPrecision] = ncm;
            newRow[SchemaColumnNames.NumericScale] = ncs;
            newRow[SchemaColumnNames.ColumnSize] = csize;
            newRow[SchemaColumnNames.DataType] = GetFieldType(i);
            newRow[SchemaColumnNames.ProviderType] = pType;
            newRow[SchemaColumnNames.IsLong] = (pgType == PgSqlType.ByteA);
            newRow[SchemaColumnNames.AllowDBNull] = true;
            newRow[SchemaColumnNamesExtended.IsReadOnly] = (pgType == OidType);
            newRow[SchemaColumnNamesExtended.IsRowVersion] = (pgType == OidType);
            newRow[SchemaColumnNames.IsUnique] = false;
            newRow[SchemaColumnNames.IsKey] = false;
            newRow[SchemaColumnNamesExtended.IsAutoIncrement] = false;
            newRow[SchemaColumnNamesExtended.BaseCatalogName] = m_connection.Database;
            newRow[SchemaColumnNames.BaseSchemaName] = curruntSchemaName;
            newRow[SchemaColumnNames.BaseTableName] = curruntTableName;
            newRow[SchemaColumnNames.BaseColumnName] = fieldName;
            newRow[SchemaColumnNames.IsAliased] = false;
            newRow[SchemaColumnNamesExtended.DefaultValue] = DBNull.Value;
            newRow[SchemaColumnNamesExtended.ETypeClr] = eClrType;
            // A column with no base table is reported with empty base names and as read-only. Such
            // columns are the server's placeholder name "?column?", a zero table oid under the
            // newer protocol, or a table that could not be parsed. Placeholders are numbered
            // "?column1?", "?column2?", … so the names stay unique.
            if ((fieldName.Trim() == "?column?") ||
                  ((tableOid == 0) && (m_conn.ProtocolVersion != ProtocolVersion.Ver20)) ||
                  ((curruntSchemaName == string.Empty) && (curruntTableName == string.Empty))
                )
            {
              if (fieldName.Trim() == "?column?")
              {
                newRow[SchemaColumnNames.ColumnName] = String.Format("?column{0}?", valueNumber);
                valueNumber++;
              }
              newRow[SchemaColumnNamesExtended.BaseCatalogName] = "";
              newRow[SchemaColumnNames.BaseSchemaName] = "";
              newRow[SchemaColumnNames.BaseTableName] = "";
              newRow[SchemaColumnNames.BaseColumnName] = "";
              newRow[SchemaColumnNamesExtended.IsReadOnly] = true;
            }
            schemaTable.Rows.Add(newRow);
          } // endif
        } // end for
      }
      else if (schemaTable.Rows.Count < this.FieldCount)
      {
        for (int i = 0; i < this.FieldCount; i++)
        {
          string fieldName = this.GetName(i);
          Int32 cm = m_loader.GetColumnMap(i).Modifier;
          int cb = m_loader.GetColumnMap(i).type_oid;
          int tableOid = m_loader.GetColumnMap(i).table_oid;
          PgSqlType pgType = (PgSqlType)cb;
          int providerTypeValue = ((int)PgSqlTypeMap.ToPgSqlTypeOid((int)pgType, true));
          Type eClrType = PgSqlUtils.PgSqlTypeToPgSqlType(cb, version);
          int ncm, ncs, csize;
          EvaluateCharDatatypeSpecifics(cb, cm, out ncm, out ncs, out csize);
          DataRow newRow = null;
          newRow = schemaTable.NewRow();
          newRow[SchemaColumnNames.ColumnName] = fieldName;
          newRow[SchemaColumnNames.ColumnOrdinal] = i;
          newRow[SchemaColumnNames.NumericPrecision] = ncm;
          newRow[SchemaColumnNames.NumericScale] = ncs;
          newRow[SchemaColumnNames.ColumnSize] = csize;
          newRow[SchemaColumnNames.DataType] = GetFieldType(i);
          newRow[SchemaColumnNames.ProviderType] = providerTypeValue;
          newRow[SchemaColumnNames.IsLong] = (pgType == PgSqlType.ByteA);
          newRow[SchemaColumnNames.AllowDBNull] = true;
          newRow[SchemaColumnNamesExtended.IsReadOnly] = (pgType == OidType);
          newRow[SchemaColumnNamesExtended.IsRowVersion] = (pgType == OidType);
          newRow[SchemaColumnNames.IsUnique] = false;
          newRow[SchemaColumnNames.IsKey] = false;
          newRow[SchemaColumnNamesExtended.IsAutoIncrement] = false;
          newRow[SchemaColumnNamesExtended.BaseCatalogName] = m_connection.Database;
          newRow[SchemaColumnNames.BaseSchemaName] = "";
          newRow[SchemaColumnNames.BaseTableName] = "";
          newRow[SchemaColumnNames.BaseColumnName] = fieldName;
          newRow[SchemaColumnNames.IsAliased] = false;
          newRow[SchemaColumnNamesExtended.DefaultValue] = DBNull.Value;
          newRow[SchemaColumnNamesExtended.ETypeClr] = eClrType;
          if ((fieldName.Trim() == "?column?") ||
                (tableOid == 0 && (m_conn.ProtocolVersion != ProtocolVersion.Ver20))
              )
          {
            if (fieldName.Trim() == "?column?")
            {
              newRow[SchemaColumnNames.ColumnName] = String.Format("?column{0}?", valueNumber);
              valueNumber++;
            }
            newRow[SchemaColumnNamesExtended.BaseCatalogName] = "";
            newRow[SchemaColumnNames.BaseSchemaName] = "";
            newRow[SchemaColumnNames.BaseTableName] = "";
            newRow[SchemaColumnNames.BaseColumnName] = "";
            newRow[SchemaColumnNamesExtended.IsReadOnly] = true;
          }
          schemaTable.Rows.Add(newRow);
        }
      }
      m_schemaTable.Add(schemaTable);
      return schemaTable;
    }

    /// <summary>
    /// Tells whether a catalog default parses as a value of the column type. Any parse exception
    /// counts as false, so the result never depends on what kind of exception a parser throws.
    /// </summary>
    private bool IsAbleToGetColumnDefaultValue(string columnDefaultValue, PgSqlType pType)
    {
      long dummyLong;
      bool dummyBool;

      try
      {
        switch (pType)
        {
          case PgSqlType.BigInt:
            return long.TryParse(columnDefaultValue, out dummyLong);
          case PgSqlType.Int:
            int dummyInt;
            return int.TryParse(columnDefaultValue, out dummyInt);
          case PgSqlType.SmallInt:
            short dummyShort;
            return short.TryParse(columnDefaultValue, out dummyShort);
          case PgSqlType.Boolean:
            return bool.TryParse(columnDefaultValue, out dummyBool);
          case PgSqlType.Box:
            PgSqlBox.Parse(columnDefaultValue);
            return true;
          case PgSqlType.Circle:
            PgSqlCircle.Parse(columnDefaultValue);
            return true;
          case PgSqlType.Date:
          case PgSqlType.TimeStamp:
          case PgSqlType.TimeStampTZ:
            PgSqlUtils.PgSqlTimeStampConvert(columnDefaultValue, pType);
            return true;
          case PgSqlType.Time:
          case PgSqlType.TimeTZ:
            PgSqlUtils.PgSqlTimeConvert(columnDefaultValue, pType);
            return true;
          case PgSqlType.Double:
            System.Convert.ToDouble(columnDefaultValue);
            return true;
          case PgSqlType.Interval:
            try {
              PgSqlInterval.Parse(columnDefaultValue);
              return true;
            }
            catch {
              return false;
            }
          case PgSqlType.LSeg:
            try {
              PgSqlLSeg.Parse(columnDefaultValue);
              return true;
            } catch {
              return false;
            }
          case PgSqlType.Line:
            // Servers from "09.04" on give the full line form. Older servers are checked with the
            // segment parser.
            if (m_conn.GetServerVersion().CompareTo("09.04") >= 0)
              PgSqlLine.Parse(columnDefaultValue);
            else
              PgSqlLSeg.Parse(columnDefaultValue);
            return true;
          case PgSqlType.Money:
            System.Convert.ToDecimal(columnDefaultValue);
            return true;
          case PgSqlType.Path:
            PgSqlPath.Parse(columnDefaultValue);
            return true;
          case PgSqlType.Point:
            PgSqlPoint.Parse(columnDefaultValue);
            return true;
          case PgSqlType.Polygon:
            PgSqlPolygon.Parse(columnDefaultValue);
            return true;
          case PgSqlType.MacAddr8:
          case PgSqlType.MacAddr:
            PgSqlMacAddr.Parse(columnDefaultValue);
            return true;
          case PgSqlType.Inet:
          case PgSqlType.CIdr:
            PgSqlInet.Parse(columnDefaultValue);
            return true;
          case PgSqlType.Real:
            System.Convert.ToSingle(columnDefaultValue);
            return true;

          // Composite defaults are never exposed. Types not listed also return false.
          case PgSqlType.Row:
            return false;
          case PgSqlType.Char:
          case PgSqlType.VarChar:
          case PgSqlType.Xml:
          case PgSqlType.ByteA:
          case PgSqlType.Json:
          case PgSqlType.JsonB:
            return true;

          case PgSqlType.Bit:
          case PgSqlType.VarBit:
            PgSqlValue.ParseBitString(columnDefaultValue);
            return true;
          case PgSqlType.Uuid:
            Guid g = new Guid(columnDefaultValue);
            return true;

          case PgSqlType.Numeric:
            System.Convert.ToDecimal(columnDefaultValue);
            return true;

          case PgSqlType.IntRange:
            PgSqlIntRange.Parse(columnDefaultValue);
            return true;
          case PgSqlType.BigIntRange:
            PgSqlBigIntRange.Parse(columnDefaultValue);
            return true;
          case PgSqlType.NumericRange:
            PgSqlNumericRange.Parse(columnDefaultValue);
            return true;
          case PgSqlType.TimeStampRange:
            PgSqlTimeStampRange.Parse(columnDefaultValue);
            return true;
          case PgSqlType.TimeStampTZRange:
            PgSqlTimeStampTZRange.Parse(columnDefaultValue);
            return true;
          case PgSqlType.DateRange:
            PgSqlDateRange.Parse(columnDefaultValue);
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
    /// Returns precision, scale and size in chars (for character datatypes).
    /// </summary>
    /// <param name="aOid"></param>
    /// <param name="aCm"></param>
    /// <param name="aNcm"></param>
    /// <param name="aNcs"></param>
    /// <param name="aCsize"></param>
    private void EvaluateCharDatatypeSpecifics(int aOid, int aCm, out int aNcm, out int aNcs, out int aCsize)
    {
      aNcm = 0; aNcs = 0; aCsize = -1;
      switch (aOid)
      {
        case 25:       /* TEXT */
        case 114:      /* JSON */
        case 142:      /* XML */
        case 1042:     /* BPCHAR */
        case 1043:     /* VARCHAR */
        case 3802:
          // The modifier includes a 4-byte header. For example, varchar(20) has a modifier of 24,
          // which gives a size of 20.
          if (aCm > -1)
            aCsize = aCm - 4;
          break;

        case 1083:     /* TIME w/o TZ */
        case 1114:     /* TIMESTAMP w/o TZ */
        case 1184:     /* TIMESTAMPTZ */
        case 1266:     /* TIMETZ */
          if (aCm > -1)
            aNcm = aCm;
          break;
        case 1700:     /* NUMERIC */
          // The modifier minus 4 holds precision << 16 | scale. For example, numeric(10,2) has a
          // modifier of 655366: 655362 >> 16 = 10 and 655362 & 0xffff = 2.
          if (aCm > -1)
          {
            /* precision in high 16 bits, scale in lower bits */
            aNcm = ((aCm - 4) >> 16) & 0xffff;
            aNcs = (aCm - 4) & 0xffff;
          }
          break;
        case 1186:     /* INTERVAL */
        case 10000:    /* INTERVAL */
          if (aCm > -1)
          {
            // Only the low 16 bits are kept. A result above Int16.MaxValue cannot fit the short
            // NumericPrecision column, so it becomes 0.
            aNcm = aCm & 0xffff;
          }
          if (aNcm > Int16.MaxValue)
          {
            aNcm = 0;
          }
          break;
        case 1560: /* BIT */
        case 1562: /* VARBIT */
          if (aCm > -1)
          {
            // For bit types the modifier is the bit length itself, with no header to subtract.
            aCsize = aCm;
          }
          break;
        default:
          aNcm = 0;
          aNcs = 0;
          aCsize = -1;
          break;
      }
    }

    #region Implementation of IDataReader

    ///<summary>
    ///Gets information about a <see cref='System.Type' /> that is a provider-specific data type.
    ///</summary>
    ///<returns>A <see cref='System.Type' /> that is a provider-specific data type.</returns>
    ///<param name="i">The index of the column to find.</param>
    public override Type GetProviderSpecificFieldType(int i)
    {
      CheckIndexBound((int)i);
      return m_columnMap[i].GetValueCLRType();
    }

    ///<summary>
    ///Gets an <see cref='System.Object' /> that is a representation of the
    ///underlying provider-specific value data type.
    ///</summary>
    ///<returns>An <see cref='System.Object' /> that is a representation of the underlying provider-specific value data type.</returns>
    ///<param name="i">The index of the column to find.</param>
    public override object GetProviderSpecificValue(int i)
    {
      CheckIndexBound(i, "GetProviderSpecificValue");
      int index, length;
      // Goes through GetData, so in sequential mode this consumes the column, and asking for it
      // again throws.
      byte[] data = GetData(i, out index, out length);
      return m_columnMap[i].GetProviderSpecificValue(data, index, length);
    }

    ///<summary>
    ///Fills the specified array with the provider-specific values of the current row.
    ///</summary>
    ///<returns>The length of the array.</returns>
    ///<param name="values">Array to fill.</param>
    public override int GetProviderSpecificValues(object[] values)
    {
      AssertReaderIsOpen("GetProviderSpecificValues");
      NotifyOnAccess();
      int num = this.FieldCount;
      if (values.Length < num)
        num = values.Length;
      // Fills at most FieldCount entries. Slots past FieldCount are left untouched.
      for (int i = 0; i < num; i++)
        values[i] = GetProviderSpecificValue(i);
      return values.Length;
    }

    ///<summary>
    ///Gets the name for the field to find.
    ///</summary>
    ///<returns>The name of the field or the empty string (""), if there is no value to return.</returns>
    ///<param name="i">The index of the field to retrieve.</param>
    public override string GetName(int i)
    {
      CheckIndexBound((int)i);
      return m_loader.GetColumnMap(i).name;
    }

    ///<summary>
    ///Gets the data type of the specified column.
    ///</summary>
    ///<returns>The data type of the specified column.</returns>
    ///<param name="i">The index to find.</param>
    public override Type GetFieldType(int i)
    {
      CheckIndexBound((int)i);
      bool is_byte_array = false;
      if (m_conn != null)
      {
        is_byte_array = m_conn.MetaData.ByteArrayValue();
      }

      // The CLR type comes from the wire type oid. The connection option decides whether it is
      // reported as a byte array.
      return PgSqlUtils.PgSqlTypeToType(m_loader.GetColumnMap(i).type_oid, is_byte_array);
    }
    internal PgSqlType GetPgSqlType(int i)
    {
      CheckIndexBound(i);
      return m_columnMap[i].GetValueType();
    }

    ///<summary>
    ///Gets the data type name of the specified column.
    ///</summary>
    ///<returns>The data type name of the specified column.</returns>
    ///<param name="i">The index to find.</param>
    public override string GetDataTypeName(int i)
    {
      CheckIndexBound((int)i);
      int column_type = m_loader.GetColumnMap(i).raw_type;
      // Geometry and geography have oids assigned per connection, so they are checked before the
      // fixed enum.
      if (m_conn != null && column_type == m_conn.GeometryOid)
        return "GEOMETRY";
      if (m_conn != null && column_type == m_conn.GeographyOid)
        return "GEOGRAPHY";
      // Known types are named by their enum name in upper case. Other oids are looked up through
      // the type map.
      if (Enum.IsDefined(typeof(PgSqlType), column_type))
        return ((PgSqlType)column_type).ToString().ToUpper();
      else
        return PgSqlTypeMap.TypeOidToPgTypeString(column_type);
    }

    internal bool LoadQueries()
    {
      if (m_loader.MoveToNextSetForExecuteReader())
      {
        m_stmt_arr = m_loader.GetStmt();
        return true;
      }
      return false;
    }

    #region CommonGetterLogic

    /// <summary>
    /// Returns the buffer, offset and length of one column value, where a length of -1 means NULL.
    /// In sequential mode the whole column is read from the stream and the reader then moves past
    /// it. Otherwise the value comes from the fetched chunk at the current row.
    /// </summary>
    private byte[] GetData(int index, out int dataIndex, out int dataLength)
    {
      byte[] data = null;

      if (SequentialAccess())
      {
        this.SeqAdvanceTo(index);
        dataLength = seqLength;
        data = m_loader.GetColumnBytes(dataLength, out dataIndex);
        this.ResetSeqPosition();
        seqColumnNumber++;
      }
      else
      {
        data = m_loader.GetData(m_rowIndex, index, out dataIndex, out dataLength);
      }
      return data;
    }

    /// <summary>
    /// Moves the sequential stream to the start of a column and reads its length. Going backwards
    /// throws, because earlier bytes are already consumed.
    /// </summary>
    private void SeqAdvanceTo(int destinationPos)
    {
      if (destinationPos < seqColumnNumber)
      {
        // It is illegal to ask for data which was already read
        throw new InvalidOperationException(ErrorMessages.GetString("NonSequentialColumnAccess", destinationPos, seqColumnNumber));
      }

      if (destinationPos > seqColumnNumber)
      {
        int residue = destinationPos - seqColumnNumber;
        seqColumnNumber += residue;

        // A partly read column has already had its length read, so one column fewer remains to be
        // skipped.
        if (seqPosition >= 0)
        {
          // skip normal length of last read item
          residue--;
          this.ResetSeqPosition();
        }
        m_loader.SkipColumns(residue);
      }

      // A length of -1 means a NULL value, so nothing is left to read. Otherwise the whole length
      // is still unread.
      if (seqLength == SEQUENTIAL_UNKNOWN_LENGTH)
      {
        seqLength = m_loader.GetColumnLength();
        if (seqLength == -1)
        {
          seqPosition = 0;
        }
        else
        {
          seqPosition = seqLength;
        }
      }
    }


    internal int[] GetOidVector(int index)
    {
      CheckIndexBound(index, "GetOidVector");

      int oidVecPos;
      int oidVecSize;
      byte[] data = GetData(index, out oidVecPos, out oidVecSize);
      if (oidVecSize == -1)
        return null;
      else
        return m_columnMap[index].GetOidVector(data, oidVecPos, oidVecSize);
    }

    internal Int16[] GetInt2Vector(int index)
    {
      CheckIndexBound(index, "GetInt2Vector");

      int int2VecPos;
      int int2VecSize;
      byte[] data = GetData(index, out int2VecPos, out int2VecSize);
      if (int2VecSize == -1)
        return null;
      else
        return m_columnMap[index].GetInt2Vector(data, int2VecPos, int2VecSize);
    }



    #endregion

    ///<summary>
    /// Gets the <see cref='string'/> value of the specified field.
    ///</summary>
    ///<returns>The <see cref='System.String'/>  value of the specified field.</returns>
    ///<param name="i">The index of the field to find.</param>
    public override string GetString(int i)
    {
      CheckIndexBound(i, "GetString");

      int textPos;
      int textSize;
      byte[] data = GetData(i, out textPos, out textSize);
      // NULL gives null, not DBNull. The typed getters below return their type's default (0,
      // MinValue, Empty, Null) for NULL or zero-length data instead of throwing.
      if (textSize == -1 || data == null)
        return null;
      else
        return m_columnMap[i].GetString(data, textPos, textSize);
    }

    ///<summary>
    /// Gets the value of the specified field as an <see cref='short'/>
    ///</summary>
    ///<returns>The value of the specified field as an <see cref='System.Int16'/>
    ///</returns>
    ///<param name="i">The index of the field to find.</param>
    public override Int16 GetInt16(int i)
    {
      CheckIndexBound(i, "GetInt16");

      int int2Pos;
      int int2Size;
      byte[] data = GetData(i, out int2Pos, out int2Size);
      // A zero-length value also returns 0, so an empty field is not passed on to the converter.
      if (int2Size == -1 || int2Size == 0)
        return (Int16)0;
      else
        return m_columnMap[i].GetInt16(data, int2Pos, int2Size);
    }

    ///<summary>
    /// Gets the value of the specified field as an <see cref='System.Int32'/>
    ///</summary>
    ///<returns>The value of the specified field as an <see cref='System.Int32'/></returns>
    ///<param name="i">The index of the field to find.</param>
    public override Int32 GetInt32(int i)
    {
      CheckIndexBound(i, "GetInt32");

      int int4Pos;
      int int4Size;
      byte[] data = GetData(i, out int4Pos, out int4Size);
      if (int4Size == -1 || int4Size == 0)
        return (Int32)0;
      else
        return m_columnMap[i].GetInt32(data, int4Pos, int4Size);
    }

    ///<summary>
    /// Gets the value of the specified field as a <see cref='long'/>.
    ///</summary>
    ///<returns>The value of the specified field as a <see cref='System.Int64'/>
    ///</returns>
    ///<param name="i">The index of the field to find.</param>
    public override Int64 GetInt64(int i)
    {
      CheckIndexBound(i, "GetInt64");

      int int8Pos;
      int int8Size;
      byte[] data = GetData(i, out int8Pos, out int8Size);
      if (int8Size == -1 || int8Size == 0)
        return (Int64)0;
      else
        return m_columnMap[i].GetInt64(data, int8Pos, int8Size);
    }

    ///<summary>
    /// Gets the value of the specified field as a <see cref='double'/>.
    ///</summary>
    ///<returns>
    /// The value of the specified field as a <see cref='System.Double'/>
    ///</returns>
    ///<param name="i">The index of the field to find.</param>
    public override double GetDouble(int i)
    {
      CheckIndexBound(i, "GetDouble");

      int numberPos;
      int numberSize;
      byte[] data = GetData(i, out numberPos, out numberSize);
      if (numberSize == -1 || numberSize == 0)
        return (double)0;
      else
        return m_columnMap[i].GetDouble(data, numberPos, numberSize);
    }

    ///<summary>
    ///Gets the value of the specified field as a <see cref='float'/>
    ///</summary>
    ///<returns>The value of the specified field as a <see cref='System.Single'/></returns>
    ///<param name="i">The index of the field to find.</param>
    public override float GetFloat(int i)
    {
      CheckIndexBound(i, "GetFloat");

      int int4Pos;
      int int4Size;
      byte[] data = GetData(i, out int4Pos, out int4Size);
      if (int4Size == -1 || int4Size == 0)
        return (float)0;
      else
        return m_columnMap[i].GetFloat(data, int4Pos, int4Size);
    }

    ///<summary>
    ///Gets the value of the specified field as a <see cref='decimal'/>
    ///</summary>
    ///<returns>
    ///The value of the specified field as a <see cref='System.Decimal'/></returns>
    ///<param name="i">The index of the field to find.</param>
    public override Decimal GetDecimal(int i)
    {
      CheckIndexBound(i, "GetDecimal");

      int numberPos;
      int numberSize;
      byte[] data = GetData(i, out numberPos, out numberSize);
      if (numberSize == -1 || numberSize == 0)
        return 0;
      else
        return m_columnMap[i].GetDecimal(data, numberPos, numberSize);
    }


    ///<summary>
    ///Gets the value of the specified field as a <see cref='DateTime'/>
    ///</summary>
    ///<returns>The value of the specified field as a <see cref='System.DateTime'/></returns>
    ///<param name="i">The index of the field to find.</param>
    public override DateTime GetDateTime(int i)
    {
      CheckIndexBound(i, "GetDateTime");

      int timestampPos;
      int timestampSize;
      byte[] data = GetData(i, out timestampPos, out timestampSize);
      if (timestampSize == -1 || timestampSize == 0)
        return DateTime.MinValue;
      else
        return m_columnMap[i].GetDateTime(data, timestampPos, timestampSize);
    }

    /// <summary>
    ///Gets the value of the specified field as a <see cref="System.TimeSpan" />
    ///</summary>
    ///<returns>The value of the specified field as a <see cref="System.TimeSpan" /></returns>
    ///<param name="i">The index of the field to find.</param>
    public TimeSpan GetTimeSpan(int i)
    {
      CheckIndexBound(i, "GetTimeSpan");

      int timePos;
      int timeSize;
      byte[] data = GetData(i, out timePos, out timeSize);
      if (timeSize == -1 || timeSize == 0)
        return TimeSpan.Zero;
      else
        return m_columnMap[i].GetTimeSpan(data, timePos, timeSize);
    }

    /// <summary>
    ///Gets the value of the specified field as a <see cref="System.TimeSpan" />
    ///</summary>
    ///<returns>The value of the specified field as a <see cref="System.TimeSpan" /></returns>
    ///<param name="fieldName">The name of the field to find.</param>
    public TimeSpan GetTimeSpan(string fieldName)
    {
      return GetTimeSpan(GetOrdinal(fieldName));
    }

    ///<summary>
    ///Gets the value of the specified field as a <see cref='Byte'/>.
    ///</summary>
    ///<returns>The value of the specified field as a <see cref='System.Byte'/></returns>
    ///<param name="i">The index of the field to find.</param>
    public override Byte GetByte(int i)
    {
      CheckIndexBound(i, "GetByte");

      int charPos;
      int charSize;
      byte[] data = GetData(i, out charPos, out charSize);
      if (charSize == -1 || charSize == 0)
        return 0;
      else
        return m_columnMap[i].GetByte(data, charPos, charSize);
    }

    ///<summary>
    ///Gets the value of the specified field as a <see cref='char'/>.
    ///</summary>
    ///<returns>The value of the specified field as a <see cref='System.Char'/>.</returns>
    ///<param name="i">The index of the field to find.</param>
    public override char GetChar(int i)
    {
      CheckIndexBound(i, "GetChar");

      int charPos;
      int charSize;
      byte[] data = GetData(i, out charPos, out charSize);
      if (charSize == -1 || charSize == 0)
        return '\x0000';
      else
        return m_columnMap[i].GetChar(data, charPos, charSize);
    }

    ///<summary>
    /// Gets the value of the specified field as a <see cref='bool'/>.
    ///</summary>
    ///<returns>The value of the specified field as a <see cref='System.Boolean'/></returns>
    ///<param name="i">The index of the field to find.</param>
    public override bool GetBoolean(int i)
    {
      CheckIndexBound(i, "GetBoolean");

      int boolPos;
      int boolSize;
      byte[] data = GetData(i, out boolPos, out boolSize);
      if (boolSize == -1 || boolSize == 0)
        return false;
      else
        return m_columnMap[i].GetBoolean(data, boolPos, boolSize);
    }

    ///<summary>
    /// Gets the value of the specified field as a <see cref='System.Guid'/>.
    ///</summary>
    ///<returns>The value of the specified field as a <see cref='System.Guid'/></returns>
    ///<param name="i">The index of the field to find.</param>
    public override Guid GetGuid(int i)
    {
      CheckIndexBound(i, "GetGuid");

      int guidPos;
      int guidSize;
      byte[] data = GetData(i, out guidPos, out guidSize);
      if (guidSize == -1 || guidSize == 0)
        return Guid.Empty;
      else
        return m_columnMap[i].GetGuid(data, guidPos, guidSize);
    }
    ///<summary>
    /// Gets the value of the specified field as a <see cref='System.DateTimeOffset'/>.
    ///</summary>
    ///<returns>The value of the specified field as a <see cref='System.DateTimeOffset'/></returns>
    ///<param name="i">The index of the field to find.</param>
    public override DateTimeOffset GetDateTimeOffset(int i)
    {
      CheckIndexBound(i, "GetDateTimeOffset");

      int pos;
      int size;
      byte[] data = GetData(i, out pos, out size);
      if (size == -1 || size == 0)
        return DateTimeOffset.MinValue;
      else
        return m_columnMap[i].GetDateTimeOffset(data, pos, size);
    }

    /// <summary>
    /// Read a stream of bytes from the specified column offset into the buffer as an array, starting at the given buffer offset.
    /// </summary>
    /// <param name="i">The zero-based column to be read</param>
    /// <param name="fieldOffset">The index within the field from which to start the read operation</param>
    /// <param name="buffer">The buffer into which to read the stream of bytes</param>
    /// <param name="bufferOffset">The index for buffer to start the read operation</param>
    /// <param name="length">The number of bytes to read</param>
    /// <returns></returns>
    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
    {
      CheckIndexBound(i, "GetBytes");

      if (SequentialAccess())
      {
        if (m_columnMap[i].GetValueType() != PgSqlType.ByteA)
        {
          throw new InvalidCastException(ErrorMessages.GetString("NonBlobColumn", GetName(i)));
        }
        return SequentialGetBytes(i, fieldOffset, buffer, bufferOffset, length);
      }
      else
      {
        int dataIndex;
        int dataLength;
        byte[] data = GetData(i, out dataIndex, out dataLength);
        // NULL or empty values report 0 bytes.
        if (dataLength == -1 || dataLength == 0)
          return 0;
        // Text-format values are escaped, so the length must be measured after unescaping. Binary
        // values are copied as they are.
        if (m_loader.IsText())
        {
          byte[] unescaped = m_columnMap[i].UnescapeBytes(data, dataIndex, dataLength);
          int bytea_length = unescaped.Length;
          // A null buffer or a length of 0 or less asks for the total length only, following the
          // IDataRecord convention.
          if (length <= 0)
            return bytea_length;
          if (buffer == null)
            return bytea_length;
          // The read is cut back to the bytes left after fieldOffset. For example, a 10-byte value
          // read from offset 8 with length 5 gives 2 bytes.
          if (fieldOffset + length > bytea_length)
            length = bytea_length - (int)fieldOffset;
          // A buffer too small for the cut-back length copies nothing and returns 0.
          if (((int)(buffer.Length - bufferOffset)) < length)
            return 0;
          Buffer.BlockCopy(unescaped, (int)fieldOffset, buffer, bufferOffset, length);
        }
        else
        {
          int bytea_length = dataLength;
          if (length <= 0)
            return bytea_length;
          if (buffer == null)
            return bytea_length;
          if (fieldOffset + length > bytea_length)
            length = bytea_length - (int)fieldOffset;
          if (((int)(buffer.Length - bufferOffset)) < length)
            return 0;
          m_columnMap[i].GetBinaryBytes(data, dataIndex + (int)fieldOffset, buffer, bufferOffset, length);
        }
      }
      return length;
    }

    /// <summary>
    /// Reads a stream of characters from the specified column offset into the buffer as an array, starting at the given buffer offset.
    /// </summary>
    /// <param name="i">The zero-based column to be read</param>
    /// <param name="fieldOffset">The index within the field from which to start the read operation</param>
    /// <param name="buffer">The buffer into which to read the stream of characters</param>
    /// <param name="bufferOffset">The index for buffer to start the read operation</param>
    /// <param name="length">The number of characters to read</param>
    /// <returns></returns>
    public override long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length)
    {
      CheckIndexBound(i, "GetChars");

      if (SequentialAccess())
      {
        PgSqlType columnValueType = m_columnMap[i].GetValueType();
        if (columnValueType != PgSqlType.Text && columnValueType != PgSqlType.Char && columnValueType != PgSqlType.VarChar)
        {
          throw new InvalidCastException(ErrorMessages.GetString("NonCharColumn", GetName(i)));
        }
        return SequentialGetChars(i, fieldOffset, buffer, bufferOffset, length);
      }
      else
      {
        int dataIndex;
        int dataLength;
        byte[] data = GetData(i, out dataIndex, out dataLength);
        byte[] unescaped = m_columnMap[i].UnescapeBytes(data, dataIndex, dataLength);
        // Lengths and offsets here count characters in the connection's encoding, not bytes.
        int charCount = m_conn.Encoder.TransEncoding.GetCharCount(unescaped);
        if (buffer == null || length <= 0)
          return charCount;
        if (fieldOffset + length > charCount)
          length = charCount - (int)fieldOffset;
        m_conn.Encoder.TransEncoding.GetChars(unescaped, (int)fieldOffset, length, buffer, bufferOffset);
      }
      return length;
    }

    /// <summary>
    /// Returns type information for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlTypeInfo object</returns>
    public PgSqlTypeInfo GetPgSqlGeometry(int index)
    {
      CheckIndexBound(index);
      return PgSqlTypeInfo.Load(m_loader.GetColumnMap(index).type_oid, m_connection);
    }

    /// <summary>
    /// Returns type information for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlTypeInfo object</returns>
    public PgSqlTypeInfo GetPgSqlGeometry(string fieldName)
    {
      return GetPgSqlGeometry(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlBlob object for the column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlBlob object</returns>
    public PgSqlBlob GetPgSqlBlob(int index)
    {
      CheckIndexBound(index, "GetPgSqlBlob");

      int blobPos;
      int blobSize;
      byte[] data = GetData(index, out blobPos, out blobSize);
      if (blobSize == -1 || blobSize == 0)
        return null;
      else
        return new PgSqlBlob(m_columnMap[index].UnescapeBytes(data, blobPos, blobSize));
    }

    /// <summary>
    /// Returns PgSqlBlob object for the column.
    /// </summary>
    /// <param name="name">Column name.</param>
    /// <returns>PgSqlBlob object</returns>
    public PgSqlBlob GetPgSqlBlob(string name)
    {
      return GetPgSqlBlob(GetOrdinal(name));
    }

    /// <summary>
    /// Returns PgSqlText object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlText object</returns>
    public PgSqlText GetPgSqlText(int index)
    {
      CheckIndexBound(index, "GetPgSqlText");

      int textPos;
      int textSize;
      byte[] data = GetData(index, out textPos, out textSize);
      if (textSize == -1 || textSize == 0)
        return null;
      else
        return new PgSqlText(m_columnMap[index].GetString(data, textPos, textSize));
    }

    /// <summary>
    /// Returns PgSqlText object for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlText object</returns>
    public PgSqlText GetPgSqlText(string fieldName)
    {
      return GetPgSqlText(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlBox object for the column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlBox object</returns>
    public PgSqlBox GetPgSqlBox(int index)
    {
      CheckIndexBound(index, "GetPgSqlBox");

      int boxPos;
      int boxSize;
      byte[] data = GetData(index, out boxPos, out boxSize);
      if (boxSize == -1 || boxSize == 0)
        return PgSqlBox.Null;
      else
        return m_columnMap[index].GetPgSqlBox(data, boxPos, boxSize);
    }

    /// <summary>
    /// Returns PgSqlBox object for the column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlBox object</returns>
    public PgSqlBox GetPgSqlBox(string fieldName)
    {
      return GetPgSqlBox(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlCircle object for the column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlCircle object</returns>
    public PgSqlCircle GetPgSqlCircle(int index)
    {
      CheckIndexBound(index, "GetPgSqlCircle");

      int circlePos;
      int circleSize;
      byte[] data = GetData(index, out circlePos, out circleSize);
      if (circleSize == -1 || circleSize == 0)
        return PgSqlCircle.Null;
      else
        return m_columnMap[index].GetPgSqlCircle(data, circlePos, circleSize);
    }

    /// <summary>
    /// Returns PgSqlCircle object for the column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlCircle object</returns>
    public PgSqlCircle GetPgSqlCircle(string fieldName)
    {
      return GetPgSqlCircle(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlInterval object for the column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlInterval object</returns>
    public PgSqlInterval GetPgSqlInterval(int index)
    {
      CheckIndexBound(index, "GetPgSqlInterval");

      int intervalPos;
      int intervalSize;
      byte[] data = GetData(index, out intervalPos, out intervalSize);
      if (intervalSize == -1 || intervalSize == 0)
        return PgSqlInterval.Null;
      else
        return m_columnMap[index].GetPgSqlInterval(data, intervalPos, intervalSize);
    }

    /// <summary>
    /// Returns PgSqlInterval object for the column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlInterval object</returns>
    public PgSqlInterval GetPgSqlInterval(string fieldName)
    {
      return GetPgSqlInterval(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlTimeStamp object for the column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlTimeStamp object</returns>
    public PgSqlTimeStamp GetPgSqlTimeStamp(string fieldName)
    {
      return GetPgSqlTimeStamp(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlTimeStamp object for the column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlTimeStamp object</returns>
    public PgSqlTimeStamp GetPgSqlTimeStamp(int index)
    {
      CheckIndexBound(index, "GetPgSqlTimeStamp");

      int datetimePos;
      int datetimeSize;
      byte[] data = GetData(index, out datetimePos, out datetimeSize);
      if (datetimeSize == -1 || datetimeSize == 0)
        return PgSqlTimeStamp.Null;
      else
        return m_columnMap[index].GetPgSqlTimeStamp(data, datetimePos, datetimeSize);
    }

    /// <summary>
    /// Returns PgSqlTime object for the column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlTime object</returns>
    public PgSqlTime GetPgSqlTime(string fieldName)
    {
      return GetPgSqlTime(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlTime object for the column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlTime object</returns>
    public PgSqlTime GetPgSqlTime(int index)
    {
      CheckIndexBound(index, "GetPgSqlTime");

      int timePos;
      int timeSize;
      byte[] data = GetData(index, out timePos, out timeSize);
      if (timeSize == -1 || timeSize == 0)
        return PgSqlTime.Null;
      else
        return m_columnMap[index].GetPgSqlTime(data, timePos, timeSize);
    }

    /// <summary>
    /// Returns PgSqlLSeg object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlLSeg object</returns>
    public PgSqlLSeg GetPgSqlLSeg(int index)
    {
      CheckIndexBound(index, "GetPgSqlLSeg");

      int lsegPos;
      int lsegSize;
      byte[] data = GetData(index, out lsegPos, out lsegSize);
      if (lsegSize == -1 || lsegSize == 0)
        return PgSqlLSeg.Null;
      else
        return m_columnMap[index].GetPgSqlLSeg(data, lsegPos, lsegSize);
    }

    /// <summary>
    /// Returns PgSqlLSeg object for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlLSeg object</returns>
    public PgSqlLSeg GetPgSqlLSeg(string fieldName)
    {
      return GetPgSqlLSeg(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlLine object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlLine object</returns>
    public PgSqlLine GetPgSqlLine(int index)
    {
      CheckIndexBound(index, "GetPgSqlLine");

      int linePos;
      int lineSize;
      byte[] data = GetData(index, out linePos, out lineSize);
      if (lineSize == -1 || lineSize == 0)
        return PgSqlLine.Null;
      else
        return m_columnMap[index].GetPgSqlLine(data, linePos, lineSize);
    }

    /// <summary>
    /// Returns PgSqlLine object for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlLine object</returns>
    public PgSqlLine GetPgSqlLine(string fieldName)
    {
      return GetPgSqlLine(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns BitArray object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>BitArray object</returns>
    public BitArray GetBitArray(int index)
    {
      CheckIndexBound(index, "GetBitArray");

      int bitarrPos;
      int bitarrSize;
      byte[] data = GetData(index, out bitarrPos, out bitarrSize);
      if (bitarrSize == -1 || bitarrSize == 0)
        return null;
      else
        return m_columnMap[index].GetBitArray(data, bitarrPos, bitarrSize);
    }

    /// <summary>
    /// Returns BitArray object for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>BitArray object</returns>
    public BitArray GetBitArray(string fieldName)
    {
      return GetBitArray(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlPath object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlPath object</returns>
    public PgSqlPath GetPgSqlPath(int index)
    {
      CheckIndexBound(index, "GetPgSqlPath");

      int pathPos;
      int pathSize;
      byte[] data = GetData(index, out pathPos, out pathSize);
      if (pathSize == -1 || pathSize == 0)
        return PgSqlPath.Null;
      else
        return m_columnMap[index].GetPgSqlPath(data, pathPos, pathSize);
    }

    /// <summary>
    /// Returns PgSqlPath object for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlPath object</returns>
    public PgSqlPath GetPgSqlPath(string fieldName)
    {
      return GetPgSqlPath(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlRecord object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlRecord object</returns>
    public PgSqlRecord GetPgSqlRow(int index)
    {
      CheckIndexBound(index, "GetPgSqlRow");

      int rowPos;
      int rowSize;
      byte[] data = GetData(index, out rowPos, out rowSize);
      if (rowSize == -1 || rowSize == 0)
        return null;
      else
        return m_columnMap[index].GetPgSqlRow(data, rowPos, rowSize);
    }

    /// <summary>
    /// Returns PgSqlRecord object for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlRecord object</returns>
    public PgSqlRecord GetPgSqlRow(string fieldName)
    {
      return GetPgSqlRow(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlCursor object for the column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlCursor</returns>
    public PgSqlCursor GetPgSqlCursor(int index)
    {
      CheckIndexBound(index, "GetPgSqlCursor");

      int pos;
      int size;
      byte[] data = GetData(index, out pos, out size);
      if (size == -1 || size == 0)
        return null;
      else
        return new PgSqlCursor(m_columnMap[index].GetString(data, pos, size), m_connection);
    }

    /// <summary>
    /// Returns PgSqlCursor object for the column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlCursor</returns>
    public PgSqlCursor GetPgSqlCursor(string fieldName)
    {
      return GetPgSqlCursor(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlPoint object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlPoint</returns>
    public PgSqlPoint GetPgSqlPoint(int index)
    {
      CheckIndexBound(index, "GetPgSqlPoint");

      int pointPos;
      int pointSize;
      byte[] data = GetData(index, out pointPos, out pointSize);
      if (pointSize == -1 || pointSize == 0)
        return PgSqlPoint.Null;
      else
        return m_columnMap[index].GetPgSqlPoint(data, pointPos, pointSize);
    }

    /// <summary>
    /// Returns PgSqlPoint object for the column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlPoint</returns>
    public PgSqlPoint GetPgSqlPoint(string fieldName)
    {
      return GetPgSqlPoint(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlPolygon object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlPolygon</returns>
    public PgSqlPolygon GetPgSqlPolygon(int index)
    {
      CheckIndexBound(index, "GetPgSqlPolygon");

      int polygonPos;
      int polygonSize;
      byte[] data = GetData(index, out polygonPos, out polygonSize);
      if (polygonSize == -1 || polygonSize == 0)
        return PgSqlPolygon.Null;
      else
        return m_columnMap[index].GetPgSqlPolygon(data, polygonPos, polygonSize);
    }

    /// <summary>
    /// Returns PgSqlPolygon object for the column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlPolygon</returns>
    public PgSqlPolygon GetPgSqlPolygon(string fieldName)
    {
      return GetPgSqlPolygon(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlMacAddr object for the column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlMacAddr</returns>
    public PgSqlMacAddr GetPgSqlMacAddr(int index)
    {
      CheckIndexBound((int)index, "PgSqlMacAddr");

      int macaddrPos;
      int macaddrSize;
      byte[] data = GetData(index, out macaddrPos, out macaddrSize);
      if (macaddrSize == -1 || macaddrSize == 0)
        return PgSqlMacAddr.Empty;
      else
        return m_columnMap[index].GetPgSqlMacAddress(data, macaddrPos, macaddrSize);
    }

    /// <summary>
    /// Returns PgSqlMacAddr object for the column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlMacAddr</returns>
    public PgSqlMacAddr GetPgSqlMacAddr(string fieldName)
    {
      return GetPgSqlMacAddr(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlInet object for the column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlInet</returns>
    public PgSqlInet GetPgSqlInet(int index)
    {
      CheckIndexBound((int)index, "PgSqlInet");

      int inetPos;
      int inetSize;
      byte[] data = GetData(index, out inetPos, out inetSize);
      if (inetSize == -1 || inetSize == 0)
        return PgSqlInet.Empty;
      else
        return m_columnMap[index].GetPgSqlInet(data, inetPos, inetSize);
    }

    /// <summary>
    /// Returns PgSqlInet object for the column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlInet</returns>
    public PgSqlInet GetPgSqlInet(string fieldName)
    {
      return GetPgSqlInet(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlIntRange object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlIntRange</returns>
    public PgSqlIntRange GetPgSqlIntRange(int index)
    {
      CheckIndexBound(index, "GetPgSqlIntRange");

      int pos;
      int size;
      byte[] data = GetData(index, out pos, out size);
      if (size == -1 || size == 0)
        return PgSqlIntRange.Null;
      else
        return m_columnMap[index].GetPgSqlIntRange(data, pos, size);
    }

    /// <summary>
    /// Returns PgSqlIntRange object for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlIntRange</returns>
    public PgSqlIntRange GetPgSqlIntRange(string fieldName)
    {
      return GetPgSqlIntRange(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlBigIntRange object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlBigIntRange</returns>
    public PgSqlBigIntRange GetPgSqlBigIntRange(int index)
    {
      CheckIndexBound(index, "PgSqlBigIntRange");

      int pos;
      int size;
      byte[] data = GetData(index, out pos, out size);
      if (size == -1 || size == 0)
        return PgSqlBigIntRange.Null;
      else
        return m_columnMap[index].GetPgSqlBigIntRange(data, pos, size);
    }

    /// <summary>
    /// Returns PgSqlBigIntRange object for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlBigIntRange</returns>
    public PgSqlBigIntRange GetPgSqlBigIntRange(string fieldName)
    {
      return GetPgSqlBigIntRange(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlNumericRange object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlNumericRange</returns>
    public PgSqlNumericRange GetPgSqlNumericRange(int index)
    {
      CheckIndexBound(index, "PgSqlNumericRange");

      int pos;
      int size;
      byte[] data = GetData(index, out pos, out size);
      if (size == -1 || size == 0)
        return PgSqlNumericRange.Null;
      else
        return m_columnMap[index].GetPgSqlNumericRange(data, pos, size);
    }
    /// <summary>
    /// Returns PgSqlNumericRange object for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlNumericRange</returns>
    public PgSqlNumericRange GetPgSqlNumericRange(string fieldName)
    {
      return GetPgSqlNumericRange(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlTimeStampRange object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlTimeStampRange</returns>
    public PgSqlTimeStampRange GetPgSqlTimeStampRange(int index)
    {
      CheckIndexBound(index, "PgSqlTimeStampRange");

      int pos;
      int size;
      byte[] data = GetData(index, out pos, out size);
      if (size == -1 || size == 0)
        return PgSqlTimeStampRange.Null;
      else
        return m_columnMap[index].GetPgSqlTimeStampRange(data, pos, size);
    }

    /// <summary>
    /// Returns PgSqlTimeStampRange object for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlTimeStampRange</returns>
    public PgSqlTimeStampRange GetPgSqlTimeStampRange(string fieldName)
    {
      return GetPgSqlTimeStampRange(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlTimeStampTZRange object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlTimeStampTZRange</returns>
    public PgSqlTimeStampTZRange GetPgSqlTimeStampTZRange(int index)
    {
      CheckIndexBound(index, "PgSqlTimeStampTZRange");

      int pos;
      int size;
      byte[] data = GetData(index, out pos, out size);
      if (size == -1 || size == 0)
        return PgSqlTimeStampTZRange.Null;
      else
        return m_columnMap[index].GetPgSqlTimeStampTZRange(data, pos, size);
    }

    /// <summary>
    /// Returns PgSqlTimeStampTZRange object for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlTimeStampTZRange</returns>
    public PgSqlTimeStampTZRange GetPgSqlTimeStampTZRange(string fieldName)
    {
      return GetPgSqlTimeStampTZRange(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlDateRange object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlDateRange</returns>
    public PgSqlDateRange GetPgSqlDateRange(int index)
    {
      CheckIndexBound(index, "PgSqlDateRange");

      int pos;
      int size;
      byte[] data = GetData(index, out pos, out size);
      if (size == -1 || size == 0)
        return PgSqlDateRange.Null;
      else
        return m_columnMap[index].GetPgSqlDateRange(data, pos, size);
    }

    /// <summary>
    /// Returns PgSqlDateRange object for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlDateRange</returns>
    public PgSqlDateRange GetPgSqlDateRange(string fieldName)
    {
      return GetPgSqlDateRange(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlArray object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlArray</returns>
    public PgSqlArray GetPgSqlArray(int index)
    {
      CheckIndexBound(index, "GetPgSqlArray");

      int arrayPos;
      int arraySize;
      byte[] data = GetData(index, out arrayPos, out arraySize);
      if (arraySize == -1 || arraySize == 0)
        return PgSqlArray.Null;
      else
        return m_columnMap[index].GetPgSqlArray(data, arrayPos, arraySize);
    }

    /// <summary>
    /// Returns PgSqlArray object for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlArray</returns>
    public PgSqlArray GetPgSqlArray(string fieldName)
    {
      return GetPgSqlArray(GetOrdinal(fieldName));
    }

    /// <summary>
    /// Returns PgSqlLargeObject object for the specified column.
    /// </summary>
    /// <param name="index">Column index.</param>
    /// <returns>PgSqlLargeObject</returns>
    public PgSqlLargeObject GetPgSqlLargeObject(int index)
    {
      CheckIndexBound(index, "GetPgSqlLargeObject");

      int pos;
      int size;
      byte[] data = GetData(index, out pos, out size);
      if (size == -1 || size == 0)
        return PgSqlLargeObject.Null;
      else
        return new PgSqlLargeObject(m_connection, m_columnMap[index].GetInt32(data, pos, size));
    }

    /// <summary>
    /// Returns PgSqlLargeObject object for the specified column.
    /// </summary>
    /// <param name="fieldName">Column name.</param>
    /// <returns>PgSqlLargeObject</returns>
    public PgSqlLargeObject GetPgSqlLargeObject(string fieldName)
    {
      return GetPgSqlLargeObject(GetOrdinal(fieldName));
    }

    ///<summary>
    ///Gets an <see cref='Object' /> that is a representation of the value of the specified column.
    ///</summary>
    ///<returns>An <see cref='Object' /> representing the column's value, or DBNull.Value.
    ///</returns>
    ///<param name="i">The index of the column of interest (zero-based)</param>
    public override object GetValue(int i)
    {
      CheckIndexBound(i, "GetValue");

      // Without a column map, for example after Close or for a result with no columns, there is
      // nothing to convert.
      if ((m_columnMap == null) || (m_columnMap.Length == 0))
        throw new PgSqlException(ErrorMessages.GetString("CannotConvert"));

      int valuePos;
      int valueSize;
      byte[] data = GetData(i, out valuePos, out valueSize);
      // NULL and a converter returning null both come back as DBNull.Value.
      if (valueSize == -1 || data == null)
      {
        return DBNull.Value;
      }
      else
      {
        object value = m_columnMap[i].GetValue(data, valuePos, valueSize);
        if (value == null)
          return DBNull.Value;
        else
          return value;
      }
    }

    /// <summary>
    /// Fills the specified array with the field values.
    /// </summary>
    /// <param name="values">Array to fill</param>
    /// <returns>Count of actually filled items</returns>
    public override int GetValues(object[] values)
    {
      AssertReaderIsOpen("GetValues");
      NotifyOnAccess();
      int count = FieldCount;
      if (values.Length < count)
        count = values.Length;
      for (int i = 0; i < count; i++)
        values[i] = GetValue(i);
      return count;
    }

    #endregion

    #region CommonPropertiesLogic
    ///<summary>
    ///Gets a value indicating whether there is still data to read.
    ///</summary>
    protected override bool IsStillReading()
    {
      return !m_loader.IsAfterLast;
    }

    ///<summary>
    ///Gets the number of rows changed, inserted, or deleted by a statement.
    ///</summary>
    ///<value>The number of rows changed, inserted, or deleted. 0 if no rows were affected or the statement failed. -1 for SELECT statements.</value>
    public override int RecordsAffected
    {
      get
      {
        return m_recordsAffected;
      }
    }

    ///<summary>
    ///Gets a value that indicates whether this <see cref='System.Data.IDataRecord' /> contains one or more rows.
    ///</summary>
    ///<value><b>true</b> if <see cref='System.Data.IDataRecord' /> contains one or more rows; otherwise, <b>false</b>.</value>
    public override bool HasRows
    {
      get
      {
        return !m_loader.IsAfterLast;
      }
    }

    ///<summary>
    ///Gets a value indicating whether the data reader is closed or has no more rows.
    ///</summary>
    public override bool IsExhausted()
    {
      // A reader counts as exhausted when it is closed, its chunk is empty, or it has no current
      // row.
      return IsClosed || (m_loader.GetDtSize() == 0) || m_rowsAffected;
    }

    ///<summary>
    ///Gets the number of columns in the current row.
    ///</summary>
    public override int FieldCount
    {
      get
      {
        AssertReaderIsOpen("FieldCount");
        return m_loader.FieldCount;
      }
    }

    ///<summary>
    ///Returns whether column contains <see cref='DBNull.Value'/>.
    ///</summary>
    /// <param name="ordinal">Column index.</param>
    /// <returns><b>true</b> if column is null; otherwise <b>false</b>.</returns>
    public override bool IsDBNull(int ordinal)
    {
      // In sequential mode this moves the stream to the column, so earlier columns can no longer
      // be read. The column itself stays readable, because only its length has been read.
      if (SequentialAccess())
      {
        AssertReaderIsOpen("IsDBNull");
        NotifyOnAccess();

        SeqAdvanceTo(ordinal);
        return seqLength == -1;
      }
      else
      {
        return base.IsDBNull(ordinal);
      }
    }
    #endregion

    /// <summary>
    /// Splits the command text into one statement per result set. It collects text from a token of
    /// one code until a token of another code ends the statement. m_stmt_arr is left unchanged when
    /// nothing is collected.
    /// </summary>
    internal void ParseQueries()
    {
      ConnectionStringInfo stmt_executor = new ConnectionStringInfo(m_query, PgSqlLexerData.Keywords, PgSqlLexerData.Symbols,
        LexerOptions.ManySelects | LexerOptions.PaddedSubstitutes);
      String decl = string.Empty;
      ArrayList set_list = new ArrayList();
      bool select_set = false;
      LexerToken qpt;
      do
      {
        qpt = stmt_executor.NextToken();
        if (qpt.Code == 1010)
        {
          select_set = false;
          if (decl != string.Empty)
          {
            set_list.Add(decl);
            decl = string.Empty;
          }
        }
        if (qpt.Code == 2028)
        {
          select_set = true;
          decl = decl + qpt.Text;
        }
        else if (select_set)
        {
          decl = decl + qpt.Text;
        }
      } while (qpt.Kind != TokenKind.EndOfInput);
      bool last_parset_match = decl != string.Empty;
      if (set_list.Count >= 1 | last_parset_match)
      {
        if (decl != string.Empty)
        {
          set_list.Add(decl);
          decl = string.Empty;
        }
        m_stmt_arr = new String[set_list.Count];
        set_list.CopyTo(m_stmt_arr, 0);
      }
    }

    #region ISequentialAccessReader members

    /// <summary>
    /// Marks a column length that has not been read from the stream yet. It is distinct from -1,
    /// which means NULL.
    /// </summary>
    private const int SEQUENTIAL_UNKNOWN_LENGTH = -2;

    /// <summary>
    /// Bytes still unread in the current column. It is -1 until the length has been read.
    /// </summary>
    private long seqPosition = -1;
    private int seqLength = SEQUENTIAL_UNKNOWN_LENGTH;
    private int seqColumnNumber;
    /// <summary>
    /// Offset within the current column already delivered to the caller. Later reads may only move
    /// forward from here.
    /// </summary>
    private long m_seqSerialDataPos;

    /// <summary>
    /// Streams part of a bytea column. Like the non-sequential path, a null destination returns the
    /// bytes left. Offsets must not go backwards, and an offset past the end returns 0.
    /// </summary>
    private long SequentialGetBytes(int column, long destinationPos, byte[] destination, int shortByteOffset, int length)
    {
      if (length < 0)
      {
        throw new IndexOutOfRangeException(ErrorMessages.GetString("InvalidDataLength", length));
      }
      if (destination != null && destination.Length == 0)
      {
        return 0;
      }

      if (shortByteOffset < 0 || (destination != null && shortByteOffset >= destination.Length))
      {
        throw new ArgumentOutOfRangeException(ErrorMessages.GetString("InvalidDestinationBufferIndex", destination.Length, shortByteOffset), "bufferOffset");
      }
      if (destination != null && length + shortByteOffset > destination.Length)
      {
        throw new IndexOutOfRangeException(ErrorMessages.GetString("InvalidBufferSizeOrIndex", length, shortByteOffset));
      }

      if (seqColumnNumber > column)
      {
        // It is illegal to ask for data which was already read
        throw new InvalidOperationException(ErrorMessages.GetString("NonSequentialColumnAccess", column, seqColumnNumber));
      }

      // Jumping ahead skips the columns in between and starts the new column with no length known.
      if (seqColumnNumber < column)
      {
        int residue = column - seqColumnNumber;
        m_loader.SkipColumns(residue);
        seqColumnNumber += residue;
        ResetSeqPosition();
      }

      // The length is read once per column. A NULL value is treated as zero bytes left.
      if (seqPosition == -1)
      {
        if (seqLength == SEQUENTIAL_UNKNOWN_LENGTH)
        {
          seqPosition = GetResultSet().GetColumnLength();
          seqLength = (int)seqPosition;
        }
        seqPosition = seqLength;
        if (seqPosition == -1)
        {
          seqPosition = 0;
        }
      }

      if (seqPosition == 0)
      {
        return 0;
      }

      if (destination == null)
        return seqPosition;

      if (destinationPos < m_seqSerialDataPos)
      {
        throw new InvalidOperationException(ErrorMessages.GetString("NonSeqByteAccess", destinationPos, m_seqSerialDataPos, "GetBytes"));
      }
      long residueLength = destinationPos - m_seqSerialDataPos;
      if (residueLength > seqPosition && seqPosition > -1)
      {
        return 0;
      }

      if (residueLength > 0)
      {
        // move to the requested byte
        int skippedLength;
        // Skips forward to the requested offset. Both the position and the remaining count move by
        // what was really skipped.
        residueLength = m_loader.SetColumnBytes((int)residueLength, out skippedLength);

        m_seqSerialDataPos += residueLength;
        seqPosition -= skippedLength;
      }

      // Never asks for more than is left. For example, with 5 bytes left and a length of 8, 5
      // bytes are read and seqPosition drops to 0.
      residueLength = seqPosition < length ? seqPosition : length;
      residueLength = m_loader.GetColumnBytes(destination, shortByteOffset, (int)residueLength);

      m_seqSerialDataPos += residueLength;
      seqPosition -= residueLength;

      return residueLength;
    }
    /// <summary>
    /// Character version of SequentialGetBytes. Offsets count characters, while the remaining count
    /// is kept in bytes, because UTF-8 characters may span several bytes.
    /// </summary>
    private long SequentialGetChars(int column, long destinationPos, char[] destination, int shortCharOffset, int length)
    {
      if (length < 0)
      {
        throw new IndexOutOfRangeException(ErrorMessages.GetString("InvalidDataLength", length));
      }

      if (destination != null && destination.Length == 0)
      {
        return 0;
      }

      if (shortCharOffset < 0 || (destination != null && shortCharOffset >= destination.Length))
      {
        throw new ArgumentOutOfRangeException(ErrorMessages.GetString("InvalidDestinationBufferIndex", destination.Length, shortCharOffset), "bufferOffset");
      }
      if (destination != null && length + shortCharOffset > destination.Length)
      {
        throw new IndexOutOfRangeException(ErrorMessages.GetString("InvalidBufferSizeOrIndex", length, shortCharOffset));
      }

      if (seqColumnNumber > column)
      {
        // It is illegal to ask for data which was already read
        throw new InvalidOperationException(ErrorMessages.GetString("NonSequentialColumnAccess", column, seqColumnNumber));
      }

      if (seqColumnNumber < column)
      {
        int residue = column - seqColumnNumber;
        m_loader.SkipColumns(residue);
        seqColumnNumber += residue;
        ResetSeqPosition();
      }

      if (seqPosition == -1)
      {
        if (seqLength == SEQUENTIAL_UNKNOWN_LENGTH)
        {
          seqPosition = GetResultSet().GetColumnLength();
          seqLength = (int)seqPosition;
        }
        else
        {
          seqPosition = seqLength;
        }
        if (seqPosition == -1)
        {
          seqPosition = 0;
        }
      }

      if (seqPosition == 0)
      {
        return 0;
      }

      if (destination == null)
        return seqPosition;

      if (destinationPos < m_seqSerialDataPos)
      {
        throw new InvalidOperationException(ErrorMessages.GetString("NonSeqByteAccess", destinationPos, m_seqSerialDataPos, "GetChars"));
      }
      long residueLength = destinationPos - m_seqSerialDataPos;
      if (residueLength > seqPosition && seqPosition > -1)
      {
        return 0;
      }

      if (residueLength > 0)
      {
        residueLength = m_loader.SetUtf8CharsPosition((int)residueLength);
        m_seqSerialDataPos += residueLength;
      }

      int bytesSkipped;
      residueLength = m_loader.GetColumnChars(destination, shortCharOffset, length, out bytesSkipped);

      m_seqSerialDataPos += residueLength;
      // When no characters and no bytes came back, the column is treated as fully read.
      if (residueLength == 0 && bytesSkipped == 0)
      {
        seqPosition = 0;
      }
      else
      {
        seqPosition -= bytesSkipped;
      }

      return residueLength;
    }

    /// <summary>
    /// Called when a new column or row starts, so the next read fetches its length again.
    /// </summary>
    private void ResetSeqPosition()
    {
      m_seqSerialDataPos = 0;
      seqPosition = -1;
      seqLength = SEQUENTIAL_UNKNOWN_LENGTH;
    }

    #endregion
  }
}
