namespace VelneNo.Editor
{
  /// <summary>
  /// A view of the editor's lines that its settings are read from (TextEditor, IEditorSettings). Nothing calls through it; it only marks its implementers.
  /// </summary>
  internal interface IEditorView2
  {
  }
}
