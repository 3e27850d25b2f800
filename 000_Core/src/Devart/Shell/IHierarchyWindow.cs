namespace Devart.Shell
{
  /// <summary>The window that shows a hierarchy's nodes (a tree).</summary>
  public interface IHierarchyWindow
  {
    /// <summary>Starts editing the node's text in place.</summary>
    void EditNodeText(INode node);
  }
}
