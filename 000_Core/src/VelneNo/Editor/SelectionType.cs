namespace VelneNo.Editor
{
  /// <summary>
  /// The shape of a text selection.
  /// </summary>
  public enum SelectionType
  {
    None = 0,
    Block = 1,
    Stream = 2
  }
}
