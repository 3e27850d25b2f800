namespace VelneNo.Editor
{
  /// <summary>
  /// The side of a split editor area that a RulerMarker (RulerControl) stands for: the part
  /// before the splitter (Top, or left when split side by side) or after it (Bottom).
  /// </summary>
  internal enum ControlSplitter
  {
    Top,
    Bottom
  }
}
