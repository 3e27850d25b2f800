using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// A line's state bits: Parsed once the highlighter has run over the line's current text,
  /// Locked while the line may not be edited (SourceEditor.SetLineLocked).
  /// </summary>
  [Flags]
  public enum LineState
  {
    None = 0,
    Parsed = 0x1,
    Locked = 0x2
  }
}
