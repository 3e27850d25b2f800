using System;

namespace Devart.Shell
{
  /// <summary>
  /// A node of a hierarchy that changed, was deleted or is refreshed.
  /// </summary>
  public class NodeEventArgs : EventArgs
  {
    private readonly IHierarchy hierarchy;
    private readonly INode node;

    public NodeEventArgs(IHierarchy hierarchy, INode node)
    {
      this.hierarchy = hierarchy;
      this.node = node;
    }

    public IHierarchy Hierarchy
    {
      get { return this.hierarchy; }
    }

    public INode Node
    {
      get { return this.node; }
    }
  }
}
