#region Using Directives
using System.Data.Common;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;
#endregion

namespace Devart.Data
{
	/// <summary>
	/// Shared base that maps connection options to shim commands, proxy settings and metadata.
	/// </summary>
	internal abstract class ProviderBase : ShimProviderBase
	{
		protected override ShimCommand CreateCommand(ShimConnectionOptions options, object state, ShimCommandContext context)
		{
			return new ProviderCommand(this, options);
		}

		protected override ShimConnectionInfo GetConnectionInfo(ShimConnectionOptions options)
		{
			ConnectionOptions osc = (ConnectionOptions)options;
			// Connection info is returned only when a proxy is used. Null means a direct
			// connection.
			if (osc.UseProxy)
				return new ShimConnectionInfo(false, osc.ProxyHost, osc.ProxyPort, osc.ProxyUser, osc.ProxyPassword, false, true);
			return null;
		}
		
		internal abstract IConnection CreateConnection(ConnectionOptions parameters);

		protected abstract string ProviderName { get; }

		protected override ShimMetaData CreateMetaDataProvider(ShimCommand command)
		{
			return new ProviderMetaData(ProviderName);
		}
	}
}

namespace Devart.Data.FreshBooks
{
	internal class FreshBooksProvider : ProviderBase
	{
		/// <summary>
		/// Single shared instance; the constructor is private.
		/// </summary>
		public static FreshBooksProvider Instance = new FreshBooksProvider();

		private FreshBooksProvider() { }

		public override System.Data.Common.DbProviderFactory GetProviderFactory
		{
			get { return FreshBooksProviderFactories.Instance; }
		}

		internal override Devart.Common.MonitorBase GetMonitor
		{
			get { return FreshBooksMonitor.Instance; }
		}

		protected override ShimConnectionOptions CreateOptions(string connectionString, ShimConnectionOptions options)
		{
			return new FreshBooksOptions(connectionString);
		}

		internal override IConnection CreateConnection(Devart.Data.ConnectionOptions parameters)
		{
			FreshBooksOptions csd = (FreshBooksOptions)parameters;

			// Picks the implementation by API version: Classic gets the XML client, and every
			// other value gets the newer connection.
			if (csd.ApiVersion == APIVersion.Classic)
				return new Devart.Data.FreshBooksClassic.ClassicConnection(csd);
			else
				return new FreshBooksConnection(csd);
		}

		protected override string ProviderName
		{
			get { return "FreshBooks"; }
		}
	}
}
