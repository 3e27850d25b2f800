/*
 * Provides the shared connection-factory behaviour for the providers: each pooled connection is a
 * WrappedConnection, pool settings are built from the options only when pooling is on, and
 * provider services are a metadata provider named by the subclass.
 */
using Devart.Common.Devart.Data.SqlShim1294312;
using ShimConnectionOptions = Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions;

namespace Devart.Data
{
  internal abstract class ProviderFactoryBase : ConnectionFactory
  {
    internal abstract IDataCommand CreateRowAdapter(ConnectionOptions options);

    protected abstract string GetProviderName();

    protected override PooledConnection CreateCommandResult(ShimConnectionOptions options, object owner, ConnectionRequest request)
    {
      return new WrappedConnection(this, options);
    }

    protected override PoolSettings TryCreateRowUpdateInfo(ShimConnectionOptions options)
    {
      // The options must be Devart.Data.ConnectionOptions, such as those created by the provider's
      // CreateConnectionCore; other option types throw InvalidCastException here.
      ConnectionOptions connectionOptions = (ConnectionOptions)options;
      if (connectionOptions.Pooling)
        return new PoolSettings(false, connectionOptions.MinPoolSize, connectionOptions.MaxPoolSize, connectionOptions.ConnectionTimeout, connectionOptions.ConnectionLifetime, false, true);
      // Null signals that no pool is used when Pooling is off.
      return null;
    }

    protected override ConnectionOwner CreateProviderServices(PooledConnection connection)
    {
      return new SqlMetaDataProvider(GetProviderName());
    }
  }
}
