namespace VelneNo.Editor
{
  /// <summary>
  /// The mouse-drag mode of TextSelectionController (its obfuscated member names are kept):
  /// a no drag, b dragging selected text, c normal character selection, d word selection,
  /// e whole-line selection (a drag started in the gutter).
  /// </summary>
  internal enum UndoBatch
  {
    a,
    b,
    c,
    d,
    e
  }
}
