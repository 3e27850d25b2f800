/*
 * Singleton provider entry point for "MailChimp". It exposes the DbProviderFactory and the
 * monitor, creates MailChimpConnection2 options from connection strings, and picks the connection
 * class to match the configured API version.
 */
using System.Data.Common;
using Devart.Common;
using Devart.Data;
using Devart.Data.Rest;

namespace Devart.Data.MailChimp
{
	internal class MailChimpProviderInfo : ProviderFactoryBase
	{
		public static MailChimpProviderInfo Instance = new MailChimpProviderInfo();

		private MailChimpProviderInfo()
		{
		}

		public override DbProviderFactory GetDbProviderFactory()
		{
			return MailChimpProviderFactory.Instance;
		}

		internal override Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger GetServiceProvider()
		{
			return MailChimpMonitor.GetInstance();
		}

		/// <summary>
		/// The options argument is ignored; only the connection string is used.
		/// </summary>
		protected override Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions CreateConnectionCore(string connectionString, Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions options)
		{
			return new MailChimpConnection2(connectionString);
		}

		internal override IDataCommand CreateRowAdapter(ConnectionOptions connectionOptions)
		{
			MailChimpConnection2 options = (MailChimpConnection2)connectionOptions;
			// API version 0 uses the MailChimpV2 connection; every other version uses the current
			// MailChimpConnection.
			if ((int)options.GetApiVersion() == 0)
			{
				return new Devart.Data.MailChimpV2.MailChimpConnection((MailChimpConnection2)connectionOptions);
			}
			return new MailChimpConnection((MailChimpConnection2)connectionOptions);
		}

		protected override string GetProviderName() => "MailChimp";
	}
}
