using System.Data.Common;
using ShimConnectionOptions = Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions;
using DataConnectionOptions = Devart.Data.ConnectionOptions;

namespace Devart.Data.Sugar
{
  /// <summary>
  /// The Sugar provider's connection factory (105 SugarConnection2's base takes <c>Instance</c>), the role of
  /// 080's BigcommerceProviderInfo: it parses the connection string into RestConnectionOptions and opens the
  /// REST connection (SugarConnection).
  /// </summary>
  internal sealed class SugarDriver : ProviderFactoryBase
  {
    public static readonly SugarDriver Instance = new SugarDriver();

    private SugarDriver()
    {
    }

    public override DbProviderFactory GetDbProviderFactory()
    {
      return SugarProviderFactory.Instance;
    }

    /// <summary>No monitor: the part holds none.</summary>
    internal override Devart.Common.Devart.Data.SqlShim1294312.MonitorLogger GetServiceProvider()
    {
      return null;
    }

    protected override ShimConnectionOptions CreateConnectionCore(string connectionString, ShimConnectionOptions options)
    {
      return new RestConnectionOptions(connectionString);
    }

    internal override IDataCommand CreateRowAdapter(DataConnectionOptions options)
    {
      return new SugarConnection((RestConnectionOptions)options);
    }

    protected override string GetProviderName()
    {
      return "Sugar";
    }
  }
}
