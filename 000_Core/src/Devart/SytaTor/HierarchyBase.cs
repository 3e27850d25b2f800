using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The base of the studio's hierarchies of nodes (project folders, snippet folders): a new object is added as a
  /// node by the hierarchy's kind, and a node moved among its siblings is told to the hierarchy's windows.
  /// </summary>
  public abstract class HierarchyBase
  {
    /// <summary>Raised when a node moved: its parent, the sibling now in front of it (null: first) and the node.</summary>
    public event EventHandler<NodeAddedEventArgs> NodeMoved;

    /// <summary>Adds a node for the object and answers it.</summary>
    public abstract INode AddObject(object item);

    /// <summary>Finds the node of a path (loading and, when asked, expanding the nodes on the way); null when none.</summary>
    public abstract INode ExpandPath(string path, bool expand, bool exactPath, bool forceExpand);

    public virtual void OnNodeMoved(INode parentNode, INode prevSiblingNode, INode node)
    {
      EventHandler<NodeAddedEventArgs> handler = NodeMoved;
      if (handler != null)
        handler(this, new NodeAddedEventArgs(this as IHierarchy, parentNode, prevSiblingNode, node));
    }
  }
}
