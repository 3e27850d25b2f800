namespace Devart.Shell
{
  /// <summary>
  /// Handles the closing of a document; a handler sets <paramref name="cancel"/> to keep it open.
  /// </summary>
  public delegate void DocumentClosingEventHandler(IDocument document, ref bool cancel);
}
