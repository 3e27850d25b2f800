/*
 * Singleton factory shared by every MailChimpConnection: it parses connection strings into
 * MailChimpConnectionOptions, supplies the monitor, provider factory and product name, and chooses
 * the service implementation by the parsed API version.
 */
using Devart.Common;

namespace Devart.Data.MailChimp
{
  internal class MailChimpConnectionFactory : SqlShimConnectionFactory
  {
    public static MailChimpConnectionFactory SingletonInstance = new MailChimpConnectionFactory();

    private MailChimpConnectionFactory()
    {
    }

    public override System.Data.Common.DbProviderFactory ProviderFactory
    {
      get { return MailChimpProviderFactory.Instance; }
    }

    #region Overrides

    internal override DbMonitor MonitorInstance
    {
      get
      {
        return MailChimpMonitor.SingletonInstance;
      }
    }

    protected override ConnectionOptions CreateConnectionOptions(string connectionString, ConnectionOptions previous)
    {
      // The previous options are ignored, so each connection string is parsed from scratch.
      return new MailChimpConnectionOptions(connectionString);
    }

    internal override IService CreateService(SqlShimConnectionOptions options)
    {
      // Version v2 gets the service from the MailChimpV2 namespace; every other version gets this
      // namespace's MailChimpService.
      if (((MailChimpConnectionOptions)options).APIVersion == APIVersion.v2)
        return new Devart.Data.MailChimpV2.MailChimpService((MailChimpConnectionOptions)options);

      return new MailChimpService((MailChimpConnectionOptions)options);
    }

    protected override string DataSourceProductName
    {
      get { return "MailChimp"; }
    }
    #endregion
  }
}
