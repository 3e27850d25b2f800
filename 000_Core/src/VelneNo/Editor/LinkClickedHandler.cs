namespace VelneNo.Editor
{
  /// <summary>
  /// LinkBehavior.OpenLink: Text is the link's URL; a handler that sets IsSelected stops the default open.
  /// </summary>
  internal delegate void LinkClickedHandler(object sender, TextEventArgs e);
}
