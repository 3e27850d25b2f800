namespace VelneNo.Editor
{
  /// <summary>
  /// Something that tells listeners when its document changed (SourceEditor, and a syntax
  /// service that wants to hear of its source's changes).
  /// </summary>
  internal interface IDocumentNotifier
  {
    void AttachListener(IDocumentListener listener);

    void DetachListener(IDocumentListener listener);
  }
}
