using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.SourceControl;

namespace Devart.SytaTor
{
  public static class PopupProviderUtils
  {
    /// <summary>
    /// Whether the explorer can show the object: it belongs to a connection that has a hierarchy,
    /// and it has a path in it.
    /// </summary>
    public static bool CanNavigateToObject(IDbObject dbObject)
    {
      return dbObject != null && dbObject.ConnectionSupport != null && dbObject.ConnectionSupport.Hierarchy != null
        && !string.IsNullOrEmpty(dbObject.GetPath());
    }

    /// <summary>The database object a menu was opened on: the object itself, or the object of its explorer node.</summary>
    public static IDbObject GetDbObject(this object instance)
    {
      IDbObject dbObject = instance as IDbObject;
      INode node = instance as INode;
      return dbObject ?? (node != null ? node.NodeObject as IDbObject : null);
    }

    /// <summary>
    /// The connection of an object or explorer node (looked for up the node's parents); with
    /// orCurrent, the connection the user works in when the object gives none.
    /// </summary>
    public static IDataConnectionSupport GetConnectionSupportByObject(object obj, bool orCurrent)
    {
      for (object current = obj; current != null; )
      {
        IDataConnectionSupport support = GetOwnConnectionSupport(current);
        if (support == null && current is INode)
          support = GetOwnConnectionSupport(((INode)current).NodeObject);
        if (support != null)
          return support;
        current = current is INode ? ((INode)current).ParentNode : null;
      }
      if (!orCurrent)
        return null;
      IDataConnection connection = SytaTorUtils.GetCurrentConnection(true);
      return connection != null ? connection.ConnectionSupport : null;
    }

    /// <summary>The database of an explorer node: the node's own object or that of its nearest parent that is one.</summary>
    public static IDatabase GetDatabase(INode node)
    {
      for (INode current = node; current != null; current = current.ParentNode)
      {
        IDatabase database = (current as IDatabase) ?? (current.NodeObject as IDatabase);
        if (database != null)
          return database;
      }
      return null;
    }

    /// <summary>
    /// The source control link of the database an object belongs to (020's SourceControlService.FindLinkForDbObject);
    /// null when the service is not registered or the database is not linked.
    /// </summary>
    public static IDatabaseToVersionControlLink GetLinkToVersionControl(IDbObject dbObject)
    {
      if (dbObject == null || !ServiceManager.Container.IsRegistered<ISourceControlService>())
        return null;
      return ServiceManager.Container.Resolve<ISourceControlService>().FindLinkForDbObject(dbObject);
    }

    /// <summary>The link of the chosen objects: that of the first of them.</summary>
    public static IDatabaseToVersionControlLink GetLinkToVersionControl(List<IDbObject> dbObjects)
    {
      return dbObjects == null || dbObjects.Count == 0 ? null : GetLinkToVersionControl(dbObjects[0]);
    }

    private static IDataConnectionSupport GetOwnConnectionSupport(object obj)
    {
      if (obj is IDataConnectionSupport)
        return (IDataConnectionSupport)obj;
      if (obj is IDataConnection)
        return ((IDataConnection)obj).ConnectionSupport;
      if (obj is IConnectionProvider)
        return ((IConnectionProvider)obj).ConnectionSupport;
      if (obj is IDbObject)
        return ((IDbObject)obj).ConnectionSupport;
      return null;
    }
  }
}
