/*
 * Document factory for text and XML files, registered through attributes for the extensions *, txt
 * and xml and for two new-file templates. Paths accepted by FileUtils.IsSytaTorXmlFile get an
 * XmlDocument, all others a TextDocument, and only the Text view is offered. Unless a new document
 * is requested, the existing file is loaded from disk.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Devart.Shell.Common.Utils;
 
namespace Devart.Shell
{
	#region DocFactory

	///<exclude/>
	[NewFileDialogItem(Name = "XmlFileDisplayName", Description = "XmlFileDescription",
		Resource = typeof (ShellSR), IconLarge = "ShellImages.xml_32", IconSmall = "ShellImages.xml_16",
		NamePattern = "XmlFile.xml", Category = "General", Order = 1)]
	[DocumentFactory(TextDocFactory.guid)]
	[DocumentFactoryFilter(Resource = typeof (GlossaryRes), Name = "TextFileFilter", Order = 16402,
		Usage   = FilterUsages.OpenFileDialog)]
	[DocumentFactoryFilter(Resource = typeof (GlossaryRes), Name = "XmlFileFilter", Order = 16403,
		Usage   = FilterUsages.OpenFileDialog)]
	[DocumentFactoryExtension(Extension = "*", Order = 0x100000)]
	[NewFileDialogItem(Name = "TextFileDisplayName", Description = "TextFileDescription",
		Resource = typeof (ShellSR), IconLarge = "ShellImages.txt_32", IconSmall = "ShellImages.txt_16",
		Category = "General", NamePattern = "TextFile.txt")]
	[DocumentFactoryExtension(Extension = "txt", Order = 0x100001)]
	[DocumentFactoryExtension(Extension = "xml", Order = 0x100002)]
	[NewFileDialogCategory("General", Name = "MiscFilesDisplayName", Description = "MiscFilesDescription",
		Resource = typeof (ShellSR))]
	[Guid(guid)]
	internal sealed class TextDocFactory : IDocumentFactory
	{
		public const string guid = "87A1D022-9A78-4341-A418-5832CAFB12AD";

		#region IDocumentFactory Members

		public bool IsDocumentViewSupported(string path, string view)
		{
			// The path is ignored, so every file supports only the view named Text.
			return view == "Text";
		}

		public IPropertyProvider CreateDocData()
		{
			return null;
		}

		public Type GetDocumentType(string path)
		{
			// Must agree with CreateDocument, which runs the same check to choose the class to
			// construct.
			if (FileUtils.IsSytaTorXmlFile(path))
				return typeof (XmlDocument);
			return typeof (TextDocument);
		}

		public IDocument CreateDocument(string path, ref string view, bool createNew,
			Encoding encoding, IHierarchy parent, INode node, IPropertyProvider docData)
			=> CreateDocument(path, ref view, createNew, encoding, parent, node, docData, false);

		public IDocument CreateDocument(string path, ref string view, bool createNew,
			Encoding encoding, IHierarchy parent, INode node, IPropertyProvider docData, bool subTextEditor)
		{
			// If opening a file
			if (!createNew && !File.Exists(path))
				return null;

			IDocument doc;

			if (FileUtils.IsSytaTorXmlFile(path))
			{
				// A null or empty requested view becomes Text, which the caller sees through the
				// ref parameter.
				if (string.IsNullOrEmpty(view))
					view = "Text";
				doc = new XmlDocument(path, encoding, parent, node, createNew);
			}
			else
			{
                if (string.IsNullOrEmpty(view))
                    view = "Text";

                doc = new TextDocument(path, encoding, parent, node);
            }

			// Loading happens only for existing files whose document implements
			// IPersistFileFormat.
			if (!createNew && doc is IPersistFileFormat)
			{
				try
				{
				    doc.Load(path);
				}
				catch
				{
					(doc as IDisposable)?.Dispose();
					// A failed load disposes the half-built document before the original exception
					// reaches the caller.
					throw;
				}
			}
			return doc;
		}

		#endregion
	}

	#endregion
}
