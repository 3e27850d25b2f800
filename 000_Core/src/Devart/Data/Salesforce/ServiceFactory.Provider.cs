using System.Data.Common;
using Devart.Common.Devart.Data.SqlShim1294312;
using ShimConnectionOptions = Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions;

namespace Devart.Data.Salesforce
{
  /// <summary>
  /// The rest of 104's ServiceFactory, the Salesforce connection factory (SalesforceConnection2 opens
  /// through it), on 088's ProviderBase as FreshBooksProvider: it reads the settings, opens a
  /// SalesforceConnection session, and pools sessions unless SetPooling(false) was called.
  /// </summary>
  internal sealed partial class ServiceFactory
  {
    private volatile bool pooling = true;

    internal void SetPooling(bool value)
    {
      pooling = value;
      if (!value)
        ClearAllPools();
    }

    public override DbProviderFactory GetDbProviderFactory()
    {
      return SalesforceProviderFactory.Instance;
    }

    internal override MonitorLogger GetServiceProvider()
    {
      return SalesforceMonitor.GetInstance();
    }

    protected override ShimConnectionOptions CreateConnectionCore(string connectionString, ShimConnectionOptions options)
    {
      return new SalesforceConnectionSettings(connectionString);
    }

    internal override IDataCommand CreateRowAdapter(global::Devart.Data.ConnectionOptions options)
    {
      return new SalesforceConnection((SalesforceConnectionSettings)options);
    }

    protected override PoolSettings TryCreateRowUpdateInfo(ShimConnectionOptions options)
    {
      return pooling ? base.TryCreateRowUpdateInfo(options) : null;
    }

    protected override string GetProviderName()
    {
      return "Salesforce";
    }
  }
}
