namespace VelneNo.Syntax
{
  /// <summary>
  /// The handler of HighlighterBase's style request (AddStyleRequested): it gets the scanned line's
  /// text and its per-character style array and may change the styles.
  /// </summary>
  internal delegate void StyleRequestedHandler(object sender, TextEventArgs e);
}
