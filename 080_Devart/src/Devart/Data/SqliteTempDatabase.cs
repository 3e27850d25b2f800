/*
 * Runs generated SQL against a private SQLite database, either a uniquely named file under a given
 * directory or a named shared in-memory database. SqliteTempDatabase builds the connection string
 * and owns a per-thread connection pool. Load wraps a SQL node in a SqliteCommand, which turns the
 * node into SQLite text once and builds a fresh provider command for each call. ReadRow inserts
 * buffered parameter rows in transactional batches, while Read executes a query and hands the open
 * command and pooled connection to a reader that releases them. Dispose disposes the pool and
 * deletes the created file.
 */
using System;
using System.Data;
using System.IO;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

using Devart.Common;
using Devart.Data.Cache;
using Devart.Data.Expressions;

namespace Devart.Data {
  internal sealed class SqliteTempDatabase : IDataLoader, IDisposable {

    /// <summary>
    /// Full path of the database file. It is set only in file mode, so Dispose deletes nothing for
    /// an in-memory database.
    /// </summary>
    private string connStrGlobal;
    private SqliteTempDatabase.SqliteConnectionPool _sqliteAccessor;

    internal SqliteTempDatabase(string cacheDBPath, string casheProviderKey, string cacheKey) {
      string sqlitePath = null;
      // Example: keys "p" and "c" with directory "/tmp" give a file like /tmp/p_c_ followed by 32
      // hex digits and ".db". With no directory, "p_c" names a shared in-memory database, so
      // memory-mode instances built with the same keys use the same name.
      string dbName = casheProviderKey + "_" + cacheKey;
      bool memoryTables = string.IsNullOrEmpty(cacheDBPath);
      string connstr = "FailIfMissing=false;Binary GUID=false";

      if (!memoryTables) {
        // The Guid suffix in "N" form gives each instance its own file even when the keys repeat.
        dbName = dbName + "_" + Guid.NewGuid().ToString("N");
        // The pool receives the directory, not the file path, and creates that directory when it
        // opens its first connection.
        sqlitePath = cacheDBPath;
        cacheDBPath = Path.Combine(cacheDBPath, dbName + ".db");
        connstr += string.Format(";DataSource={0};Pooling=False;Journal Mode=WAL", cacheDBPath);
        this.connStrGlobal = cacheDBPath;
      }
      else
        connstr += string.Format(";DataSource='file:{0}?mode=memory&cache=shared';Pooling=true;Min Pool Size=1", dbName);

      _sqliteAccessor = new SqliteTempDatabase.SqliteConnectionPool(connstr, sqlitePath, casheProviderKey);
    }

    /// <summary>
    /// Each call compiles the node into a new command that shares this instance's pool. When
    /// tableInfos is given, it supplies column metadata keyed by base table name.
    /// </summary>
    public IDataReaderCore Load(Devart.Data.Expressions.SqlNode node, Dictionary<string, ISchemaProvider> tableInfos = null) {
      return new SqliteCommand(node, _sqliteAccessor, tableInfos);
    }

    public void Dispose() {
      if (_sqliteAccessor != null) {
        _sqliteAccessor.Dispose();
        _sqliteAccessor = null;
      }
      // Runs after the pool is disposed. An IOException, such as one from a file still held open,
      // is swallowed and the file is left in place.
      if (!string.IsNullOrEmpty(connStrGlobal)) {
        try {
          if (File.Exists(connStrGlobal))
            File.Delete(connStrGlobal);
        }
        catch (IOException) {
        }
      }
    }

    #region SqliteCommand
    /// <summary>
    /// Holds the SQLite text and parameter descriptors derived once from a node. Every execution
    /// builds its own provider command from them.
    /// </summary>
    sealed class SqliteCommand : DbCommandBase {
      string query;
      SqliteTempDatabase.SqliteConnectionPool _sqliteAccessor;
      IParameterCollection @params;
      Dictionary<string, ISchemaProvider> _tableInfos;

      internal SqliteCommand(Devart.Data.Expressions.SqlNode node, SqliteTempDatabase.SqliteConnectionPool sqliteAccessor, Dictionary<string, ISchemaProvider> tableInfos) {
        _tableInfos = tableInfos;
        query = Devart.Data.Expressions.SQLiteGenerator.Perform(node);
        @params = ParameterCollector.CollectParameters(node);
        _sqliteAccessor = sqliteAccessor;
      }

