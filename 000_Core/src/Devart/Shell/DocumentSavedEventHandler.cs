namespace Devart.Shell
{
  /// <summary>
  /// Handles a saved document; <paramref name="oldMoniker"/> is its moniker before the save.
  /// </summary>
  public delegate void DocumentSavedEventHandler(IDocument document, string oldMoniker);
}
