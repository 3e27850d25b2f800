using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// The selection of an editor (TextSelectionController) as its settings are read: its options,
  /// colours and current selection, copied from one editor's selection to another's
  /// (TextSelectionController.CopyStateFrom) and read by the renderer.
  /// </summary>
  internal partial interface EditorBase
  {
    DisplayKind GetEditOptions();

    Color GetForeColor();

    Color GetBackColor();

    Color GetLineColor();

    Color GetCaretColor();

    Color GetGutterColor();

    SelectionType GetSelectionType();

    Rectangle GetSelectionRectangle();

    bool IsSelectionNone();

    bool TryGetSelectionSpan(int y, out int range1, out int range2);
  }
}
