using System;
using System.ComponentModel;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// A provider's bulk loader (PgSqlLoader derives from it): the connection and table it loads, the columns it
  /// loads (made by the provider, or read from the table's schema), and its Error event. The provider's Open starts
  /// the load (PgSqlLoader.Open), WriteRow writes a row, Load ends it.
  /// </summary>
  internal abstract class ConnectionBase2 : Component
  {
    /// <summary>The key of the loader's Error handlers in its Events.</summary>
    internal static readonly object ErrorEventKey = new object();

    /// <summary>Whether a load is in progress (rows may be written).</summary>
    protected bool loading;

    /// <summary>How many bytes of rows are gathered before they are sent.</summary>
    protected int bufferSize = 65536;

    private DbConnection connection;
    private string tableName = string.Empty;
    private ColumnCollectionBase columns;

    protected DbConnection GetConnection()
    {
      return connection;
    }

    protected void SetConnection(DbConnection value)
    {
      connection = value;
    }

    protected string GetTableName()
    {
      return tableName;
    }

    protected void SetTableName(string value)
    {
      tableName = value ?? string.Empty;
    }

    protected ColumnCollectionBase GetColumns()
    {
      if (columns == null)
        columns = CreateColumnCollection();
      return columns;
    }

    protected void CheckConnection()
    {
      if (connection == null)
        throw new InvalidOperationException("The loader's connection is not set.");
      if (connection.State != System.Data.ConnectionState.Open)
        throw new InvalidOperationException("The loader's connection is not open.");
    }

    protected void CheckTableName()
    {
      if (string.IsNullOrEmpty(tableName))
        throw new InvalidOperationException("The loader's table name is not set.");
    }

    protected void CheckStarted()
    {
      if (!loading)
        throw new InvalidOperationException("The load is not started.");
    }

    public abstract void Load();

    protected abstract ColumnCollectionBase CreateColumnCollection();

    protected abstract string QuoteName(string name);

    protected abstract string UnQuoteName(string name);

    protected abstract ColumnBase CreateColumn(string name, Type type);

    public abstract void FillColumnsFromSchema();

    public abstract void SetValue(int index, object value);

    public abstract void WriteRow();
  }
}
