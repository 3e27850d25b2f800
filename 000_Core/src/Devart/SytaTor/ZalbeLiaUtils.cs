using System;
using System.Collections.Generic;
using System.Data.Common;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor
{
  /// <summary>
  /// The code completion's server scopes: one a server login (the provider and the connection string
  /// without its database and password), each knowing the connection it reads through and the database
  /// that unqualified names resolve in. The documents add the scope of their connection when it opens,
  /// update it when the database changes or on Refresh, and list its moniker among their legal scopes;
  /// the declaration repository finds the scope's location by that moniker.
  /// </summary>
  public static class ZalbeLiaUtils
  {
    private static readonly string[] nonLoginKeys = { "Password", "Pwd", "Database", "Initial Catalog" };
    private static readonly Dictionary<string, ServerScope> scopes = new Dictionary<string, ServerScope>(StringComparer.Ordinal);

    /// <summary>A request to load the members of these kinds of the declaration, asked for by the reason given (on demand by default).</summary>
    public static Devart.SytaTor.DeclarationRepository.DeclarationUpdateInfo GetUpdateInfo(IDeclaration declaration, Devart.SytaTor.DeclarationRepository.DeclarationUpdateReason reason, Devart.Shell.Common.BitSet mask)
    {
      return new Devart.SytaTor.DeclarationRepository.DeclarationUpdateInfo(declaration, reason, Devart.SytaTor.DeclarationRepository.DeclarationUpdateType.Members, mask);
    }

    public static Devart.SytaTor.DeclarationRepository.DeclarationUpdateInfo GetUpdateInfo(IDeclaration declaration, Devart.Shell.Common.BitSet mask)
    {
      return GetUpdateInfo(declaration, Devart.SytaTor.DeclarationRepository.DeclarationUpdateReason.OnDemand, mask);
    }

    /// <summary>A request to load one named property of the declaration (its row count, its source text...).</summary>
    public static Devart.SytaTor.DeclarationRepository.DeclarationUpdateInfo GetUpdateInfo(IDeclaration declaration, Devart.SytaTor.DeclarationRepository.DeclarationUpdateReason reason, string property)
    {
      return new Devart.SytaTor.DeclarationRepository.DeclarationUpdateInfo(declaration, reason, Devart.SytaTor.DeclarationRepository.DeclarationUpdateType.Properties, null) { Property = property };
    }

    public static Devart.SytaTor.DeclarationRepository.DeclarationUpdateInfo GetUpdateInfo(IDeclaration declaration, string property)
    {
      return GetUpdateInfo(declaration, Devart.SytaTor.DeclarationRepository.DeclarationUpdateReason.OnDemand, property);
    }

    /// <summary>Whether the provider has code completion (its container makes a completion factory), and so a connection scope.</summary>
    public static bool CanGetConnectionScopeMoniker(Guid provider)
    {
      IIocContainer container = ServiceManager.GetContainer(provider);
      return container != null && container.IsRegistered<IZalbeLiaFactory>();
    }

    /// <summary>The moniker of the connection's server scope: connections of one login to one server share it, whatever their database.</summary>
    public static string GetConnectionScopeMoniker(IDataConnectionSupport connectionSupport)
    {
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      builder.ConnectionString = connectionSupport.ConnectionString ?? string.Empty;
      foreach (string key in nonLoginKeys)
        builder.Remove(key);
      return "server:" + connectionSupport.Provider.ToString("B") + "/" + builder.ConnectionString;
    }

    /// <summary>
    /// Adds the connection's server scope for the database, loaded asynchronously or not; an existing
    /// scope is kept, or with <paramref name="update"/> takes the connection and the database when they
    /// differ. Nothing is added for a provider without completion.
    /// </summary>
    public static void AddServerScope(IDataConnectionSupport connectionSupport, string databaseName, bool async = true, bool update = false)
    {
      if (connectionSupport == null || !CanGetConnectionScopeMoniker(connectionSupport.Provider))
        return;
      string moniker = GetConnectionScopeMoniker(connectionSupport);
      ServerScope scope;
      lock (scopes)
      {
        if (!scopes.TryGetValue(moniker, out scope))
          scopes.Add(moniker, scope = new ServerScope(moniker, connectionSupport, databaseName, async));
        else if (update && (scope.Connection != connectionSupport || scope.Database != databaseName))
          scope.Update(connectionSupport, databaseName);
        else
          return;
      }
      LoadServerScope(scope);
    }

    /// <summary>Hands the scope to the declaration repository, read by the provider container's "ServerScopeProvider".</summary>
    private static void LoadServerScope(ServerScope scope)
    {
      IIocContainer container = ServiceManager.GetContainer(scope.ProviderId);
      Devart.SytaTor.DeclarationRepository.IDeclarationRepository repository = ServiceManager.GetService<Devart.SytaTor.DeclarationRepository.IDeclarationRepository>();
      if (repository != null && container.IsRegistered<Devart.SytaTor.DeclarationRepository.IScopeProviderFactory>())
        repository.AddScope(scope.Moniker, container.Resolve<Devart.SytaTor.DeclarationRepository.IScopeProviderFactory>().GetScopeProvider("ServerScopeProvider"), scope.Async);
    }

    /// <summary>
    /// Points the connection's existing server scope at the database; with <paramref name="reload"/>
    /// (Refresh) the scope is made anew, so that its declarations are read again.
    /// </summary>
    public static void UpdateServerScope(IDataConnectionSupport connectionSupport, string databaseName, bool reload)
    {
      if (connectionSupport == null || !CanGetConnectionScopeMoniker(connectionSupport.Provider))
        return;
      string moniker = GetConnectionScopeMoniker(connectionSupport);
      ServerScope scope;
      lock (scopes)
      {
        if (!scopes.TryGetValue(moniker, out scope))
          return;
        if (reload)
          scopes[moniker] = scope = new ServerScope(moniker, connectionSupport, databaseName, scope.Async);
        else
          scope.Update(connectionSupport, databaseName);
      }
      LoadServerScope(scope);
    }

    /// <summary>The server scope added under the moniker (its location: the connection; and its database); null for none.</summary>
    public static ServerScope GetServerScope(string moniker)
    {
      lock (scopes)
      {
        ServerScope scope;
        return moniker != null && scopes.TryGetValue(moniker, out scope) ? scope : null;
      }
    }

    /// <summary>A server scope: where its declarations are read (the connection) and the database they resolve in.</summary>
    public sealed class ServerScope : IServerLocation
    {
      private readonly string moniker;

      internal ServerScope(string moniker, IDataConnectionSupport connection, string database, bool async)
      {
        this.moniker = moniker;
        this.Async = async;
        Update(connection, database);
      }

      public LocationType Type { get { return LocationType.Server; } }

      public string Moniker { get { return moniker; } }

      public IDataConnectionSupport Connection { get; private set; }

      public System.Guid ProviderId { get { return Connection == null ? System.Guid.Empty : Connection.Provider; } }

      public string Database { get; private set; }

      public bool Async { get; private set; }

      internal void Update(IDataConnectionSupport connection, string database)
      {
        Connection = connection;
        Database = database;
      }
    }
  }
}
