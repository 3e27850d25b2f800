/*
 * Keeps the saved settings of a restored document (name, moniker, cache file, editor factory,
 * encoding, flags) without loading its content, and builds the real Document only when it is
 * needed. OnActivate and both Save overloads are where that happens. Each creates a Document
 * through ServiceManager.Documents, restores it from the moniker and cache file, and takes this
 * object's place in the documents list. Until then most editing members are empty or return empty
 * values, and the restorable-document methods throw. FDocument also serves as the marker that
 * activation and the parameterless Save have already run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Studio
{
  internal class UnavailableDocument : IDocument, IDisposable, IRestorableDocument, IPersistFileFormat
  {
    /// <summary>
    /// Set while OnActivate runs, so a nested activation during document creation returns at once.
    /// </summary>
    private bool FActivating;

    /// <summary>
    /// The real document once it is built, and null until then.
    /// </summary>
    private Document FDocument;

    private bool FDisposed;

    private Guid FEditorFactory;

    private string FEncodingName;

    private string FCacheFile;

    private string FName;

    private string FMoniker;

    private int FImageId;

    private Guid FCategoryId;

    private INode FItem;

    private IHierarchy FHierarchy;

    private IDocumentWindow FWindow;

    private bool FIsNew;

    private bool FReadOnly;

    private bool FModified;

    private bool FVirtual;

    private Encoding FFileEncoding;

    private string FFileName;

    private DocumentViewCollection FViews = new DocumentViewCollection();

    public UnavailableDocument(string name, string moniker, string cacheFile, int imageId, Guid guid, bool modified, bool isNew, Guid editorFactory, string encoding)
    {
      this.Name = name;
      this.Moniker = moniker;
      this.IsNew = isNew;
      this.ImageId = imageId;
      this.CacheFile = cacheFile;
      this.CategoryId = guid;
      this.Modified = modified;
      // The editor factory is kept only in FEditorFactory for CreateDocument. The public
      // EditorFactoryId always reports Guid.Empty.
      this.FEditorFactory = editorFactory;
      this.FEncodingName = encoding;
    }

    public string CacheFile
    {
      get
      {
        return this.FCacheFile;
      }
      private set
      {
        this.FCacheFile = value;
      }
    }

    public string Name
    {
      get
      {
        return this.FName;
      }
      set
      {
        this.FName = value;
      }
    }

    public string Moniker
    {
      get
      {
        return this.FMoniker;
      }
      private set
      {
        this.FMoniker = value;
      }
    }

    public int ImageId
    {
      get
      {
        return this.FImageId;
      }
      private set
      {
        this.FImageId = value;
      }
    }

    public Guid CategoryId
    {
      get
      {
        return this.FCategoryId;
      }
      private set
      {
        this.FCategoryId = value;
      }
    }

    public INode Item
    {
      get
      {
        return this.FItem;
      }
      set
      {
        this.FItem = value;
      }
    }

    public IHierarchy Hierarchy
    {
      get
      {
        return this.FHierarchy;
      }
      set
      {
        this.FHierarchy = value;
      }
    }

    public Control EditorControl
    {
      get
      {
        return null;
      }
    }

    public IDocumentViewCollection Views
    {
      get
      {
        return this.FViews;
      }
    }

    public string InitialView
    {
      get
      {
        return string.Empty;
      }
    }

    public IDocumentWindow Window
    {
      get
      {
        return this.FWindow;
      }
      set
      {
        this.FWindow = value;
      }
    }

    public bool IsNew
    {
      get
      {
        return this.FIsNew;
      }
      private set
      {
        this.FIsNew = value;
      }
    }

    public bool ReadOnly
    {
      get
      {
        return this.FReadOnly;
      }
      set
      {
        this.FReadOnly = value;
      }
    }

    public bool Modified
    {
      get
      {
        return this.FModified;
      }
      private set
      {
        this.FModified = value;
      }
    }

    public bool CanUndo
    {
      get
      {
        return false;
      }
    }

    public bool CanRedo
    {
      get
      {
        return false;
      }
    }

    public bool Virtual
    {
      get
      {
        return this.FVirtual;
      }
      set
      {
        this.FVirtual = value;
      }
    }

    public object UndoManager
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// Always returns Guid.Empty and ignores writes. The factory actually used is the private
    /// FEditorFactory.
    /// </summary>
    public Guid EditorFactoryId
    {
      get
      {
        return Guid.Empty;
      }
      set
      {
      }
    }

    public string EncodingName
    {
      get
      {
        return this.FEncodingName;
      }
    }

    public Encoding FileEncoding
    {
      get
      {
        return this.FFileEncoding;
      }
      set
      {
        this.FFileEncoding = value;
      }
    }

    public virtual IEnumerable<string> DocumentContexts
    {
      get
      {
        return Enumerable.Empty<string>();
      }
    }

    public void OnActivate()
    {
      // Runs at most once. A re-entrant call, or any call after the document has been built, does
      // nothing.
      if (this.FActivating || this.FDocument != null)
        return;
      this.FActivating = true;
      ServiceManager.Wait.Start();
      // Reads the non-public InnerList behind ServiceManager.Documents through reflection. This
      // lets the object be removed from and re-added to the underlying ArrayList directly.
      ArrayList documents = (ArrayList)ServiceManager.Documents.GetType().GetProperty("InnerList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue((object)ServiceManager.Documents, (object[])null);
      try
      {
        documents.Remove((object)this);
        // An existing document needs either its file or its cache file on disk. A new document can
        // come only from its cache file.
        if (!this.IsNew && !File.Exists(this.Moniker) && !File.Exists(this.CacheFile))
          throw new MessageException(string.Format(ShellSR.RestorableFileNotExists, (object)this.Moniker));
        if (this.IsNew && !File.Exists(this.CacheFile))
          throw new MessageException(ShellSR.CacheFileNotExists);
        try
        {
          DocumentWindow window = (DocumentWindow)(object)this.Window;
          // When FileEncoding is not set, the encoding is detected from the file at Moniker.
          this.FDocument = (Document)ServiceManager.Documents.CreateDocument(this.Moniker, string.Empty, this.FEditorFactory, true, this.FileEncoding ?? FileUtils.GetFileEncoding(this.Moniker), (IHierarchy)null, (INode)null);
          ((IRestorableDocument)this.FDocument).RestoreDocument(this.Moniker, this.CacheFile);
          // Applied after RestoreDocument so that the saved modified flag is the final state.
          this.FDocument.SetModified(this.Modified);
          // The window receives the real document before that document joins the documents list
          // and becomes active.
          window.SetDocument(this.FDocument);
          ((IList)ServiceManager.Documents).Add((object)this.FDocument);
          this.FDocument.OnActivate();
          ServiceManager.Documents.ActiveDocument = (IDocument)this.FDocument;
          if (this.Saved != null)
            this.Saved((object)this, EventArgs.Empty);
        }
        catch (Exception ex)
        {
          // A cancellation puts this object back in the list, schedules its closing and rethrows.
          // The outer handler then finds it already listed, so it does not add or close it a
          // second time.
          if (ex is OperationCanceledException)
          {
            documents.Add((object)this);
            this.CloseDelayed((IDocument)this);
            throw;
          }
          // Any other failure is logged and replaced by a generic restore message for the outer
          // handler.
          Tracer.WriteException(ex);
          throw new MessageException(ShellSR.DocumentRestoreError);
        }
      }
      catch (Exception ex)
      {
        // Every failure ends here. The error is reported, this object is put back in the list and
        // closed later if it is not already listed, and callers see an OperationCanceledException.
        ServiceManager.HandleException((object)this, ex);
        if (!documents.Contains((object)this))
        {
          documents.Add((object)this);
          this.CloseDelayed((IDocument)this);
        }
        throw new OperationCanceledException();
      }
      finally
      {
        this.FActivating = false;
        ServiceManager.Wait.Stop();
      }
    }

    /// <summary>
    /// Closes the document about 300 ms later instead of during the current call. The timer fires
    /// on a worker thread, so the close is marshalled through ServiceManager.SyncInvoke. The
    /// one-shot timer disposes itself after it fires.
    /// </summary>
    private void CloseDelayed(IDocument document)
    {
      Action close = delegate
      {
        ServiceManager.Documents.CloseDocument(document, SaveOptions.NoSave);
      };
      System.Timers.Timer timer = new System.Timers.Timer(300.0);
      timer.AutoReset = false;
      timer.Elapsed += delegate
      {
        ((ISynchronizeInvoke)ServiceManager.SyncInvoke).BeginInvoke(close, null);
        timer.Dispose();
      };
      timer.Start();
    }

    public void OnActiveViewChanging(IDocumentView view, ref bool cancel)
    {
    }

    public void OnActiveViewChanged(IDocumentView view)
    {
    }

    public void OnClosing(ref SaveOptions saveOptions)
    {
    }

    public void OnClose()
    {
    }

    public void OpenView(IDocumentView documentView)
    {
    }

    public string MapLogicalView(string logicalView)
    {
      return string.Empty;
    }

    public void Reload(string moniker)
    {
    }

    public void Load(string moniker)
    {
    }

    /// <summary>
    /// Builds the real document, restores it from Moniker and CacheFile, and saves it. Does nothing
    /// once a document exists. Unlike OnActivate, it removes itself through the public IList and
    /// creates the document under Name with no encoding.
    /// </summary>
    public void Save()
    {
      if (this.FDocument != null)
        return;
      ((IList)ServiceManager.Documents).Remove((object)this);
      this.FDocument = (Document)ServiceManager.Documents.CreateDocument(this.Name, string.Empty, this.FEditorFactory, true, (Encoding)null, (IHierarchy)null, (INode)null);
      ((IRestorableDocument)this.FDocument).RestoreDocument(this.Moniker, this.CacheFile);
      this.FDocument.Save();
    }

    public void Redo()
    {
    }

    public void Undo()
    {
    }

    public event EventHandler CategoryChanged;

    public event EventHandler Saved;

    public void Dispose()
    {
      // FDisposed turns every Dispose call after the first into a no-op.
      if (this.FDisposed)
        return;
      this.Dispose(true);
      GC.SuppressFinalize((object)this);
      this.FDisposed = true;
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!disposing)
        return;
      // Each view control is first detached from this document. It is then disposed only if it is
      // not a WinForms Control, or if it is a Control whose handle was never created and that is
      // not yet disposed.
      for (int i = 0; i < ((CollectionBase)this.FViews).Count; i++)
      {
        IDocumentView view = this.FViews[i];
        if (view.Control != null)
        {
          view.Control.Document = (IDocument)null;
          Control control = (object)view.Control as Control;
          if (control == null || !control.IsHandleCreated && !control.IsDisposed)
            ((IDisposable)view.Control).Dispose();
        }
      }
      // The window is disposed and cleared so that a later Dispose(true) does not touch it again.
      if (this.Window != null)
      {
        ((IDisposable)this.Window).Dispose();
        this.Window = null;
      }
      ((CollectionBase)this.FViews).Clear();
    }

    /// <summary>
    /// Neither direction of restore persistence is supported. This object rebuilds a document only
    /// through OnActivate or Save.
    /// </summary>
    public bool SaveForRestore(string docCacheFile)
    {
      throw new NotSupportedException("Cannot save lazy load document");
    }

    public void RestoreDocument(string moniker, string docCacheFile)
    {
      throw new NotSupportedException("Cannot restore lazy load document");
    }

    public string FileName
    {
      get
      {
        return this.FFileName;
      }
      set
      {
        this.FFileName = value;
      }
    }

    public void GetFormatList(IList aps, ref int ci)
    {
    }

    /// <summary>
    /// OnActivate builds FDocument first. If activation fails it throws OperationCanceledException,
    /// so the save is never reached.
    /// </summary>
    public void Save(string targetFilePath, int formatIndex, bool saveCopy)
    {
      this.OnActivate();
      this.FDocument.Save(targetFilePath, formatIndex, saveCopy);
    }

    /// <summary>
    /// Raises CategoryChanged only when it has subscribers.
    /// </summary>
    private void OnCategoryChanged()
    {
      if (this.CategoryChanged != null)
        this.CategoryChanged((object)this, EventArgs.Empty);
    }
  }
}
