namespace VelneNo.Editor
{
  /// <summary>How a mouse selection that is going on grows while the mouse is dragged: by characters or by words.</summary>
  internal enum SelectionState
  {
    None,
    Select,
    SelectWord
  }
}
