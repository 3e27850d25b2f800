using System.Data.Common;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The Oracle loader's base, which no file holds: written from its one subclass OracleDbLoader (its
  /// overrides, joined to Devart.Common.DataLoader's names, and its base calls). It is DataLoader with the
  /// keys of the loader's notify and rows-loaded handlers in its Events, whether a load has been started
  /// on the server, and the connection and target table under the names OracleDbLoader calls; its checks
  /// (a table named, a connection given and open) and a column's index by name, as DataLoader.SetValue
  /// finds it.
  /// </summary>
  internal abstract class OracleLoaderBase : DataLoader
  {
    public static readonly object NotifyEventKey = new object();
    public static readonly object RowsLoadedEventKey = new object();

    protected OracleLoaderBase()
    {
    }

    protected OracleLoaderBase(string table, DbConnection connection)
    {
      TableName = table;
      Connection = connection;
    }

    protected ColumnCollectionBase GetColumnList()
    {
      return Columns;
    }

    protected int IndexOfColumn(string name)
    {
      int index = Columns.IndexOfName(QuoteColumnName(name));
      if (index < 0)
        index = Columns.IndexOfName(name);
      if (index < 0)
        throw new System.ArgumentException("Unknown column " + name + ".", "name");
      return index;
    }

    protected void TableUninitialized()
    {
      if (string.IsNullOrEmpty(TableName))
        throw new System.InvalidOperationException("The loader's table is not named.");
    }

    protected void ConnectionMustBeSpecified()
    {
      if (Connection == null)
        throw new System.InvalidOperationException("The loader has no connection.");
    }

    protected void ConnectionMustBeOpenAndTableSpecified()
    {
      TableUninitialized();
      ConnectionMustBeSpecified();
      ((OracleConnection)Connection).ConnectionMustBeOpen();
    }

    /// <summary>True from a load's start on the server until it is completed.</summary>
    protected bool IsCoreStarted { get; set; }

    protected DbConnection GetDbConnection()
    {
      return Connection;
    }

    protected void SetDbConnection(DbConnection value)
    {
      Connection = value;
    }

    protected string GetTable()
    {
      return TableName;
    }

    protected void SetTable(string value)
    {
      TableName = value;
    }
  }
}
