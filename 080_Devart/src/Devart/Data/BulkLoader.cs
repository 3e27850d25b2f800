/*
 * Provides the shared base for loaders that write rows into a table in Insert, Update, Delete or
 * Upsert mode. LoadSchema builds a typed column list from the metadata of the cached targetTable.
 * ValidateTableForMode and ValidateColumns let subclasses reject a table that does not allow the
 * mode, or columns that are missing or have the wrong type, before loading. GetResults returns the
 * ParameterValue list that subclasses fill, and only after they set executed. Mode and BatchSize
 * cannot be changed while ReadOnly is true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.ComponentModel;

using Devart.Common;
using ResourceMessages = Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages;

namespace Devart.Data
{
  #region BulkLoader

  internal abstract class BulkLoader : DataLoader
  {
    #region Fields

    /// <summary>
    /// The constructor sets the mode to Insert, and fBatchSize stays at the int default of 0 until
    /// it is set.
    /// </summary>
    private LoaderMode fMode;
    private int fBatchSize;

    protected bool executed;
    protected List<ParameterValue> results;
    /// <summary>
    /// LoadSchema fetches this only while it is null, so once set it is reused even if TableName
    /// changes afterwards.
    /// </summary>
    internal ISchemaProvider targetTable;
    #endregion

    #region Initialization & Disposing

    public BulkLoader()
      : this(string.Empty)
    {
    }

    public BulkLoader(string s)
      : this(s, null)
    {
    }

    public BulkLoader(string s, DataConnection connection)
    {
      TableName = s;

      Connection = connection;

      fMode = LoaderMode.Insert;
    }

    /// <summary>
    /// Errors from FreeResources are swallowed so that base.Dispose always runs, and FreeResources
    /// is skipped when disposing is false.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          FreeResources();
        }
      }
      catch
      {
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    #endregion

    #region Configuration

    public LoaderMode Mode
    {
      get { return fMode; }
      set {
        EnsureNotRunning("Mode");
        fMode = value;
      }
    }

    public int BatchSize
    {
      get { return fBatchSize; }
      set {
        EnsureNotRunning("BatchSize");
        fBatchSize = value;
      }
    }

    public ColumnCollection Columns
    {
      get { return (ColumnCollection)base.Columns; }
    }

    #endregion

    #region ICustomLoad

    public override void LoadSchema()
    {
      CheckConnection();
      InitColumnOptions();

      ColumnCollection columns = Columns;
      columns.Clear();

      if (targetTable == null)
      {
        IDataCommand command = ((DataConnection)Connection).OpenConnection().GetInnerConnection();
        targetTable = command.Parameters.GetColumn(TableName);
      }

      foreach (ColumnMetadata ci in targetTable.Fields)
      {
        // Because && binds before ||, a column is kept when it is creatable, or when it is a
        // primary key and Mode is Update or Delete. For example, a primary key that is not
        // creatable is left out for Insert and Upsert but included for Update.
        if (ci.Createable || ci.Primary && (Mode == LoaderMode.Update || Mode == LoaderMode.Delete))
        {
          TypedColumn column = new TypedColumn(ci.Name, ci.DbType, ci.Length, ci.Precision, ci.Scale);
          columns.Add(column);
        }
      }
    }

    /// <summary>
    /// Throws until a load has set executed, and also throws while ReadOnly is true; it returns a
    /// new array copied from the results list.
    /// </summary>
    public ParameterValue[] GetResults()
    {
      if (!executed)
        throw new InvalidOperationException(ResourceMessages.GetString("SqlShimLoader_GetResultsInvalidState"));
      if (ReadOnly)
        throw new InvalidOperationException(ResourceMessages.GetString("SqlShimLoader_CallingMethod", "GetResults"));

      return results.ToArray();
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// The connection's ReadOnly option is checked first, so a read-only connection fails in every
    /// mode. Upsert needs the table to be both Createable and Updateable, and a mode outside these
    /// four cases passes without a check.
    /// </summary>
    internal void ValidateTableForMode(ISchemaProvider srcTable, LoaderMode mode)
    {
      if (((ConnectionOptions)((DataConnection)Connection).GetOptions()).ReadOnly)
        throw new InvalidOperationException(ResourceMessages.GetString("Loader_ReadonlySource"));

      switch (mode)
      {
        case LoaderMode.Insert:
          if (!srcTable.Createable)
            throw new InvalidOperationException(String.Format("Table '{0}' does not support INSERT operation.", srcTable.Name));
          break;
        case LoaderMode.Update:
          if (!srcTable.Updateable)
            throw new InvalidOperationException(String.Format("Table '{0}' does not support UPDATE operation.", srcTable.Name));
          break;
        case LoaderMode.Delete:
          if (!srcTable.Deletable)
            throw new InvalidOperationException(String.Format("Table '{0}' does not support DELETE operation.", srcTable.Name));
          break;
        case LoaderMode.Upsert:
          if (!srcTable.Createable)
            throw new InvalidOperationException(String.Format("Table '{0}' does not support INSERT operation.", srcTable.Name));
          if (!srcTable.Updateable)
            throw new InvalidOperationException(String.Format("Table '{0}' does not support UPDATE operation.", srcTable.Name));
          break;
      }
    }

    /// <summary>
    /// Needs targetTable to be set, as LoadSchema does. Each column must be found by ParameterName
    /// in targetTable and must have exactly the same DbType, and the first column that fails either
    /// check throws.
    /// </summary>
    protected void ValidateColumns()
    {
      ColumnCollection columns = Columns;

      for (int i = 0; i < columns.Count; i++)
      {
        TypedColumn col = columns[i];
        if (!targetTable.HasTable(col.ParameterName))
          throw new InvalidOperationException(String.Format("Сolumn with name '{0}' not exists in the table '{1}'", col.ParameterName, TableName));

        ColumnMetadata srcColumn = targetTable.GetTable(col.ParameterName);
        if (col.GetDbType() != srcColumn.DbType)
          throw new InvalidOperationException(String.Format("Column DbType '{0}' different from source column DbType '{1}'.", col.GetDbType(), srcColumn.DbType));
      }
    }

    #endregion

    protected override ColumnCollectionBase CreateColumnCollection()
    {
      return new ColumnCollection();
    }

    /// <summary>
    /// A column added by CLR type gets its DbType from DbTypeMapper.
    /// </summary>
    protected override ColumnBase CreateColumn(string name, Type type)
    {
      return new TypedColumn(name, DbTypeMapper.GetDbType(type));
    }

    protected override string QuoteColumnName(string objectName)
    {
      return DataUtilities.QuoteIdentifier(objectName);
    }

    protected override string UnquoteColumnName(string objectName)
    {
      return DataUtilities.RemoveIdentifierQuotes(objectName);
    }

    /// <summary>
    /// Throws when ReadOnly is true and names the property in the message; the Mode and BatchSize
    /// setters rely on this check.
    /// </summary>
    protected void EnsureNotRunning(string property)
    {
      if (ReadOnly)
        throw new InvalidOperationException(ResourceMessages.GetString("SqlShimLoader_ChangingProperty", property));
    }
  }
  #endregion

}
