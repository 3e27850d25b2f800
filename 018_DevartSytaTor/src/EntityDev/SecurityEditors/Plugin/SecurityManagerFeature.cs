/*
 * Caches a security hierarchy and a security database object for each data connection. Each is
 * resolved once from the service container of the connection's provider and reused on later calls.
 * Each cache is checked and filled under its own lock, so concurrent callers for one connection
 * get the same instance. An empty component class carries an attribute that registers a
 * "SecurityManager" shortcut context.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.EntityDev.SecurityEditors.Plugin;
using System.Resources;
using System.Windows.Forms;
	
namespace Devart.SytaTor.EntityDev.SecurityEditors.Plugin
{
	internal class SecurityDataConnectionHierarchyFactory
	{
    public Devart.SytaTor.ISecurityDataConnectionHierarchy CreateHierarchy(IDataConnectionSupport connection)
    {
      // The lock is static, so lookups are serialized across all factory instances, while each
      // instance keeps its own cache.
      lock (syncRoot)
      {
        Devart.SytaTor.ISecurityDataConnectionHierarchy cachedHierarchy;
        if (securityDataConnectionHierarchyCache.TryGetValue(connection, out cachedHierarchy))
        {
          return cachedHierarchy;
        }
        // The container is asked only on a cache miss, and the connection is passed to the
        // resolved hierarchy.
        cachedHierarchy = ServiceManager.GetContainer(connection.Provider).Resolve<Devart.SytaTor.ISecurityDataConnectionHierarchy>(connection);
        securityDataConnectionHierarchyCache.Add(connection, cachedHierarchy);
        return cachedHierarchy;
      }
    }

    Dictionary<IDataConnectionSupport, Devart.SytaTor.ISecurityDataConnectionHierarchy> securityDataConnectionHierarchyCache = new Dictionary<IDataConnectionSupport, Devart.SytaTor.ISecurityDataConnectionHierarchy>();

    public Devart.SytaTor.IDbSecurityObject  CreateDbSecurityObject(IDataConnectionSupport connection)
    {
      lock (securityObjectSyncRoot)
      {
        Devart.SytaTor.IDbSecurityObject cachedObject;
        if (securityDbObjectCache.TryGetValue(connection, out cachedObject))
        {
          return cachedObject;
        }
        // Unlike the hierarchy, this object also receives the connection's server information.
        cachedObject = ServiceManager.GetContainer(connection.Provider).Resolve<Devart.SytaTor.IDbSecurityObject>(connection, connection.ServerInformation);
        securityDbObjectCache.Add(connection, cachedObject);
        return cachedObject;
      }
    }

    Dictionary<IDataConnectionSupport, Devart.SytaTor.IDbSecurityObject> securityDbObjectCache = new Dictionary<IDataConnectionSupport, Devart.SytaTor.IDbSecurityObject>();

    private static object securityObjectSyncRoot = new object();

    private static object syncRoot = new object();
	}

	[ShortcutContext(Id = "SecurityManager", Name="ContextSecurityManager", Resource = typeof(CommonServicesSR), Feature="SecurityManager")]
	internal class SecurityEditorsDocumentPage : IShortcutContextComponent
	{
	}
}
