namespace VelneNo.Editor
{
  /// <summary>
  /// Display lines that take part in key handling (TextEditor). Nothing calls through it; it only marks its implementer.
  /// </summary>
  internal interface IKeyboardHandler
  {
  }
}
