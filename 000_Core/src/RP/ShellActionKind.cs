namespace RP
{
  /// <summary>
  /// The kind of a deferred shell action handed to an ActionHandler.
  /// </summary>
  internal enum ShellActionKind
  {
  }
}
