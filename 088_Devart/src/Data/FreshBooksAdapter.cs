/*
 * Connects the shared provider framework to FreshBooks. ProviderBase creates wrapped pooled
 * connections, turns pooling options into pool settings and builds metadata services from the
 * provider name. FreshBooksProvider is a single shared instance that parses connection strings
 * into FreshBooksOptions and picks the classic or current API connection from them.
 */
#region Using Directives
using System.Data.Common;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;
using ShimConnectionOptions = Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions;
#endregion

namespace Devart.Data
{
	internal abstract class ProviderBase : ProviderFactoryBase
	{
		protected override PooledConnection CreateCommandResult(ShimConnectionOptions options, object state, ConnectionRequest context)
		{
			return new WrappedConnection(this, options);
		}

		protected override PoolSettings TryCreateRowUpdateInfo(ShimConnectionOptions options)
		{
			ConnectionOptions osc = (ConnectionOptions)options;
			// With pooling off, no settings are returned. Otherwise the minimum and maximum size,
			// timeout and lifetime come straight from the options.
			if (osc.Pooling)
				return new PoolSettings(false, osc.MinPoolSize, osc.MaxPoolSize, osc.ConnectionTimeout, osc.ConnectionLifetime, false, true);
			return null;
		}
		
		internal abstract override IDataCommand CreateRowAdapter(ConnectionOptions parameters);

		protected abstract override string GetProviderName();

		protected override Devart.Common.Devart.Data.SqlShim1294312.ConnectionOwner CreateProviderServices(PooledConnection command)
		{
			return new SqlMetaDataProvider(GetProviderName());
		}
	}
}

namespace Devart.Data.FreshBooks
{
	internal class FreshBooksProvider : ProviderBase
	{
		public static FreshBooksProvider Instance = new FreshBooksProvider();

		private FreshBooksProvider() { }

		public override System.Data.Common.DbProviderFactory GetDbProviderFactory()
		{
			return FreshBooksProviderFactories.Instance;
		}

		internal override MonitorLogger GetServiceProvider()
		{
			return FreshBooksMonitor.Instance;
		}

		protected override ShimConnectionOptions CreateConnectionCore(string connectionString, ShimConnectionOptions options)
		{
			// The options argument is not used; a new FreshBooksOptions is parsed from the string
			// on each call.
			return new FreshBooksOptions(connectionString);
		}

		internal override IDataCommand CreateRowAdapter(Devart.Data.ConnectionOptions parameters)
		{
			FreshBooksOptions csd = (FreshBooksOptions)parameters;

			// Only the Classic API version gets the XML-based ClassicConnection; every other
			// version gets FreshBooksConnection.
			if (csd.ApiVersion == APIVersion.Classic)
				return new Devart.Data.FreshBooksClassic.ClassicConnection(csd);
			else
				return new FreshBooksConnection(csd);
		}

		protected override string GetProviderName()
		{
			return "FreshBooks";
		}
	}
}
