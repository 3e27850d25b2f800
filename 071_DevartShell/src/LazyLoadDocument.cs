/*
 * Stands in for a restored document until it is first activated. It holds the saved name, moniker,
 * cache file, image, category, modified and new flags, and editor factory, and answers most
 * document members with empty values. On activation it takes itself out of the document service's
 * inner list, has the service create the real document, restores its content from the moniker and
 * cache file, hands it to the same window and raises Loaded. If that fails, the placeholder is put
 * back and its window is closed shortly after without saving.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Collections;

namespace Devart.Shell {
  using Common;
  using Common.Document;
  using Common.Utils;
  using Studio;

  internal class LazyLoadDocument : IDocument, IDisposable, IRestorableDocument, IPersistFileFormat {

    /// <summary>
    /// Guards OnActivate against being entered again while it runs.
    /// </summary>
    private bool activating;
    /// <summary>
    /// Null until OnActivate or Save creates the real document.
    /// </summary>
    private Document nativeDocument;
    private bool disposed = false;
    private Guid editorFactory;
    private DocumentViewCollection views = new DocumentViewCollection();
    private string tooltip;

    public LazyLoadDocument(string name, string moniker, string cacheFile, int imageId, Guid categoryId, bool modified, bool isNew, Guid editorFactory, string tooltip) {
      Name = name;
      Moniker = moniker;
      IsNew = isNew;
      ImageId = imageId;
      CacheFile = cacheFile;
      CategoryId = categoryId;
      Modified = modified;
      this.editorFactory = editorFactory;
      this.tooltip = tooltip;
    }

    #region IDocument Members
    public string CacheFile { get; private set; }
    public string Name { get; set; }
    public string Moniker { get; private set; }
    public int ImageId { get; private set; }
    public Guid CategoryId { get; private set; }
    public Devart.Shell.INode Item { get; set; }
    public Devart.Shell.IHierarchy Hierarchy { get; set; }
    public System.Windows.Forms.Control OutlineControl {
      get { return null; }
    }
    public IDocumentViewCollection Views {
      get { return views; }
    }
    public string InitialView {
      get { return string.Empty; }
    }
    public IDocumentWindow Window { get; set; }
    public bool IsNew { get; private set; }
    public bool ReadOnly { get; set; }
    public bool Modified { get; private set; }
    public bool CanUndo {
      get { return false; }
    }
    public bool CanRedo {
      get { return false; }
    }
    public bool Virtual { get; set; }
    public object UndoManager {
      get { return null; }
    }
    /// <summary>
    /// Reports Guid.Empty and ignores assignment; the factory given to the constructor is kept in
    /// editorFactory and used by OnActivate and Save.
    /// </summary>
    public Guid EditorFactoryId {
      get { return Guid.Empty; }
      set {
      }
    }
    public string Tooltip {
      get { return tooltip; }
    }
    public Encoding Encoding { get; set; }

    /// <summary>
    /// Returns at once while activating or once the real document exists. Errors, including a
    /// missing moniker and cache file for an existing document or a missing cache file for a new
    /// one, go to ServiceManager.HandleException and reach the caller as
    /// OperationCanceledException.
    /// </summary>
    public void OnActivate() {
      if (activating || nativeDocument != null)
        return;

      activating = true;

      ServiceManager.Wait.Start();
      // The placeholder is removed from the service's non-public InnerList by reflection, and the
      // real document is added later through IList.Add.
      ArrayList list = (ArrayList)ServiceManager.Documents.GetType().GetProperty("InnerList", 
        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ServiceManager.Documents, null);
      try {
        list.Remove(this);
        //file not exists
        if (!IsNew && !File.Exists(Moniker) && !File.Exists(CacheFile)) {
          throw new MessageException(string.Format(ShellSR.RestorableFileNotExists, Moniker));
        }
        if (IsNew && !File.Exists(CacheFile)) {
          throw new MessageException(ShellSR.CacheFileNotExists);
        }
        try {
          var window = (Studio.StudioDocumentWindow)Window;
          nativeDocument = (Document)ServiceManager.Documents.CreateDocument(Moniker, string.Empty, editorFactory, true, Encoding ?? FileUtils.GetFileEncoding(Moniker), null, null);
          ((IRestorableDocument)nativeDocument).RestoreDocument(Moniker, CacheFile);
          nativeDocument.SetModified(Modified);
          window.AssignDocument(nativeDocument);
          ((IList)ServiceManager.Documents).Add(nativeDocument);
          nativeDocument.OnActivate();
          ServiceManager.Documents.ActiveDocument = nativeDocument;
          if (Loaded != null) {
            Loaded(this, EventArgs.Empty);
          }
        } catch (Exception e) {
          // On cancellation the placeholder is put back and closed; the rethrow reaches the outer
          // catch, which finds it already in the list and does not close it a second time.
          if (e is OperationCanceledException) {
            list.Add(this);
            CloseDocumentDelayed(this);
            throw;
          }
          Tracer.WriteException(e);
          throw new MessageException(ShellSR.DocumentRestoreError);
        }
      } catch (Exception ex) {
        ServiceManager.HandleException(this, ex);
        if (!list.Contains(this)) {
          list.Add(this);
          CloseDocumentDelayed(this);
        }
        throw new OperationCanceledException();
      } finally {
        activating = false;
        ServiceManager.Wait.Stop();
      }
    }
    /// <summary>
    /// Closes the document without saving after a single 300 ms delay, marshaling the call to the
    /// synchronizing thread, so the close runs outside the current call.
    /// </summary>
    private void CloseDocumentDelayed(IDocument document) {
      Action closeAction = () => ServiceManager.Documents.CloseDocument(document, SaveOptions.DontSave);
      System.Timers.Timer timer = new System.Timers.Timer(300) { AutoReset = false };
      timer.Elapsed += (s, e) => ServiceManager.SyncInvoke.BeginInvoke(closeAction, null);
      timer.Start();
    }
    public void OnActiveViewChanging(IDocumentView view, ref bool cancel) {
    }

    public void OnActiveViewChanged(IDocumentView view) {
    }

    public void OnClosing(ref SaveOptions saveOptions) {
    }

    public void OnClose() {
    }

    public void OpenView(IDocumentView view) {
    }

    public string MapLogicalView(string viewName) {
      return string.Empty;
    }

    public void Reload(string moniker) {
    }

    public void Load(string moniker) {
    }

    /// <summary>
    /// Covers saving a placeholder that was never activated: it creates the real document under
    /// Name, restores its content from the moniker and cache file, and saves it. Once the real
    /// document exists this does nothing.
    /// </summary>
    public void Save() {
      if (nativeDocument == null) {
        ((IList)ServiceManager.Documents).Remove(this);
        nativeDocument = (Document)ServiceManager.Documents.CreateDocument(Name, string.Empty, editorFactory, true, null, null, null);
        ((IRestorableDocument)nativeDocument).RestoreDocument(Moniker, CacheFile);
        nativeDocument.Save();
      }
    }

    public void Redo() {
    }

    public void Undo() {
    }

    public event EventHandler Loaded;
    public event EventHandler CategoryChanged;

    #endregion IDocument Members

    #region IDisposable
    public void Dispose() {
      if (!this.disposed) {
        Dispose(true);
        GC.SuppressFinalize(this);
        disposed = true;
      }
    }

    /// <summary>
    /// Each view's control is detached from the document; it is disposed only when it is not a
    /// Control, or is a Control with no handle created that is not yet disposed.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        for (int i = 0; i < views.Count; i++) {
          IDocumentView view = views[i];
          if (view.Control != null) {
            view.Control.Document = null;
            if (!(view.Control is Control) || (!((Control)view.Control).IsHandleCreated && !((Control)view.Control).IsDisposed))
              view.Control.Dispose();
          }
        }
        if (Window != null) {
          Window.Dispose();
          Window = null;
        }
        views.Clear();
      }
    }
    #endregion IDisposable

    #region IRestorableDocument
    /// <summary>
    /// DocumentsCache never calls this on placeholders, because its Save skips them.
    /// </summary>
    public bool SaveForRestore(string file) {
      throw new NotSupportedException("Cannot save lazy load document");
    }

    public void RestoreDocument(string file, string cacheFile) {
      throw new NotSupportedException("Cannot restore lazy load document");
    }

    #endregion

    #region IPersistFileFormat Members

    public string FileName { get; set; }

    public void GetFormatList(IList formatList, ref int currentFormatIndex) {
    }

    /// <summary>
    /// Activates first so the real document exists; if activation fails, its
    /// OperationCanceledException stops the save before nativeDocument is used.
    /// </summary>
    public void Save(string targetFilePath, int formatIndex, bool saveCopy) {
      OnActivate();
      nativeDocument.Save(targetFilePath, formatIndex, saveCopy);
    }

    #endregion

    private void OnCategoryChanged() {
      if (CategoryChanged != null)
        CategoryChanged(this, EventArgs.Empty);
    }
  }
}
