using System.Data.Common;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;
using ShimConnectionOptions = Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions;

#if EXTERNAL
namespace Devart.Data.ExactTarget
#else
namespace Devart.Data.ExactTarget
#endif
{
  internal sealed class ExactTargetProvider : ProviderBase
  {
    internal static readonly ExactTargetProvider Instance = new ExactTargetProvider();

    private ExactTargetProvider() {
    }

    internal override IDataCommand CreateRowAdapter(ConnectionOptions settings) {
      return new ExactTargetConnection((IExactTargetSettings)settings);
    }

    protected override ShimConnectionOptions CreateConnectionCore(string connectionString, ShimConnectionOptions options) {
      return new IExactTargetSettings(connectionString);
    }

    internal override MonitorLogger GetServiceProvider() {
      return ExactTargetSchemaProvider.Create();
    }

    public override DbProviderFactory GetDbProviderFactory() {
      return ExactTargetProviderFactory.Instance;
    }

    protected override string GetProviderName() {
      return "ExactTarget";
    }
  }
}
