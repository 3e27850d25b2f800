using Devart.Common.Devart.Data.SqlShim1294312;
using ShimConnectionOptions = Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// The Marketo connection factory (093's MarketoConnection passes it to DataConnection), on
  /// 088's ProviderBase as Zoho's and ExactTarget's: it reads the options and opens the REST
  /// connection MarketoConnection2. No monitor, as Zoho's.
  /// </summary>
  internal sealed class MarketoProvider : ProviderBase
  {
    public static readonly MarketoProvider Instance = new MarketoProvider();

    private MarketoProvider() { }

    public override System.Data.Common.DbProviderFactory GetDbProviderFactory()
    {
      return MarketoProviderFactory.Instance;
    }

    internal override MonitorLogger GetServiceProvider()
    {
      return null;
    }

    protected override ShimConnectionOptions CreateConnectionCore(string connectionString, ShimConnectionOptions options)
    {
      return new MarketoConnectionOptions(connectionString);
    }

    internal override IDataCommand CreateRowAdapter(ConnectionOptions parameters)
    {
      return new MarketoConnection2((MarketoConnectionOptions)parameters);
    }

    protected override string GetProviderName()
    {
      return MarketoConnection2.ProviderName;
    }
  }
}
