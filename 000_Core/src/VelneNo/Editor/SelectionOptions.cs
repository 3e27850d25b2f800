using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// How the selection behaves (077: edit.Selection.Options). Kept by Selection; the members
  /// are those the callers name.
  /// </summary>
  [Flags]
  internal enum SelectionOptions
  {
    None = 0,
    AllowBlockSelection = 0x1,
    AllowVirtualSpace = 0x2,
    BeepOnEndOfLine = 0x4,
    DeselectOnDblClick = 0x8,
    ExtendSelByPageNavigation = 0x10,
    SelectLineOnTripleClick = 0x20,
    UseColors = 0x40
  }
}
