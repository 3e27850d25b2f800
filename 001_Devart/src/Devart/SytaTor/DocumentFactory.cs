using System;
using System.Text;
using Devart.Common;
using Devart.Shell;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor
{
	/// <summary>
	/// Abstract implementation of IDocumentFactory interface.
	/// </summary>
	public abstract class DocumentFactory : IDocumentFactory
	{
		/// <summary>
		/// Subclasses can reassign this field; both Factory and CreateDocData read it at call time,
		/// so a change affects every later call.
		/// </summary>
		protected Guid provider;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="provider">Provider guid</param>
		public DocumentFactory(Guid provider)
		{
			this.provider = provider;
		}

		/// <summary>
		/// Provider factory for which document object is created
		/// </summary>
		protected IDatabaseProviderObjectFactory Factory
		{
			// The factory is looked up again on every access and never cached, so it always
			// follows the current value of provider. The object returned under the name "Factory"
			// is cast directly, and the cast throws if it does not implement
			// IDatabaseProviderObjectFactory.
			get { return (IDatabaseProviderObjectFactory)((IFactory)ServiceManager.GetService<IDatabaseProviderService>()[provider]).CreateObject("Factory"); }
		}

		/// <summary>
		/// Method which returns type of document created by document factory
		/// </summary>
		/// <param name="moniker">Document moniker</param>
		public abstract Type GetDocumentType(string moniker);

		/// <summary>
		/// Create new document data object. Initializes it with necessary provider guid.
		/// </summary>
		public IPropertyProvider CreateDocData()
		{
			BaseDocData doc = new BaseDocData();
			// Tagging the data with the provider guid ties the document to the engine this factory
			// serves.
			doc.Provider = provider;
			return doc;
		}

		/// <summary>
		/// Returns true if document factory supports view, and false in other cases.
		/// </summary>
		/// <param name="moniker">Document Moniker.</param>
		/// <param name="view">View name.</param>
		public virtual bool IsDocumentViewSupported(string moniker, string view)
		{
			// By default no view is reported as supported; subclasses override this to opt in to
			// views.
			return false;
		}

		#region IDocumentFactory Members

		/// <summary>
		/// Method creates document by calling CreateDocument with isModal parameter set to false.
		/// </summary>
		/// <param name="moniker">Document moniker</param>
		/// <param name="view">Document View</param>
		/// <param name="createNew">flag reacquest for creating new document</param>
		/// <param name="encoding">Encooding for text document</param>
		/// <param name="hierarchy">IHierarchy providing access to hierarchy containing ite</param>
		/// <param name="item">INode containing this documents</param>
		/// <param name="docData">IPropertyProvider containing document data</param>
		public IDocument CreateDocument(string moniker, ref string view, bool createNew, 
			Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData)
		{
			// The non-modal overload passes isModal as false and forwards everything else
			// unchanged.
			return CreateDocument(moniker, ref view, createNew, encoding, hierarchy, item, docData, false);
		}

		/// <summary>
		/// Creates document. Uses InternalCreateDocument.
		/// </summary>
		/// <param name="moniker">Document moniker</param>
		/// <param name="view">Document View</param>
		/// <param name="createNew">flag reacquest for creating new document</param>
		/// <param name="encoding">Encooding for text document</param>
		/// <param name="hierarchy">IHierarchy providing access to hierarchy containing ite</param>
		/// <param name="item">INode containing this documents</param>
		/// <param name="docData">IPropertyProvider containing document data</param>
		/// <param name="isModal">Indicate will be new document modal or not.</param>
		public IDocument CreateDocument(string moniker, ref string view, bool createNew, 
			Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData, bool isModal)
		{
			// Document construction is left to InternalCreateDocument; view is passed by ref so a
			// subclass can change the view name the caller sees.
			return InternalCreateDocument(moniker, ref view, createNew, encoding, hierarchy, item);
		}

		/// <summary>
		/// This method must be override by descendants for creation of documents.
		/// </summary>
		/// <param name="moniker">Document moniker</param>
		/// <param name="view">Document View</param>
		/// <param name="createNew">flag reacquest for creating new document</param>
		/// <param name="encoding">Encooding for text document</param>
		/// <param name="hierarchy">IHierarchy providing access to hierarchy containing ite</param>
		/// <param name="item">INode containing this documents</param>
		protected virtual Devart.Shell.IDocument InternalCreateDocument(string moniker, ref string view, 
			bool createNew, Encoding encoding, IHierarchy hierarchy, INode item)
		{
			// The base returns null, so a subclass that does not override this produces no
			// document.
			return null;
		}
		#endregion
	}
}
