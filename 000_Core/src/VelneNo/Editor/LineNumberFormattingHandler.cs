namespace VelneNo.Editor
{
  /// <summary>Lets a handler replace the text of a line number the gutter is about to draw.</summary>
  internal delegate void LineNumberFormattingHandler(object sender, IndexedTextEventArgs e);
}
