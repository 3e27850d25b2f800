#define SOURCE_CONTROL_DOCUMENT // 020 builds whole: the source control document is in
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
	[DocumentFactoryExtension(Extension = "scd")]
	[Guid("A2B2BBDC-EA75-4843-B862-C0BF1EB855AB")]
	[DocumentFactory("A2B2BBDC-EA75-4843-B862-C0BF1EB855AB", Feature = "SourceControl")]
	internal sealed class SourceControlDocumentFactory : IDocumentFactory
	{
		#region Methods

		/// <summary>
		/// File monikers are left to other factories. Only monikers that begin with "Source
		/// Control" or "History" map to a document type here.
		/// </summary>
		public Type GetDocumentType(string moniker)
		{
			if (ServiceManager.Documents.IsFileDocument(moniker))
			{
				return null;
			}

#if SOURCE_CONTROL_DOCUMENT
			if (moniker.StartsWith("Source Control"))
			{
				return typeof(SourceControlDocument);
			}
			else
#endif
			if (moniker.StartsWith("History"))
			{
				return typeof(HistoryDocument);
			}

			return null;
		}

		public bool IsDocumentViewSupported(string moniker, string view)
		{
			return view == "Design";
		}

		public IPropertyProvider CreateDocData()
		{
			return new Devart.SytaTor.Utils.BaseDocData();
		}

		/// <summary>
		/// Builds the document matching the moniker prefix. Only a Source Control document is
		/// loaded when an existing one is opened. If creation or loading throws, a partly built
		/// document is disposed before the exception is rethrown.
		/// </summary>
		public IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData, bool isModal)
		{
			if (ServiceManager.Documents.IsFileDocument(moniker))
			{
				return null;
			}

			IDocument result = null;
			try
			{
#if SOURCE_CONTROL_DOCUMENT
				if (moniker.StartsWith("Source Control"))
				{
					result = new SourceControlDocument(moniker);
					result.EditorFactoryId = GetType().GUID;
					if (!createNew)
					{
						result.Load(moniker);
					}
				}
				else
#endif
				if (moniker.StartsWith("History"))
				{
					result = new HistoryDocument(moniker);
					result.EditorFactoryId = GetType().GUID;
				}
				else
				{
					throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Creating document with moniker '{0}' isn't supported", moniker));
				}
			}
			catch
			{
				IDisposable disposable = result as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
				throw;
			}

			return result;
		}

		/// <summary>
		/// Overload that forwards with isModal set to false.
		/// </summary>
		public IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData)
		{
			return CreateDocument(moniker, ref view, createNew, encoding, hierarchy, item, docData, false);
		}

		#endregion
	}
}
