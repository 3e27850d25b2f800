/*
 * Tracks which open documents can be restored and where each one's content is cached. It writes an
 * XML index of those documents in tab order and rebuilds documents from such an index. A map from
 * each document to its cache file path follows document events: documents are registered when
 * added, their cache is deleted on save, and they are unregistered on close. Save has each
 * document write its content to its cache file, then records the name, file, encoding, flags and
 * presentation in the index. Load checks the root element, application code and format version,
 * then creates RestoredDocument objects and opens them in windows; each restored document drops
 * its cache once it has loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Text;
using Devart.Shell;
using Devart.Shell.Common;
using System.Security.Permissions;
using System.Security;
using System.Runtime.Versioning;

namespace Devart.Shell.Studio
{
    internal class DocumentsCache : IDisposable
    {
        /// <summary>
        /// Maps each known FormatVersion string to the reader that parses one Document element in
        /// that format.
        /// </summary>
        private static readonly Dictionary<string, DocumentInfoReader> formatReaders; 
        /// <summary>
        /// Registered documents and the cache file each one writes to. Save includes only documents
        /// listed here.
        /// </summary>
        private readonly
        Dictionary<IDocument, string> cacheFiles = new Dictionary<IDocument, string>();
        private static readonly string CurrentFormatVersion;
        /// <summary>
        /// Kept as the concrete WindowService because the ordering step needs its document manager.
        /// </summary>
        private readonly WindowService windowService;
        private readonly IDocumentService documentService;
        private static readonly string CacheFileExtension;
        private string[] restorableFileTypes;
        private bool disposed;
        private bool activateLastActiveWindow;
        private string cacheDirectory;

        static DocumentsCache()
        {
            CurrentFormatVersion = "1.1";
            CacheFileExtension = ".cache";
            formatReaders = new Dictionary<string, DocumentInfoReader>
            {
                { "1.0", DocumentInfo.ReadVersion10 }, 
                { "1.1", DocumentInfo.ReadVersion11 }
            };
        }

        public DocumentsCache(IDocumentService documents, IWindowService windows)
        {
            windowService = (WindowService)(windows);
            documentService = documents;
            documentService.DocumentAdded += new DocumentEventHandler(OnDocumentAdded);
            documentService.DocumentClosed += new DocumentEventHandler(OnDocumentClosed);
            documentService.DocumentSaved += new DocumentEventHandler(OnDocumentSaved);
            restorableFileTypes = new string[0];
        }
        public string[] RestorableFileTypes
        {
            get
            {
                return restorableFileTypes;
            }
            set
            {
                restorableFileTypes = value;
                // The map is rebuilt from every open document under the new filter, and each
                // document keeps its previous path so its existing cache stays valid. A document
                // that no longer qualifies loses its cache files, unless it is a RestoredDocument.
                Dictionary<IDocument, string> previous = new Dictionary<IDocument,string>(cacheFiles);
                cacheFiles.Clear();
                foreach (IDocument document in documentService)
                {
                    string cacheFile;
                    previous.TryGetValue(document, out cacheFile);

                    if (!TryRegister(document, cacheFile) && 
                        !String.IsNullOrEmpty(cacheFile) && 
                        !(document is RestoredDocument))
                    {
                        DeleteCacheFiles(cacheFile);
                    }
                }
            }
        }
        public bool ActivateLastActiveWindow
        {
            get
            {
                return activateLastActiveWindow;
            }
            set
            {
                activateLastActiveWindow = value;
            }
        }
        public string CacheDirectory
        {
            get
            {
                return cacheDirectory;
            }
            set
            {
                cacheDirectory = value;
            }
        }
        /// <summary>
        /// Errors while writing are traced rather than thrown. When PrepareFile returns false,
        /// nothing is written.
        /// </summary>
        public void Save(string fileName, int appCode)
        {
            if (!PrepareFile(fileName))
            {
                return;
            }

            try
            {
                using (XmlTextWriter writer = CreateWriter(fileName))
                {
                    writer.WriteStartDocument();
                    writer.WriteComment(" Vendor (www.vendor.example), the User Interface Config File ");
                    writer.WriteComment(" Modifying this generated file will probably render it invalid ");

                    writer.WriteStartElement("Config");

                    writer.WriteAttributeString("FormatVersion", CurrentFormatVersion);

                    // A value of -1 leaves the attribute out, and CheckConfig accepts an index
                    // without AppCode whatever appCodes holds.
                    if (appCode != -1)
                    {
                        writer.WriteAttributeString("AppCode", appCode.ToString());
                    }

                    writer.WriteAttributeString("SavedAt", System.DateTime.Now.ToString());

                    foreach (IDocumentWindow window in GetOrderedWindows(windowService))
                    {
                        string cacheFile;

                        // Windows arrive in tab order from GetOrderedWindows, so Load reopens them
                        // in that order.
                        if (TryGetCacheFile(window.Document, out cacheFile))
                        {
                            // Content is written before the entry. If that fails, the cache files
                            // are deleted, but the entry is still listed; CreateDocument builds a
                            // document only when the file or cache file exists.
                            SaveForRestore(window.Document as IRestorableDocument, cacheFile);
                            WriteDocument(writer, window, cacheFile);
                        }
                    }

                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Flush();
                }
            }
            catch(Exception ex)
            {
                Tracer.WriteException(ex);
            }
        }
        /// <summary>
        /// Returns false only when the file is missing. Any error while reading is traced and the
        /// method still returns true, so documents opened before the error stay open.
        /// </summary>
        public bool Load(string fileName, int[] appCodes)
        {
            CheckDisposed();

            if (!File.Exists(fileName))
                return false;

            try
            {
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (XmlTextReader reader = new XmlTextReader(stream))
                {
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    // Whitespace nodes are dropped, so MoveToContent lands on the root element
                    // that CheckConfig inspects.
                    reader.MoveToContent();
                    CheckConfig(reader, appCodes);

                    // The version on the root element decides both whether the file is accepted
                    // and which reader parses each Document element.
                    string version = reader.GetAttribute("FormatVersion");
                    CheckFormatVersion(version);

                    IWindow activeWindow = null;
                    IWindow lastWindow = null;
                    while (reader.Read())
                    {
                        if (reader.Name == "Document")
                        {
                            // CheckFormatVersion lets through only versions that have an entry
                            // here.
                            DocumentInfo info = formatReaders[version](reader);
                            RestoredDocument document = CreateDocument(info);

                            IDocumentWindow window = windowService.OpenDocument(document, false);
                            lastWindow = window;

                            // Only a window whose entry was saved as active is remembered. Without
                            // one, the last opened window is shown.
                            if (ActivateLastActiveWindow && info.IsActive())
                                activeWindow = window;
                        }
                    }

                    if (ActivateLastActiveWindow)
                    {
                        IWindow windowToShow = activeWindow ?? lastWindow;
                        if (windowToShow != null)
                            windowToShow.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceManager.TraceException(null, ex);
            }

            return true;
        }

        /// <summary>
        /// Throws when the root element is not Config, or when AppCode is present but matches none
        /// of appCodes. Codes are compared as decimal strings, the same form Save writes.
        /// </summary>
        private void CheckConfig(XmlTextReader reader, int[] appCodes)
        {
            if (reader.Name != "Config")
            {
                throw new ArgumentException("First Root element must be 'Config'");
            }

            HashSet<string> codes = new HashSet<string>(Array.ConvertAll<int, string>(appCodes, val => val.ToString()));
            string appCode = reader.GetAttribute("AppCode");

            if (!String.IsNullOrEmpty(appCode) && !codes.Contains(appCode))
            {
                throw new Exception("The layout stream was saved for another application.");
            }
        }

        private RestoredDocument CreateDocument(DocumentInfo info)
        {
            // There is nothing to restore when neither the original file nor its cached copy
            // exists.
            if (!System.IO.File.Exists(info.File) && !System.IO.File.Exists(info.GetCacheFile()))
                return null;
        
            // New documents get a name no open document uses, so two untitled entries cannot
            // collide. A saved file that is already open is not opened a second time.
            if (info.IsNew)
            {
                info.File = GetUniqueName(info.File);
                info.Name = info.File;
            }
            else if (documentService.FindDocument(info.File) is object)
            {
                return null;
            }

            RestoredDocument document = new RestoredDocument(info);

            ((DocumentService)(documentService)).AddDocument(document);

            document.SetEncoding(info.GetEncoding());
            // The handler removes the cache once the editor reports the content loaded.
            document.Loaded += new EventHandler(OnRestoredDocumentLoaded);

            return document;
        }

        /// <summary>
        /// Unsubscribing with new delegate instances works because delegates compare equal by
        /// target and method. After this, Load throws through CheckDisposed.
        /// </summary>
        public void Dispose()
        {
            documentService.DocumentAdded -= new DocumentEventHandler(OnDocumentAdded);
            documentService.DocumentClosed -= new DocumentEventHandler(OnDocumentClosed);
            documentService.DocumentSaved -= new DocumentEventHandler(OnDocumentSaved);
            cacheFiles.Clear();
            disposed = true;
        }

        private XmlTextWriter CreateWriter(string fileName)
        {
            return new XmlTextWriter(fileName, Encoding.UTF8)
            {
                Formatting = Formatting.Indented
            };
        }
        /// <summary>
        /// Virtual documents are never cached. A new document is cached only after it has been
        /// modified. Any other document still needs an entry in cacheFiles.
        /// </summary>
        private bool TryGetCacheFile(IDocument document, out string cacheFile)
        {
            if (!document.Virtual)
                if (!document.IsNew || 
                    document.Modified)
                    if (cacheFiles.TryGetValue(document, out cacheFile))
                        return true;

            cacheFile = null;

            return false;
        }
        /// <summary>
        /// Creates the cache directory if needed. If the document reports failure or throws, its
        /// cache files are removed.
        /// </summary>
        private void SaveForRestore(IRestorableDocument document, string cacheFile)
        {
            string directory = global::System.IO.Path.GetDirectoryName(cacheFile);

            if (!global::System.IO.Directory.Exists(directory))
                global::System.IO.Directory.CreateDirectory(directory);

            bool saved = false;

            try
            {
                saved = document.SaveForRestore(cacheFile);
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
            finally
            {
                if (!saved) 
                    DeleteCacheFiles(cacheFile);
            }
        }
        private string GetUniqueName(string fileName)
        {
            string name = fileName;
            int index = 1;
            string extension = System.IO.Path.GetExtension(name);

            // Each pass builds from the original name in its own directory: "a.sql" becomes
            // "a1.sql", then "a2.sql".
            while (documentService.FindDocument(name) is object)
            {
                name = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileName), $"{System.IO.Path.GetFileNameWithoutExtension(fileName)}{index++}{extension}");
            }

            // Returns fileName unchanged when no open document already uses it.
            return name;
        }
        /// <summary>
        /// Removes every file in CacheDirectory whose name starts with the cache file's base name.
        /// For "k3x9q2m1.abc.cache" the pattern is "k3x9q2m1.abc*". Errors are traced per file, so
        /// one locked file does not stop the rest.
        /// </summary>
        private void DeleteCacheFiles(string cacheFile)
        {
            try
            {
                foreach (string file in System.IO.Directory.GetFiles(CacheDirectory, $"{System.IO.Path.GetFileNameWithoutExtension(cacheFile)}*"))
                {
                    try
                    {
                        System.IO.File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        Tracer.WriteException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
        }
        /// <summary>
        /// Clears a read-only flag on an existing index so it can be overwritten, and only traces a
        /// failure there. Returns false only when the permission step raises SecurityException.
        /// </summary>
        private bool PrepareFile(string fileName)
        {
            try
            {
                if (System.IO.File.Exists(fileName) &&
                    ((global::System.IO.File.GetAttributes(fileName) & global::System.IO.FileAttributes.ReadOnly) != 0))
                {
                    System.IO.File.SetAttributes(fileName, System.IO.FileAttributes.Normal);
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }

            try
            {
                new FileIOPermission(FileIOPermissionAccess.Write, fileName);
            }
            catch (System.Security.SecurityException ex)
            {
                Tracer.WriteException(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// string.Compare orders versions as text. "1.0" against "1.1" is negative and is accepted
        /// because a reader exists; "1.2" is positive and is rejected. A lower version with no
        /// reader is also rejected.
        /// </summary>
        private static void CheckFormatVersion(string version)
        {
            int result = string.Compare(version, CurrentFormatVersion);

            if (result < 0)
            {
                if (formatReaders.ContainsKey(version))
                    return;

                throw new Exception("Document cache was saved in the older format. Documents won't be restored.");
            }
            else if (result > 0)
            {
                throw new Exception("Document cache was saved in the newer format. Documents won't be restored.");
            }
        }
        /// <summary>
        /// Runs once per restored document: it unsubscribes itself, unregisters the document and
        /// deletes its cache files, since the editor now holds the content.
        /// </summary>
        private void OnRestoredDocumentLoaded(object sender, EventArgs e)
        {
            RestoredDocument document = (RestoredDocument)sender;
            document.Loaded -= new EventHandler(OnRestoredDocumentLoaded);
            cacheFiles.Remove(document);

            if (!String.IsNullOrEmpty(document.GetCacheFile()))
            {
                DeleteCacheFiles(document.GetCacheFile());
            }
        }
        /// <summary>
        /// Once the document is saved to its real file, the cached copy is obsolete. The
        /// registration stays, so the next autosave reuses the same path.
        /// </summary>
        private void OnDocumentSaved(IDocument document)
        {
            if (cacheFiles.TryGetValue(document, out var cacheFile))
                DeleteCacheFiles(cacheFile);
        }
        private void OnDocumentClosed(IDocument document)
        {
            // Restored documents are skipped, which leaves their registration and cache files in
            // place.
            if (document is RestoredDocument)
                return;

            if (cacheFiles.TryGetValue(document, out var cacheFile))
            {
                cacheFiles.Remove(document);
                DeleteCacheFiles(cacheFile);
            }
        }
        private void OnDocumentAdded(IDocument document)
        {
            // A restored document passes its own cache path so the registration points at its
            // existing cache. Any other document passes an empty string so TryRegister picks a new
            // name.
            string cacheFile = string.Empty;

            if (document is RestoredDocument restored)
            {
                cacheFile = restored.GetCacheFile();
            }

            TryRegister(document, cacheFile);
        }
        /// <summary>
        /// Returns false for a document that is not an IRestorableDocument, is already registered,
        /// or has an extension the filter excludes. An empty filter admits every extension.
        /// </summary>
        private bool TryRegister(IDocument document, string cacheFile)
        {
            if (!(document is IRestorableDocument) || 
                cacheFiles.ContainsKey(document))
            {
                return false;
            }

            // For example, the moniker "C:\q\a.sql" gives ".sql", which is trimmed to "sql" and
            // must appear in the list.
            if ((RestorableFileTypes.Length != 0) &&
                Array.IndexOf(RestorableFileTypes, System.IO.Path.GetExtension(document.Moniker).TrimStart(new char[] { '.' })) < 0)
            {
                return false;
            }

            string file;

            // Paths are chosen in this order: the restored document's own cache file, then the
            // given cacheFile, then a new random name with the .cache extension in CacheDirectory.
            if ((document is RestoredDocument restored) &&
                !String.IsNullOrEmpty(restored.GetCacheFile()))
            {
                file = restored.GetCacheFile();
            }
            else
            {
                file = String.IsNullOrEmpty(cacheFile) ? 
                    System.IO.Path.Combine(CacheDirectory, System.IO.Path.GetRandomFileName() + CacheFileExtension) : 
                    cacheFile;
            }

            cacheFiles.Add(document, file);

            return true;
        }
        private void CheckDisposed()
        {
            if (disposed)
                throw new ObjectDisposedException("DocumentsCache has been disposed.");
        }

        /// <summary>
        /// Keys come from GetDocumentOrder, and SortedList returns values in ascending key order:
        /// docked groups from first to last, then floating windows.
        /// </summary>
        private IEnumerable<IDocumentWindow> GetOrderedWindows(WindowService windows)
        {
            SortedList<int, IDocumentWindow> ordered = new SortedList<int, IDocumentWindow>();

            foreach (DocumentWindow window in (windowService).OfType<DocumentWindow>())
            {
                ordered.Add(GetDocumentOrder((DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView)(windows.GetDocumentManager().View), window.GetTabbedDocument()), window);
            }

            return ordered.Values;
        }
        private int GetDocumentOrder(DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView view, DevExpress.XtraBars.Docking2010.Views.Tabbed.Document document)
        {
            // Example: with groups of 3 and 2 tabs, the second tab of the second group gets offset
            // 3 plus index 1, which is key 4.
            int offset = 0;
            for (int group = 0; group < view.DocumentGroups.Count; group++)
            {
                int index = view.DocumentGroups[group].Items.IndexOf(document);

                if (index >= 0)
                {
                    // Each group's tabs are numbered after all tabs of the groups before it, so
                    // keys stay distinct whatever the group sizes.
                    return offset + index;
                }

                offset += view.DocumentGroups[group].Items.Count;
            }

            // A document found in no group is floating and gets 1000 plus its floating index, so
            // the second floating document gets 1001.
            return 1000 + ((DevExpress.XtraBars.Docking2010.Views.BaseView)view).FloatDocuments.IndexOf((DevExpress.XtraBars.Docking2010.Views.BaseDocument)document);
        }
        /// <summary>
        /// Writes one Document element per window. The modified, new and active attributes appear
        /// only when true, and categoryId only when it is not Guid.Empty.
        /// </summary>
        private void WriteDocument(XmlTextWriter writer, IDocumentWindow window, string cacheFile)
        {
            IDocument document = window.Document;

            writer.WriteStartElement("Document");
            writer.WriteAttributeString("name", document.Name);
            writer.WriteAttributeString("file", document.Moniker);

            if (document is ISupportEncoding encoding)
            {
                // Stores the code page number, for example 65001 for UTF-8.
                writer.WriteAttributeString("encCodePage", encoding.Encoding.CodePage.ToString());
            }

            if (document.Modified)
            {
                writer.WriteAttributeString("modified", true.ToString());
            }

            if (document.IsNew)
            {
                writer.WriteAttributeString("new", true.ToString());
            }

            writer.WriteAttributeString("cachefile", cacheFile);
            writer.WriteAttributeString("editorFactory", document.DocumentFactoryId.ToString());

            if (document is IDocumentPresentation presentation)
            {
                if (presentation.CategoryId != Guid.Empty)
                {
                    writer.WriteAttributeString("categoryId", presentation.CategoryId.ToString());
                }

                writer.WriteAttributeString("imageId", presentation.ImageId.ToString());
                writer.WriteAttributeString("tooltip", presentation.Tooltip);
            }

            // The active window is marked only when activation is enabled, the same setting Load
            // checks before it shows a window.
            if (ActivateLastActiveWindow && 
                window == windowService.ActiveWindow)
            {
                writer.WriteAttributeString("active", true.ToString());
            }

            writer.WriteEndElement();
        }
    }
}
