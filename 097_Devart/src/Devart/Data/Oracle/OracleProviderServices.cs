/*
 * Supplies the Oracle-specific parts of a generic provider-services layer: options parsed from a
 * connection string, pool settings, per-command connection handles linked to a parent connection,
 * command validation, and the factory, metadata and type-info singletons. Callers reach it only
 * through the static Instance, since the constructor is private.
 */
using Devart.Common;

namespace Devart.Data.Oracle
{
  internal sealed class OracleProviderServices : DbProviderServices
  {
    private const int DefaultNetworkTimeout = 30;
    
    private OracleProviderServices()
    {
    }

    protected override ProviderConnectionOptions CreateConnectionOptions(string connectionString, ProviderConnectionOptions options)
    {
      return new LoginInfo(connectionString);
    }

    protected override ConnectionPoolInfo CreateConnectionInfo(ProviderConnectionOptions options)
    {
      LoginInfo loginInfo = (LoginInfo)options;
      // Pool info is built only when pooling is on, no session pooling mode is set and no logical
      // transaction id is present; otherwise null is returned.
      if (loginInfo.IsPoolingEnabled() && string.IsNullOrEmpty(loginInfo.SessionPoolingMode) 
        && !loginInfo.HasLogicalTransactionId)
      {
        return new ConnectionPoolInfo(false, loginInfo.ConnectionString, loginInfo.Password, loginInfo.FetchAll, loginInfo.ConnectionTimeout, false, true);
      }
      return null;
    }

    public override System.Data.Common.DbProviderFactory GetProviderFactory()
    {
      return OracleProviderFactory.Instance;
    }

    protected override ProviderCommandInfo CreateCommandInfo(ProviderConnectionInfo info)
    {
      OracleConnectionInfo connectionInfo = (OracleConnectionInfo)info;
      return new OracleCommandInfo(connectionInfo.GetServerVersion(), connectionInfo.GetServerName(), connectionInfo.Options.UserId, connectionInfo.Options.Schema);
    }
	
    protected override ProviderConnectionInfo CreateCommandHandle(ProviderConnectionOptions options, object transaction, ConnectionRegistry registry)
    {
      OracleConnectionInfo parentInfo = null;
      // With a registry, the registry is cast to OracleConnection and its inner connection's info
      // becomes the parent of the new handle; without one, the parent stays null.
      if (registry != null)
      {
        OracleConnection oraConn = ((OracleConnection)registry).InnerConnection;
        if (oraConn != null)
        {
          parentInfo = oraConn.GetConnectionInfo();
        }
      }
      return new OracleConnectionInfo((LoginInfo)options, parentInfo);
    }

    protected internal override bool TryValidateCommand(ProviderConnectionInfo info)
    {
      // Any exception from CanExecuteMethod becomes false, so validation itself never throws.
      try
      {
        ((OracleConnectionInfo)info).CanExecuteMethod();
      }
      catch
      {
        return false;
      }
      return true;
    }

    internal override MetaDataProvider GetMetaDataProvider()
    {
      return TraceHelper.GetInstance();
    }

    internal override TypeInfoProvider GetTypeInfoProvider()
    {
      return OracleProductInfo.Instance;
    }

    /// <summary>
    /// The single shared instance.
    /// </summary>
    static public OracleProviderServices Instance = new OracleProviderServices();
  }
}
