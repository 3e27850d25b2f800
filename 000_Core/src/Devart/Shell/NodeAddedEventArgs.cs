namespace Devart.Shell
{
  /// <summary>
  /// A node added to (or moved within) a hierarchy, below Parent and after PreviousNode (null
  /// when it is the first child).
  /// </summary>
  public class NodeAddedEventArgs : NodeEventArgs
  {
    private readonly INode parent;
    private readonly INode previousNode;

    public NodeAddedEventArgs(IHierarchy hierarchy, INode parent, INode previousNode, INode node)
      : base(hierarchy, node)
    {
      this.parent = parent;
      this.previousNode = previousNode;
    }

    public INode Parent
    {
      get { return this.parent; }
    }

    public INode PreviousNode
    {
      get { return this.previousNode; }
    }
  
    /// <summary>The added node (Node), under the name the hierarchy control reads.</summary>
    public INode NewNode
    {
      get { return Node; }
    }

    public INode ParentNode
    {
      get { return this.parent; }
    }

    public INode PreviousSiblingNode
    {
      get { return this.previousNode; }
    }
}
}
