namespace Devart.Shell
{
  /// <summary>
  /// A filter of a tree's nodes (HierarchyControl.ApplyFilter): the nodes whose tag it matches stay visible.
  /// </summary>
  public interface INodesFilter
  {
    bool Match(object node);

    bool Equals(INodesFilter other);
  }
}
