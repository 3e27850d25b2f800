namespace VelneNo.Syntax
{
  /// <summary>
  /// Handler of ListBuilder's text request: the handler sets the args' Text for the named target.
  /// </summary>
  internal delegate void TextRequestEventHandler(object sender, TextRequestEventArgs e);
}
