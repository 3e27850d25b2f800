using System;
using System.Collections;

namespace Devart.Shell
{
  /// <summary>
  /// IDocumentService.Contains for the document list (the rest of the class is in
  /// 071_DevartShell's AbstractDocumentService.cs).
  /// </summary>
  abstract partial class AbstractDocumentService
  {
    /// <summary>Whether the document is in the list; compared by reference, as Remove does.</summary>
    public bool Contains(IDocument document)
    {
      for (int i = 0; i < Count; i++)
      {
        if (this[i] == document)
          return true;
      }
      return false;
    }
  }
}
