namespace VelneNo.Editor
{
  /// <summary>Asks whether a word of the source is a link (SourceEditor's link check; LinkBehavior's content observers).</summary>
  internal delegate void ContentChangedHandler(object sender, NameChangedEventArgs e);
}
