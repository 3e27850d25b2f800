using System.Data.Common;
using ShimConnectionOptions = Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions;
using DataConnectionOptions = Devart.Data.ConnectionOptions;

namespace Devart.Data.Magento
{
  /// <summary>
  /// The Magento provider's connection factory (090 MagentoConnection's base takes <c>Instance</c>), the role of
  /// 080's BigcommerceProviderInfo: it parses the connection string into MagentoConnectionSettings and opens the
  /// inner connection of the chosen service version, the SOAP one (Ver1) or the REST one (Ver2).
  /// </summary>
  internal class MagentoProviderInfo : ProviderFactoryBase
  {
    public static MagentoProviderInfo Instance = new MagentoProviderInfo();

    private MagentoProviderInfo()
    {
    }

    public override DbProviderFactory GetDbProviderFactory()
    {
      return MagentoProviderFactory.Instance;
    }

    internal override Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger GetServiceProvider()
    {
      return MagentoMonitor.GetActive();
    }

    protected override ShimConnectionOptions CreateConnectionCore(string connectionString, ShimConnectionOptions options)
    {
      return new MagentoConnectionSettings(connectionString);
    }

    internal override IDataCommand CreateRowAdapter(DataConnectionOptions options)
    {
      MagentoConnectionSettings settings = (MagentoConnectionSettings)options;
      if (settings.ServiceVersion == MagentoServiceVersion.Ver2)
        return new Devart.Data.Magento2.MagentoConnection(settings);
      return new MagentoConnection2(settings);
    }

    protected override string GetProviderName()
    {
      return "Magento";
    }
  }
}
