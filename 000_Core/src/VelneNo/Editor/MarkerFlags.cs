using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// Where and when markers are shown.
  /// </summary>
  [Flags]
  public enum MarkerFlags
  {
    None = 0,
    a = 0x1,
    FocusedOnly = 0x2,
    HideWrapped = 0x4,
    ShowGutter = 0x8,
    ShowMarkers = 0x10,
    ShowTrailing = 0x20,
    Visible = 0x40
  }
}
