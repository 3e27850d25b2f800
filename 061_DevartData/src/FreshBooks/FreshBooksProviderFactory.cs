using System;
using System.Data.Common;

namespace Devart.Data.FreshBooks
{

  /// <summary>
  /// Represents a set of methods for creating instances of provider's implementation of the data source
  /// classes.
  /// </summary>
  public class FreshBooksProviderFactory : SqlShimProviderFactory
  {
    #region Fields
    /// <summary>
    /// Gets the singleton object <see langword="FreshBooksProviderFactory"/>.
    /// </summary>
    public static FreshBooksProviderFactory Instance = new FreshBooksProviderFactory();

    /// <summary>
    /// Static, so one entity service is shared by every factory instance once created.
    /// </summary>
    private static object entityService = null;

    #endregion
    
    #region Methods
    /// <summary>
    /// Creates an instance of the <see langword="DbConnection"/> class.
    /// </summary>
    /// <returns>A new instance of the <see langword="DbConnection"/> class.</returns>
    public override DbConnection CreateConnection() 
    {
       // Each Create method returns a new object per call, and nothing is pooled or shared here.
       return new FreshBooksConnection();
    }

    /// <summary>
    /// Creates an instance of the <see cref="FreshBooksCommand"/> class.
    /// </summary>
    /// <returns>A new <see cref="FreshBooksCommand"/> object.</returns>
    public override DbCommand CreateCommand() 
    {
       return new FreshBooksCommand();
    }

    /// <summary>
    /// Creates an instance of the <see cref="FreshBooksConnectionStringBuilder"/> class.
    /// </summary>
    /// <returns>A new <see cref="FreshBooksConnectionStringBuilder"/> object.</returns>
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() 
    {
       return new FreshBooksConnectionStringBuilder();
    }

    /// <summary>
    /// Creates an instance of the <see cref="FreshBooksDataAdapter"/> class.
    /// </summary>
    /// <returns>A new <see cref="FreshBooksDataAdapter"/> object.</returns>
    public override DbDataAdapter CreateDataAdapter() 
    {
       return new FreshBooksDataAdapter();
    }

    /// <summary>
    /// Creates an instance of the <see cref="FreshBooksParameter"/> class.
    /// </summary>
    /// <returns>A new <see cref="FreshBooksParameter"/> object.</returns>
    public override DbParameter CreateParameter() 
    {
       return new FreshBooksParameter();
    }

    /// <summary>
    /// Creates an instance of the <see cref="FreshBooksCommandBuilder"/> class.
    /// </summary>
    /// <returns>A new <see cref="FreshBooksCommandBuilder"/> object.</returns>
    public override DbCommandBuilder CreateCommandBuilder() 
    {
       return new FreshBooksCommandBuilder();
    }

    /// <summary>
    /// The serviceType argument is not checked: every request gets the same cached object, whatever
    /// type is asked for.
    /// </summary>
    protected override object GetService(Type serviceType)
    {
      // Created lazily on the first request. If GetEntityService returns null, the next call tries
      // again, because null also marks the not-yet-created state.
      if (entityService == null)
      {
        entityService = GetEntityService("FreshBooks", "1.0.0.0");
      }

      return entityService;
    }
    #endregion
  }
}
