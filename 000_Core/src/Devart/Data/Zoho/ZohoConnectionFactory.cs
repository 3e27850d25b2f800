using Devart.Common.Devart.Data.SqlShim1294312;
using ShimConnectionOptions = Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// The Zoho connection factory (108 ZohoConnection2 reads it as <c>Instance</c>), on 088's
  /// ProviderBase as FreshBooksProvider: it reads the options and opens the API the API Version
  /// setting names, API 1's ZohoProvider or API 2's ZohoConnection.
  /// </summary>
  internal sealed class ZohoConnectionFactory : ProviderBase
  {
    public static readonly ZohoConnectionFactory Instance = new ZohoConnectionFactory();

    private ZohoConnectionFactory() { }

    public override System.Data.Common.DbProviderFactory GetDbProviderFactory()
    {
      return ZohoProviderFactory.Instance;
    }

    /// <summary>No monitor: 108's ZohoDbMonitor stands on a DbMonitor of another version.</summary>
    internal override MonitorLogger GetServiceProvider()
    {
      return null;
    }

    protected override ShimConnectionOptions CreateConnectionCore(string connectionString, ShimConnectionOptions options)
    {
      return new ZohoSessionContext(connectionString);
    }

    internal override IDataCommand CreateRowAdapter(ConnectionOptions parameters)
    {
      ZohoSessionContext options = (ZohoSessionContext)parameters;
      if (options.ApiVersion() == ZohoAPIVersion.v2)
        return new ZohoConnection(options);
      return new APIVersion1.ZohoProvider(options);
    }

    protected override string GetProviderName()
    {
      return "Zoho";
    }
  }
}
