namespace Devart.Shell
{
  /// <summary>
  /// Overlay images of the explorer's nodes (INode.OverlayIndex): none (a node's default, -1), or the striped red
  /// circle of an item whose file is missing (45, the overlay that FileItem shows for it).
  /// </summary>
  public enum ExplorerOverlayIcon
  {
    None = -1,
    StripedRedCircle = 45
  }
}
