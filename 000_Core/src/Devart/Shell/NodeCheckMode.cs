namespace Devart.Shell
{
  /// <summary>
  /// How a hierarchy window checks its nodes: not at all, one level only, or a node with its children.
  /// </summary>
  public enum NodeCheckMode
  {
    None,
    SingleDimensional,
    MultiDimensional,

    /// <summary>The names the object select controls give the check of a node with its children (MultiDimensional).</summary>
    Recursive = MultiDimensional,
    TriState = MultiDimensional
  }
}
