/*
 * Provider factory that turns a connection string into Db2ConnectionSettings, builds each
 * connection as a Db2ProxyConnection, and creates schema providers from that proxy's server
 * version strings. It produces pooling information only when the settings allow it. The shared
 * Instance exposes the factory.
 */
using Devart.Common;
using System.Data.Common;

namespace Devart.Data.DB2
{
 internal class Db2ConnectionFactory : global::Devart.Common.ProviderFactoryBase
 {
  private const int DefaultTimeout = 30;

  public static Db2ConnectionFactory Instance = new Db2ConnectionFactory();

  protected override SchemaRequest CreateConnection(ConnectionStringOptions options, object owner, ConnectionContext connection)
  {
   return new Db2ProxyConnection(options);
  }

  protected override ConnectionStringOptions CreateOptions(string connectionString, ConnectionStringOptions baseOptions)
  {
   return new Db2ConnectionSettings(connectionString);
  }

  protected override ConnectionPoolInfo CreateConnectionInfo(ConnectionStringOptions options)
  {
   Db2ConnectionSettings settings = (Db2ConnectionSettings)options;
   if (settings.j())
   {
     return new ConnectionPoolInfo(false, settings.g(), settings.h(), settings.bjw(), settings.i(), false, true);
   }
   // Without pooling enabled in the settings, no pool info is returned.
   return null;
  }

  protected override SchemaProviderBase CreateCommand(SchemaRequest request)
  {
   // The request must be a Db2ProxyConnection, as CreateConnection returns; any other type fails
   // the cast.
   Db2ProxyConnection connection = (Db2ProxyConnection)request; string serverVersion = connection.GetServerVersion();
   string normalizedVersion = connection.GetNormalizedServerVersion();
   return new Db2SchemaProvider(serverVersion, normalizedVersion);
  }

  public override DbProviderFactory GetProviderFactory()
  {
   return Db2ProviderRegistry.Instance;
  }

  internal override MonitorBase GetMetaData()
  {
   return Db2Monitor.GetActiveMonitor();
  }
 }

}
