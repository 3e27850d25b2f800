/*
 * Builds a fixed set of connection credentials once, when the object is constructed, starting from
 * explicit name/value pairs. It can add credentials stored for the original connection.
 * GetCredentials ignores its argument and returns that set.
 */
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.Provider.Authentication
{
  /// <summary>
  /// Represents a connection credential provider that allows to override the credentials of the current connection model with the values from other connection models.
  /// </summary>
  public class TestConnectionAuthenticationProvider : IAuthenticationProvider
  {
    public TestConnectionAuthenticationProvider(IEnumerable<KeyValuePair<string, string>> credentials, IDataConnectionSupport testConnection, IDataConnectionSupport originalConnection)
    {
      // When two pairs share a key, the later pair overwrites the earlier one.
      Dictionary<string, IConnectionCredential> credMap = new Dictionary<string, IConnectionCredential>();
      foreach (var item in credentials)
        credMap[item.Key] = new ConnectionCredential(item.Key, item.Value);
      // Stored credentials are merged only when the comparer returns true for the models built
      // from the two connection strings, with ExecutionTimeout passed in the names list.
      if(Shell.IocContainerExtentions.Resolve<IConnectionModelComparer>(testConnection.Provider.GetContainer()).Compare(Shell.IocContainerExtentions.Resolve<IConnectionModelBuilder>(testConnection.Provider.GetContainer()).SetConnectionString(testConnection.ConnectionString).Build(), Shell.IocContainerExtentions.Resolve<IConnectionModelBuilder>(originalConnection.Provider.GetContainer()).SetConnectionString(originalConnection.ConnectionString).Build(), new string[] { "ExecutionTimeout" }, true))
      {
        var oldCredentials = Shell.IocContainerExtentions.Resolve<IConnectionCredentialsRepository>(originalConnection.Provider.GetContainer()).GetCredentials(originalConnection);
        if (oldCredentials != null)
        {
          foreach (var item in oldCredentials)
          {
            // Explicit pairs take priority. A stored credential fills a name only when that name
            // is missing or mapped to null. For example, an explicit User plus a stored User and
            // Password gives the explicit User and the stored Password.
            if (!credMap.TryGetValue(item.Name, out var v) || v == null)
              credMap[item.Name] = item;
          }
        }
      }
      _credentials = credMap.Values;
    }

    private readonly IEnumerable<IConnectionCredential> _credentials;

    private IEnumerable<IConnectionCredential> Credentials
    {
      get { return _credentials; }
    }

    public IEnumerable<IConnectionCredential> GetCredentials(IDataConnectionSupport connectionSupport)
    {
      return Credentials;
    }
  }
}
