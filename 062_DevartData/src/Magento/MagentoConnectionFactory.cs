/*
 * Supplies the Magento-specific pieces that the shared connection factory asks for: services,
 * parsed connection options, monitor, provider factory and product name.
 */
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.Magento
{
	internal sealed class MagentoConnectionFactory : SqlShimConnectionFactory
	{
		/// <summary>
		/// Private, so SingletonInstance is the only instance; MagentoConnection passes it to its
		/// base constructor.
		/// </summary>
		MagentoConnectionFactory()
		{
		}

		#region Overrides

		internal override IService CreateService(SqlShimConnectionOptions options)
		{
			// The cast expects options built by CreateConnectionOptions below.
			return new MagentoService((MagentoConnectionOptions)options);
		}

		protected override ConnectionOptions CreateConnectionOptions(string connectionString, ConnectionOptions previous)
		{
		    // The previous options are ignored; each string is parsed afresh.
		    return new MagentoConnectionOptions(connectionString);
		}

		internal override DbMonitor MonitorInstance
		{
			get { return MagentoMonitor.SingletonInstance; }
		}

        public override DbProviderFactory ProviderFactory
        {
            get { return MagentoProviderFactory.Instance; }
        }

		protected override string DataSourceProductName
		{
			get { return "Magento"; }
		}

		#endregion

		#region Singleton

		internal static MagentoConnectionFactory SingletonInstance = new MagentoConnectionFactory();

	    #endregion
	}
}
