using VelneNo.Syntax;

namespace VelneNo.Editor
{
  /// <summary>
  /// The source that owns a text buffer (IEditorSettings' host; SourceEditor): it makes the
  /// buffer's lines, brackets the buffer's changes as edits, keeps the undo history and the
  /// edit state, and parses the text up to a line before an export reads its colours.
  /// </summary>
  internal interface IEditorHost
  {
    LineContent CreateLine(string text);

    int BeginEdit(EditAction action);

    int EndEdit();

    EditEventKind GetEditState();

    void SetEditState(EditEventKind value);

    FontChoice GetEditFlags();

    void ClearUndoStack();

    void ClearRedoStack();

    void SetOverwriteFlag(bool value);

    EditorHost2 GetHighlightService();

    /// <summary>Parses the text up to a line.</summary>
    void ab2(int line);
  }
}