      #region CreateExecutor
      /// <summary>
      /// Buffers parameter rows in reusable arrays of up to 500 rows and flushes each full buffer
      /// through ExecGroupOfValues. Example: 1200 rows give batches of 500, 500 and a final 200,
      /// and the returned ReaderRow carries 1200.
      /// </summary>
      public override IDataRecordReader ReadRow(IReadOnlyParameterCollection details) {
        Devart.Data.SQLite.SQLiteConnection ecn = _sqliteAccessor.Acquire();

        try {
          int countInserted = 0;
          int fcount = details == null ? 0 : details.Count;
          int countRequests = 0;
          object[][] pooledArrays = null;

          using (Devart.Data.SQLite.SQLiteCommand cmd = createCommand()) {
            cmd.SetActiveConnection(ecn);
            while (details.IsReadOnly()) {
              if (pooledArrays == null)
                pooledArrays = new object[500][];
              object[] recordArray = pooledArrays[countInserted];
              if (recordArray == null)
                pooledArrays[countInserted] = recordArray = new object[fcount];
              for (int i = 0; i < recordArray.Length; i++)
                recordArray[i] = details[cmd.GetParameters()[i].ParameterName].Value;
              if (++countInserted == pooledArrays.Length) {
                ExecGroupOfValues(cmd, pooledArrays, countInserted);
                countInserted = 0;
              }
              countRequests++;
            }
            if (countInserted > 0)
              ExecGroupOfValues(cmd, pooledArrays, countInserted);

            return new ReaderRow(countRequests);
          }
        }
        finally {
          // Runs on success and on failure, so each Acquire in this method is matched by exactly
          // one Release.
          _sqliteAccessor.Release(ecn);
        }
      }

      /// <summary>
      /// Binds values, runs the query and describes each result column. On success the command and
      /// connection stay open and belong to the returned reader.
      /// </summary>
      public override IDataRecordReader Read(IParameterCollection details, FetchMode behavior) {
        Devart.Data.SQLite.SQLiteCommand cmd = createCommand();
        Devart.Data.SQLite.SQLiteConnection conn = _sqliteAccessor.Acquire();
        try {

          cmd.SetActiveConnection(conn);

          if (cmd.GetParameters().Count > 0) {
            for (int i = 0; i < cmd.GetParameters().Count; i++)
              if (!string.IsNullOrEmpty(cmd.GetParameters()[i].ParameterName) && cmd.GetParameters()[i].ParameterName.StartsWith("?")) {
                string parameterName = cmd.GetParameters()[i].ParameterName;
                int parameterIndex = int.Parse(parameterName.TrimStart('?')) - 1;
                cmd.GetParameters()[i].Value = details[parameterIndex].Value;
              }
              else
                cmd.GetParameters()[i].Value = details[cmd.GetParameters()[i].ParameterName].Value;
          }

          // KeyInfo is always requested, so the schema table carries the base table name, base
          // column name and key flags used below. Streaming adds SchemaOnly.
          Devart.Data.SQLite.SQLiteDataReader r = cmd.ExecuteSQLiteReader(behavior == FetchMode.Streaming ? CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo : CommandBehavior.KeyInfo);

          ColumnInfoCollection headers = new ColumnInfoCollection();
          if (r.FieldCount > 0) {
            DataTable dtSchema = r.GetSchemaTable();
            for (int i = 0; i < r.FieldCount; i++) {
              DataRow row = dtSchema.Rows[i];
              string columnName = row[SchemaTableColumn.BaseColumnName] as string;
              string tableName = row[SchemaTableColumn.BaseTableName] as string;
              // Metadata from the caller's schema provider takes precedence when both base table
              // and column are known and the provider has that column. The result keeps the
              // column's alias from the query.
              if (_tableInfos != null && !string.IsNullOrEmpty(tableName) && !string.IsNullOrEmpty(columnName)) {
                ISchemaProvider tableInfo = null;
                if (_tableInfos.TryGetValue(tableName, out tableInfo)) {
                  if (tableInfo.HasTable(columnName)) {
                    ColumnMetadata columnInfo = tableInfo.GetTable(columnName);
                    ColumnInfo init = new ColumnInfo(columnInfo);
                    init.Alias = r.GetName(i);
                    headers.Add(init);
                    continue;
                  }
                }
              }

              object numericPrecisionValue = row[SchemaTableColumn.NumericPrecision];
              object numericScaleValue = row[SchemaTableColumn.NumericScale];
              object columnSizeValue = row[SchemaTableColumn.ColumnSize];
              // A trailing "_" segment that parses as a Guid is stripped. So "Orders" plus "_"
              // plus a Guid becomes "Orders", while "order_items" stays unchanged because "items"
              // fails to parse.
              if (!string.IsNullOrEmpty(tableName) && tableName.IndexOf("_") != -1) {
                string tableGuid = tableName.Substring(tableName.LastIndexOf("_") + 1);
                try {
                  new Guid(tableGuid);
                  tableName = tableName.Remove(tableName.LastIndexOf("_"));
                }
                catch (FormatException) { }
                catch (OverflowException) { }
              }
              // Missing precision, scale or size (null or DBNull) become 0. Name falls back to the
              // result alias when there is no base column, as for an expression.
              headers.Add(new ColumnInfo() {
                Name = columnName ?? r.GetName(i),
                DbType = MapDbType(r.GetFieldType(i), row["DataTypeName"] as string),
                Alias = r.GetName(i),
                Table = tableName,
                IsKey = (bool)row[SchemaTableColumn.IsKey],
                IsUnique = (bool)row[SchemaTableColumn.IsUnique],
                IsExpression = (bool)row[SchemaTableColumn.IsExpression],
                AllowDBNull = (bool)row[SchemaTableColumn.AllowDBNull],
                NumericPrecision = (numericPrecisionValue == null || numericPrecisionValue == DBNull.Value) ? (short)0 : Convert.ToInt16(numericPrecisionValue),
                NumericScale = (numericScaleValue == null || numericScaleValue == DBNull.Value) ? (short)0 : Convert.ToInt16(numericScaleValue),
                Size = (columnSizeValue == null || columnSizeValue == DBNull.Value) ? 0 : Convert.ToInt32(columnSizeValue)
              });
            }
          }
          return Await((IDataRecordReader)new SqliteCachedReader(_sqliteAccessor, conn, cmd, r, headers));
        }
        catch (Exception) {
          cmd.Dispose();
          _sqliteAccessor.Release(conn);
          throw;
        }
      }

