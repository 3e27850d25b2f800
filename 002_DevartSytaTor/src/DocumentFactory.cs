using System;
using Devart.Shell;
using Devart.SytaTor.Utils;
using Devart.Shell.UI;
using Devart.Common;
using System.Windows.Forms;
using Devart.SytaTor.Messages;

namespace Devart.SytaTor {
  /// <summary>
  /// Base <see cref="IDocumentFactory"/> implementation. Returns <see cref="BaseDocData"/> instance for
  /// method <see cref="CreateDocData"/>.
  /// </summary>
  public abstract class DocumentFactory : IDocumentFactory {
    /// <summary>
    /// Key of the database provider whose documents this factory opens. It is also stamped on every
    /// doc data created.
    /// </summary>
    protected Guid provider;

    public abstract Type GetDocumentType(string moniker);

    /// <summary>
    /// Creates instance of <see cref="DocumentFactory"/>.
    /// </summary>
    /// <param name="provider"></param>
    public DocumentFactory(Guid provider) {
      this.provider = provider;
    }


    protected IDatabaseProviderObjectFactory Factory {
      // Looked up through the service on every access, not cached. The provider key must be
      // registered with IDatabaseProviderService.
      get { return (IDatabaseProviderObjectFactory) ((IFactory)ServiceManager.GetService<IDatabaseProviderService>()[provider]).CreateObject("Factory"); }
    }

    /// <summary>
    /// Returns new instance of <see cref="BaseDocData"/> class.
    /// </summary>
    /// <returns>
    /// New instance of <see cref="BaseDocData"/> class.
    /// </returns>
    public IPropertyProvider CreateDocData() {
      // Each call returns a fresh doc data bound to this factory's provider.
      return new BaseDocData {Provider = provider};
    }

    /// <summary>
    /// Determines if the <see cref="IDocument"/> defined by this <see cref="IDocumentFactory"/> supports a part of it's view.
    /// </summary>
    /// <param name="moniker">
    /// Document's moniker.
    /// </param>
    /// <param name="view">
    /// View name.
    /// </param>
    /// <returns>
    /// True if the <see cref="IDocument"/> defined by this <see cref="IDocumentFactory"/> supports a part of it's view specified
    /// by the <paramref name="view"/> parameter, otherwise - false.
    /// </returns>
    public virtual bool IsDocumentViewSupported(string moniker, string view) {
      // By default no view part is supported, and subclasses opt in.
      return false;
    }

    /// <summary>
    /// Creates a new instance of <see cref="IDocument"/> with the specified moniker, view, encoding and intance data.
    /// </summary>
    /// <param name="moniker">
    /// Document's moniker.
    /// </param>
    /// <param name="view">
    /// View name.
    /// </param>
    /// <param name="createNew">
    /// Create new document name - for example, if open file selector must prompt a user for further action.
    /// </param>
    /// <param name="encoding">
    /// Document's encoding.
    /// </param>
    /// <param name="hierarchy">
    /// If document is linked to some hierachy, this parameter specifies instance of this <see cref="IHierarchy"/>,
    /// otherwise - null.
    /// </param>
    /// <param name="item">
    /// If document is linked to some hierachy, this parameter specifies <see cref="INode"/> which owns the document,
    /// otherwise - null.
    /// </param>
    /// <param name="docData">
    /// Document's data.
    /// </param>
    /// <returns>
    /// Returns new instance of <see cref="IDocument"/>.
    /// </returns>
    public IDocument CreateDocument(string moniker, ref string view, bool createNew, System.Text.Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData) {
      return CreateDocument(moniker, ref view, createNew, encoding, hierarchy, item, docData, false);
    }

    public IDocument CreateDocument(string moniker, ref string view, bool createNew, System.Text.Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData, bool isModal) {
      // Only these arguments reach InternalCreateDocument. docData and isModal are not passed on.
      return InternalCreateDocument(moniker, ref view, createNew, encoding, hierarchy, item);
    }

    protected virtual IDocument InternalCreateDocument(string moniker, ref string view, bool createNew, System.Text.Encoding encoding, IHierarchy hierarchy, INode item) {
      // The base opens nothing. A subclass must override this to return a document.
      return null;
    }
  }
}
