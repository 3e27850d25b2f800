namespace Devart.Data.SQLite
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.Common;
  using System.Globalization;
  using Devart.Data;
  using Devart.Common;
  using Devart.Common.Devart.Data.SQLite1141465;

  /// <summary>
  /// Represents a forward-only DataReader.
  /// </summary>
  internal class SQLiteDataReader : CommonDataReaderBase, IDataReader
  {
    /// <summary>
    /// Owning connection when built from a command; null for readers built on a bare native
    /// connection, which changes what Close and GetConnection do.
    /// </summary>
    private SQLiteConnection connection;
    /// <summary>
    /// Native connection used for tracing and error signalling in Read, the library version check
    /// in BuildSchemaTable, the Guid detection setting, and CloseTable on Close.
    /// </summary>
    private InternalConnection sqlite;
    /// <summary>
    /// Script whose CurrentStatement supplies every column value and whose MoveNext drives
    /// NextResult.
    /// </summary>
    private ScriptExecutor queryResult;
    private ArrayList recordsAffectedCollection;
    private string commandText;
    private CommandType commandType;
    /// <summary>
    /// Held weakly, so the reader does not keep its command from being garbage-collected.
    /// </summary>
    private WeakReference reference;
    private int recordsAffected;
    /// <summary>
    /// Per-column cache for the current result: First is the refined SQLiteType and Second the
    /// boxed DbType, or null when not resolved; cleared on InitializeReader and NextResult.
    /// </summary>
    private ValuePair<SQLiteType, object>[] sqliteTypes;
    /// <summary>
    /// 1 - no more rows,
    /// 0 - Read called,
    /// -1 - not called
    /// </summary>
    private int rows = -1;

    /// <summary>
    /// Takes text, type and active connection from the command; the reader cannot be read until
    /// InitializeReader has run.
    /// </summary>
    internal SQLiteDataReader(SQLiteCommand command, ScriptExecutor queryResult, CommandBehavior commandBehavior)
      : base(commandBehavior)
    {
      this.commandText = command.CommandText;
      this.commandType = command.CommandType;
      this.connection = command.GetActiveConnection();
      // The native connection is taken from the active connection, so both paths of Close have a
      // target.
      this.sqlite = this.connection.GetNativeConnection();
      this.queryResult = queryResult;
      this.recordsAffectedCollection = new ArrayList();
      // Only a weak reference to the command is kept.
      this.reference = new WeakReference(command);
      this.rows = -1;
    }

    /// <summary>
    /// Builds a reader with no SQLiteConnection, so GetConnection returns null and Close ends by
    /// calling CloseTable on the native connection.
    /// </summary>
    internal SQLiteDataReader(InternalConnection sqlite, ScriptExecutor queryResult)
      : base(CommandBehavior.Default)
    {
      this.queryResult = queryResult;
      this.connection = null;
      this.sqlite = sqlite;
      this.recordsAffectedCollection = new ArrayList();
      this.rows = -1;
    }

    /// <summary>
    /// Must run after construction: it executes or prepares the script, captures RecordsAffected
    /// and opens the reader by clearing Closed.
    /// </summary>
    internal void InitializeReader()
    {
      rows = -1;
      this.sqliteTypes = null;
      if (queryResult != null)
      {
        // Outside autocommit the whole script is executed; in autocommit a script without
        // parameters is prepared through PrepareBytes and one with parameters through Prepare.
        if (!queryResult.AutoCommit)
          queryResult.Execute();
        else if ((queryResult.Parameters == null) || (queryResult.Parameters.Count == 0))
          queryResult.PrepareBytes();
        else
          queryResult.Prepare();
        // RecordsAffected is read only here; NextResult does not update it.
        this.recordsAffected = queryResult.RowsAffected;
        // With no data on the first statement, a statement that has columns is simply empty (rows
        // becomes 1); one with no columns is skipped once via NextResult, which decides rows from
        // the next statement, and rows becomes 1 when there is no next statement.
        if (!queryResult.CurrentStatement.HasData())
          if ((queryResult.CurrentStatement.FieldCount() != 0) || (!this.NextResult()))
            rows = 1;
      }
      this.Closed = false;
    }
    /// <summary>
    /// Closes the <see cref="SQLiteDataReader"/> object.
    /// </summary>
    ~SQLiteDataReader()
    {
      // Finalizer path passes false, so managed cleanup is left to the base Dispose logic.
      Dispose(false);
    }

    void IDisposable.Dispose()
    {
      // Explicit IDisposable implementation; Dispose(true) marks a deliberate disposal rather than
      // finalization.
      Dispose(true);
    }

    internal SQLiteConnection GetConnection()
    {
      return this.connection;
    }

    internal ScriptExecutor GetStatement()
    {
      return this.queryResult;
    }

    /// <summary>
    /// Closes the <see cref="SQLiteDataReader"/> object.
    /// </summary>
    public override void Close()
    {
      // Reset even when already closed; HasRows still reports false afterwards because IsClosed is
      // true.
      rows = -1;
      // Only the first Close does any work, so repeated calls are harmless.
      if (!Closed)
      {
        this.Closed = true;
        if (queryResult != null)
        {
          queryResult.Dispose();
        }
        if (connection != null)
        {
          // Unregisters this reader before an optional close, so the connection no longer counts
          // it as open.
          connection.RemoveDataReader(this);
          // With CommandBehavior.CloseConnection, closing the reader also closes its connection.
          if (IsBehavior(CommandBehavior.CloseConnection))
            connection.Close();
        }
        else if (sqlite != null)
        {
          // Used only by readers built on a bare native connection.
          sqlite.CloseTable();
        }
      }
    }

    /// <summary>
    /// Moves the <see cref="SQLiteDataReader"/> to the next record.
    /// </summary>
    public override bool Read()
    {
      bool result = false;
      try
      {
        base.Read();
        // The first row is the one the statement already holds after InitializeReader or
        // NextResult found HasData, so the first Read moves to row state 0 without fetching.
        if (rows == -1)
        {
          rows = 0;
          return true;
        }
        if (rows == 0)
        {
          // Later calls fetch the next row; when FetchRow returns false, rows becomes 1 and every
          // further Read returns false without touching the statement.
          if (queryResult.CurrentStatement.FetchRow())
            return true;
          rows = 1;
        }
      }
      catch (Exception ex)
      {
        // Any failure is traced and signalled on the native connection before being rethrown
        // unchanged.
        InternalConnection internalConnection = this.sqlite;
        SQLiteMonitor.TraceException(ex, internalConnection);
        ColumnDefinition innerException = ex as ColumnDefinition;

        internalConnection.SignalExceptionOccurred(ex);
        // A ColumnDefinition exception is also passed to the owning connection's RaiseError, but
        // only when the reader has a connection.
        if ((innerException != null) && (this.connection != null))
          this.connection.RaiseError(this, innerException);
        throw;
      }
      // Reached only when there is no row, so result is always false here.
      return result;
    }

    /// <summary>
    /// Advances the data reader to the next result, when reading the results of batch SQL statements.
    /// </summary>
    public override bool NextResult()
    {
      base.NextResult();
      // On a further statement the row state and type cache start over; a statement with no data
      // is marked exhausted at once, yet NextResult still returns true for it.
      if (queryResult.MoveNext())
      {
        rows = -1;
        this.sqliteTypes = null;
        if (!queryResult.CurrentStatement.HasData())
          rows = 1;
        return true;
      }
      return false;
    }
    /// <summary>
    /// Returns a DataTable that describes the column metadata of the <see cref="SQLiteDataReader"/>.
    /// </summary>
    public override DataTable GetSchemaTable()
    {
      // Public form always validates default values against the column type (checkSchema true).
      return BuildSchemaTable(true);
    }

    /// <summary>
    /// Builds one schema row per field of the current result; checkSchema decides whether string
    /// defaults from TABLE_INFO must parse as the column's SQLiteType before being reported.
    /// </summary>
    internal DataTable BuildSchemaTable(bool checkSchema)
    {
      CheckDisposed("GetSchemaTable");

      DataTable tbl = new DataTable("SchemaTable");
      tbl.Locale = CultureInfo.InvariantCulture;
      tbl.Columns.Add(ColumnNames.ColumnName, typeof(string));
      tbl.Columns.Add(ColumnNames.ColumnOrdinal, typeof(int));
      tbl.Columns.Add(ColumnNames.ColumnSize, typeof(int));
      tbl.Columns.Add(ColumnNames.NumericPrecision, typeof(short));
      tbl.Columns.Add(ColumnNames.NumericScale, typeof(short));
      tbl.Columns.Add(ColumnNames.IsUnique, typeof(bool));
      tbl.Columns.Add(ColumnNames.IsKey, typeof(bool));
      tbl.Columns.Add(ExtraColumnNames.BaseServerName, typeof(string));
      tbl.Columns.Add(ExtraColumnNames.BaseCatalogName, typeof(string));
      tbl.Columns.Add(ColumnNames.BaseColumnName, typeof(string));
      tbl.Columns.Add(ColumnNames.BaseSchemaName, typeof(string));
      tbl.Columns.Add(ColumnNames.BaseTableName, typeof(string));
      tbl.Columns.Add(ColumnNames.DataType, typeof(Type));
      tbl.Columns.Add(ColumnNames.AllowDBNull, typeof(bool));
      tbl.Columns.Add(ColumnNames.ProviderType, typeof(int));
      tbl.Columns.Add(ColumnNames.IsAliased, typeof(bool));
      tbl.Columns.Add(ColumnNames.IsExpression, typeof(bool));
      tbl.Columns.Add(ExtraColumnNames.IsAutoIncrement, typeof(bool));
      tbl.Columns.Add(ExtraColumnNames.IsRowVersion, typeof(bool));
      tbl.Columns.Add(ExtraColumnNames.IsHidden, typeof(bool));
      tbl.Columns.Add(ColumnNames.IsLong, typeof(bool));
      tbl.Columns.Add(ExtraColumnNames.IsReadOnly, typeof(bool));
      tbl.Columns.Add(ExtraColumnNames.ProviderSpecificDataType, typeof(Type));
      tbl.Columns.Add(ExtraColumnNames.DefaultValue, typeof(object));
      tbl.Columns.Add("DataTypeName", typeof(string));
      tbl.Columns.Add("IsIdentity", typeof(bool));

      // Per-call caches keyed by "schema - table" and "schema - table - key", so unique-key and
      // index-column queries run once per table and key rather than once per column.
      Dictionary<string, DataTable> uniqueKeysData = new Dictionary<string, DataTable>();
      Dictionary<string, DataTable> indexColumnsData = new Dictionary<string, DataTable>();

      tbl.BeginLoadData();
      for (int i = 0; i < FieldCount; i++)
      {
        DataRow r = tbl.NewRow();
        SQLiteType sqliteType = GetSqliteType(i);
        DbType typed = GetDbType(i);

        // Columns whose declared type maps to Time or Double report that SQLiteType as
        // ProviderType, whatever storage class the current row holds.
        switch (typed)
        {
          case DbType.Time:
            sqliteType = SQLiteType.Time;
            break;
          case DbType.Double:
            sqliteType = SQLiteType.Double;
            break;
          default:
            break;
        }

        string fieldName = this.GetName(i);
        r[ColumnNames.ColumnName] = fieldName;
        r[ColumnNames.ColumnOrdinal] = i;
        r[ColumnNames.ColumnSize] = SQLiteTypeConverter.GetSize(typed);
        r[ColumnNames.NumericPrecision] = SQLiteTypeConverter.GetProviderType(typed);
        r[ColumnNames.NumericScale] = SQLiteTypeConverter.GetNativeType(typed);
        r[ColumnNames.ProviderType] = sqliteType;
        // A column is reported as long only when its type is Blob.
        r[ColumnNames.IsLong] = sqliteType == SQLiteType.Blob;     //it is not certain
        r[ColumnNames.AllowDBNull] = true;       // it is not certain
        r[ExtraColumnNames.IsReadOnly] = false;
        r[ExtraColumnNames.IsRowVersion] = false;
        r[ColumnNames.IsUnique] = false;       // it is not certain
        r[ColumnNames.IsKey] = false;
        r[ExtraColumnNames.IsAutoIncrement] = false;
        r[ExtraColumnNames.IsReadOnly] = false;
        r[ColumnNames.DataType] = this.GetFieldType(i);
        r[ExtraColumnNames.IsHidden] = false;
        r[ExtraColumnNames.ProviderSpecificDataType] = this.GetProviderSpecificFieldType(i);
        string schemaName = null;
        string tableName = null;
        string matchedColumnName = null;
        // Library versions comparing at or above "03.06" read origin schema, table and column
        // names; older ones use the declared-values path.
        if (string.Compare(this.sqlite.LibraryVersion(), "03.06") >= 0)
          queryResult.CurrentStatement.GetOriginValues(i, out schemaName, out tableName, out matchedColumnName);
        else
          queryResult.CurrentStatement.GetDeclValues(i, out schemaName, out tableName, out matchedColumnName);
        // An unknown schema is reported as "main", so BaseCatalogName and BaseSchemaName are never
        // empty.
        if (SQLiteUtils.StringIsNullOrEmpty(schemaName))
          schemaName = "main";

        if (!SQLiteUtils.StringIsNullOrEmpty(matchedColumnName))
          r[ColumnNames.BaseColumnName] = matchedColumnName;
        // A column with no origin column is treated as an expression and gets no BaseColumnName.
        r[ColumnNames.IsExpression] = SQLiteUtils.StringIsNullOrEmpty(matchedColumnName);
        // Compared case-insensitively; an expression column has a null origin name and so is
        // reported as aliased. Example: "SELECT Name AS n" gives n versus Name, aliased; "SELECT
        // name" over column Name is not.
        r[ColumnNames.IsAliased] = String.Compare(this.GetName(i), matchedColumnName, true,
          CultureInfo.InvariantCulture) != 0;

        if (!SQLiteUtils.StringIsNullOrEmpty(tableName))
          r[ColumnNames.BaseTableName] = tableName;

        if (!SQLiteUtils.StringIsNullOrEmpty(schemaName))
          r[ExtraColumnNames.BaseCatalogName] = schemaName;

        string strType = null;
        // Table metadata is looked up only for columns that map to a real table column; expression
        // columns keep the defaults set above.
        if ((!SQLiteUtils.StringIsNullOrEmpty(matchedColumnName)) && (!SQLiteUtils.StringIsNullOrEmpty(tableName)))
        {
          bool notNull = false;
          bool primaryKey = false;
          bool isNumber = false;

          string[] strNums = new string[0];

          using (SQLiteCommand ti = new SQLiteCommand(
            string.Format(CultureInfo.InvariantCulture, "PRAGMA {0}.TABLE_INFO({1})",
            SQLiteUtils.QuoteName((string)r[ExtraColumnNames.BaseCatalogName]),
            SQLiteUtils.QuoteName((string)r[ColumnNames.BaseTableName])), this.connection))
          {
            using (SQLiteDataReader reader = ti.ExecuteSQLiteReader())
            {
              while (reader.Read())
              {
                // Matches the origin column by name case-insensitively; the loop stops at the
                // first match.
                if (String.Compare((string)r[ColumnNames.BaseColumnName],
                  reader.GetString(1),
                  true, CultureInfo.InvariantCulture) == 0)
                {
                  // isNumber only records that the column was found in TABLE_INFO.
                  isNumber = true;
                  if (!reader.IsDBNull(2))
                    strType = reader.GetString(2);

                  if (!reader.IsDBNull(3))
                    notNull = reader.GetBoolean(3);

                  if (!reader.IsDBNull(5))
                    primaryKey = reader.GetBoolean(5);
                  if (!reader.IsDBNull(4))
                  {
                    object defVal = reader[4];
                    // A default given as the text NULL in any letter case is treated as no
                    // default.
                    if ((defVal != null) &&
                      (defVal != DBNull.Value) &&
                      !((defVal is string) && String.Equals((string)defVal, "NULL", StringComparison.InvariantCultureIgnoreCase)))
                    {
                      // Under checkSchema a string default is kept only if IsCorrectDefaultValue
                      // accepts it for this column's type; otherwise the value is copied as is.
                      if (checkSchema && defVal is string)
                      {
                        if (IsCorrectDefaultValue((string)defVal, sqliteType))
                          r[ExtraColumnNames.DefaultValue] = defVal;
                      }
                      else
                      {
                        r[ExtraColumnNames.DefaultValue] = defVal;
                      }
                    }
                  }
                  break;
                }
              }
            }
          }
          // A column absent from TABLE_INFO but named exactly "rowid" (case-sensitive) is taken as
          // the primary key.
          if (!isNumber)
          {
            // try to get autoincrement on the special indexing column
            if (fieldName == "rowid")
              primaryKey = true;
          }

          // Key or NOT NULL columns disallow nulls; all others allow them.
          r[ColumnNames.AllowDBNull] = !(primaryKey || notNull);
          // Identity means a nullable primary key declared "integer" in any case. Example: "id
          // INTEGER PRIMARY KEY" gives pk 1, notnull 0, so IsIdentity is true.
          r["IsIdentity"] = (primaryKey && (!notNull) &&
            (string.Compare(strType, "integer", true) == 0));

          r[ColumnNames.IsKey] = primaryKey;
          // IsUnique is set true here only for keys; otherwise it stays false unless the KeyInfo
          // pass changes it.
          if (primaryKey)
            r[ColumnNames.IsUnique] = primaryKey;

          // Splits a sized declaration. Example: "VARCHAR(50)" gives strType "VARCHAR" and, for a
          // String or Binary column, ColumnSize 50; "DECIMAL(10,2)" on a numeric column gives
          // precision 10 and scale 2, and a dot works as a separator like the comma.
          // Convert.ToInt32 throws on a part that is not a number.
          if (!string.IsNullOrEmpty(strType))
          {
            strNums = strType.Split('(');
            if (strNums.Length > 1)
            {
              strType = strNums[0].Trim();
              strNums = strNums[1].Split(')');
              if (strNums.Length > 1)
              {
                strNums = strNums[0].Split(',', '.');
                if (this.GetDbType(i) == DbType.String || this.GetDbType(i) == DbType.Binary)
                {
                  r[ColumnNames.ColumnSize] = Convert.ToInt32(strNums[0], CultureInfo.InvariantCulture);
                }
                else
                {
                  r[ColumnNames.NumericPrecision] = Convert.ToInt32(strNums[0], CultureInfo.InvariantCulture);
                  if (strNums.Length > 1)
                    r[ColumnNames.NumericScale] = Convert.ToInt32(strNums[1], CultureInfo.InvariantCulture);
                }
              }
            }
          }

          // Only under CommandBehavior.KeyInfo are unique keys checked through the connection's
          // UniqueKeys and IndexColumns schema collections.
          if (base.IsBehavior(CommandBehavior.KeyInfo))
          {
            if (!(SQLiteUtils.StringIsNullOrEmpty((string)r[ExtraColumnNames.BaseCatalogName]) &&
              (SQLiteUtils.StringIsNullOrEmpty((string)r[ExtraColumnNames.BaseCatalogName]))))
            {
              string schema = (string)r[ExtraColumnNames.BaseCatalogName];
              string table = (string)r[ColumnNames.BaseTableName];

              DataTable dtUniqueKeys;
              if (!uniqueKeysData.TryGetValue(schema + " - " + table, out dtUniqueKeys))
              {
                dtUniqueKeys = this.GetConnection().GetSchema("UniqueKeys", new string[] { schema, table });
                uniqueKeysData.Add(schema + " - " + table, dtUniqueKeys);
              }

              foreach (DataRow uniqueKey in dtUniqueKeys.Rows)
              {
                string keyName = (string)uniqueKey["Name"];

                DataTable dtIndexColumns;
                if (!indexColumnsData.TryGetValue(schema + " - " + table + " - " + keyName, out dtIndexColumns))
                {
                  dtIndexColumns = this.GetConnection().GetSchema("IndexColumns", new string[] { schema, table, keyName });
                  indexColumnsData.Add(schema + " - " + table + " - " + keyName, dtIndexColumns);
                }

                foreach (DataRow indexColumn in dtIndexColumns.Rows)
                {
                  if (String.Compare((string)indexColumn["Name"], matchedColumnName, true, CultureInfo.InvariantCulture) == 0)
                  {
                    // IsUnique takes the key's Unique value only when the index holds this single
                    // column; a column inside a multi-column key keeps its earlier value.
                    if (dtIndexColumns.Rows.Count == 1)
                      r[ColumnNames.IsUnique] = uniqueKey["Unique"];
                    break;
                  }
                }
              }
            }
          }
        }
        // When TABLE_INFO gave no type, or the column is an expression, the statement's declared
        // type is used for DataTypeName.
        if (SQLiteUtils.StringIsNullOrEmpty(strType))
        {
          SQLiteType dtp;
          strType = this.queryResult.CurrentStatement.GetDeclType(i, out dtp);
        }
        if (!SQLiteUtils.StringIsNullOrEmpty(strType))
          r["DataTypeName"] = strType;
        // BaseSchemaName always mirrors the catalog name, "main" by default.
        r[ColumnNames.BaseSchemaName] = r[ExtraColumnNames.BaseCatalogName];
        tbl.Rows.Add(r);
      }
      // Rows are accepted so the returned table holds no pending changes.
      tbl.AcceptChanges();
      tbl.EndLoadData();
      return tbl;
    }

    /// <summary>
    /// Tells whether a TABLE_INFO default string fits the column type: integer types use TryParse,
    /// Double and DateTime/Time parsers signal failure by throwing, which the catch turns into
    /// false, Text and Guid accept anything, and Blob, Null and any other type give false. Example:
    /// "abc" for Int32 is rejected, so no DefaultValue is set.
    /// </summary>
    private bool IsCorrectDefaultValue(string value, SQLiteType type)
    {
      try
      {
        switch (type)
        {
          case SQLiteType.Blob:
            break;
          case SQLiteType.Double:
            Convert.ToDouble(value);
            return true;
          case SQLiteType.Int16:
            Int16 sint;
            return Int16.TryParse(value, out sint);
          case SQLiteType.Int32:
            Int32 iint;
            return Int32.TryParse(value, out iint);
          case SQLiteType.Int64:
            Int64 lint;
            return Int64.TryParse(value, out lint);
          case SQLiteType.Null:
            break;
          case SQLiteType.DateTime:
          case SQLiteType.Time:
            SQLiteDateTime.Parse(value);
            return true;

          case SQLiteType.Text:
          case SQLiteType.Guid:
            return true;

        }
      }
      catch
      {
        return false;
      }
      return false;
    }

    /// <summary>
    /// Gets the name of the specified column.
    /// </summary>
    public override string GetName(int i)
    {
      CheckFieldIndex(i);
      // The column name comes from the current statement, so it changes after NextResult.
      return queryResult.CurrentStatement.GetName(i);
    }

    /// <summary>
    /// Return the index of the named field. 
    /// </summary>
    /// <param name="name">Name of the field to find</param>
    /// <returns>The index of the named field</returns>
    public override int GetOrdinal(string name)
    {
      CheckDisposed("GetValues");
      // The name lookup is done by the current statement; what it does for an unknown name depends
      // on GetFieldIndex.
      return queryResult.CurrentStatement.GetFieldIndex(name);
    }

    /// <summary>
    /// DbType.Object doubles as "not cached": it is returned when the cache is missing, shorter
    /// than the index, or has no DbType for the column.
    /// </summary>
    private DbType GetCachedDbType(int index)
    {
      if ((sqliteTypes != null) && (sqliteTypes.Length > index) &&
        (sqliteTypes[index].Second != null))
        return (DbType)sqliteTypes[index].Second;
      return DbType.Object;
    }

    /// <summary>
    /// Returns the cached DbType if present; otherwise maps the declared type name, or falls back
    /// to the type of the stored value when there is no declaration.
    /// </summary>
    internal DbType GetDbType(int i)
    {
      CheckFieldIndex(i);
      DbType dt = GetCachedDbType(i);
      if (dt != DbType.Object)
        return dt;
      SQLiteType type;
      string strFieldType = queryResult.CurrentStatement.GetDeclType(i, out type);
      if (!SQLiteUtils.StringIsNullOrEmpty(strFieldType))
        dt = SQLiteUtils.TypeNameToDbType(strFieldType);
      else
        dt = SQLiteTypeConverter.GetDbTypeOf(GetSqliteType(i));
      return dt;
    }

    /// <summary>
    /// Index check used by metadata members; it needs an open reader and a current statement but no
    /// current row.
    /// </summary>
    private void CheckFieldIndex(int i)
    {
      if (Closed)
        throw new InvalidOperationException(
          String.Format(ErrorMessages.GetString("DataReaderClosed"), "access column"));
      if ((queryResult == null) || (queryResult.CurrentStatement == null) ||
        (i >= queryResult.CurrentStatement.FieldCount()) || (i < 0))
        throw new IndexOutOfRangeException();
    }

    /// <summary>
    /// Check for value getters: besides the index it needs IsResultReady, so reading values before
    /// the first Read or after the last row throws "DataReaderNoData".
    /// </summary>
    private void CheckFieldIndex(int i, string strMethod)
    {
      if (Closed)
        throw new InvalidOperationException(
          String.Format(ErrorMessages.GetString("DataReaderClosed"), strMethod));
      if ((queryResult == null) || (i >= queryResult.CurrentStatement.FieldCount()) || (i < 0))
        throw new IndexOutOfRangeException();
      if ((queryResult == null) || (!IsResultReady()))
        throw new InvalidOperationException(ErrorMessages.GetString("DataReaderNoData"));
    }

    /// <summary>
    /// Gets the value of the specified column as a Boolean.
    /// </summary>
    public override bool GetBoolean(int i)
    {
      CheckFieldIndex(i, "GetBoolean");
      object val = GetValue(i);
      // A string holding an integer is converted first, so "1" reads as true and "0" as false,
      // while "true" is left to Convert.ToBoolean's own parsing.
      int result;//workaround for incorrect converting string to int
      if (val is string && int.TryParse(val as string, out result))
        val = result;
      return Convert.ToBoolean(val, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Gets all attribute fields in the collection for the current record.
    /// </summary>
    public override int GetValues(object[] values)
    {
      CheckDisposed("GetValues");
      CheckData();
      // Fills at most min(FieldCount, values.Length) entries. Example: 5 columns and an array of 3
      // fill and return 3.
      int count = FieldCount;
      if (values.Length < count)
        count = values.Length;
      for (int i = 0; i < count; i++)
        values[i] = GetValue(i);
      return count;
    }

    /// <summary>
    /// Gets an 8-bit unsigned integer that is the column value of the specified column index.
    /// </summary>
    public override byte GetByte(int i)
    {
      CheckFieldIndex(i, "GetByte");
      // Convert.ToByte throws OverflowException for values outside 0-255, for example 300.
      return Convert.ToByte(queryResult.CurrentStatement.GetInt(i));
    }

    /// <summary>
    /// Gets the number of rows changed, inserted, or deleted by execution of the SQL statement.
    /// </summary>
    public override int RecordsAffected
    {
      get
      {
        return recordsAffected;
      }
    }


    /// <summary>
    /// Returns a <see cref="System.Boolean">Boolean</see> value indicating whether the field contains non-existent or missing values.
    /// </summary>
    public override bool IsDBNull(int i)
    {
      CheckFieldIndex(i);
      return queryResult.CurrentStatement.IsNull(i);
    }

    /// <summary>
    /// Gets a value that indicates whether the <see cref="SQLiteDataReader"/> contains one or more rows.
    /// </summary>
    public override bool HasRows
    {
      get
      {
        // Before the first Read an open reader reports rows optimistically; InitializeReader and
        // NextResult have already set rows to 1 for results with no data.
        if ((rows == 0) ||
          ((rows == -1) && !IsClosed))
          return true;
        return false;
      }
    }

    protected override bool IsResultReady()
    {
      // Values can be read only while positioned on a row.
      return rows == 0;
    }

    public override bool IsExhausted()
    {
      // Exhausted once closed or after the final row or empty result.
      return this.IsClosed || (rows > 0);
    }

    /// <summary>
    /// Returns the number of columns in the current row.
    /// </summary>
    public override int FieldCount
    {
      get
      {
        CheckDisposed("FieldCount");
        // Zero when there is no current statement instead of an exception.
        if (queryResult.CurrentStatement != null)
          return queryResult.CurrentStatement.FieldCount();
        return 0;
      }
    }

    /// <summary>
    /// Gets the number of bytes returned.
    /// </summary>
    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
    {
      CheckFieldIndex(i, "GetBytes");
      // The 64-bit field offset is cast to int before reaching the statement.
      return queryResult.CurrentStatement.GetBytes(i, (int)fieldOffset, buffer, bufferOffset, length);
    }
    /// <summary>
    /// Gets a single character.
    /// </summary>
    public override char GetChar(int i)
    {
      CheckFieldIndex(i, "GetChar");
      // Reads the column with its refined SQLiteType and converts the result to a char.
      return Convert.ToChar(queryResult.CurrentStatement.GetObject(i, GetSqliteType(i)));
    }

    /// <summary>
    /// Gets the number of characters.
    /// </summary>
    public override long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length)
    {
      CheckFieldIndex(i, "GetChars");
      return queryResult.CurrentStatement.GetChars(i, (int)fieldOffset, buffer, bufferOffset, length);
    }

    /// <summary>
    /// Gets the name of the data type of the specified column.
    /// </summary>
    public override string GetDataTypeName(int i)
    {
      CheckFieldIndex(i);
      SQLiteType type = GetSqliteType(i);
      // Returns the statement's declared type name; the preceding GetSqliteType call also fills
      // the type cache for this column.
      return queryResult.CurrentStatement.GetDeclType(i, out type);
    }
    /// <summary>
    /// Gets a DateTime value.
    /// </summary>
    public override DateTime GetDateTime(int i)
    {
      CheckFieldIndex(i, "GetDateTime");
      return queryResult.CurrentStatement.GetDateTime(i);
    }
    /// <summary>
    /// Gets the value of the specified column as a Decimal.
    /// </summary>
    public override decimal GetDecimal(int i)
    {
      CheckFieldIndex(i, "GetDecimal");
      // Goes through a double, so only a double's precision survives.
      return Convert.ToDecimal(queryResult.CurrentStatement.GetDouble(i));
    }
    /// <summary>
    /// Gets the value of the specified column as a Double.
    /// </summary>
    public override double GetDouble(int i)
    {
      CheckFieldIndex(i, "GetDouble");
      return queryResult.CurrentStatement.GetDouble(i);
    }
    /// <summary>
    /// Returns an <see cref="System.Collections.IEnumerator">IEnumerator</see> that iterates through the <see cref="IDataReader"/>.
    /// </summary>
    public override IEnumerator GetEnumerator()
    {
      // DbEnumerator from System.Data.Common iterates the rows by calling Read on this reader.
      return new DbEnumerator(this);
    }

    /// <summary>
    /// Gets the Type that is the data type of the object.
    /// </summary>
    public override Type GetFieldType(int i)
    {
      CheckFieldIndex(i);
      // The CLR type follows the DbType, so it is fixed by the declaration or cache rather than by
      // each row's value.
      return SQLiteUtils.DbTypeToType(this.GetDbType(i));
    }

    /// <summary>
    /// Gets the value of the specified column as a Single.
    /// </summary>
    public override float GetFloat(int i)
    {
      CheckFieldIndex(i, "GetFloat");
      return Convert.ToSingle(queryResult.CurrentStatement.GetDouble(i));
    }

    /// <summary>
    /// Gets the value of the specified column as a Guid.
    /// </summary>
    public override Guid GetGuid(int i)
    {
      CheckFieldIndex(i, "GetGuid");
      // Null yields Guid.Empty rather than DBNull.
      if (this.queryResult.CurrentStatement.IsNull(i))
        return Guid.Empty;
      SQLiteType type = GetSqliteType(i);
      // Text or Blob storage is converted directly; a string must be a valid Guid format and a
      // byte array must hold 16 bytes.
      if ((type == SQLiteType.Blob) || (type == SQLiteType.Text))
      {
        if (type == SQLiteType.Text)
          return new Guid((string)(queryResult.CurrentStatement.GetObject(i, type)));
        return new Guid((byte[])(queryResult.CurrentStatement.GetObject(i, type)));
      }
      // For other storage classes the AutoDetectGuid setting chooses the order: when off, text is
      // tried before blob; when on, blob before text. Each failure is swallowed so the other form
      // is tried.
      if ((sqlite != null) && (!sqlite.AutoDetectGuid()))
      {
        try
        {
          return new Guid((string)(queryResult.CurrentStatement.GetObject(i, SQLiteType.Text)));
        }
        catch
        {
          try
          {
            return new Guid((byte[])(queryResult.CurrentStatement.GetObject(i, SQLiteType.Blob)));
          }
          catch
          {
          }
        }
      }
      else
      {
        try
        {
          return new Guid((byte[])(queryResult.CurrentStatement.GetObject(i, SQLiteType.Blob)));
        }
        catch
        {
          try
          {
            return new Guid((string)(queryResult.CurrentStatement.GetObject(i, SQLiteType.Text)));
          }
          catch
          {
          }
        }
      }
      // Reached only when both conversions failed; the unboxing cast then throws unless the stored
      // object is already a Guid.
      return (Guid)(queryResult.CurrentStatement.GetObject(i, type));
    }

    /// <summary>
    /// Gets the value of the specified column as a 16-bit signed integer.
    /// </summary>
    public override Int16 GetInt16(int i)
    {
      CheckFieldIndex(i, "GetInt16");
      // Convert.ToInt16 throws OverflowException outside the Int16 range.
      return Convert.ToInt16(queryResult.CurrentStatement.GetInt(i));
    }

    /// <summary>
    /// Gets the value of the specified column as a 32-bit signed integer.
    /// </summary>
    public override Int32 GetInt32(int i)
    {
      CheckFieldIndex(i, "GetInt32");
      return queryResult.CurrentStatement.GetInt(i);
    }

    /// <summary>
    /// Gets the value of the specified column as a 64-bit signed integer.
    /// </summary>
    public override Int64 GetInt64(int i)
    {
      CheckFieldIndex(i, "GetInt64");
      return queryResult.CurrentStatement.GetInt64(i);
    }

    /// <summary>
    /// Gets the value of the specified column as a String.
    /// </summary>
    public override string GetString(int i)
    {
      CheckFieldIndex(i, "GetString");
      return queryResult.CurrentStatement.GetString(i);
    }

    /// <summary>
    /// Gets the value of the specified column as a TimeSpan.
    /// </summary>
    public TimeSpan GetTimeSpan(int i)
    {
      CheckFieldIndex(i, "GetTimeSpan");
      return queryResult.CurrentStatement.GetTimeSpan(i);
    }

    /// <summary>
    /// Gets the value of the named column as a TimeSpan.
    /// </summary>
    public TimeSpan GetTimeSpan(string name)
    {
      // The name is resolved first through GetOrdinal, then read by index.
      return GetTimeSpan(GetOrdinal(name));
    }

    /// <summary>
    /// Gets the provider-specific type of the specified column.
    /// </summary>
    public override Type GetProviderSpecificFieldType(int i)
    {
      CheckFieldIndex(i);
      // DateTime, string and byte[] columns map to the provider's SQLiteDateTime, SQLiteString and
      // SQLiteBlob; any other type is returned unchanged.
      Type type = GetFieldType(i);
      if (type == typeof(DateTime))
        return typeof(SQLiteDateTime);
      else if (type == typeof(string))
        return typeof(SQLiteString);
      else if (type == typeof(byte[]))
        return typeof(SQLiteBlob);
      else
        return type;
    }

    /// <summary>
    /// Gets the value of the specified column. 
    /// </summary>
    public override object GetValue(int i)
    {
      CheckFieldIndex(i, "GetValue");
      if (queryResult.CurrentStatement.IsNull(i))
        return DBNull.Value;
      SQLiteType type = GetSqliteType(i);
      // Boolean columns convert the stored value; Double columns are read as SQLiteType.Double, so
      // a whole number stored as an integer in a REAL column comes back as a double, for example 5
      // as 5.0.
      switch (GetDbType(i))
      {
        case DbType.Boolean:
          return Convert.ToBoolean(queryResult.CurrentStatement.GetObject(i, type), CultureInfo.CurrentCulture);
        case DbType.Double:
          return Convert.ToDouble(queryResult.CurrentStatement.GetObject(i, SQLiteType.Double), CultureInfo.CurrentCulture);
      }
      return queryResult.CurrentStatement.GetObject(i, type);
    }

    /// <summary>
    /// Gets the value of the specified column in its provider-specific format.
    /// </summary>
    public override object GetProviderSpecificValue(int i)
    {
      CheckFieldIndex(i, "GetProviderSpecificValue");
      // Binary, text and date columns return provider objects; Time returns the TimeOfDay of an
      // SQLiteDateTime; every other type falls through to GetValue.
      switch (GetDbType(i))
      {
        case DbType.Binary:
          return queryResult.CurrentStatement.GetSQLiteBlob(i);
        case DbType.String: 
        case DbType.AnsiString:
        case DbType.AnsiStringFixedLength:
        case DbType.StringFixedLength:
          return queryResult.CurrentStatement.GetSQLiteText(i);
        case DbType.Date:
        case DbType.DateTime:
        case DbType.DateTime2:
        case DbType.DateTimeOffset:
          return queryResult.CurrentStatement.GetSQLiteDateTime(i);
        case DbType.Time:
          return queryResult.CurrentStatement.GetSQLiteDateTime(i).TimeOfDay;
        case DbType.Byte:
        case DbType.Boolean:
        case DbType.Currency:
        case DbType.Xml:
          break;
      }
      return GetValue(i);
    }

    /// <summary>
    /// Gets all attribute fields in the collection for the current record.
    /// </summary>
    public override int GetProviderSpecificValues(object[] values)
    {
      CheckDisposed("GetProviderSpecificValues");
      CheckData();
      int count = FieldCount;
      if (values.Length < count)
        count = values.Length;
      for (int i = 0; i < count; i++)
        values[i] = GetProviderSpecificValue(i);
      return count;
    }

    /// <summary>
    /// Returns the SQLite data type of the column.
    /// </summary>
    public SQLiteType GetSqliteType(int index)
    {
      CheckFieldIndex(index);

      // Sized by VisibleFieldCount from the base class; built lazily on the first type request for
      // a result.
      if (sqliteTypes == null)
        sqliteTypes = new ValuePair<SQLiteType, object>[VisibleFieldCount];

      // Resolved once per column per result from the storage class of the row current at that
      // moment; later rows reuse it.
      if (sqliteTypes[index].First == SQLiteType.Uninitialized)
      {
        SQLiteType rowType = queryResult.CurrentStatement.GetRowType(index);
        // Stored before any GetDbType call, which breaks the recursion GetDbType -> GetSqliteType
        // when no type is declared.
        sqliteTypes[index].First = rowType;

        DbType dbType;
        switch (rowType)
        {
          // A null value says nothing about the type, so both parts come from the declared DbType.
          case SQLiteType.Null:
            dbType = GetDbType(index);
            sqliteTypes[index].First = SQLiteUtils.DbTypeToSQLiteType(dbType);
            sqliteTypes[index].Second = dbType;
            break;
          case SQLiteType.Int64:
            dbType = GetDbType(index);
            // Integer storage is narrowed or retyped by the declaration: Int32/UInt32 give Int32;
            // Int16, UInt16 and Boolean give Int16; Binary gives Blob; Date/DateTime give
            // DateTime; Time gives Time. Double or Decimal keep Int64 storage but cache
            // DbType.Double.
            if ((dbType == DbType.Int32) || (dbType == DbType.UInt32))
              sqliteTypes[index].First = SQLiteType.Int32;
            else if ((dbType == DbType.Int16) || (dbType == DbType.UInt16) || (dbType == DbType.Boolean))
              sqliteTypes[index].First = SQLiteType.Int16;
            else if ((dbType == DbType.Double) || (dbType == DbType.Decimal))
              dbType = DbType.Double;//different libs can give different types
            else if (dbType == DbType.Binary)
              sqliteTypes[index].First = SQLiteType.Blob;
            else if ((dbType == DbType.DateTime) || (dbType == DbType.Date))
              sqliteTypes[index].First = SQLiteType.DateTime;
            else if (dbType == DbType.Time)
              sqliteTypes[index].First = SQLiteType.Time;
            sqliteTypes[index].Second = dbType;
            break;
          case SQLiteType.Text:
            dbType = GetDbType(index);
            // Text storage becomes DateTime, Time, Blob or Guid when the declaration says so;
            // Double or Decimal cache DbType.Double.
            if ((dbType == DbType.DateTime) || (dbType == DbType.Date))
              sqliteTypes[index].First = SQLiteType.DateTime;
            else if (dbType == DbType.Time)
              sqliteTypes[index].First = SQLiteType.Time;
            else if (dbType == DbType.Binary)
              sqliteTypes[index].First = SQLiteType.Blob;
            else if ((dbType == DbType.Double) || (dbType == DbType.Decimal))
              dbType = DbType.Double;//different libs can give different types
            else if (dbType == DbType.Guid)
              sqliteTypes[index].First = SQLiteType.Guid;
            sqliteTypes[index].Second = dbType;
            break;
          case SQLiteType.Blob:
            dbType = GetDbType(index);
            // A blob column declared as Guid is read as Guid.
            if (dbType == DbType.Guid)
              sqliteTypes[index].First = SQLiteType.Guid;
            sqliteTypes[index].Second = dbType;
            break;
          default:
            // Other storage classes keep their row type and cache no DbType, so GetDbType
            // recomputes it on each call.
            sqliteTypes[index].Second = (object)null;
            break;
        }
      }
      return sqliteTypes[index].First;
    }

    /// <summary>
    /// Returns the SQLite data type of the column.
    /// </summary>
    public SQLiteType GetSqliteTypeByName(string name)
    {
      return GetSqliteType(GetOrdinal(name));
    }

    /// <summary>
    /// Gets a <see cref="SQLiteBlob">SQLiteBlob</see> value.
    /// </summary>
    public SQLiteBlob GetSQLiteBlob(int i)
    {
      CheckFieldIndex(i, "GetSQLiteBlob");
      return queryResult.CurrentStatement.GetSQLiteBlob(i);
    }

    /// <summary>
    /// Gets a <see cref="SQLiteBlob">SQLiteBlob</see> value.
    /// </summary>
    public SQLiteBlob GetSQLiteBlobByName(string name)
    {
      return GetSQLiteBlob(GetOrdinal(name));
    }

    /// <summary>
    /// Gets a <see cref="SQLiteString">SQLiteString</see> value.
    /// </summary>
    public SQLiteString GetSQLiteText(int i)
    {
      CheckFieldIndex(i, "GetSQLiteText");
      return queryResult.CurrentStatement.GetSQLiteText(i);
    }

    /// <summary>
    /// Gets a <see cref="SQLiteString">SQLiteString</see> value.
    /// </summary>
    public SQLiteString GetSQLiteTextByName(string name)
    {
      return GetSQLiteText(GetOrdinal(name));
    }

    /// <summary>
    /// Gets a <see cref="SQLiteDateTime">SQLiteDateTime</see> value.
    /// </summary>
    public SQLiteDateTime GetSQLiteDateTime(int i)
    {
      CheckFieldIndex(i, "GetSQLiteDateTime");
      return queryResult.CurrentStatement.GetSQLiteDateTime(i);
    }

    /// <summary>
    /// Gets a <see cref="SQLiteDateTime">SQLiteDateTime</see> value.
    /// </summary>
    public SQLiteDateTime GetSQLiteDateTimeByName(string name)
    {
      return GetSQLiteDateTime(GetOrdinal(name));
    }

    /// <summary>
    /// Retrieves the value of the specified column as a DateTimeOffset object.
    /// </summary>
    /// <param name="i">The zero-based column ordinal.</param>
    /// <returns>The value of the specified column as a DateTimeOffset object.</returns>
    public override DateTimeOffset GetDateTimeOffset(int i) {
      CheckFieldIndex(i, "GetDateTimeOffset");
      SQLiteDateTime dt = GetSQLiteDateTime(i);
      // Built from the SQLiteDateTime's ticks and offset, so the offset stored with the value is
      // kept.
      return new DateTimeOffset(dt.GetTicks(), dt.GetTicksOffset());
    }
  }
}
