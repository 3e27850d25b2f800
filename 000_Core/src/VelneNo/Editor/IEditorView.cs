namespace VelneNo.Editor
{
  /// <summary>
  /// A view of the edited text (TextEditor, EditorHost). Nothing calls through it in this version; it only marks its implementers.
  /// </summary>
  internal interface IEditorView
  {
  }
}
