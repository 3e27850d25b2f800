namespace Devart.Shell
{
  /// <summary>
  /// Handles a document about to be saved. A handler may change the save options and the target
  /// moniker for the handlers after it, or set <paramref name="cancel"/> to stop the save.
  /// </summary>
  public delegate void DocumentSavingEventHandler(IDocument document, ref SaveOptions saveOptions, ref string targetMoniker, ref bool cancel);
}
