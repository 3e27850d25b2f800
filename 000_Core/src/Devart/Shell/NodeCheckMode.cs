namespace Devart.Shell
{
  /// <summary>
  /// How a hierarchy window checks its nodes: not at all, one level only, or a node with its children.
  /// </summary>
  public enum NodeCheckMode
  {
    None,
    SingleDimensional,
    MultiDimensional
  }
}
