namespace Devart.Shell
{
  /// <summary>
  /// The window that shows a document and switches between its views.
  /// </summary>
  public interface IDocumentWindow : IWindow
  {
    IDocument Document { get; }

    IDocumentView ActiveView { get; set; }

    IHierarchy Hierarchy { get; }

    INode Item { get; }

    object SelectedObject { get; set; }

    void OpenView(IDocumentView view);

    void CloseView(IDocumentView view);

    /// <summary>Exchanges the main and the secondary view of a split window.</summary>
    void SwapViews();

    /// <summary>Called when the document's name, modified or read-only state changed.</summary>
    void OnDocumentStateChanged();

    /// <summary>Called when the document was closed.</summary>
    void OnDocumentClosed();
  }
}
