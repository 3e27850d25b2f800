using System;
using System.Data;
using Devart.Shell;
using Devart.SytaTor.DbObjects.SqlServer;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>
  /// The restore wizard's job that describes the source database: it reads the server's databases with their state
  /// and keeps the one of that name (Database; null when the server has none of that name).
  /// </summary>
  internal class DatabaseDescribeAction : NamedStatement
  {
    private readonly string databaseName;

    public DatabaseDescribeAction(string name, string databaseName, IDataConnectionSupport connectionSupport)
      : base(name, connectionSupport)
    {
      this.databaseName = databaseName;
    }

    public SqlDatabase Database { get; private set; }

    public override string GetQuery(IServerInformation serverInformation)
    {
      return SqlMetadataSql.GetDatabasesText(serverInformation, Devart.SytaTor.SqlServer.DatabaseTypes.All, false);
    }

    public override void ReadRow(IDataReader reader, IServerInformation serverInformation)
    {
      if (!string.Equals(reader.GetString(0), databaseName, StringComparison.OrdinalIgnoreCase))
        return;
      Database = new SqlDatabase(ServiceManager.GetContainer(Devart.Shell.Constants.SqlProviderId), databaseName, ConnectionSupport, serverInformation);
      Database.InitializeFromReader(reader);
    }
  }
}
