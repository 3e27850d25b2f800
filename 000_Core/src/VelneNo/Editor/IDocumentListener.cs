namespace VelneNo.Editor
{
  /// <summary>
  /// A listener that an IDocumentNotifier (a source, a syntax service) calls back through
  /// IChangeListener.OnDocumentChanged; SourceEditor is one and listens to its buffer that way.
  /// </summary>
  internal interface IDocumentListener : IChangeListener
  {
  }
}
