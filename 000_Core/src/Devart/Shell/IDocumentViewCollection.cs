using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// The views of a document, by position or by view name.
  /// </summary>
  public interface IDocumentViewCollection : IEnumerable<IDocumentView>
  {
    int Count { get; }

    IDocumentView this[int index] { get; }

    IDocumentView this[string name] { get; }

    IDocumentView Find(string name);

    bool Contains(IDocumentView view);

    int IndexOf(IDocumentView view);
  }
}
