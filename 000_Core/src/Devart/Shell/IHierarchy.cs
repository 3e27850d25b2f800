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

    /// <summary>The window that shows the hierarchy; null while none does.</summary>
    IHierarchyWindow HierarchyWindow { get; }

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
  }
}
