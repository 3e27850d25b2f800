/*
 * Keeps one shared ServiceFactory, built by the static constructor and returned by GetInstance;
 * each Create call builds a new SalesforceConnection2 from the given connection string.
 */
namespace Devart.Data.Salesforce
{
  internal sealed partial class ServiceFactory : ProviderBase
  {
    private static ServiceFactory instance;

    /// <summary>
    /// Private, so GetInstance is the only way to get a factory.
    /// </summary>
    private ServiceFactory()
    {
    }

    static ServiceFactory()
    {
      ServiceFactory.instance = new ServiceFactory();
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static ServiceFactory GetInstance()
    {
      return ServiceFactory.instance;
    }

    public SalesforceConnection2 Create(string connectionString)
    {
      return new SalesforceConnection2(connectionString);
    }
  }
}
