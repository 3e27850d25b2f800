/*
 * Plugs BigQuery-specific pieces into the shared provider base. One static instance hands out the
 * ADO.NET factory, a syntax service, settings parsed from a connection string, a command executor
 * and a schema provider tagged with the provider name.
 */
namespace Devart.Data.BigQuery
{
	using Devart.Common;
	using ShimConnectionOptions = Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions;
	using Devart.Data;
	using System.Data.Common;

	internal class BigQueryProvider : Devart.Data.ProviderFactoryBase
	{
		/// <summary>
		/// Shared instance; the private constructor below stops other code from creating more.
		/// </summary>
		public static BigQueryProvider Instance = new BigQueryProvider();

		private BigQueryProvider()
		{
		}

		public override DbProviderFactory GetDbProviderFactory()
		{
			return BigQueryProviderFactory.Instance;
		}

		internal override Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger GetServiceProvider()
		{
			return BigQuerySyntax.GetInstance();
		}

		/// <summary>
		/// The incoming options are ignored, and settings are always rebuilt from the string.
		/// </summary>
		protected override ShimConnectionOptions CreateConnectionCore(string connectionString, ShimConnectionOptions options)
		{
			return new ConnectionSettings(connectionString);
		}

		internal override IDataCommand CreateRowAdapter(Devart.Data.ConnectionOptions options)
		{
			// The cast expects the settings made by CreateConnectionCore; any other options type
			// throws InvalidCastException.
			return new CommandExecutor((ConnectionSettings)options);
		}

		protected override Devart.Common.Devart.Data.SqlShim1294312.ConnectionOwner CreateProviderServices(Devart.Common.Devart.Data.SqlShim1294312.PooledConnection connection)
		{
			return new BigQuerySchemaProvider(this.GetProviderName());
		}

		protected override string GetProviderName()
		{
			return "Big Query";
		}
	}
}