      /// <summary>
      /// Only drops references; the pool belongs to SqliteTempDatabase and is not disposed here.
      /// </summary>
      protected override void ReleaseResources(bool disposing) {
        if (disposing) {
          _sqliteAccessor = null;
          @params = null;
          _tableInfos = null;
        }
      }

      /// <summary>
      /// Parameters get their names and DbTypes from the collected descriptors but no values, which
      /// callers bind afterwards.
      /// </summary>
      private Devart.Data.SQLite.SQLiteCommand createCommand() {
        Devart.Data.SQLite.SQLiteCommand cmd = new Devart.Data.SQLite.SQLiteCommand();
        cmd.CommandText = query;

        if (@params != null) {
          {
            foreach (IParameter param in @params) {
              Devart.Data.SQLite.SQLiteParameter p = cmd.CreateParameter();
              p.ParameterName = param.Name;
              p.DbType = param.DbType;
              cmd.GetParameters().Add(p);
            }
          }
        }
        return cmd;
      }

      /// <summary>
      /// All rows of a batch share one transaction, committed after the last insert; if an insert
      /// throws, the transaction is disposed without a commit. Each row's values are assigned to
      /// the parameters by position.
      /// </summary>
      private static void ExecGroupOfValues(Devart.Data.SQLite.SQLiteCommand cmd, object[][] pooledArrays, int countInserted) {
        using (Devart.Data.SQLite.SqliteTransaction tr = cmd.GetActiveConnection().BeginTransaction()) {
          for (int i = 0; i < countInserted; i++) {
            object[] recordArray = pooledArrays[i];
            for (int k = 0; k < recordArray.Length; k++)
              cmd.GetParameters()[k].Value = recordArray[k];
            cmd.ExecuteNonQuery();
          }
          tr.Commit();
        }
      }
      #endregion CreateExecutor

      #region MapDbType

      /// <summary>
      /// Maps the field's CLR type to a DbType. DateTime is refined by the declared type name,
      /// matched case-sensitively against "DATE" and "TIME".
      /// </summary>
      private static System.Data.DbType MapDbType(Type type, string typeName) {
        switch (System.Type.GetTypeCode(type)) {
          case TypeCode.String:
            return System.Data.DbType.String;
          case TypeCode.Boolean:
            return System.Data.DbType.Boolean;
          case TypeCode.Byte:
            return System.Data.DbType.Byte;
          case TypeCode.DateTime:
            if (!string.IsNullOrEmpty(typeName)) {
              if ("DATE".Equals(typeName))
                return System.Data.DbType.Date;
              if ("TIME".Equals(typeName))
                return System.Data.DbType.Time;
            }
            return System.Data.DbType.DateTime;
          case TypeCode.Double:
            return System.Data.DbType.Double;
          case TypeCode.UInt16:
            return System.Data.DbType.UInt16;
          case TypeCode.UInt32:
            return System.Data.DbType.UInt32;
          case TypeCode.UInt64:
            return System.Data.DbType.UInt64;
          case TypeCode.Int16:
            return System.Data.DbType.Int16;
          case TypeCode.Int32:
            return System.Data.DbType.Int32;
          case TypeCode.Int64:
            return System.Data.DbType.Int64;
          // Among object types, only byte[] and Guid are mapped.
          case TypeCode.Object:
            if (type.IsArray && type == typeof(byte[]))
              return System.Data.DbType.Binary;
            else if (type == typeof(Guid))
              return System.Data.DbType.Guid;
            break;
        }
        // Reached for any unlisted type code, such as Decimal, Single, Char or SByte, and for any
        // other object type.
        throw new NotSupportedException($"Unknown type '{type.FullName}'.");
      }
      #endregion // MapDbType

