using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell.Common.Document
{
  /// <summary>
  /// The views of a document in the order they were registered; a view is also found by its name
  /// (ignoring case).
  /// </summary>
  public class DocumentViewCollection : CollectionBase, IDocumentViewCollection
  {
    public IDocumentView this[int index]
    {
      get { return (IDocumentView)this.List[index]; }
    }

    /// <summary>The view of the given name, or null.</summary>
    public IDocumentView this[string name]
    {
      get { return this.Find(name); }
    }

    public int Add(IDocumentView view)
    {
      if (view == null)
        throw new ArgumentNullException("view");
      return this.List.Add(view);
    }

    public void Remove(IDocumentView view)
    {
      this.List.Remove(view);
    }

    public IDocumentView Find(string name)
    {
      if (name == null)
        return null;
      foreach (IDocumentView view in this.List)
      {
        if (string.Equals(view.Name, name, StringComparison.OrdinalIgnoreCase))
          return view;
      }
      return null;
    }

    public bool Contains(IDocumentView view)
    {
      return this.List.Contains(view);
    }

    public bool Contains(string name)
    {
      return this.Find(name) != null;
    }

    public int IndexOf(IDocumentView view)
    {
      return this.List.IndexOf(view);
    }

    IEnumerator<IDocumentView> IEnumerable<IDocumentView>.GetEnumerator()
    {
      foreach (IDocumentView view in this.List)
        yield return view;
    }
  }
}
