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
  /// </summary>
  internal abstract class DataLoader : Component
  {
    private DbConnection connection;
    private string tableName = string.Empty;
    private ColumnCollectionBase columns;
    private bool readOnly;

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
