namespace Devart.Shell
{
  /// <summary>
  /// A document as its window sees it: the views to show, the one to show first, and the
  /// control of a view, created when it is first needed.
  /// </summary>
  public interface IDocumentViewProvider
  {
    IDocumentViewCollection Views { get; }

    string InitialView { get; }

    IDocumentViewControl CreateViewControl(IDocumentView view);
  }
}
