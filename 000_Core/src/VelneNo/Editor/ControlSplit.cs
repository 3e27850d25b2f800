using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Options of a ruler control (RulerControl.GetOptions/SetOptions): Resize lets the mouse drag
  /// the ruler's markers (and sets the sizing cursor over them), Update draws the guide line on
  /// the parent while dragging, Approach snaps the dragged position to the ruler's units.
  /// PrintPreviewPageList keeps the same flags for its rulers (its bar options, Defaults.DefaultFillFlags)
  /// and sets PageMarkers on them while the page layout is shown.
  /// </summary>
  [Flags]
  internal enum ControlSplit
  {
    None = 0,
    Resize = 1,
    Update = 2,
    Approach = 4,
    PageMarkers = 8
  }
}
