using Devart.Common;
using System.Data.Common;

namespace Devart.Data.DB2
{
 internal class Db2ConnectionFactory : IConnectionPool
 {
  private const int DefaultTimeout = 30;

  /// <summary>
  /// Shared instance used by callers instead of constructing new factories.
  /// </summary>
  public static Db2ConnectionFactory Instance = new Db2ConnectionFactory();

  protected override ConnectionContext CreateStatement(ConnectionOptions options, object owner, ConnectionBase connection)
  {
   // The proxy is built from the options alone.
   return new Db2ProxyConnection(options);
  }

  protected override ConnectionOptions CreateStatementFromText(string connectionString, ConnectionOptions baseOptions)
  {
   return new Db2ConnectionSettings(connectionString);
  }

  protected override PoolOptions CreateStatementInfo(ConnectionOptions options)
  {
   Db2ConnectionSettings settings = (Db2ConnectionSettings)options;
   if (settings.j())
   {
     return new PoolOptions(false, settings.g(), settings.h(), settings.bjw(), settings.i(), false, true);
   }
   // Settings that fail the j() check get no pool options.
   return null;
  }

  protected override SchemaProviderBase CreateTypeInfo(ConnectionContext connection)
  {
   string serverVersion = connection.GetServerVersion();
   string normalizedVersion = connection.GetNormalizedServerVersion();
   // The schema provider receives both the raw and the normalized server version.
   return new Db2SchemaProvider(serverVersion, normalizedVersion);
  }

  public override DbProviderFactory ProviderFactory()
  {
   return Db2ProviderRegistry.b;
  }

  internal override Devart.Common.@as GetTransactionHelper()
  {
   return Db2Monitor.GetActiveMonitor();
  }
 }

}
