namespace Devart.Shell
{
  /// <summary>
  /// Handles the change of the active view of a document window.
  /// </summary>
  public delegate void DocumentWindowEventHandler(IDocumentWindow window, IDocumentView oldView, IDocumentView newView);
}
