namespace VelneNo.Syntax
{
  /// <summary>
  /// Handler of ListBuilder's object request: the handler sets the args' Value (and Kind) for
  /// the named target.
  /// </summary>
  internal delegate void ObjectRequestEventHandler(object sender, ObjectRequestEventArgs e);
}
