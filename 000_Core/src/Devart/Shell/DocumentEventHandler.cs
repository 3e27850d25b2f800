namespace Devart.Shell
{
  /// <summary>
  /// Handles a document event of the document service (added, activated, closed, changed...).
  /// </summary>
  public delegate void DocumentEventHandler(IDocument document);
}
