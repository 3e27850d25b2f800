namespace VelneNo.Editor
{
  /// <summary>
  /// Lines that keep bracket-pair highlighting state (TextEditor, IEditorSettings). Nothing calls through it; it only marks its implementers.
  /// </summary>
  internal interface HighlightedPair
  {
  }
}
