namespace Devart.Shell
{
  /// <summary>
  /// A document that belongs to another document (a parent) and is shown and closed together with
  /// it: window commands resolve such a document to its parent, and a parent's dependents are kept
  /// open with it.
  /// </summary>
  public interface IDependedDocument
  {
    /// <summary>The document this one depends on; null when it stands alone.</summary>
    IDocument ParentDocument { get; }
  }
}
