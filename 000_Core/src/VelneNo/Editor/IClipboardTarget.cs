namespace VelneNo.Editor
{
  /// <summary>
  /// Lines that clipboard text is read from and put into (TextEditor, IEditorSettings). Nothing calls through it; it only marks its implementers.
  /// </summary>
  internal interface IClipboardTarget
  {
  }
}
