using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// A provider's bulk loader (the SQLite BatchInsertCommand derives from it): the target table, its
  /// connection and the columns to load (made by the provider: CreateColumnCollection/CreateColumn),
  /// and the load cycle PrepareInsert, SetParameterValue per column, ExecuteRow per row,
  /// CloseCommand. ReadOnly is set while a prepared insert stands; the setup may not change then.
  /// An Integration Services destination (080's TableLoader) sets a buffer's rows (Clear, SetValue, NextRow)
  /// and writes them with Load.
  /// </summary>
  public abstract class DataLoader : Component
  {
    private DbConnection connection;
    private string tableName = string.Empty;
    private ColumnCollectionBase columns;
    private bool readOnly;
    private readonly System.Collections.Generic.List<object[]> rows = new System.Collections.Generic.List<object[]>();
    private object[] row;

    public ColumnCollectionBase Columns
    {
      get
      {
        if (columns == null)
          columns = CreateColumnCollection();
        return columns;
      }
    }

    public DbConnection Connection
    {
      get { return connection; }
      set
      {
        CheckNotPrepared();
        connection = value;
      }
    }

    public string TableName
    {
      get { return tableName; }
      set
      {
        CheckNotPrepared();
        tableName = value ?? string.Empty;
      }
    }

    /// <summary>True while the insert is prepared (from PrepareInsert until the loader is closed).</summary>
    protected bool ReadOnly
    {
      get { return readOnly; }
      set { readOnly = value; }
    }

    protected abstract ColumnCollectionBase CreateColumnCollection();

    protected abstract ColumnBase CreateColumn(string columnName, Type fieldType);

    protected virtual string QuoteColumnName(string name)
    {
      return name;
    }

    protected virtual string UnquoteColumnName(string name)
    {
      return name;
    }

    /// <summary>Builds and prepares the insert for the columns.</summary>
    public abstract void PrepareInsert();

    /// <summary>Fills the columns from the target table's schema.</summary>
    public abstract void LoadSchema();

    public abstract void SetParameterValue(int index, object value);

    /// <summary>Inserts the row made of the values set since the last row.</summary>
    public abstract void ExecuteRow();

    /// <summary>Ends the load: the rows still pending are written and the insert is released.</summary>
    public abstract void CloseCommand();

    /// <summary>A transaction of an earlier load is given up (the base keeps none).</summary>
    protected virtual void DisposeTransaction()
    {
    }

    /// <summary>A reader of an earlier load is given up (the base keeps none).</summary>
    protected virtual void DisposeReader()
    {
    }

    /// <summary>Prepares the insert on the first value of a load.</summary>
    protected void CheckPrepared()
    {
      if (!readOnly)
        PrepareInsert();
    }

    /// <summary>The connection must be open for the target table's schema to be read.</summary>
    protected void CheckConnection()
    {
      if (connection == null || connection.State != ConnectionState.Open)
        throw new InvalidOperationException("The loader's connection must be open.");
    }

    /// <summary>A load needs the name of its target table.</summary>
    protected void CheckTableName()
    {
      if (tableName.Length == 0)
        throw new InvalidOperationException("The loader's table name is not set.");
    }

    /// <summary>The columns are set up only while no load is prepared.</summary>
    protected void InitColumnOptions()
    {
      CheckNotPrepared();
    }

    /// <summary>A load given up unfinished (on Dispose) drops its transaction and reader.</summary>
    protected virtual void FreeResources()
    {
      DisposeTransaction();
      DisposeReader();
    }

    /// <summary>Drops the rows set since the last Load.</summary>
    public void Clear()
    {
      rows.Clear();
      row = null;
    }

    /// <summary>The value of the column at the index for the row being set (written by Load).</summary>
    public void SetValue(int index, object value)
    {
      if (row == null)
        row = new object[Columns.Count];
      row[index] = value;
    }

    /// <summary>Ends the row being set; the next SetValue begins another.</summary>
    public void NextRow()
    {
      rows.Add(row ?? new object[Columns.Count]);
      row = null;
    }

    /// <summary>Writes the rows set since Clear, one ExecuteRow a row, and ends the load (CloseCommand).</summary>
    public void Load()
    {
      CheckPrepared();
      foreach (object[] values in rows)
      {
        for (int i = 0; i < values.Length; i++)
          SetParameterValue(i, values[i]);
        ExecuteRow();
      }
      CloseCommand();
    }

    private void CheckNotPrepared()
    {
      if (readOnly)
        throw new InvalidOperationException("The loader is prepared; close it before changing its table or connection.");
    }

    /// <summary>The value of the named column for the current row.</summary>
    public void SetValue(string columnName, object value)
    {
      int index = Columns.IndexOfName(QuoteColumnName(columnName));
      if (index < 0)
        index = Columns.IndexOfName(columnName);
      if (index < 0)
        throw new ArgumentException("Unknown column " + columnName + ".", "columnName");
      SetParameterValue(index, value);
    }

    /// <summary>
    /// Loads the rows of a data table; with no columns set up, they are made from the table's
    /// columns. The load stays open (CloseCommand ends it).
    /// </summary>
    public void LoadTable(DataTable table)
    {
      if (table == null)
        throw new ArgumentNullException("table");
      if (Columns.Count == 0)
      {
        foreach (DataColumn column in table.Columns)
          Columns.Add(CreateColumn(column.ColumnName, column.DataType));
      }
      CheckPrepared();
      foreach (DataRow row in table.Rows)
      {
        if (row.RowState == DataRowState.Deleted)
          continue;
        for (int i = 0; i < Columns.Count; i++)
        {
          string name = UnquoteColumnName(Columns[i].ParameterName);
          int ordinal = table.Columns.IndexOf(name);
          SetParameterValue(i, ordinal >= 0 ? row[ordinal] : DBNull.Value);
        }
        ExecuteRow();
      }
    }
  }
}
