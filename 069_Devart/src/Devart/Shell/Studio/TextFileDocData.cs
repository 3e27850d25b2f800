/*
 * Document factory for plain text and XML files: it creates an XmlDocument when
 * FileUtils.IsSytaTorXmlFile accepts the file name, and a TextDocument otherwise. GetDocumentType
 * and CreateDocument use the same test, so the reported type matches the created object.
 * CreateDocument fills in the view kind, builds the document and, for an existing file, loads its
 * contents, disposing the document if loading fails.
 */
using System;
using System.Text;
using System.IO;


using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Studio
{
    [DocumentFactoryExtension(Extension = "*", Order = 1048576)]
    [DocumentFactoryExtension(Extension = "txt", Order = 1048577)]
    [DocumentFactoryExtension(Extension = "xml", Order = 1048578)]
    [DocumentFactoryFilter(Resource = typeof(GlossaryRes), Name = "TextFileFilter", Order = 16402, Usage = FilterUsages.BrowseDialog)]
    [DocumentFactoryFilter(Resource = typeof(GlossaryRes), Name = "XmlFileFilter", Order = 16403, Usage = FilterUsages.BrowseDialog)]
    [NewFileDialogItem(Name = "TextFileDisplayName", Description = "TextFileDescription", Resource = typeof(ShellSR), IconLarge = "ShellImages.txt_32", IconSmall = "ShellImages.txt_16",
         NamePattern = "TextFile.txt", Category = "General")]
    [NewFileDialogCategory("General", Name = "MiscFilesDisplayName", Description = "MiscFilesDescription", Resource = typeof(ShellSR))]
    [NewFileDialogItem(Name = "XmlFileDisplayName", Description = "XmlFileDescription", Resource = typeof(ShellSR), IconLarge = "ShellImages.xml_32", IconSmall = "ShellImages.xml_16",
         NamePattern = "XmlFile.xml", Category = "General", Order = 1)]
    [System.Runtime.InteropServices.Guid("87A1D022-9A78-4341-A418-5832CAFB12AD")]
    [DocumentFactory("87A1D022-9A78-4341-A418-5832CAFB12AD")]
    internal sealed class TextFileDocData : IDocumentFactory
    {
        #region IDocumentFactory Members

        public bool IsDocumentViewSupported(string filename, string viewKind)
        {
            // Only the "Text" view is supported, matched with case-sensitive equality; the file
            // name plays no part.
            return viewKind == "Text";
        }

        public IPropertyProvider CreateDocData()
        {
            // No separate doc data object is provided; callers receive null.
            return null;
        }

        public Type GetDocumentType(string filename)
        {
            if (FileUtils.IsSytaTorXmlFile(filename))
            {
                return typeof(XmlDocument);
            }
            
            return typeof(TextDocument);
        }

        public IDocument CreateDocument(string filename, ref string viewKind, bool isNewFile,
            Encoding defaultEncoding, IHierarchy hierarchy, INode rootNode, IPropertyProvider docData)
        {
            return CreateDocument(filename, ref viewKind, isNewFile, defaultEncoding, hierarchy, rootNode, docData, false);
        }

        public IDocument CreateDocument(string filename, ref string viewKind, bool isNewFile,
            Encoding defaultEncoding, IHierarchy hierarchy, INode rootNode, IPropertyProvider docData, bool isMDT)
        {
            // Opening a file that does not exist returns null instead of throwing; new files skip
            // this check because they need not exist on disk yet.
            if (!isNewFile && !File.Exists(filename))
            {
                return null;
            }

            IDocument document = null;
            
            if (FileUtils.IsSytaTorXmlFile(filename))
            {
                // A null or empty view kind becomes "Text" and is written back through the ref
                // parameter, so the caller learns which view was chosen.
                if (string.IsNullOrEmpty(viewKind))
                {
                    viewKind = "Text";
                }

                // Only the XML document is told whether the file is new.
                document = new XmlDocument(filename, defaultEncoding, hierarchy, rootNode, isNewFile);
            }
            else
            {
                if (string.IsNullOrEmpty(viewKind))
                {
                    viewKind = "Text";
                }

                document = new TextDocument(filename, defaultEncoding, hierarchy, rootNode);
            }

            // Contents are loaded only for existing files and only when the document implements
            // IPersistFileFormat; a new file starts empty.
            if (!isNewFile && document is IPersistFileFormat)
            {
                try
                {
                    document.Load(filename);
                }
                catch
                {
                    // After a failed load the partly built document is disposed, if disposable,
                    // and the exception is rethrown unchanged, so the caller never receives a
                    // half-loaded document.
                    if (document is IDisposable)
                    {
                        ((IDisposable)document).Dispose();
                    }

                    throw;
                }
            }

            return document;
        }

        #endregion
    }
}
