namespace VelneNo.Syntax
{
  /// <summary>
  /// A list of text lines (SourceEditor, TextEditor, IEditorSettings, LineList). Nothing calls through it; it only marks its implementers.
  /// </summary>
  internal interface IEditorDocument
  {
  }
}
