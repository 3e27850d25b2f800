namespace VelneNo.Editor
{
  /// <summary>The frame SyntaxEdit draws around itself (SyntaxEdit.BorderStyle).</summary>
  public enum EditBorderStyle
  {
    NoBorder,
    FixedSingle,
    Normal3D
  }
}
