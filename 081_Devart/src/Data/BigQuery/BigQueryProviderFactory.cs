using System;
using System.Data.Common;
using System.Security.Permissions;

using Devart.Common;

namespace Devart.Data.BigQuery
{
  /// <summary>
  /// Creates the provider's connection, command, parameter and adapter objects.
  /// </summary>
  class BigQueryProviderFactory : EntityServiceProviderFactory
  {
    /// <summary>
    /// Creates a new instance of a BigQueryConnection.
    /// </summary>
    /// <returns>A BigQueryConnection object that can be used to open the data source.</returns>
    public override DbConnection CreateConnection()
    {
      return new BigQueryConnection();
    }

    /// <summary>
    /// Creates a new instance of a BigQueryCommand object.
    /// </summary>
    /// <returns>A BigQueryCommand object</returns>
    public override DbCommand CreateCommand()
    {
      return new BigQueryCommand();
    }

    /// <summary>
    /// Creates a new instance of a BigQueryConnectionStringBuilder.
    /// </summary>
    /// <returns>An instance of BigQueryConnectionStringBuilder</returns>
    public override DbConnectionStringBuilder CreateConnectionStringBuilder()
    {
      return new BigQueryConnectionStringBuilder();
    }

    /// <summary>
    /// Creates a new instance of a BigQueryDataAdapter object.
    /// </summary>
    /// <returns>A BigQueryDataAdapter object.</returns>
    public override DbDataAdapter CreateDataAdapter()
    {
      return new BigQueryDataAdapter();
    }

    /// <summary>
    /// Creates a new instance of a BigQueryParameter object.
    /// </summary>
    /// <returns>A BigQueryParameter object.</returns>
    public override DbParameter CreateParameter()
    {
      return new BigQueryParameter();
    }

    /// <summary>
    /// Creates a new instance of a BigQueryCommandBuilder object.
    /// </summary>
    /// <returns>A BigQueryCommandBuilder object</returns>
    public override DbCommandBuilder CreateCommandBuilder()
    {
      return new BigQueryCommandBuilder();
    }

    /// <summary>
    /// Shared default instance; further instances can still be created.
    /// </summary>
    public static BigQueryProviderFactory Instance = new BigQueryProviderFactory();

    protected override object GetService(Type serviceType)
    {
      // The service is created lazily once and cached in a static field shared by all factory
      // instances, without locking.
      if (service == null)
      {
        string s = "BigQuery"; string s1 = "1.0.0.0";
        service = GetEntityServices(s, s1);
      }

      return service;
    }

    static object service = null;
  }
}
