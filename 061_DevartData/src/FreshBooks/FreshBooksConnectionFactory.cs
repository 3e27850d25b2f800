/*
 * A singleton that specializes the shared SqlShim connection plumbing for FreshBooks. It parses
 * connection strings into FreshBooksConnectionOptions, builds a FreshBooksService from those
 * options, and supplies the provider factory, the monitor and the product name.
 */
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.FreshBooks
{
  internal class FreshBooksConnectionFactory : SqlShimConnectionFactory
  {
    private FreshBooksConnectionFactory()
    {
    }

    public override DbProviderFactory ProviderFactory
    {
      get { return FreshBooksProviderFactory.Instance; }
    }

    internal override DbMonitor MonitorInstance
    {
      get
      {
        return FreshBooksMonitor.SingletonInstance;
      }
    }

    protected override ConnectionOptions CreateConnectionOptions(string connectionString, ConnectionOptions previous)
    {
      // The previous options are ignored, and every string is parsed from scratch.
      return new FreshBooksConnectionOptions(connectionString);
    }

    internal override IService CreateService(SqlShimConnectionOptions options)
    {
      return new FreshBooksService((FreshBooksConnectionOptions)options);
    }

    protected override string DataSourceProductName
    {
      get { return "FreshBooks"; }
    }

    public static FreshBooksConnectionFactory SingletonInstance = new FreshBooksConnectionFactory();
  }
}
