namespace VelneNo.Editor
{
  /// <summary>
  /// Lines that a selection is taken from (TextEditor, IEditorSettings). Nothing calls through it; it only marks its implementers.
  /// </summary>
  internal interface ISelectionHost
  {
  }
}
