using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The base of the studio's hierarchies of nodes (project folders, snippet folders): a new object is added as a
  /// node by the hierarchy's kind, and a node moved among its siblings is told to the hierarchy's windows.
  /// A node's children are the objects its kind creates (CreateChildren), each wrapped in a node (CreateNode)
  /// and kept until the node is refreshed; a refresh keeps the nodes whose objects are the same (IsSameObject)
  /// and hands them the new object (ChangeNodeObject). A kind that holds its own nodes answers GetNodes itself.
  /// </summary>
  public abstract class HierarchyBase : IHierarchy, IPropertyProvider
  {
    private static readonly object RootKey = new object();
    private readonly Dictionary<object, IList> loaded = new Dictionary<object, IList>();
    private readonly ImageList images;
    private readonly bool asynchronous;
    private int refreshing;
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

    protected HierarchyBase()
    {
    }

    protected HierarchyBase(ImageList images, bool asynchronous)
    {
      this.images = images;
      this.asynchronous = asynchronous;
    }

    /// <summary>The images the nodes' icon indexes point into.</summary>
    public ImageList Images
    {
      get { return images; }
    }

    public bool IsAsynchronous
    {
      get { return asynchronous; }
    }

    public IHierarchyWindow HierarchyWindow { get; set; }

    /// <summary>The hierarchy's settings by name (AllowProperties ...): a name that was set is supported.</summary>
    public bool IsPropertySupported(string propertyName)
    {
      return properties.ContainsKey(propertyName);
    }

    public object GetProperty(string propertyName)
    {
      object value;
      return properties.TryGetValue(propertyName, out value) ? value : null;
    }

    public void SetProperty(string propertyName, object value)
    {
      properties[propertyName] = value;
    }

    public virtual bool IsRefreshing
    {
      get { return refreshing > 0; }
    }

    /// <summary>Raised when a node moved: its parent, the sibling now in front of it (null: first) and the node.</summary>
    public event EventHandler<NodeAddedEventArgs> NodeMoved;
    public event EventHandler<NodeAddedEventArgs> NodeAdded;
    public event EventHandler<NodeEventArgs> NodeChanged;
    public event EventHandler<NodeEventArgs> NodeDeleted;
    public event EventHandler<NodeEventArgs> NodeChildrenInvalidated;
    public event EventHandler<NodeEventArgs> NodeChildrenRemoved;
    public event EventHandler<NodeEventArgs> RefreshStarted;
    public event EventHandler Refreshed;
    public event EventHandler<HierarchyAsyncErrorEventArgs> AsyncError;
    public event EventHandler Canceled;

    /// <summary>Adds a node for the object and answers it.</summary>
    public abstract INode AddObject(object item);

    public virtual IList GetChildren(INode parentNode)
    {
      return GetNodes(parentNode);
    }

    public virtual INode GetChild(INode parentNode, int childIndex)
    {
      IList children = GetChildren(parentNode);
      return childIndex >= 0 && childIndex < children.Count ? (INode)children[childIndex] : null;
    }

    public virtual int GetChildCount(INode parentNode)
    {
      return GetChildren(parentNode).Count;
    }

    /// <summary>The loaded descendants of a node, or null when its children are not loaded yet.</summary>
    public virtual IList GetChildrenRecursive(INode parentNode)
    {
      IList children;
      lock (loaded)
        if (!loaded.TryGetValue(Key(parentNode), out children))
          children = null;
      if (children == null)
        return null;
      ArrayList all = new ArrayList();
      foreach (INode child in children)
      {
        all.Add(child);
        IList below = GetChildrenRecursive(child);
        if (below != null)
          all.AddRange(below);
      }
      return all;
    }

    /// <summary>The child nodes of a node (of the roots for null), created on the first call.</summary>
    protected virtual IList GetNodes(INode node)
    {
      IList children;
      lock (loaded)
        if (loaded.TryGetValue(Key(node), out children))
          return children;
      return Load(node, false);
    }

    /// <summary>The objects below a node's object (the roots for null).</summary>
    protected virtual IList CreateChildren(object nodeObject, bool force, IAsyncOperation asyncOperation)
    {
      return new ArrayList();
    }

    protected virtual INode CreateNode(INode parentNode, object nodeObject)
    {
      return nodeObject as INode;
    }

    protected virtual bool IsSameObject(object newObject, object oldObject)
    {
      return Equals(newObject, oldObject);
    }

    protected virtual void ChangeNodeObject(INode node, object newObject)
    {
    }

    private IList Load(INode node, bool force)
    {
      IList objects = CreateChildren(node == null ? null : node.NodeObject, force, null) ?? new ArrayList();
      IList old;
      lock (loaded)
        loaded.TryGetValue(Key(node), out old);
      ArrayList result = new ArrayList();
      foreach (object item in objects)
      {
        INode child = null;
        if (old != null)
          foreach (INode oldNode in old)
            if (IsSameObject(item, oldNode.NodeObject))
            {
              child = oldNode;
              ChangeNodeObject(oldNode, item);
              break;
            }
        if (child == null)
          child = CreateNode(node, item);
        if (child != null)
          result.Add(child);
      }
      lock (loaded)
        loaded[Key(node)] = result;
      return result;
    }

    /// <summary>Reloads the children of a node (of the whole tree for null) and tells the windows.</summary>
    public virtual void StartRefresh(INode node)
    {
      refreshing++;
      try
      {
        EventHandler<NodeEventArgs> started = RefreshStarted;
        if (started != null)
          started(this, new NodeEventArgs(this, node));
        if (node == null)
          lock (loaded)
            loaded.Clear();
        Load(node, true);
        OnNodeChildrenInvalidated(node, false);
      }
      finally
      {
        refreshing--;
      }
      EventHandler refreshed = Refreshed;
      if (refreshed != null)
        refreshed(this, EventArgs.Empty);
    }

    /// <summary>Loading runs on the caller's thread, so there is nothing left to stop but to tell the windows.</summary>
    public virtual void StopRefresh()
    {
      if (!IsRefreshing)
        return;
      EventHandler canceled = Canceled;
      if (canceled != null)
        canceled(this, EventArgs.Empty);
    }

    public virtual void ClearHierarchy()
    {
      lock (loaded)
        loaded.Clear();
      EventHandler<NodeEventArgs> removed = NodeChildrenRemoved;
      if (removed != null)
        removed(this, new NodeEventArgs(this, null));
    }

    public virtual void DeleteNode(INode node)
    {
      lock (loaded)
      {
        IList siblings;
        if (loaded.TryGetValue(Key(node.ParentNode), out siblings))
          siblings.Remove(node);
        loaded.Remove(node);
      }
      OnNodeDeleted(new NodeEventArgs(this, node));
    }

    /// <summary>Deletes the loaded node of the object, asking first when told; false when none was deleted.</summary>
    public virtual bool DeleteObject(object instance, bool confirm)
    {
      IList all = GetChildrenRecursive(null);
      if (all == null)
        return false;
      foreach (INode node in all)
        if (Equals(node.NodeObject, instance))
        {
          if (confirm && !node.ConfirmDeleteNode())
            return false;
          node.OnDelete(true);
          DeleteNode(node);
          return true;
        }
      return false;
    }

    public virtual void UpdateNodeStatus(INode node)
    {
      OnNodeChanged(new NodeEventArgs(this, node));
    }

    /// <summary>
    /// Finds the node of a path (node texts joined by '\u0001', as the hierarchies build it), loading and, when
    /// asked, expanding the nodes on the way; the deepest node found when the path is not exact, else null.
    /// </summary>
    public virtual INode ExpandPath(string path, bool expand, bool exactPath, bool forceExpand)
    {
      if (string.IsNullOrEmpty(path))
        return null;
      INode found = null;
      foreach (string part in path.Split('\u0001'))
      {
        if (found != null && (expand || forceExpand))
          found.IsExpanded = true;
        INode next = null;
        foreach (INode child in forceExpand ? Load(found, true) : GetChildren(found))
          if (string.Equals(child.Text, part, StringComparison.OrdinalIgnoreCase))
          {
            next = child;
            break;
          }
        if (next == null)
          return exactPath ? null : found;
        found = next;
      }
      return found;
    }

    protected virtual void OnNodeAdded(NodeAddedEventArgs e)
    {
      lock (loaded)
      {
        IList siblings;
        if (loaded.TryGetValue(Key(e.Parent), out siblings) && !siblings.Contains(e.Node))
          siblings.Insert(e.PreviousNode == null ? 0 : siblings.IndexOf(e.PreviousNode) + 1, e.Node);
      }
      EventHandler<NodeAddedEventArgs> handler = NodeAdded;
      if (handler != null)
        handler(this, e);
    }

    protected virtual void OnNodeDeleted(NodeEventArgs e)
    {
      EventHandler<NodeEventArgs> handler = NodeDeleted;
      if (handler != null)
        handler(this, e);
    }

    protected virtual void OnNodeChanged(NodeEventArgs e)
    {
      EventHandler<NodeEventArgs> handler = NodeChanged;
      if (handler != null)
        handler(this, e);
    }

    /// <summary>Forgets a node's children (they are created again when next asked for) and tells the windows.</summary>
    protected void OnNodeChildrenInvalidated(INode node)
    {
      OnNodeChildrenInvalidated(node, true);
    }

    private void OnNodeChildrenInvalidated(INode node, bool forget)
    {
      if (forget)
        lock (loaded)
          loaded.Remove(Key(node));
      EventHandler<NodeEventArgs> handler = NodeChildrenInvalidated;
      if (handler != null)
        handler(this, new NodeEventArgs(this, node));
    }

    /// <summary>Raised by a kind whose background loading failed.</summary>
    protected void OnAsyncError(HierarchyAsyncErrorEventArgs e)
    {
      EventHandler<HierarchyAsyncErrorEventArgs> handler = AsyncError;
      if (handler != null)
        handler(this, e);
    }

    public virtual void OnNodeMoved(INode parentNode, INode prevSiblingNode, INode node)
    {
      EventHandler<NodeAddedEventArgs> handler = NodeMoved;
      if (handler != null)
        handler(this, new NodeAddedEventArgs(this, parentNode, prevSiblingNode, node));
    }

    private static object Key(INode node)
    {
      return node == null ? RootKey : node;
    }
  }
}
