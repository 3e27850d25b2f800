using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// What a custom-draw call paints (the DrawState of the editor's custom draw arguments):
  /// the text of a line, the area past its end, the current-line highlight, a control
  /// character or white space. Callers test the flags with '&amp;' against None.
  /// </summary>
  [Flags]
  internal enum DrawState
  {
    None = 0,
    Text = 1,
    BeyondEol = 2,
    LineHighlight = 4,
    Control = 8,
    WhiteSpace = 16
  }
}
