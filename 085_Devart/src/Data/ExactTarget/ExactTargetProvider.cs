using System.Data.Common;
using Devart.Common;

#if EXTERNAL
namespace Devart.Data.ExactTarget
#else
namespace Devart.Data.ExactTarget
#endif
{
  internal sealed class ExactTargetProvider : ProviderBase2
  {
    internal static readonly ExactTargetProvider Instance = new ExactTargetProvider();

    private ExactTargetProvider() {
    }

    internal override IConnection CreateConnection(ISettingsSource settings) {
      return new ExactTargetConnection((IExactTargetSettings)settings);
    }

    protected override ConnectionOptionsBase CreateConnectionBuilder(string connectionString, ConnectionOptionsBase options) {
      return new IExactTargetSettings(connectionString);
    }

    internal override MetadataProviderBase GetSchemaProvider {
      get { return ExactTargetSchemaProvider.Create(); }
    }

    public override DbProviderFactory GetProviderFactory {
      get { return ExactTargetProviderFactory.Instance; }
    }

    protected override string GetProviderName {
      get { return "ExactTarget"; }
    }
  }
}
