/*
 * Creates editor documents for the shell. Files for which FileUtils.IsSytaTorXmlFile holds become
 * XmlDocument instances and all others become TextDocument. GetDocumentType reports the same
 * split. The shorter CreateDocument overload forwards to the fuller one with isModal set to false.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
    [Guid("87A1D022-9A78-4341-A418-5832CAFB12AD")]
    sealed class DefaultDocumentFactory: IDocumentFactory
    {
        public DefaultDocumentFactory()
        {
        }

        #region IDocumentFactory Members
        /// <summary>
        /// Only a view named exactly "Text" is accepted, whatever the moniker.
        /// </summary>
        public bool IsDocumentViewSupported(string moniker, string view)
        {
            return view == "Text";
        }

        public IPropertyProvider CreateDocData()
        {
            return null;
        }

        public Type GetDocumentType(string moniker)
        {
            if (FileUtils.IsSytaTorXmlFile(moniker))
                return typeof(XmlDocument);
            return typeof(TextDocument);
        }

        public IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData)
        {
            return CreateDocument(moniker, ref view, createNew, encoding, hierarchy, item, docData, false);
        }

        /// <summary>
        /// Returns null when an existing file is expected but absent. A null or empty view is
        /// replaced with "Text" and handed back to the caller through ref.
        /// </summary>
        public IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item, IPropertyProvider docData, bool isModal)
        {
            if (!createNew && !File.Exists(moniker))
                return null;

            IDocument doc = null;
            if (FileUtils.IsSytaTorXmlFile(moniker))
            {
                if (String.IsNullOrEmpty(view))
                    view = "Text";
                doc = new XmlDocument(moniker, encoding, hierarchy, item, createNew);
            }
            else
            {
                if (String.IsNullOrEmpty(view))
                    view = "Text";
                doc = new TextDocument(moniker, encoding, hierarchy, item);
            }

            // Loading runs only for existing files and only when the document implements
            // IPersistFileFormat. If Load throws, the document is disposed when it supports
            // IDisposable, and the same exception is rethrown, so the caller never receives a
            // partly loaded document.
            if (!createNew && doc is IPersistFileFormat)
            {
                try
                {
                    doc.Load(moniker);
                }
                catch
                {
                    IDisposable disp = doc as IDisposable;
                    if (disp != null)
                        disp.Dispose();
                    throw;
                }
            }
            return doc;
        }
        #endregion
    }
}
