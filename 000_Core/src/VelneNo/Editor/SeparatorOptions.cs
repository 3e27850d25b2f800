using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// What SyntaxEdit.LineSeparator does: LinesIndent draws the separator lines (printing turns it
  /// off), HighlightCurrentLine marks the caret line, ShowOnFocusedEditorOnly (HideHighlighting)
  /// keeps that mark to the focused editor.
  /// </summary>
  [Flags]
  public enum SeparatorOptions
  {
    None = 0,
    LinesIndent = 0x1,
    HighlightCurrentLine = 0x2,
    ShowOnFocusedEditorOnly = 0x4,
    HideHighlighting = ShowOnFocusedEditorOnly
  }
}
