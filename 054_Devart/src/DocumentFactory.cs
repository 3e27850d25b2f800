/*
 * Picks the editor factory that should open a document file and creates the document through it.
 * The public CreateDocument gets the factories registered for the moniker and tries these sources
 * in order: the only installed database provider, the factory of a debugger call-stack frame
 * showing the file, and a provider recorded in the file's design-state XML. If none of these
 * decides, it shows a dialog: a connection picker when every factory's document type is
 * connectable, otherwise a provider picker. The chosen factory GUID goes to the private
 * CreateDocument, which builds the document data and the document and attaches the connection.
 * OperationAbortedException stands for a user cancel throughout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Debugger;
using Devart.Shell.Utils;

/// <summary>
/// Implements IDocumentFactory interface to create document instances.
/// </summary>
[Guid("B43BB438-99B8-4c0f-A51C-460CF361098A")]
internal class DocumentFactory : IDocumentFactory
{
	/// <summary>
	/// Determines whether the document type supports specified view type.
	/// </summary>
	/// <param name="moniker">The document file path.</param>
	/// <param name="view">The view name.</param>
	/// <returns>True if view is supported, otherwise False.</returns>
	public bool IsDocumentViewSupported(string moniker, string view)
	{
		return false;
	}


	/// <summary>
	/// Creates a document initialization data object.
	/// </summary>
	public IPropertyProvider CreateDocData()
	{
		return null;
	}

	/// <summary>
	/// Gets the type of the document associated with specified document file.
	/// </summary>
	/// <param name="moniker">The document file path.</param>
	/// <returns>The type of the document.</returns>
	public Type GetDocumentType(string moniker)
	{
		return null;
	}

	/// <summary>
	/// Creates the document instance for given parameters.
	/// </summary>
	/// <param name="moniker">The document file path.</param>
	/// <param name="view">The default view type name.</param>
	/// <param name="createNew">True if creating a new document.</param>
	/// <param name="encoding">The document encoding (can be null).</param>
	/// <param name="hierarchy">The hierarchy associated with document.</param>
	/// <param name="item">The document item identifier within the hierarchy.</param>
	/// <param name="docData">The document initialization data.</param>
	/// <returns>The document instance.</returns>
	public IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData)
	{
		// Forwards with isModal set to false.
		return CreateDocument(moniker, ref view, createNew, encoding, hierarchy, item, docData, false);
	}

	public IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData, bool isModal)
	{
		IDocumentService documents = ServiceManager.Documents;
		IList<Guid> factories = documents.GetFactoryList(moniker, true);

		// A null list means no factory handles this moniker, so no document is created.
		if (factories == null)
			return null;

		int count = ServiceManager.GetService<IDatabaseProviderService>().Count;

		IDataConnectionSupport connectionSupport = null;
		Guid factoryId = Guid.Empty;
		// With exactly one installed provider no dialog is shown; that provider picks among
		// several factories, and null is returned when none of them matches it.
		if (count == 1)
		{
            factoryId = (factories.Count == 1) ? factories[0] : GetEditorFactoryFromProvider(factories, ServiceManager.GetService<IDatabaseProviderService>()[0].Guid);
			if (factoryId == Guid.Empty)
				return null;
			return CreateDocument(factoryId, connectionSupport, moniker, ref view, createNew, encoding, hierarchy,
								  item);
		}


		// The debugger and design-state lookups run only for existing files, because new documents
		// have no frame or design state yet.
		if (!createNew)
		{
			factoryId = GetGolbalCommandFactoryId(moniker);
			if (factoryId != Guid.Empty)
				return CreateDocument(factoryId, connectionSupport, moniker, ref view, createNew, encoding, hierarchy,
				                      item);
			// This call also returns the first factory straight away when the list has just one
			// entry, so a single factory never reaches the dialogs below.
			factoryId = GetFactoryFromAzureDesignState(moniker, factories);
			if (factoryId != Guid.Empty)
				return CreateDocument(factoryId, connectionSupport, moniker, ref view, createNew, encoding, hierarchy,
				                      item);
		}

		// Starts true only when connections exist. Each factory whose document type lacks
		// IConnectable then clears it, and one factory without IConnectable is enough to switch to
		// the provider dialog.
		bool selectConnection = (ServiceManager.GetService<IDataConnectionService>().Count > 0);
		int cancelCount = 0;

		foreach (Guid factoryGuid in factories)
		{
			try
			{
                Type type = documents.GetFactory(factoryGuid).GetDocumentType(moniker);
                selectConnection &= (type.GetInterface(typeof(IConnectable).Name) != null);
			}
			catch (OperationAbortedException)
			{
                // A factory that cancels leaves selectConnection unchanged and is only counted.
                cancelCount++;
			}
		}

        // Cancels as a whole only when every factory cancelled, for example two of two. An empty
        // list also meets this test, because 0 equals 0.
        if (cancelCount == factories.Count)
		{
			throw new OperationAbortedException();
		}

		if (selectConnection)
			GetConnectionSupportAndEditorFactory(moniker, factories, out connectionSupport, out factoryId);
		else
			factoryId = GetEditorFactoryFromProvider(moniker, factories);

		if (factoryId != Guid.Empty)
			return CreateDocument(factoryId, connectionSupport, moniker, ref view, createNew, encoding, hierarchy, item);

		// Reached when the chosen provider owns none of the factories.
		return null;
	}

	private static IDocument CreateDocument(Guid factoryGuid, IDataConnectionSupport connectionSupport, string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy,
		INode item)
	{
		IPropertyProvider docData = ServiceManager.Documents
			.GetFactory(factoryGuid).CreateDocData();

		// The chosen connection's provider goes into the document data only if that data supports
		// a "Provider" property.
		if (docData.IsPropertySupported("Provider") && connectionSupport != null)
			docData.SetProperty("Provider", connectionSupport.Provider);

		IDocument document = ServiceManager.Documents
			.GetFactory(factoryGuid).CreateDocument(moniker, ref view, createNew, encoding, hierarchy, item, docData);
		// Records on the document which factory created it.
		document.EditorFactoryId = factoryGuid;

		if (connectionSupport != null)
		{
            // The connection is attached only to documents that implement IConnectable.
            IConnectable connectable = document as IConnectable;
			if (connectable != null)
				connectable.ConnectionSupport = connectionSupport;
		}

		return document;
	}

	private Guid GetFactoryFromAzureDesignState(string moniker, IList<Guid> factories)
	{
		if (factories.Count == 1) return factories[0];

		Guid providerGuild = Guid.Empty;
		try
		{
            string filePath = moniker;

            // For a moniker such as "Data.xsd", a sibling "Data.xsd.design" is read if it exists.
            // Otherwise the moniker itself is parsed as XML.
            string typedDatasetDesignStateFile = filePath + ".design";
            if (Path.HasExtension(moniker) && File.Exists(typedDatasetDesignStateFile))
			{
                filePath = typedDatasetDesignStateFile;
			}
			using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(filePath))
			{
				while (xmlReader.Read())
				{
					if (xmlReader.NodeType == System.Xml.XmlNodeType.Element && 
						xmlReader.Name == "DatabaseProvider")
					{
						// The first DatabaseProvider element wins. Text that is not a GUID throws
						// FormatException, which gives Guid.Empty below.
						providerGuild = new Guid(xmlReader.ReadElementContentAsString());
						break;
					}
				}
			}
		}
        catch (System.Xml.XmlException)
		{
			return Guid.Empty;
		}
		catch (FormatException)
		{
			return Guid.Empty;
		}

		// When no DatabaseProvider element is found, providerGuild stays empty and no factory is
		// chosen.
		if (providerGuild != Guid.Empty)
			return GetEditorFactoryFromProvider(factories, providerGuild);

		return Guid.Empty;
	}

	private static Guid GetGolbalCommandFactoryId(string fileName)
	{
		// The call stack is read only while the debugger service is loaded and started.
		if (ServiceManager.IsServiceLoaded(typeof (IDebuggerService)) &&
		    ServiceManager.GetService<IDebuggerService>().IsStarted())
		{
			foreach (IStackFrame stackFrame in ServiceManager.GetService<Devart.SytaTor.ZalbeLia.Integration.ICallStackManager>().CallStack)
			{
				// The first frame whose document matches the file decides, and its stored factory
				// id is reused.
				if (MiscUtils.CompareMonikers(stackFrame.DocumentContext.Document, fileName))
					return stackFrame.DocumentContext.EditorFactoryId;
			}
		}
		return Guid.Empty;
	}

	private void GetConnectionSupportAndEditorFactory(string moniker, IList<Guid> factories,
		out IDataConnectionSupport connectionSupport, out Guid factoryGuid)
	{
		connectionSupport = null;
		factoryGuid = Guid.Empty;

		SelectConnectionForm f = new SelectConnectionForm(Guid.Empty);
		// A null connection means the dialog was cancelled, and it aborts the whole open.
		IDataConnection con = f.GetConnection(ServiceManager.MainWindow);

		if (con == null)
			throw new OperationAbortedException();

		connectionSupport = con.ConnectionSupport;

		// With one factory, the provider of the connection is not checked.
		if (factories.Count == 1)
		{
			factoryGuid = factories[0];
			return;
		}

		factoryGuid = GetEditorFactoryFromProvider(factories, connectionSupport.Provider);
	}

	private Guid GetEditorFactoryFromProvider(string moniker, IList<Guid> factories)
	{
		// A cancelled provider dialog returns null, which gives Guid.Empty.
		IDatabaseProvider provider = ProviderSelectionDialog.GetProvider();

		if (provider != null)
			return GetEditorFactoryFromProvider(factories, provider.Guid);

		return Guid.Empty;
	}

	private Guid GetEditorFactoryFromProvider(IList<Guid> factories, Guid providerGuid)
	{
		IDatabaseProvider provider = ServiceManager.GetService<IDatabaseProviderService>()[providerGuid];
		// A GUID that names no installed provider matches no factory.
		if (provider == null)
			return Guid.Empty;
		foreach (Guid factoryGuid in factories)
		{
			// A factory matches when its module id or its main module id equals the provider's
			// module id. The first match in list order is returned.
			if (ServiceManager.Documents.GetFactoryModuleId(factoryGuid) == provider.ModuleId ||
				ServiceManager.Documents.GetFactoryMainModuleId(factoryGuid) == provider.ModuleId)
				return factoryGuid;
		}

		return Guid.Empty;
	}
}
