using Devart.Shell;

namespace Devart.SytaTor.UI.Tree
{
  /// <summary>
  /// An entry of the hierarchy control's navigation history: a node's path and the hierarchy it belongs to.
  /// </summary>
  public struct NodePath
  {
    public static readonly NodePath Empty = new NodePath(string.Empty, null);

    public NodePath(string path, IHierarchy hierarchy)
    {
      Path = path;
      Hierarchy = hierarchy;
    }

    public string Path { get; }

    public IHierarchy Hierarchy { get; }
  }
}
