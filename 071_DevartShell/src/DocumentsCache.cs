/*
 * Persists the set of open document windows to an XML config file and restores them in a later
 * session as lazy-loading placeholders. DocumentsCache subscribes to the document service's add,
 * close and save events. It keeps a map from each tracked document's hash code to a cache file in
 * CacheFilesDirectory. Save walks the window service, writes one Document element per tracked
 * window, and has each non-placeholder document write its contents to its cache file on a
 * background task. Load reads the Config root, picks an XmlDocInfo loader by FormatVersion, and
 * opens a LazyLoadDocument window for each entry whose file or cache file still exists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Security.Permissions;
using System.Security;
using System.IO;
using System.Resources;
using System.Threading.Tasks;
using Devart.Shell.Common;
using Devart.Shell.Studio;

namespace Devart.Shell {
  /// <summary>
  /// Parses the Document element the reader is positioned on into an XmlDocInfo; one loader per
  /// supported FormatVersion is registered in DocumentsCache.formatLoaders.
  /// </summary>
  delegate XmlDocInfo LoadXmlDocInfo(XmlTextReader xmlIn);

  /// <summary>
  /// Plain record of one saved document entry, as read back from a Document element.
  /// </summary>
  class XmlDocInfo {
    public string Name { get; set; }
    public string File { get; set; }
    public Encoding EncodingValue { get; set; }
    public bool IsModified { get; set; }
    public bool IsNew { get; set; }
    public string TempFile { get; set; }
    public Guid EditorFactory { get; set; }
    public Guid Category { get; set; }
    public int ImageId { get; set; }
    public bool IsActive { get; set; }
    public string Tooltip { get; set; }

    /// <summary>
    /// Version 1.0 entries carry the same attributes as 1.1 and differ only in image id numbering,
    /// so they are read as 1.1 and then remapped.
    /// </summary>
    public static XmlDocInfo Load10(XmlTextReader xmlIn) {
      XmlDocInfo info = Load11(xmlIn);
      info.ImageId = ConvertImageIdFrom10(info.ImageId);
      return info;
    }

    /// <summary>
    /// Flags such as modified, new and active are true whenever their attribute is present with any
    /// non-empty value, since Save writes them only when set. A missing or malformed editorFactory
    /// or imageId makes the Guid constructor or int.Parse throw, which ends Load through its catch.
    /// </summary>
    public static XmlDocInfo Load11(XmlTextReader xmlIn) {
      XmlDocInfo info = new XmlDocInfo() {
        Name = xmlIn.GetAttribute("name"),
        File = xmlIn.GetAttribute("file"),
        EncodingValue = null,
        IsModified = !string.IsNullOrEmpty(xmlIn.GetAttribute("modified")),
        IsNew = !string.IsNullOrEmpty(xmlIn.GetAttribute("new")),
        TempFile = xmlIn.GetAttribute("cachefile"),
        EditorFactory = new Guid(xmlIn.GetAttribute("editorFactory")),
        Category = Guid.Empty,
        ImageId = int.Parse(xmlIn.GetAttribute("imageId")),
        IsActive = !string.IsNullOrEmpty(xmlIn.GetAttribute("active")),
        Tooltip = xmlIn.GetAttribute("tooltip"),
      };
      // encCodePage and categoryId are optional; without them the encoding stays null and the
      // category stays Guid.Empty.
      string encCodePage = xmlIn.GetAttribute("encCodePage");
      string categoryId = xmlIn.GetAttribute("categoryId");
      if (!string.IsNullOrEmpty(encCodePage))
        info.EncodingValue = Encoding.GetEncoding(int.Parse(encCodePage));
      if (!string.IsNullOrEmpty(categoryId))
        info.Category = new Guid(categoryId);
      return info;
    }

    /// <summary>
    /// Maps a 1.0 image id to its 1.1 value by the block of hundreds it falls in. Example: 1005 is
    /// in block 1000 with offset -200, giving 805; 4203 is in block 4200, giving 2603; an id in an
    /// unlisted block such as 1500 is returned unchanged.
    /// </summary>
    private static int ConvertImageIdFrom10(int imageId) {
      // Special cases
      switch (imageId) {
        // 1019 would give 819 through block 1000, so it needs its own case.
        case 1001:
          return 801;
        case 1019:
          return 3525;
      }
      // Different mapping for different images
      int category = (imageId / 100) * 100; // old ids are in format ClassId * 100 + ImageIndex
      int offset = 0;
      switch (category) {
          // command images
        case 1000: offset = -200; break;
          // utility images
        case 1800: offset = -300; break;
          // reporting images
        case 2600: offset = -700; break;
          // generator images
        case 4100: offset = 6200; break;
          // document image
        case 4200: offset = -1600; break;
          // layout editors icons
        case 4800: offset = -1800; break;
          // overlays
        case 10200: offset = -6700; break;
          // default images
        case 20000: offset = -16900; break;
          // other shell images
        case 30000: offset = -26300; break;
        default: break;
      }
      return imageId + offset;
    }
  }

  /// <summary>
  /// Manager class to acess documents cache files
  /// </summary>
  internal class DocumentsCache : IDisposable {
    #region static
    /// <summary>
    /// Loaders keyed by the FormatVersion attribute. CheckLayoutVersion accepts an older version
    /// only when it has an entry here, so Load's lookup by version succeeds for any version that
    /// check lets through.
    /// </summary>
    private static Dictionary<string, LoadXmlDocInfo> formatLoaders = new Dictionary<string, LoadXmlDocInfo>();
    /// <summary>
    /// Version written by Save; a file with a version string sorting after this one is rejected by
    /// CheckLayoutVersion.
    /// </summary>
    private static string formatVersion = "1.1";

    static DocumentsCache() {
      formatLoaders.Add("1.0", new LoadXmlDocInfo(XmlDocInfo.Load10));
      formatLoaders.Add("1.1", new LoadXmlDocInfo(XmlDocInfo.Load11));
    }
    #endregion

    /// <summary>
    /// Extension appended to the random names generated in AddDocument.
    /// </summary>
    private static readonly string cacheFileMarker = ".cache";

    private IDocumentService documentService;
    private IWindowService windowService;
    /// <summary>
    /// Maps a tracked document's GetHashCode() value to the path of its cache file, so a document's
    /// hash code must stay the same while it is open. Only IRestorableDocument instances that pass
    /// the extension filter are added.
    /// </summary>
    private Dictionary<int, string> monikerToCacheFile = new Dictionary<int, string>();
    /// <summary>
    /// Extensions without the leading dot, compared case-sensitively; an empty array lets every
    /// restorable document through.
    /// </summary>
    private string[] fileExtensions;
    private bool disposed;

    /// <summary>
    /// Create instance of DocumentCache class
    /// </summary>
    public DocumentsCache(IDocumentService documentService, IWindowService windowService) {
      // The handlers attached here stay attached until Dispose detaches them.
      this.windowService = windowService;
      this.documentService = documentService;
      this.documentService.DocumentAdded += new DocumentEventHandler(documentService_DocumentAdded);
      this.documentService.DocumentClosed += new DocumentEventHandler(documentService_DocumentClosed);
      this.documentService.DocumentSaved += new DocumentSavedEventHandler(documentService_DocumentSaved);
      fileExtensions = new string[] { };
    }

    public string[] FileExtensions {
      get {
        return fileExtensions;
      }
      // Rebuilds the tracking map from the documents currently open. Each document keeps its
      // earlier cache file name if it is still accepted; a document no longer accepted has its
      // cache files deleted, except placeholders, whose cache file still holds content not yet
      // restored. Example: changing from sql|txt to sql drops a.txt and deletes its cache files.
      set {
        fileExtensions = value;
        var oldMonikerToCacheFile = new Dictionary<int, string>(monikerToCacheFile);
        string cacheFile = null;
        monikerToCacheFile.Clear();
        foreach (IDocument doc in documentService) {
          // TryGetValue sets cacheFile to null on a miss, so a value from the previous iteration
          // never carries over.
          oldMonikerToCacheFile.TryGetValue(doc.GetHashCode(), out cacheFile);
          if (!AddDocument(doc, cacheFile) && !string.IsNullOrEmpty(cacheFile) && !(doc is LazyLoadDocument))
            DeleteCacheFiles(cacheFile);
        }
      }
    }

    /// <summary>
    /// When set, Save marks the active window and Load activates it.
    /// </summary>
    public bool ActivateWindow { get; set; }
    /// <summary>
    /// Must be set before documents are tracked, since AddDocument combines it into new cache paths
    /// and DeleteCacheFiles searches it.
    /// </summary>
    public string CacheFilesDirectory { get; set; }

    /// <summary>
    /// Saves dockcashe into file
    /// </summary>
    /// <param name="fileName">Name of file to save dockcash</param>
    public void Save(string fileName, int appCode) {
      if (disposed)
        return;
      XmlTextWriter xmlOut = null;
      try {
        // A read-only previous file would make the XmlTextWriter constructor fail, so the
        // attribute is cleared first; a failure here is only traced.
        if (File.Exists(fileName) && (File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0)
          File.SetAttributes(fileName, FileAttributes.Normal);
      }
      catch (Exception ex) {
        Tracer.WriteException(ex);
      }
      try {
        new FileIOPermission(FileIOPermissionAccess.Write, fileName);
      }
      catch (SecurityException ex) {
        Tracer.WriteException(ex);
        return;
      }
      List<Task> tasks = new List<Task>();
      try {
        xmlOut = new XmlTextWriter(fileName, System.Text.Encoding.UTF8);
        xmlOut.Formatting = Formatting.Indented;
        xmlOut.WriteStartDocument();
        xmlOut.WriteComment(" Devart (www.devart.example), the User Interface Config File ");
        xmlOut.WriteComment(" Modifying this generated file will probably render it invalid ");
        xmlOut.WriteStartElement("Config");
        xmlOut.WriteAttributeString("FormatVersion", formatVersion);
        if (appCode != -1)
          xmlOut.WriteAttributeString("AppCode", appCode.ToString());
        xmlOut.WriteAttributeString("SavedAt", DateTime.Now.ToString());
        foreach (IWindow window in windowService) {
          IDocumentWindow docWindow = window as IDocumentWindow;
          if (null != docWindow) {
            IDocument document = docWindow.Document;
            if (monikerToCacheFile.ContainsKey(document.GetHashCode())) {
              // New documents that were never edited are skipped, since there is nothing to
              // restore.
              if (!document.IsNew || document.Modified) {
                // Here moniker holds the cache file path from the map; the document's own moniker
                // is written as the file attribute.
                string moniker = monikerToCacheFile[document.GetHashCode()];
                // Placeholders are not written again, because their cache file from the earlier
                // session still holds the content and their SaveForRestore throws. Every tracked
                // document is an IRestorableDocument, so the cast holds.
                if (!(document is LazyLoadDocument)) {
                  string dir = Path.GetDirectoryName(moniker);
                  if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                  tasks.Add(SaveDocForRestoreAsync((IRestorableDocument)document, moniker));
                }
                xmlOut.WriteStartElement("Document");
                xmlOut.WriteAttributeString("name", document.Name);
                xmlOut.WriteAttributeString("file", document.Moniker);
                if (document is ISupportEncoding)
                  xmlOut.WriteAttributeString("encCodePage", ((ISupportEncoding)document).Encoding.CodePage.ToString());
                // Modified is saved for any edited document, so it restores from its cache with its
                // modified flag kept.
                if (document.Modified)
                  xmlOut.WriteAttributeString("modified", true.ToString());
                if (document.IsNew)
                  xmlOut.WriteAttributeString("new", true.ToString());
                if (!string.IsNullOrEmpty(moniker))
                  xmlOut.WriteAttributeString("cachefile", moniker);
                xmlOut.WriteAttributeString("editorFactory", document.EditorFactoryId.ToString());
                if (document.CategoryId != Guid.Empty)
                  xmlOut.WriteAttributeString("categoryId", document.CategoryId.ToString());
                xmlOut.WriteAttributeString("imageId", document.ImageId.ToString());
                // Only the window that is active at the moment Save runs gets the active
                // attribute.
                if (ActivateWindow) {
                  if (window == windowService.ActiveWindow)
                    xmlOut.WriteAttributeString("active", true.ToString());
                }
                StudioDocumentWindow studioWindow = window as StudioDocumentWindow;
                if (studioWindow != null)
                xmlOut.WriteAttributeString("tooltip", studioWindow.Tooltip);
                xmlOut.WriteEndElement();
              }
            }
          }
        }
        xmlOut.WriteEndElement();
        xmlOut.WriteEndDocument();
      }
      catch (Exception ex) {
        Tracer.WriteException(ex);
      }
      finally {
        if (xmlOut != null)
          xmlOut.Close();
      }
      // Waiting after the writer is closed lets the XML be written while document contents are
      // saved on other threads.
      Task.WaitAll(tasks.ToArray());
    }

    /// <summary>
    /// Restore opened documents from file
    /// </summary>
    /// <param name="fileName">Where dockcash was saved</param>
    public bool Load(string fileName, int appCode) {
      CheckDisposed();
      if (!File.Exists(fileName))
        return false;
      FileStream file = null;
      IWindow window = null;
      try {
        file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        XmlTextReader xmlIn = new XmlTextReader(file);
        // Any DTD in the file makes the reader throw.
        xmlIn.DtdProcessing = DtdProcessing.Prohibit;
        xmlIn.WhitespaceHandling = WhitespaceHandling.None;
        xmlIn.MoveToContent();
        if (xmlIn.Name != "Config")
          throw new ArgumentException("First Root element must be 'Config'");
        string version = xmlIn.GetAttribute("FormatVersion");
        CheckLayoutVersion(version);
        if (appCode != -1) {
          string app = xmlIn["AppCode"];
          if (!string.IsNullOrEmpty(app) && app != appCode.ToString())
            throw new Exception("The layout stream was saved for another application.");
        }
        var serv = (StudioWindowService)windowService;
        IWindow first = null;
        while (xmlIn.Read()) {
          if (xmlIn.Name == "Document") {
            XmlDocInfo docInfo = formatLoaders[version](xmlIn);
            // An entry is restored only when its file or its cache file still exists on disk.
            if (File.Exists(docInfo.File) || File.Exists(docInfo.TempFile)) {
              // A new document gets a moniker not used by any open document, and its name follows
              // that moniker; an existing file that is already open is skipped.
              if (docInfo.IsNew) {
                docInfo.File = GetUniqueDocumentMoniker(docInfo.File);
                docInfo.Name = docInfo.File;
              }
              else if (documentService.FindDocument(docInfo.File) != null)
                continue;
              LazyLoadDocument document = new LazyLoadDocument(
                docInfo.Name, docInfo.File, docInfo.TempFile,
                docInfo.ImageId, docInfo.Category, docInfo.IsModified, docInfo.IsNew,
                docInfo.EditorFactory, docInfo.Tooltip);
              document.Encoding = docInfo.EncodingValue;
              // Loaded fires when the placeholder has been turned into the real document, at which
              // point its cache files are deleted.
              document.Loaded += document_Loaded;
              IDocumentWindow doc = serv.CreateDocumentWindow(document, false);
              // first ends up holding the most recently created window, used below when no entry
              // was marked active.
              first = doc;
              if (ActivateWindow && docInfo.IsActive)
                window = doc;
            }
          }
        }
        if (ActivateWindow && window == null)
          window = first;
        if (window != null)
          serv.ActivateWindow(window);
      }
      catch (Exception ex) {
        ServiceManager.TraceException(null, ex);
      }
      finally {
        if (file != null)
          file.Close();
      }
      return true;
    }

    /// <summary>
    /// Only detaches the handlers and sets the flag; cache files on disk stay in place.
    /// </summary>
    public void Dispose() {
      documentService.DocumentAdded -= new DocumentEventHandler(documentService_DocumentAdded);
      documentService.DocumentClosed -= new DocumentEventHandler(documentService_DocumentClosed);
      documentService.DocumentSaved -= new DocumentSavedEventHandler(documentService_DocumentSaved);
      disposed = true;
    }

    /// <summary>
    /// The document writes itself on a thread-pool task; if SaveForRestore returns false, files
    /// matching that cache name are deleted.
    /// </summary>
    private Task SaveDocForRestoreAsync(IRestorableDocument document, string documentCahceFile) {
      return Task.Factory.StartNew(() => {
        if (!document.SaveForRestore(documentCahceFile))
          DeleteCacheFiles(documentCahceFile);
      });
    }

    /// <summary>
    /// Appends an increasing number to the base name until no open document has that moniker.
    /// Example: with Query.sql and Query1.sql open, it returns Query2.sql. A changed result keeps
    /// only the file name and extension, without the directory.
    /// </summary>
    private string GetUniqueDocumentMoniker(string file) {
      string oldMoniker = file, newMoniker = file;
      int number = 1;
      string ext = Path.GetExtension(oldMoniker);
      while (documentService.FindDocument(newMoniker) != null)
        newMoniker = string.Format("{0}{1}{2}", Path.GetFileNameWithoutExtension(oldMoniker), number++, ext);
      return newMoniker;
    }

    /// <summary>
    /// Deletes every file in CacheFilesDirectory whose name starts with the cache file's name minus
    /// its last extension, so companion files sharing that stem go too. Example: x.abc.cache gives
    /// the pattern x.abc*. A failed search is traced and ends the call; each failed delete is
    /// traced and the rest continue.
    /// </summary>
    private void DeleteCacheFiles(string cacheFile) {
      string[] moniker;
      try {
        moniker = Directory.GetFiles(CacheFilesDirectory, string.Format("{0}*", Path.GetFileNameWithoutExtension(cacheFile)));
      }
      catch (Exception ex) {
        Tracer.WriteException(ex);
        return;
      }

      foreach (string filename in moniker) {
        try {
          File.Delete(filename);
        }
        catch (Exception ex) {
          Tracer.WriteException(ex);
        }
      }
    }

    /// <summary>
    /// Orders version strings with string.Compare: 1.0 sorts before 1.1 and passes because it has a
    /// loader, an older string without one is rejected, and a later string such as 1.2 is rejected.
    /// </summary>
    private static void CheckLayoutVersion(string version) {
      int diff = string.Compare(version, formatVersion);
      if (diff < 0) {
        if (formatLoaders.ContainsKey(version))
          return;
        throw new Exception("Document cache was saved in the older format. Documents won't be restored.");
      }
      if (diff > 0)
        throw new Exception("Document cache was saved in the newer format. Documents won't be restored.");
    }

    /// <summary>
    /// Unsubscribes first so the handler runs once per placeholder.
    /// </summary>
    private void document_Loaded(object sender, EventArgs e) {
      var document = (LazyLoadDocument)sender;
      document.Loaded -= document_Loaded;
      if (string.IsNullOrEmpty(document.CacheFile))
        return;
      DeleteCacheFiles(document.CacheFile);
    }

    /// <summary>
    /// After a save the cached content is no longer needed, so its files are deleted, but the
    /// mapping stays so the next Save writes under the same name.
    /// </summary>
    private void documentService_DocumentSaved(IDocument document, string oldMoniker) {
      string cacheFile;
      if (monikerToCacheFile.TryGetValue(document.GetHashCode(), out cacheFile))
        DeleteCacheFiles(cacheFile);
    }

    /// <summary>
    /// The mapping is removed as well, so a later Save no longer lists the closed document.
    /// </summary>
    private void documentService_DocumentClosed(IDocument document) {
      string cacheFile;
      if (monikerToCacheFile.TryGetValue(document.GetHashCode(), out cacheFile)) {
        monikerToCacheFile.Remove(document.GetHashCode());
        DeleteCacheFiles(cacheFile);
      }
    }

    private void documentService_DocumentAdded(IDocument document) {
      AddDocument(document, null);
    }

    /// <summary>
    /// Returns whether the document is now tracked. The extension test uses the moniker's extension
    /// without the dot, so a.sql gives sql. A placeholder keeps its own cache file; any other
    /// document reuses oldCacheFile when given or gets a new random name ending in .cache. Adding
    /// the same document again overwrites its entry.
    /// </summary>
    private bool AddDocument(IDocument document, string oldCacheFile) {
      if (!(document is IRestorableDocument))
        return false;
      if (FileExtensions.Length != 0) {
        string extension = Path.GetExtension(document.Moniker).TrimStart(new char[] { '.' });
        if (Array.IndexOf(FileExtensions, extension) < 0)
          return false;
      }
      LazyLoadDocument lazyLoadDoc = document as LazyLoadDocument;
      string cacheFile = string.Empty;
      if (lazyLoadDoc != null)
        cacheFile = lazyLoadDoc.CacheFile;
      else
        cacheFile = string.IsNullOrEmpty(oldCacheFile) ?
          Path.Combine(CacheFilesDirectory, Path.GetRandomFileName() + cacheFileMarker) : oldCacheFile;
      monikerToCacheFile[document.GetHashCode()] = cacheFile;
      return true;
    }

    private void CheckDisposed() {
      if (disposed)
        throw new ObjectDisposedException("DocumentsCache has been disposed.");
    }
  }
}
