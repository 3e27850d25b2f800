using Devart.Common.Devart.Data.SqlShim1294312;
using ShimConnectionOptions = Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// The QuickBooks connection factory (099 QuickBooksConnection2 is made on it), on 088's
  /// ProviderBase as the Zoho one: it reads the options (QuickBooksConnectionStringBuilder2) and
  /// opens the REST connection QuickBooksConnection.
  /// </summary>
  internal sealed class QuickBooksConnectionFactory : ProviderBase
  {
    public static readonly QuickBooksConnectionFactory Instance = new QuickBooksConnectionFactory();

    private QuickBooksConnectionFactory() { }

    public override System.Data.Common.DbProviderFactory GetDbProviderFactory()
    {
      return QuickBooksProviderFactory.Instance;
    }

    /// <summary>No monitor: none of 099's files holds one.</summary>
    internal override MonitorLogger GetServiceProvider()
    {
      return null;
    }

    protected override ShimConnectionOptions CreateConnectionCore(string connectionString, ShimConnectionOptions options)
    {
      return new QuickBooksConnectionStringBuilder2(connectionString);
    }

    internal override IDataCommand CreateRowAdapter(ConnectionOptions parameters)
    {
      return new QuickBooksConnection((QuickBooksConnectionStringBuilder2)parameters);
    }

    protected override string GetProviderName()
    {
      return "QuickBooks";
    }
  }
}
