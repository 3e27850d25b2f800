namespace VelneNo.Editor
{
  /// <summary>Checks a word of a changed line (SourceEditor's spelling check; LineStyle's line-changed handlers).</summary>
  internal delegate void LineChangedHandler(object sender, ItemChangedEventArgs e);
}
