namespace Devart.SytaTor
{
  /// <summary>Whether the outline window shows a node of a document's outline.</summary>
  public enum VisibilityState
  {
    /// <summary>The node is shown.</summary>
    Visible,

    /// <summary>The node is not shown; its children are shown in its place, under its parent.</summary>
    NotVisible
  }
}
