/*
 * Maps file monikers to text or XML document objects, and registers itself through attributes for
 * every extension, for txt and xml open filters and for two new-file dialog entries.
 * GetDocumentType and CreateDocument make the same IsSytaTorXmlFile check, so the type reported
 * for a moniker matches the object created for it. CreateDocument picks the class, sets a default
 * view and, when opening an existing file, loads its contents. Only the "Text" view is accepted.
 */
using System.Runtime.InteropServices;
using Devart.Shell.Resources;

namespace Devart.Shell
{
	[DocumentFactory("87A1D022-9A78-4341-A418-5832CAFB12AD")]
	[DocumentFactoryExtension(Extension = "*", Order = 1048576)]
	[DocumentFactoryExtension(Extension = "txt", Order = 1048577)]
	[DocumentFactoryExtension(Extension = "xml", Order = 1048578)]
	[DocumentFactoryFilter(Resource = typeof(GlossaryRes), Name = "TextFileFilter", Order = 16402, Usage = FilterUsages.Open)]
	[DocumentFactoryFilter(Resource = typeof(GlossaryRes), Name = "XmlFileFilter", Order = 16403, Usage = FilterUsages.Open)]
	[Guid("87A1D022-9A78-4341-A418-5832CAFB12AD")]
	[NewFileDialogItem(Name = "TextFileDisplayName", Description = "TextFileDescription", Resource = typeof(ShellSR), IconLarge = "ShellImages.txt_32", IconSmall = "ShellImages.txt_16", Category = "General", NamePattern = "TextFile.txt")]
	[NewFileDialogItem(Name = "XmlFileDisplayName", Description = "XmlFileDescription", Resource = typeof(ShellSR), IconLarge = "ShellImages.xml_32", IconSmall = "ShellImages.xml_16", NamePattern = "XmlFile.xml", Category = "General", Order = 1)]
	[NewFileDialogCategory("General", Name = "MiscFilesDisplayName", Description = "MiscFilesDescription", Resource = typeof(ShellSR))]
	internal sealed class DefaultDocumentFactory : IDocumentFactory
	{
        public DefaultDocumentFactory()
        {
        }

        public bool IsDocumentViewSupported(string moniker, string view)
        {
        // Only the view name matters; the moniker is not examined, so any file reports support for
        // "Text" and nothing else.
        return view == "Text";
        }

        public IPropertyProvider CreateDocData()
        {
        // No shared document data is created; callers get null and pass that on as docData.
        return null;
        }

        public System.Type GetDocumentType(string moniker)
        {
        // Files recognised by IsSytaTorXmlFile get the XML document type; every other moniker,
        // whatever its extension, is treated as text.
        if (Common.Utils.FileUtils.IsSytaTorXmlFile(moniker))
        return typeof(XmlDocument);
        else
        return typeof(TextDocument);
        }

        public IDocument CreateDocument(string moniker, ref string view, bool createNew, System.Text.Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData)
        {
        // Forwards to the full overload with isModal set to false.
        return CreateDocument(moniker, ref view, createNew, encoding, hierarchy, item, docData, false);
        }

        public IDocument CreateDocument(string moniker, ref string view, bool createNew, System.Text.Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData, bool isModal)
        {
        // When opening rather than creating, a missing file yields null instead of an exception.
        if (!createNew && !System.IO.File.Exists(moniker))
        return null;

		IDocument document = null;
        if (Common.Utils.FileUtils.IsSytaTorXmlFile(moniker))
        {
            // The caller gets the chosen view back through the ref parameter, so an empty request
            // comes back as "Text".
            if (string.IsNullOrEmpty(view))
                view = "Text";
                document = new XmlDocument(moniker, encoding, hierarchy, item, createNew);
        }
        else
        {
            if (string.IsNullOrEmpty(view))
                view = "Text";
                document = new TextDocument(moniker, encoding, hierarchy, item);
        }

        // New documents skip loading, and so do documents that do not implement
        // IPersistFileFormat.
        if (!createNew && document is IPersistFileFormat)
			try
			{
				document.Load(moniker);
			}
			catch
			{
				// If Load throws, the half-built document is disposed before the original
				// exception is rethrown, so the caller never receives it.
				System.IDisposable disposable = document as System.IDisposable;
				if (disposable != null)
					disposable.Dispose();
				throw;
			}

        return document;
        }
    }
}
