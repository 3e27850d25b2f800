using System.Data.Common;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The Oracle loader's base, which no file holds: written from its one subclass OracleDbLoader (its
  /// overrides, joined to Devart.Common.DataLoader's names, and its base calls). It is DataLoader with the
  /// keys of the loader's notify and rows-loaded handlers in its Events, whether a load has been started
  /// on the server, and the connection and target table under the names OracleDbLoader calls.
  /// </summary>
  internal abstract class OracleLoaderBase : DataLoader
  {
    public static readonly object NotifyEventKey = new object();
    public static readonly object RowsLoadedEventKey = new object();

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
