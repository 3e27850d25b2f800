/*
 * Defines the security manager modes and a resolver that creates a security object and a security
 * hierarchy once for each data connection, then returns the same instance. Each lookup holds its
 * own lock while it checks a dictionary keyed by the connection. On a miss, it resolves the object
 * from the IoC container of the connection's provider and stores it.
 */
using Devart.SytaTor;
using Devart.SytaTor.Security;
using Devart.Shell;
using System.Collections.Generic;
using Devart.Shell.IoC;
using Devart.Shell.ApplicationObjects;
using System.Diagnostics.CodeAnalysis;

namespace Devart.SytaTor.Security {
  /// <summary>
  /// Available modes of the sytaTor Security Manager's behavior.
  /// </summary>
  public enum DbSecurityManagerModes { 
    /// <summary>
    /// Default mode.
    /// </summary>
    None,
    /// <summary>
    /// Load an existing object's privileges for editing.
    /// </summary>
    EditingObject,
    /// <summary>
    /// Create a new object and set privileges.
    /// </summary>
    NewObject,
    /// <summary>
    /// No privileges.
    /// </summary>
    NoEditor,
    NoRights,
    /// <summary>
    /// View the list of existing privileges.
    /// </summary>
    View
  };

  internal class DataConnectionResolver {
    /// <summary>
    /// The locks are static and shared by all resolvers, one per map, so hierarchy lookups and
    /// security object lookups don't block each other.
    /// </summary>
    private static object securityObjectthreadSynchronizer = new object();
    private static object hierarchyThreadSynchronizer = new object();

    /// <summary>
    /// Entries are never removed, so each resolved object lives as long as the resolver.
    /// </summary>
    private Dictionary<IDataConnectionSupport, ISecurityDataConnectionHierarchy> hierarchyMap = new Dictionary<IDataConnectionSupport, ISecurityDataConnectionHierarchy>();
    private Dictionary<IDataConnectionSupport, IDbSecurityObject> securityObjectMap = new Dictionary<IDataConnectionSupport, IDbSecurityObject>();

    public ISecurityDataConnectionHierarchy GetHierarchy(IDataConnectionSupport dataConnection) {
      lock (hierarchyThreadSynchronizer) {
        ISecurityDataConnectionHierarchy hierarchy;
        if (hierarchyMap.TryGetValue(dataConnection, out hierarchy)) {
          return hierarchy;
        }
        // Runs only on a cache miss. If Resolve throws, nothing is stored and the next call tries
        // again.
        hierarchy = ServiceManager.GetContainer(dataConnection.Provider).Resolve<ISecurityDataConnectionHierarchy>(dataConnection);
        hierarchyMap.Add(dataConnection, hierarchy);
        return hierarchy;
      }
    }

    public IDbSecurityObject GetSecurityObject(IDataConnectionSupport dataConnection) {
      lock (securityObjectthreadSynchronizer) {
        IDbSecurityObject securityObject;
        if (securityObjectMap.TryGetValue(dataConnection, out securityObject)) {
          return securityObject;
        }
        // Unlike the hierarchy, the security object also receives the connection's server
        // information.
        securityObject = ServiceManager.GetContainer(dataConnection.Provider).Resolve<IDbSecurityObject>(dataConnection, dataConnection.ServerInformation);
        securityObjectMap.Add(dataConnection, securityObject);
        return securityObject;
      }
    }

  }
}
