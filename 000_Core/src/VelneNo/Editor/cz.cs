namespace VelneNo.Editor
{
  /// <summary>
  /// A text transform of TextSelectionController (tabify, indent, case, comment, ...): takes a
  /// text and returns it transformed; ApplyTransform runs it over the selection or caret line.
  /// </summary>
  internal delegate string cz(string text);
}
