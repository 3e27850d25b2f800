/*
 * Supplies the Bigcommerce-specific pieces that the shared provider factory base asks for: the
 * ADO.NET factory, the monitor, options parsed from a connection string, the connection object
 * built from those options, and the provider name.
 */
using System.Data.Common;

using Devart.Common;
using ShimConnectionOptions = Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions;
using DataConnectionOptions = Devart.Data.ConnectionOptions;

namespace Devart.Data.Bigcommerce
{
  internal class BigcommerceProviderInfo : ProviderFactoryBase
  {
    /// <summary>
    /// One shared instance; the private constructor prevents others from being created.
    /// </summary>
    public static BigcommerceProviderInfo Instance = new BigcommerceProviderInfo();

    private BigcommerceProviderInfo()
    {
    }

    public override DbProviderFactory GetDbProviderFactory()
    {
      return BigcommerceProviderFactory.Instance;
    }

    internal override Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger GetServiceProvider()
    {
      return BigcommerceDbMonitor.GetInstance();
    }

    protected override ShimConnectionOptions CreateConnectionCore(string connectionString, ShimConnectionOptions options)
    {
      // Builds fresh options from the connection string alone; the options argument passed in is
      // not used.
      return new BigcommerceOptions(connectionString);
    }

    internal override IDataCommand CreateRowAdapter(DataConnectionOptions options)
    {
      // Assumes the options came from CreateConnectionCore, so the cast to BigcommerceOptions
      // succeeds.
      return new BigcommerceConnection((BigcommerceOptions)options);
    }

    protected override string GetProviderName()
    {
      return "Bigcommerce";
    }
  }
}
