/*
 * Inserts rows into one SQLite table through a single prepared INSERT command with positional
 * parameters, grouping the inserts into transactions that commit every BatchSize rows.
 * PrepareInsert must run first. It loads the column list from the table schema when none was
 * given, builds the INSERT text with parameters $1..$n, and marks the loader read-only. Callers
 * then set values with SetParameterValue and call ExecuteRow once per row. The loader opens its
 * own transaction only when the connection had none at prepare time. That transaction commits when
 * the row count reaches BatchSize, commits again on Dispose for any remaining rows, and rolls back
 * when an insert fails.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Text;

using Devart.Common;

using Devart.Data.SQLite;

namespace Devart.Data.SQLite
{
  [DesignerSerializer("Devart.Data.SQLite.Design.SQLiteLoaderSerializer, Devart.Data.SQLite.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [Description("DbLoader_Description")]
  [Designer("Devart.Data.SQLite.Design.SQLiteLoaderDesigner, Devart.Data.SQLite.Design")]
  
  internal sealed class BatchInsertCommand : DataLoader
  {
    /// <summary>
    /// Rows per transaction unless BatchSize is changed. With this default, 25,000 rows commit
    /// after rows 10,000 and 20,000, and the last 5,000 commit on Dispose(true).
    /// </summary>
    private const int DefaultBatchSize = 10000;
    /// <summary>
    /// Transaction opened by this loader. It is null between batches and stays null while the
    /// caller's own transaction is in use.
    /// </summary>
    private SqliteTransaction insertTransaction;
    /// <summary>
    /// INSERT built by PrepareInsert and reused for every row; SetParameterValue overwrites its
    /// parameter values.
    /// </summary>
    private SQLiteCommand insertCommand;

    #region Ctors

    public BatchInsertCommand()
      : this(string.Empty)
    {
    }

    public BatchInsertCommand(string tableName)
      : this(tableName, null)
    {
    }

    private int _batchSize = DefaultBatchSize;
    /// <summary>
    /// Rows inserted into the current transaction since it began; zero means the next ExecuteRow
    /// opens a new one.
    /// </summary>
    private int insertAccumulator = 0;
    /// <summary>
    /// Decided once in PrepareInsert, not per row: true only when the connection then had no active
    /// transaction.
    /// </summary>
    private bool createTransaction = false;

    public BatchInsertCommand(string tableName, SQLiteConnection connection)
    {
      this.TableName = tableName;
      this.Connection = connection;
    }
    #endregion

    #region Overrides
    public override void PrepareInsert()
    {
      // ReadOnly is set at the end of this method, so a second call does nothing until
      // Dispose(true) clears it.
      if (ReadOnly)
        return;

      DisposeTransaction();
      DisposeReader();
      LeaseParameters();

      // Columns supplied beforehand are used as they are; only an empty list triggers reading the
      // table schema.
      if (Columns.Count == 0)
        LoadSchema();

      createTransaction = Connection.GetActiveTransaction() == null;

      insertCommand = new SQLiteCommand();
      StringBuilder sql = new StringBuilder();
      sql.Append("INSERT INTO ");
      sql.Append(QuoteObjectName(TableName));
      sql.Append(" (");
      // Column names come from ParameterName, which LoadSchema fills with the quoted column name.
      // For columns a and b of table t the text becomes INSERT INTO t (a, b) VALUES ($1, $2),
      // quoting aside.
      for (int i = 0; i < Columns.Count; i++)
      {
        if (i > 0)
          sql.Append(", ");
        sql.Append(Columns[i].ParameterName);
      }
      sql.Append(")");
      sql.Append(" VALUES (");
      for (int i = 0; i < Columns.Count; i++)
      {
        if (i > 0)
          sql.Append(", ");
        // Parameters follow column order, so index i in SetParameterValue sets column i through
        // parameter $(i+1).
        sql.Append("$" + (i + 1).ToString());
        insertCommand.GetParameters().AddParameter("$" + (i + 1), Columns[i].DataType);
      }
      sql.Append(")");
      insertCommand.CommandText = sql.ToString();
      insertCommand.SetActiveConnection(Connection);
      insertCommand.Prepare();

      // Dispose commits pending rows only while this flag is set.
      ReadOnly = true;
    }

    /// <summary>
    /// Reads only column metadata through a LIMIT 0 schema-only query, then adds one definition per
    /// schema row in table order.
    /// </summary>
    public override void LoadSchema()
    {
      DisposeTransaction();
      DisposeReader();
      Columns.Clear();

      SQLiteCommand cmd = new SQLiteCommand();
      try
      {
        cmd.CommandText = string.Format("SELECT * FROM {0} LIMIT 0", QuoteObjectName(TableName));
        cmd.SetActiveConnection(Connection);

        using (SQLiteDataReader reader = cmd.ExecuteSQLiteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
        {
          DataTable table = reader.GetSchemaTable();

          for(int i = 0; i < table.Rows.Count; i++)
          {
            SQLiteColumnDefinition column = new SQLiteColumnDefinition();
            // DataType is assigned before ColumnSize because the ColumnSize setter discards the
            // value for types other than Text and Blob.
            column.DataType = (SQLiteType)table.Rows[i]["ProviderType"];
            column.ParameterName = QuoteColumnName((string)table.Rows[i]["ColumnName"]);
            // Size, precision and scale are copied only when the schema reports them; otherwise
            // the definition keeps its defaults.
            if (table.Rows[i]["ColumnSize"] != DBNull.Value)
              column.ColumnSize = (int)table.Rows[i]["ColumnSize"];
            if (table.Rows[i]["NumericPrecision"] != DBNull.Value)
              column.Precision = (short)table.Rows[i]["NumericPrecision"];
            if (table.Rows[i]["NumericScale"] != DBNull.Value)
              column.Scale = (int)(short)table.Rows[i]["NumericScale"];

            Columns.Add(column);
          }
        }
      }
      finally
      {
        // Runs in finally, so the command is released even when opening the reader or reading the
        // schema throws.
        if (cmd != null)
          cmd.Dispose();
      }
    }

    /// <summary>
    /// The index is zero-based and is checked here only against the upper bound. Nothing in this
    /// class resets parameter values between rows, so a value not set for a row stays as it was.
    /// </summary>
    public override void SetParameterValue(int index, object value)
    {
      CheckPrepared();
      if (index >= Columns.Count)
        throw new IndexOutOfRangeException("Column with index " + index + " does not exist.");

      insertCommand.GetParameters()[index].Value = value;
    }

    public override void ExecuteRow()
    {
      CheckPrepared();
      try
      {
        // A new transaction starts only before the first row of a batch, and only when the loader
        // owns batching.
        if (createTransaction && insertAccumulator == 0)
          insertTransaction = Connection.BeginTransaction();
        insertCommand.ExecuteNonQuery();
        insertAccumulator++;
      }
      catch (Exception exception)
      {
        // On failure the whole open batch is rolled back, not just this row. The counter resets,
        // so the next row starts a fresh transaction. Rollback errors are swallowed so that the
        // original exception is the one rethrown.
        try
        {
          try
          {
            if (insertTransaction != null)
              insertTransaction.Rollback();
          }
          catch
          {
          }
        }
        finally
        {
          insertTransaction = null;
          insertAccumulator = 0;
        }

        // The error is traced and reported to the connection, then rethrown unchanged.
        InternalConnection internalConnection = this.Connection.GetNativeConnection();
        SQLiteMonitor.TraceException(exception, internalConnection);
        internalConnection.NotifyException(exception);
        ColumnDefinition error = exception as ColumnDefinition;
        if (error != null)
          this.Connection.RaiseError(this, error);
        throw;
      }

      // Commits only a transaction the loader owns. With a caller's transaction insertTransaction
      // stays null and nothing commits here. A BatchSize of zero or less commits after every row,
      // because the count is then already at or above the limit.
      if (insertTransaction != null && insertAccumulator >= _batchSize)
        DoCommit();
    }
    #endregion

    #region Private

    /// <summary>
    /// The counter and transaction are reset in finally, so even a failed commit leaves the next
    /// ExecuteRow free to open a new transaction.
    /// </summary>
    private void DoCommit()
    {
      try
      {
        insertTransaction.Commit();
      }
      catch (Exception exception)
      {
        InternalConnection internalConnection = this.Connection.GetNativeConnection();
        SQLiteMonitor.TraceException(exception, internalConnection);
        internalConnection.NotifyException(exception);
        ColumnDefinition error = exception as ColumnDefinition;
        if (error != null)
          this.Connection.RaiseError(this, error);
        throw;
      }
      finally
      {
        insertAccumulator = 0;
        if (insertTransaction != null)
        {
          insertTransaction.Dispose();
          insertTransaction = null;
        }
      }
    }
    #endregion
    #region Dispose

    /// <summary>
    /// Pending rows are committed only on Dispose(true) of a prepared loader. Clearing ReadOnly
    /// lets PrepareInsert build a new command afterwards.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      UleaseParameters();
      if (disposing && ReadOnly)
      {
        ReadOnly = false;
        if (insertTransaction != null && insertAccumulator > 0)
        {
          DoCommit();
        }
      }
      if (insertTransaction != null)
      {
        insertTransaction.Dispose();
        insertTransaction = null;
      }
      if(insertCommand != null)
      {
        insertCommand.Dispose();
        insertCommand = null;
      }
      base.Dispose(disposing);
    }

    public override void CloseCommand()
    {
      Dispose(true);
    }

    #endregion

    #region Parameters

    protected override ColumnCollectionBase CreateColumnCollection()
    {
      return new SQLiteColumnCollection();
    }

    /// <summary>
    /// Maps the CLR type to a SQLite type and quotes the name the same way LoadSchema does.
    /// </summary>
    protected override ColumnBase CreateColumn(string columnName, Type fieldType)
    {
      return new SQLiteColumnDefinition(SQLiteUtils.QuoteIfNeed(columnName), SQLiteUtils.TypeToSQLiteType(fieldType));
    }
    #endregion

    #region Names

    protected override string QuoteColumnName(string name)
    {
      return SQLiteUtils.QuoteIfNeed(name);
    }

    protected override string UnquoteColumnName(string name)
    {
      return SQLiteUtils.UnQuoteName(name);
    }

    private void LeaseParameters()
    {
      if (Connection != null)
        Connection.LeaseParameters(this);
    }

    private void UleaseParameters()
    {
      if (Connection != null)
        Connection.ULeaseParameters(this);
    }

    /// <summary>
    /// A name that is already quoted is kept as it is. Otherwise each dot-separated part goes
    /// through QuoteIfNeed, and only the first two parts are used, so a.b.c yields a.b.
    /// </summary>
    private string QuoteObjectName(string name)
    {
      if (SQLiteUtils.IsQuoted(name))
        return name;

      string[] nameParts = name.Split('.');
      if (nameParts.Length <= 1)
        return SQLiteUtils.QuoteIfNeed(name);

      return SQLiteUtils.QuoteIfNeed(nameParts[0]) + "." + SQLiteUtils.QuoteIfNeed(nameParts[1]);
    }
    #endregion

    #region Properties

    public new SQLiteColumnCollection Columns
    {
      get { return (SQLiteColumnCollection)base.Columns; }
    }

    public new SQLiteConnection Connection
    {
      get { return (SQLiteConnection)base.Connection; }
      set { base.Connection = value; }
    }

    public new string TableName
    {
      get { return base.TableName; }
      set { base.TableName = value; }
    }

    public int BatchSize
    {
      get { return _batchSize; }
      set { _batchSize = value; }
    }

    /// <summary>
    /// Follows the designer ShouldSerialize pattern, so BatchSize is written only when it is
    /// nonzero.
    /// </summary>
    private bool ShouldSerializeBatchSize()
    {
      return BatchSize != 0;
    }

    public int RowsAffected
    {
      get { return 0; }
      set { throw new NotSupportedException(); }
    }
    #endregion
  }
}
// namespace Devart.Data.SQLite
