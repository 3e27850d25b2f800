namespace VelneNo.Editor
{
  /// <summary>
  /// The handler of a format reader's StyleChanged event (ReaderBase): one call a text run, with the
  /// run's text, colours and font style.
  /// </summary>
  internal delegate void StyleChangedHandler(object sender, StyleEventArgs e);
}
