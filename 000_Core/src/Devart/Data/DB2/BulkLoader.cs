using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.DB2
{
  /// <summary>
  /// The loader base DB2Loader stands on (a version of a provider's bulk loader; 080's Devart.Data.BulkLoader is another
  /// one, on DataConnection): the destination table and its connection, the column collection the loader creates, and
  /// the steps a host runs: Initialize, a value by column (WriteValue/SetValue), AddCurrentRow, Finish. It is a
  /// BulkLoaderBase (the loader the destination base holds), whose steps are these under its names.
  /// </summary>
  internal abstract class BulkLoader : BulkLoaderBase
  {
    private string tableName = string.Empty;
    private DbConnection connection;
    private ColumnCollectionBase columns;

    /// <summary>True while loading: between Initialize and the end of Finish.</summary>
    protected bool isOpen;

    public new virtual string TableName
    {
      get { return tableName; }
      set { tableName = value ?? string.Empty; }
    }

    protected DbConnection Conn
    {
      get { return connection; }
    }

    protected void SetConnection(DbConnection value)
    {
      if (isOpen)
        throw new InvalidOperationException("The connection cannot be changed while the loader is open.");
      connection = value;
    }

    /// <summary>The loader's columns (made by CreateColumnCollection on first use).</summary>
    protected ColumnCollectionBase Column
    {
      get
      {
        if (columns == null)
          columns = CreateColumnCollection();
        return columns;
      }
    }

    /// <summary>The loader needs a connection: it is opened when closed.</summary>
    protected void CreateConnection()
    {
      if (connection == null)
        throw new InvalidOperationException("The Connection property has not been initialized.");
      if (connection.State == ConnectionState.Closed)
        connection.Open();
    }

    /// <summary>The destination table must be named.</summary>
    protected void SetupRequiredProperties()
    {
      if (string.IsNullOrEmpty(TableName))
        throw new InvalidOperationException("The TableName property has not been initialized.");
    }

    /// <summary>Sets the value of the named column in the current row.</summary>
    public void WriteValue(string columnName, object value)
    {
      // The column as named, else as the loader stores its names (DB2Loader keeps them quoted).
      int ordinal = Column.IndexOfName(columnName);
      if (ordinal < 0)
        ordinal = Column.IndexOfName(UnquoteName(columnName));
      if (ordinal < 0)
        throw new ArgumentException("Column '" + columnName + "' is not found.", "columnName");
      SetValue(ordinal, value);
    }

    /// <summary>Sets the value of the column at ordinal in the current row.</summary>
    public void WriteValue(int ordinal, object value)
    {
      SetValue(ordinal, value);
    }

    protected override string QuoteName(string name)
    {
      return name;
    }

    protected override string EscapeName(string name)
    {
      return name;
    }

    public override void Open() { Initialize(); }

    public override void Close() { Finish(); }

    public override void DiscoverColumns() { BuildColumns(); }

    public override void SetColumnValue(int index, object value) { SetValue(index, value); }

    public override void WriteRow() { AddCurrentRow(); }

    protected virtual string UnquoteName(string name)
    {
      return name;
    }

    public abstract void Initialize();

    public abstract void Finish();

    public abstract void AddCurrentRow();

    public abstract void BuildColumns();

    public abstract void SetValue(int ordinal, object value);

    protected new abstract ColumnCollectionBase CreateColumnCollection();

    protected new abstract LoaderColumnBase CreateColumn(string columnName, Type columnType);

    protected abstract void WriteRows(DataRow[] dataRows, IDataReader reader, DataColumnCollection dataColumns, IColumnMappingCollection columnMappings);
  }
}
