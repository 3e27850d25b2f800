using System;
using System.Collections;

namespace Devart.Shell
{
  /// <summary>
  /// A tree of nodes shown in a hierarchy window: children of a node, refreshing, deleting and
  /// finding nodes by path, and notifications about changed nodes.
  /// </summary>
  public interface IHierarchy
  {
    /// <summary>The children of a node; of the roots when <paramref name="parentNode"/> is null.</summary>
    IList GetChildren(INode parentNode);

    INode GetChild(INode parentNode, int childIndex);

    int GetChildCount(INode parentNode);

    bool IsRefreshing { get; }

    /// <summary>Starts reloading the children of a node (of the whole tree for null).</summary>
    void StartRefresh(INode node);

    void StopRefresh();

    void ClearHierarchy();

    void DeleteNode(INode node);

    /// <summary>Deletes the object a node stands for; false when it was not deleted.</summary>
    bool DeleteObject(object instance, bool confirm);

    /// <summary>Tells the hierarchy window that a node's text, image or state changed.</summary>
    void UpdateNodeStatus(INode node);

    /// <summary>Finds the node of a path, loading and expanding its parents as asked.</summary>
    INode ExpandPath(string path, bool expand, bool exactPath, bool forceExpand);

    event EventHandler<NodeAddedEventArgs> NodeAdded;

    event EventHandler<NodeAddedEventArgs> NodeMoved;

    event EventHandler<NodeEventArgs> NodeChanged;

    event EventHandler<NodeEventArgs> NodeDeleted;

    event EventHandler<NodeEventArgs> NodeChildrenInvalidated;

    event EventHandler<NodeEventArgs> NodeChildrenRemoved;

    event EventHandler<NodeEventArgs> RefreshStarted;

    event EventHandler Refreshed;

    /// <summary>The window the hierarchy is shown in; the window sets it when it adds the hierarchy.</summary>
    IHierarchyWindow HierarchyWindow { get; set; }

    /// <summary>The loaded descendants of a node, or null when they are not loaded yet.</summary>
    IList GetChildrenRecursive(INode parentNode);

    /// <summary>Raised when loading nodes in the background fails.</summary>
    event EventHandler<Devart.SytaTor.HierarchyAsyncErrorEventArgs> AsyncError;

    /// <summary>Raised when a refresh is cancelled.</summary>
    event EventHandler Canceled;
  }
}
