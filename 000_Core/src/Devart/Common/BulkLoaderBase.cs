using System;
using System.ComponentModel;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// The loader base MySqlLoader stands on (080's Devart.Data.BulkLoader is another version, on DataConnection): the
  /// destination table, its connection and columns, and the steps a caller runs: Open (SetActive(true)), a value a
  /// column (SetColumnValue), WriteRow, Close.
  /// </summary>
  public abstract class BulkLoaderBase : Component
  {
    private string tableName = string.Empty;
    private DbColumnCollection columns;

    protected DbConnection Connection { get; set; }

    protected string TableName
    {
      get { return tableName; }
      set { tableName = value ?? string.Empty; }
    }

    /// <summary>True between Open and Close.</summary>
    public bool IsOpen { get; protected set; }

    protected DbColumnCollection LoaderColumns
    {
      get
      {
        EnsureColumnCollection();
        return columns;
      }
    }

    /// <summary>Starts a load: the columns are read from the table when none are given.</summary>
    public abstract void Open();

    public abstract void Close();

    public virtual void EndLoad()
    {
      Close();
    }

    /// <summary>Reads the table's columns into the loader's columns.</summary>
    public abstract void DiscoverColumns();

    public abstract void SetColumnValue(int index, object value);

    public void SetColumnValue(string name, object value)
    {
      SetColumnValue(GetColumnIndex(name), value);
    }

    /// <summary>Writes the row of the values set since the last one.</summary>
    public abstract void WriteRow();

    protected void SetActive(bool value)
    {
      if (value == IsOpen)
        return;
      if (value)
        Open();
      else
        Close();
    }

    protected int GetColumnIndex(string name)
    {
      int index = LoaderColumns.GetUniqueColumnIndex(name);
      if (index < 0)
        throw new ArgumentException(string.Format("Column '{0}' does not exist.", name));
      return index;
    }

    protected void EnsureColumnCollection()
    {
      if (columns == null)
        columns = CreateColumnCollection();
    }

    protected void EnsureOpen()
    {
      if (!IsOpen)
        throw new InvalidOperationException("The loader is not open.");
    }

    protected void EnsureClosed()
    {
      if (IsOpen)
        throw new InvalidOperationException("The loader is open.");
    }

    // Virtual, not abstract: DB2's loader base (Devart.Data.DB2.BulkLoader) stands on this one and declares these two
    // with its own column types under the same names.
    protected virtual DbColumnCollection CreateColumnCollection() { return new DbColumnCollection(); }
    protected virtual DbColumn CreateColumn(string name, Type type) { throw new NotSupportedException(); }
    protected abstract string QuoteName(string identifier);
    protected abstract string EscapeName(string identifier);
  }
}
