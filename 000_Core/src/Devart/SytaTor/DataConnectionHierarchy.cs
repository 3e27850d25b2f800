using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Devart.Shell;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor
{
  /// <summary>
  /// The database explorer's tree of one connection, which the provider's connection support hands out
  /// (DataConnectionSupport.Hierarchy) and the wizards' object pages show ("StructureHierarchy"): the
  /// connection's children (its databases), a container's collections (a database's tables, views...) and a
  /// collection's objects, each a <see cref="DataConnectionHierarchyNode"/>. A node's children are read from the
  /// server when they are first asked for: GetChildCount answers -1 and reads them in the background, then
  /// their node's children invalidated and Refreshed (or AsyncError, with the server's error) tell the window. The structure hierarchy starts at one
  /// database and leaves out the collections and objects its filters skip.
  /// </summary>
  public class DataConnectionHierarchy : HierarchyBase, IDataConnectionHierarchy, IDisposable
  {
    private static readonly object RootKey = new object();
    private readonly Dictionary<object, List<INode>> loaded = new Dictionary<object, List<INode>>();
    private readonly object syncRoot = new object();
    private readonly bool asynchronous;
    private readonly string databaseName;
    private readonly Func<string, DbObjectCollection, bool> skipCollection;
    private readonly Func<string, IDbObject, bool> skipChildren;
    private int refreshing;
    private volatile bool stopped;

    public DataConnectionHierarchy(IDataConnectionSupport connectionSupport, bool asynchronous)
    {
      ConnectionSupport = connectionSupport;
      SchemaType = connectionSupport.SchemaType;
      this.asynchronous = asynchronous;
    }

    /// <summary>The objects of one database, without the collections and objects that the filters skip (by object type).</summary>
    public DataConnectionHierarchy(IDataConnectionSupport connectionSupport, string databaseName, Func<string, DbObjectCollection, bool> skipCollection, Func<string, IDbObject, bool> skipChildren)
      : this(connectionSupport, true)
    {
      this.databaseName = databaseName;
      this.skipCollection = skipCollection;
      this.skipChildren = skipChildren;
    }

    public IDataConnectionSupport ConnectionSupport { get; private set; }

    public SchemaType SchemaType { get; set; }

    public IHierarchyWindow HierarchyWindow { get; set; }

    public bool IsRefreshing
    {
      get { return refreshing > 0; }
    }

    public IList GetChildren(INode parentNode)
    {
      List<INode> children = Loaded(parentNode);
      if (children == null && !asynchronous)
        children = Load(parentNode, false);
      return children != null ? new ArrayList(children) : new ArrayList();
    }

    public IList GetChildrenRecursive(INode parentNode)
    {
      List<INode> children = Loaded(parentNode);
      if (children == null)
        return null;
      var all = new ArrayList();
      foreach (INode child in children)
      {
        all.Add(child);
        IList below = GetChildrenRecursive(child);
        if (below != null)
          all.AddRange(below);
      }
      return all;
    }

    public INode GetChild(INode parentNode, int childIndex)
    {
      return (INode)GetChildren(parentNode)[childIndex];
    }

    /// <summary>The number of the node's children; -1 while they are not read yet (they are then read in the background).</summary>
    public int GetChildCount(INode parentNode)
    {
      List<INode> children = Loaded(parentNode);
      if (children != null)
        return children.Count;
      if (!asynchronous)
        return Load(parentNode, false).Count;
      BeginLoad(parentNode, false);
      return -1;
    }

    /// <summary>Reads the node's children (all the roots for null) from the server again; the window drops the old ones.</summary>
    public void StartRefresh(INode node)
    {
      lock (syncRoot)
        Forget(node);
      NodeChildrenRemoved?.Invoke(this, new NodeEventArgs(this, node));
      BeginLoad(node, true);
    }

    public void StopRefresh()
    {
      stopped = true;
      Canceled?.Invoke(this, EventArgs.Empty);
    }

    public void ClearHierarchy()
    {
      lock (syncRoot)
        loaded.Clear();
      NodeChildrenRemoved?.Invoke(this, new NodeEventArgs(this, null));
    }

    public void DeleteNode(INode node)
    {
      lock (syncRoot)
      {
        Forget(node);
        List<INode> siblings = Loaded(node.ParentNode);
        if (siblings != null)
          siblings.Remove(node);
      }
      NodeDeleted?.Invoke(this, new NodeEventArgs(this, node));
    }

    public bool DeleteObject(object instance, bool confirm)
    {
      INode node = FindNode(instance);
      if (node == null || confirm && !node.ConfirmDeleteNode())
        return false;
      DeleteNode(node);
      return true;
    }

    public void UpdateNodeStatus(INode node)
    {
      NodeChanged?.Invoke(this, new NodeEventArgs(this, node));
    }

    /// <summary>Adds a node for a new object under the collection of its owner and type; null where that collection's objects are not read yet (they come with it).</summary>
    public override INode AddObject(object item)
    {
      IDbObject dbObject = item as IDbObject;
      INode parent = null;
      foreach (INode node in AllLoaded())
      {
        IDbObjectCollection collection = node.NodeObject as IDbObjectCollection;
        if (dbObject != null && collection != null && collection.ItemType == dbObject.ObjectType && collection.OwnerObject == dbObject.OwnerObject)
          parent = node;
      }
      List<INode> siblings = parent != null ? Loaded(parent) : null;
      if (siblings == null)
        return null;
      var added = new DataConnectionHierarchyNode(item, parent, this);
      lock (syncRoot)
        siblings.Add(added);
      NodeAdded?.Invoke(this, new NodeAddedEventArgs(this, parent, null, added));
      return added;
    }

    /// <summary>The node of the object whose path (GetPath of the hierarchy's schema type) is given, reading the nodes on the way when forced.</summary>
    public override INode ExpandPath(string path, bool expand, bool exactPath, bool forceExpand)
    {
      return ExpandPath(null, path, expand, exactPath, forceExpand);
    }

    private INode ExpandPath(INode parent, string path, bool expand, bool exactPath, bool forceExpand)
    {
      List<INode> children = Loaded(parent) ?? (forceExpand ? Load(parent, false) : null);
      if (children == null)
        return null;
      foreach (INode child in children.ToArray())
      {
        IDbObject dbObject = child.NodeObject as IDbObject;
        string childPath = dbObject != null ? dbObject.GetPath(SchemaType) : null;
        if (childPath != null && (childPath == path || !exactPath && path.StartsWith(childPath, StringComparison.OrdinalIgnoreCase)))
          return child;
        if (childPath == null || path.StartsWith(childPath, StringComparison.OrdinalIgnoreCase))
        {
          INode found = ExpandPath(child, path, expand, exactPath, forceExpand);
          if (found != null)
          {
            if (expand)
              child.IsExpanded = true;
            return found;
          }
        }
      }
      return null;
    }

    public void Dispose()
    {
      stopped = true;
      lock (syncRoot)
        loaded.Clear();
    }

    private List<INode> Loaded(INode parentNode)
    {
      lock (syncRoot)
      {
        List<INode> children;
        return loaded.TryGetValue(parentNode ?? RootKey, out children) ? children : null;
      }
    }

    private IEnumerable<INode> AllLoaded()
    {
      lock (syncRoot)
      {
        var all = new List<INode>();
        foreach (List<INode> children in loaded.Values)
          all.AddRange(children);
        return all;
      }
    }

    private INode FindNode(object instance)
    {
      foreach (INode node in AllLoaded())
        if (node.NodeObject == instance || node == instance)
          return node;
      return null;
    }

    private void Forget(INode node)
    {
      List<INode> children;
      if (!loaded.TryGetValue(node ?? RootKey, out children))
        return;
      loaded.Remove(node ?? RootKey);
      foreach (INode child in children)
        Forget(child);
    }

    private void BeginLoad(INode node, bool force)
    {
      stopped = false;
      Interlocked.Increment(ref refreshing);
      RefreshStarted?.Invoke(this, new NodeEventArgs(this, node));
      if (asynchronous)
        ThreadPool.QueueUserWorkItem(delegate { EndLoad(node, force); });
      else
        EndLoad(node, force);
    }

    private void EndLoad(INode node, bool force)
    {
      Exception error = null;
      try
      {
        Load(node, force);
      }
      catch (Exception ex)
      {
        error = ex;
      }
      Interlocked.Decrement(ref refreshing);
      if (error != null)
        EventUtils.FireSync(AsyncError, this, new HierarchyAsyncErrorEventArgs(node, error, false, stopped || error is OperationCanceledException, null));
      else
      {
        EventUtils.FireSync(NodeChildrenInvalidated, this, new NodeEventArgs(this, node));
        Raise(Refreshed, EventArgs.Empty);
      }
    }

    /// <summary>The object whose children are the tree's roots; null: the connection's.</summary>
    protected virtual object RootObject
    {
      get { return null; }
    }

    /// <summary>Reads the node's children from its object (the connection, a container or a collection) and keeps their nodes.</summary>
    private List<INode> Load(INode parentNode, bool force)
    {
      object owner = parentNode != null ? parentNode.NodeObject : RootObject;
      var objects = new ArrayList();
      if (owner == null && databaseName != null)
        owner = ConnectionSupport.FindDatabase(databaseName, null);
      if (owner == null)
        ConnectionSupport.CreateChildren(objects, null, force, SchemaType, null);
      else if (owner is IDbObjectCollection)
        ((IDbObjectCollection)owner).CreateChildren(objects, null, force, SchemaType, null);
      else if (owner is IContainerObject)
        ((IContainerObject)owner).CreateChildren(objects, null, force, SchemaType, null);
      string itemType = owner is IDbObjectCollection ? ((IDbObjectCollection)owner).ItemType : null;
      var children = new List<INode>();
      foreach (object child in objects)
      {
        IDbObjectCollection collection = child as IDbObjectCollection;
        if (collection != null && skipCollection != null && skipCollection(collection.ItemType, collection as DbObjectCollection))
          continue;
        if (child is IDbObject && skipChildren != null && skipChildren(itemType, (IDbObject)child))
          continue;
        children.Add(new DataConnectionHierarchyNode(child, parentNode, this));
      }
      lock (syncRoot)
        loaded[parentNode ?? RootKey] = children;
      return children;
    }

    /// <summary>Calls each handler, one of a control on the control's thread.</summary>
    private void Raise(EventHandler handler, EventArgs e)
    {
      if (handler == null)
        return;
      foreach (Delegate one in handler.GetInvocationList())
      {
        ISynchronizeInvoke target = one.Target as ISynchronizeInvoke;
        if (target != null && target.InvokeRequired)
          target.Invoke(one, new object[] { this, e });
        else
          ((EventHandler)one)(this, e);
      }
    }

    public event EventHandler<NodeAddedEventArgs> NodeAdded;

    public event EventHandler<NodeEventArgs> NodeChanged;

    public event EventHandler<NodeEventArgs> NodeDeleted;

    public event EventHandler<NodeEventArgs> NodeChildrenInvalidated;

    public event EventHandler<NodeEventArgs> NodeChildrenRemoved;

    public event EventHandler<NodeEventArgs> RefreshStarted;

    public event EventHandler Refreshed;

    public event EventHandler<HierarchyAsyncErrorEventArgs> AsyncError;

    public event EventHandler Canceled;
  }
}
