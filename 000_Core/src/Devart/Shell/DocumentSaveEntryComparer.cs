using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// Orders save entries by the names of their items, ignoring case.
  /// </summary>
  internal sealed class DocumentSaveEntryComparer : IComparer<DocumentSaveEntry>
  {
    public int Compare(DocumentSaveEntry x, DocumentSaveEntry y)
    {
      return string.Compare(x.ToString(), y.ToString(), true);
    }
  }
}
