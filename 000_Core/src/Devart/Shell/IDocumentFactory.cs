using System;
using System.Text;

namespace Devart.Shell
{
  /// <summary>
  /// Creates the documents of one kind (an editor factory), for the views it supports.
  /// </summary>
  public interface IDocumentFactory
  {
    bool IsDocumentViewSupported(string moniker, string view);

    /// <summary>Creates the data that a new document of this kind starts from, or null.</summary>
    IPropertyProvider CreateDocData();

    Type GetDocumentType(string moniker);

    IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData);

    IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData, bool isModal);
  }
}
