/*
 * Abstract base that wires provider services into the core. It creates a connection adapter as the
 * host, a schema reader named by the subclass's GetProviderName, and a query cache key built from
 * the connection's cache settings. Subclasses supply the command builder and the provider name.
 */
namespace Devart.Data
{
	using Devart.Common;
	using Devart.Common.Devart.Data.SqlShim1285591;
	using Devart.Data;
	using System.Data.Common;

	internal abstract class ProviderServicesBase : ProviderServicesCore
	{
		internal abstract BigQueryCommandBuilder CreateCommandBuilder(ConnectionInfo A_0);

		protected ProviderServicesBase()
		{
		}

		protected override ProviderHost CreateProviderHost(ConnectionOptionsBase A_0, object A_1, ProviderHostContext A_2)
		{
			return new ProviderConnectionAdapter(this, A_0);
		}

		protected override QueryCacheKey CreateQueryCacheKey(ConnectionOptionsBase A_0)
		{
			ConnectionInfo connectionInfo = (ConnectionInfo)A_0;
			QueryCacheKey result;
			// A null result means no query cache for this connection; the cast above throws if the
			// options are not ConnectionInfo.
			if (connectionInfo.IsCacheEnabled())
			{
				result = new QueryCacheKey(false, connectionInfo.GetCacheSize(), connectionInfo.GetCacheTimeout(), connectionInfo.GetCacheRowLimit(), connectionInfo.GetCacheStartRow(), false, true);
			}
			else
			{
				result = null;
			}
			return result;
		}

		protected override SchemaProviderBase CreateSchemaProvider(ProviderHost A_0)
		{
			return new ProviderSchemaReader(this.GetProviderName());
		}

		protected abstract string GetProviderName();
	}
}
