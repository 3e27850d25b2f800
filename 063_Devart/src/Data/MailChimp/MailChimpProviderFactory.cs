using System;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Represents a set of methods for creating instances of the MailChimp provider's implementation of the data source classes.
  /// </summary>
  internal class MailChimpProviderFactory : EntityServiceProviderFactory
  {
    /// <summary>
    /// Shared by every factory instance and loaded on the first GetService call.
    /// </summary>
    private static object entityService = null;

    /// <summary>
    /// Provides the instance of Factory.
    /// </summary>
    public static MailChimpProviderFactory Instance = new MailChimpProviderFactory();

    /// <summary>
    /// Initializes a new instance of MailChimpProviderFactory.
    /// </summary>
    public MailChimpProviderFactory()
    {
    }

    /// <summary>
    /// Creates a new instance of an DbConnection.
    /// </summary>
    /// <returns>A new instance of an DbConnection.</returns>
    public override DbConnection CreateConnection()
    {
      return new MailChimpConnection3();
    }

    /// <summary>
    /// Creates a new instance of an DbCommand.
    /// </summary>
    /// <returns>A new instance of an DbCommand.</returns>
    public override DbCommand CreateCommand()
    {
      return new MailChimpCommand();
    }

    /// <summary>
    /// Creates a new instance of an DbConnectionStringBuilder.
    /// </summary>
    /// <returns>A new instance of an DbConnectionStringBuilder.</returns>
    public override DbConnectionStringBuilder CreateConnectionStringBuilder()
    {
      return new MailChimpConnectionStringBuilder();
    }

    /// <summary>
    /// Returns a strongly-typed DataAdapter instance.
    /// </summary>
    /// <returns>A strongly-typed DataAdapter instance.</returns>
    public override DbDataAdapter CreateDataAdapter()
    {
      return new MailChimpDataAdapter();
    }

    /// <summary>
    /// Returns a strongly-typed Parameter instance.
    /// </summary>
    /// <returns>A strongly-typed Parameter instance.</returns>
    public override DbParameter CreateParameter()
    {
      return new MailChimpParameter();
    }

    /// <summary>
    /// Returns a strongly-typed CommandBuilder instance.
    /// </summary>
    /// <returns>A strongly-typed CommandBuilder instance.</returns>
    public override DbCommandBuilder CreateCommandBuilder()
    {
      return new MailChimpCommandBuilder();
    }
    /// <summary>
    /// Returns the same entity service for any requested type, loading it once and reusing it
    /// afterwards.
    /// </summary>
    protected override object GetService(Type serviceType)
    {
      if (entityService == null)
        entityService = GetEntityServices("MailChimp", "1.0.0.0");
      return entityService;
    }

  }
}
