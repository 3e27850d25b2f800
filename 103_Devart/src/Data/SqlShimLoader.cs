/*
 * Provides an abstract bulk data loader that works from a table's metadata, a column collection
 * typed for it, and an exception that carries per-row load results. The loader starts in Insert
 * mode, and Mode and BatchSize can only change while it is not connecting. BuildColumns fetches
 * the table metadata through the source file's connection on first use and keeps it in table.
 * ValidateColumns then reads that cached metadata, so table must be set before it runs. GetResults
 * returns results only after a derived loader sets resultsReady.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using Devart.Data;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1535678;

namespace Devart.Data
{
  internal abstract class DataLoader : Devart.Common.DataLoader
  {
    /// <summary>
    /// Operation the loader performs; the full constructor sets it to Insert, and the shorter
    /// constructors chain into that one.
    /// </summary>
    private LoaderMode fMode;
    private int fBatchSize;

    /// <summary>
    /// Set by derived loaders; GetResults throws until it is true.
    /// </summary>
    protected bool resultsReady;
    protected List<LoadResult> results;

    /// <summary>
    /// Cached table metadata, null until BuildColumns loads it; once set, it is reused rather than
    /// fetched again.
    /// </summary>
    internal TableMetadata table;
    
    /// <summary>
    /// Chains to the full constructor with an empty source file name and a null connection.
    /// </summary>
    public DataLoader()
      : this("")
    {
    }
    public DataLoader(string SourceFile)
      : this(SourceFile, null)
    {
    }
    public DataLoader(string SourceFile, Connection2 Connection)
    {
      SetSourceFileName(SourceFile);
      SetConnection(Connection);
      fMode = LoaderMode.Insert;
    }

    public LoaderMode GetMode()
    {
      return fMode;
    }

    public void SetMode(LoaderMode value)
    {
      AssertNotExecuting("Mode");
      fMode = value;
    }

    public int GetBatchSize()
    {
      return fBatchSize;
    }

    public void SetBatchSize(int value)
    {
      AssertNotExecuting("BatchSize");
      fBatchSize = value;
    }

    public new LoaderColumnCollection Columns
    {
      get
      {
        return (LoaderColumnCollection)base.Columns;
      }
    }

    /// <summary>
    /// Any exception from Close is swallowed so that base disposal still runs.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
          Close();
      }
      catch
      {
      }
      base.Dispose(disposing);
    }

    public override void BuildColumns()
    {
      CheckMetaInfoMode();
      CheckContextChanged();

      LoaderColumnCollection cols = Columns;
      // Clears existing columns first, so each call rebuilds the list from metadata instead of
      // appending to it.
      cols.Clear();

      if (table == null)
      {
        IDbCommand cmd = ((SqlShimLoaderSourceFile)SourceFile).Connection.CreateCommand();
        table = cmd.SqlShimContext().GetTableInfo(TableName);
      }

      foreach (FieldInfo value in table.Fields)
      {
        // A field is kept if it is createable, or if it is a primary key and the mode is Update or
        // Delete. For example, a non-createable primary key is kept in Update mode but skipped in
        // Insert or Upsert mode.
        if (!value.Createable && !(value.Primary && (GetMode() == LoaderMode.Update || GetMode() == LoaderMode.Delete)))
          continue;

        LoaderColumn column = new LoaderColumn(value.Name, value.DbType, value.Length, value.Precision, value.Scale);

        cols.Add(column);
      }
    }

    public LoadResult[] GetResults()
    {
      if (!resultsReady)
        throw new InvalidOperationException(ErrorMessages.GetString("SqlShimLoader_GetResultsInvalidState"));
      if (fConnecting)
        throw new InvalidOperationException(ErrorMessages.GetString("SqlShimLoader_CallingMethod", "GetResults"));
      // ToArray returns a new array, so callers cannot change the internal results list through
      // it.
      return results.ToArray();
    }

    /// <summary>
    /// Throws if the source is read-only or if the table does not support the operation for Mode.
    /// Upsert needs both insert and update support, and any other mode value passes without a
    /// check.
    /// </summary>
    internal void ValidateTable(TableMetadata ti, LoaderMode Mode)
    {
      if (((SqlShimSourceFile)SourceFile).ReadOnly)
        throw new InvalidOperationException(ErrorMessages.GetString("Loader_ReadonlySource"));
      switch (Mode)
      {
        case LoaderMode.Insert:
          if (!ti.Createable)
            throw new InvalidOperationException(string.Format("Table '{0}' does not support INSERT operation.", ti.Name));
          break;
        case LoaderMode.Update:
          if (!ti.Updateable)
            throw new InvalidOperationException(string.Format("Table '{0}' does not support UPDATE operation.", ti.Name));
          break;
        case LoaderMode.Delete:
          if (!ti.Deletable)
            throw new InvalidOperationException(string.Format("Table '{0}' does not support DELETE operation.", ti.Name));
          break;
        case LoaderMode.Upsert:
          if (!ti.Createable)
            throw new InvalidOperationException(string.Format("Table '{0}' does not support INSERT operation.", ti.Name));
          if (!ti.Updateable)
            throw new InvalidOperationException(string.Format("Table '{0}' does not support UPDATE operation.", ti.Name));
          break;
      }
    }

    /// <summary>
    /// Stops at the first column that is missing from the cached table or whose DbType does not
    /// exactly match the table field's DbType.
    /// </summary>
    protected void ValidateColumns()
    {
      LoaderColumnCollection cols = Columns;
      foreach (LoaderColumn col in cols)
      {
        if (!table.ContainsColumn(col.ColumnName))
          throw new InvalidOperationException(string.Format("Сolumn with name '{0}' not exists in the table '{1}'", col.ColumnName, this.TableName));
        FieldInfo checkcol = table.GetFieldInfo(col.ColumnName);
        if (col.DbType != checkcol.DbType)
          throw new InvalidOperationException(string.Format("Column DbType '{0}' different from source column DbType '{1}'.",col.DbType, checkcol.DbType));
      }
    }

    protected override DbLoaderColumnCollection CreateColumnCollection()
    {
      return new LoaderColumnCollection();
    }

    protected override DbLoaderColumn CreateColumn(string columnName, Type dataType)
    {
      // A column created from a CLR type gets its DbType from TypeMapper.
      return new LoaderColumn(columnName, TypeMapper.GetDBTypeByClrType(dataType));
    }

    /// <summary>
    /// Quotes names going to the database; ConvertNameFromDb below removes the quotes when names
    /// come back.
    /// </summary>
    protected override string ConvertNameToDb(string s)
    {
      return DataUtils.QuoteIdentifier(s);
    }

    protected override string ConvertNameFromDb(string s)
    {
      return DataUtils.Unquote(s);
    }

    /// <summary>
    /// Setters call this so that loader settings cannot change while it is connecting.
    /// </summary>
    protected void AssertNotExecuting(string PropertyName)
    {
      if (fConnecting)
        throw new InvalidOperationException(ErrorMessages.GetString("SqlShimLoader_ChangingProperty", PropertyName));
    }
  }

  /// <summary>
  /// ListBindable(false) tells designers not to offer this collection as a bindable list.
  /// </summary>
  [System.ComponentModel.ListBindable(false)]
  internal class LoaderColumnCollection : DbLoaderColumnCollection
  {
    /// <summary>
    /// Shadows the base indexers so callers get LoaderColumn directly; the cast throws if an entry
    /// is another column type.
    /// </summary>
    public new LoaderColumn this[int columnNumber]
    {
      get
      {
        return (LoaderColumn)base[columnNumber];
      }
      set
      {
        base[columnNumber] = value;
      }
    }

    public new LoaderColumn this[string columnName]
    {
      get
      {
        return (LoaderColumn)base[columnName];
      }
      set
      {
        base[columnName] = value;
      }
    }

    /// <summary>
    /// Returns the index that Add gives for the new column.
    /// </summary>
    public int AddColumn(string ColumnName, DbType DbType, int Length, int Precision, int Scale)
    {
      LoaderColumn item = new LoaderColumn(ColumnName, DbType, Length, Precision, Scale);
      return Add(item);
    }
  }

  /// <summary>
  /// Raised when a bulk load fails, with error code -1. FailedRowIndex points to the failing row,
  /// and Rows holds the per-row results.
  /// </summary>
  [System.Serializable()]
  internal sealed class BulkLoadException : DbException
  {
    int _failedRowIndex;
    LoadResult[] _rows;

    internal BulkLoadException(int FailedRowIndex, LoadResult[] Rows)
      : base(ErrorMessages.GetString("SqlShimLoader_BulkLoadFailed"), -1)
    {
      this.FailedRowIndex = FailedRowIndex;
      this.Rows = Rows;
    }

    public int FailedRowIndex
    {
      get
      {
        return _failedRowIndex;
      }
      private set
      {
        _failedRowIndex = value;
      }
    }

    public LoadResult[] Rows
    {
      get
      {
        return _rows;
      }
      private set
      {
        _rows = value;
      }
    }
  }
}