      #region SqliteCachedReader
      /// <summary>
      /// Keeps the command and the pooled connection alive for the reader's lifetime and frees both
      /// on disposal.
      /// </summary>
      sealed class SqliteCachedReader : CachedDataReader {
        SqliteTempDatabase.SqliteConnectionPool _sqliteAccessor;
        Devart.Data.SQLite.SQLiteConnection _conn;
        Devart.Data.SQLite.SQLiteCommand _cmd;

        internal SqliteCachedReader(SqliteTempDatabase.SqliteConnectionPool sqliteAccessor, Devart.Data.SQLite.SQLiteConnection conn, Devart.Data.SQLite.SQLiteCommand cmd, DbDataReader reader, ColumnInfoCollection headers) : base(reader, headers) {
          _sqliteAccessor = sqliteAccessor;
          _conn = conn;
          _cmd = cmd;
        }

        protected override void DisposeCore(bool disposing) {
          // Base disposal runs before the command is disposed and the connection released. The
          // null checks make a repeated dispose release the connection only once.
          base.DisposeCore(disposing);
          if (disposing) {
            if (_cmd != null) {
              _cmd.Dispose();
              _cmd = null;
            }
            if (_conn != null) {
              _sqliteAccessor.Release(_conn);
              _conn = null;
              _sqliteAccessor = null;
            }
          }
        }
      };
      #endregion // SqliteCachedReader
    }
    #endregion // SqliteCommand

    #region SqliteConnectionPool
    /// <summary>
    /// Gives each managed thread one open connection, shared and reference-counted across nested
    /// Acquire calls on that thread. The last Release closes it, and all map access happens under a
    /// lock on the map.
    /// </summary>
    sealed class SqliteConnectionPool : IDisposable {
      private bool IsCreateDir;
      private string connStrGlobal;
      private string connstrKey;
      private Dictionary<int, PooledConnectionEntry> _pools;
      private string _casheProviderKey;

      internal SqliteConnectionPool(string connstrKey, string connStrGlobal, string casheProviderKey) {
        this.connStrGlobal = connStrGlobal;
        this.connstrKey = connstrKey;
        _pools = new Dictionary<int, PooledConnectionEntry>();
        _casheProviderKey = casheProviderKey;
      }

      public void Dispose() { }

      internal Devart.Data.SQLite.SQLiteConnection Acquire() {
        // Keyed by managed thread id, so overlapping reads on one thread share a connection while
        // different threads get separate ones.
        int threadIndex = Thread.CurrentThread.ManagedThreadId;
        lock (_pools) {
          PooledConnectionEntry pool;
          if (!_pools.TryGetValue(threadIndex, out pool)) {
            pool = new PooledConnectionEntry();
            pool.connection = CreateConnection();
            pool.threadId = threadIndex;
            _pools[threadIndex] = pool;
          }
          pool.referenceCount++;
          return pool.connection;
        }
      }

      internal void Release(Devart.Data.SQLite.SQLiteConnection conn) {
        lock (_pools) {
          // The entry is found by connection rather than by the calling thread, so a reader
          // disposed on another thread still releases the right entry.
          var pool = _pools.Values.FirstOrDefault(s => s.connection == conn);
          --pool.referenceCount;
          // At zero the connection is closed and the entry removed, so the next Acquire on that
          // thread opens a new connection.
          if (pool.referenceCount == 0) {
            pool.connection.Close();
            pool.connection = null;
            _pools.Remove(pool.threadId);
          }
        }
      }

      private Devart.Data.SQLite.SQLiteConnection CreateConnection() {
        // In file mode the directory is created once per pool; IsCreateDir skips the check for
        // later connections.
        if (!string.IsNullOrEmpty(connStrGlobal) && !IsCreateDir) {
          if (!Directory.Exists(connStrGlobal)) {
            Directory.CreateDirectory(connStrGlobal);
          }
          IsCreateDir = true;
        }

        Devart.Data.SQLite.SQLiteConnection conn = new Devart.Data.SQLite.SQLiteConnection(connstrKey);
        conn.Open();

        // Listeners registered for this provider key receive each newly opened connection before
        // it is returned.
        ListenerRegistry.NotifyListeners(conn, _casheProviderKey);

        return conn;
      }

      /// <summary>
      /// Per-thread entry; threadId lets Release remove the entry after finding it by connection.
      /// </summary>
      sealed class PooledConnectionEntry {
        internal Devart.Data.SQLite.SQLiteConnection connection;
        internal int referenceCount;
        internal int threadId;
      }

    }
    #endregion // SqliteConnectionPool

  }
}
