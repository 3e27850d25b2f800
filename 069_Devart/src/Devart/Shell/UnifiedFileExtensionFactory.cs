/*
 * Acts as the document factory for text, XML and any other extension, choosing between
 * TextDocument and XmlDocument with FileUtils.IsSytaTorXmlFile. GetDocumentType makes the same
 * choice from the name alone. CreateDocument also falls back to a plain TextDocument, with a
 * warning in the error list, when an existing file of the XML kind is longer than the limit. For
 * existing files it then loads the content, and if loading fails it disposes the document before
 * rethrowing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
	/// <summary>
	/// These attributes register the factory for txt, xml and the wildcard extension, add the
	/// open-dialog filters for text and XML, and add the two new-file dialog entries.
	/// </summary>
	[DocumentFactory(
		"87A1D022-9A78-4341-A418-5832CAFB12AD",
		Feature = "DefaultDocumentExtensions")]
	[Guid("87a1d022-9a78-4341-a418-5832cafb12ad")]
	[DocumentFactoryExtension(Extension = "txt", Order = 1048577)]
	[DocumentFactoryExtension(Extension = "*", Order = 1048576)]
	[DocumentFactoryExtension(Extension = "xml", Order = 1048578)]
	[DocumentFactoryFilter(
	Resource = typeof(GlossaryRes),
	Name = "TextFileFilter",
	Order = 16402,
	Usage = FilterUsages.Open)]
	[DocumentFactoryFilter(
	Resource = typeof(GlossaryRes),
	Name = "XmlFileFilter",
	Order = 16403,
	Usage = FilterUsages.Open)]

	[NewFileDialogCategory("General", Name = "MiscFilesDisplayName", Description = "MiscFilesDescription", Resource = typeof(ShellSR))]
	[NewFileDialogItem(Name = "XmlFileDisplayName",
		Description = "XmlFileDescription", Resource = typeof(ShellSR),
		IconLarge = "ShellImages.xml_32", IconSmall = "ShellImages.xml_16",
		NamePattern = "XmlFile.xml", Category = "General", Order = 1)]
	[NewFileDialogItem(Name = "TextFileDisplayName",
		Description = "TextFileDescription", Resource = typeof(ShellSR),
		IconLarge = "ShellImages.txt_32", IconSmall = "ShellImages.txt_16",
		Category = "General", NamePattern = "TextFile.txt")]
	internal sealed class UnifiedFileExtensionFactory : IDocumentFactory
	{
		#region .ctor

		public UnifiedFileExtensionFactory()
		{
		}

		#endregion

		#region IDocumentFactory Members

		public IPropertyProvider CreateDocData()
		{
			// No separate document data object is created for these files.
			return null;
		}

		public Type GetDocumentType(string fullFileName)
		{

			if(!FileUtils.IsSytaTorXmlFile(fullFileName))
			{
				return typeof(TextDocument);
			}
			return typeof(XmlDocument);

		}

		public IDocument CreateDocument(string fullFileName, ref string editorName, bool doCreateFile, Encoding encoding, IHierarchy hierarchy, INode parent, IPropertyProvider provider)
		{
			// Opening a file that does not exist yields null instead of a document.
			if(!doCreateFile && !File.Exists(fullFileName))
				return null;

			IDocument document = null;

			if(FileUtils.IsSytaTorXmlFile(fullFileName))
			{
				// editorName is passed by reference, so a caller that supplied none gets Text
				// back.
				if(string.IsNullOrEmpty(editorName))
				{
					editorName = "Text";
				}
				// A new file of this kind always gets an XmlDocument. An existing file above the
				// length limit is opened as plain text instead, and a warning with an empty span
				// is added to the error list.
				if(!doCreateFile && (FileUtils.GetFileLength(fullFileName) > 50))
				{
					ServiceManager.ErrorList.Add(new Error(null, ErrorCategory.Warning,
						TextEditorSR.FileOpenWithoutHighlight, fullFileName, new TextSpan(0, 0, 0, 0)));

					document = new TextDocument(fullFileName, encoding, hierarchy, parent);
				}
				else
				{
					document = new XmlDocument(fullFileName, encoding, hierarchy, parent, doCreateFile);
				}
			}
			else
			{
				if(string.IsNullOrEmpty(editorName))
				{
					editorName = "Text";
				}

				document = new TextDocument(fullFileName, encoding, hierarchy, parent);
			}
			// Only existing files are loaded, and only by documents that implement
			// IPersistFileFormat.
			if(!doCreateFile && (document is IPersistFileFormat))
			{
				try
				{
					document.Load(fullFileName);
				}
				catch
				{
					// The partly built document is disposed before the exception is rethrown, so
					// the caller never receives it.
					if(document is IDisposable)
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
