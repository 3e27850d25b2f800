using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Devart.Shell.Common.Document
{
  /// <summary>
  /// Base of the shell's documents. It keeps the identity and state that every document has
  /// (name, file, hierarchy item, modified, read-only, new), the views that subclasses register,
  /// and the window the document is shown in. Subclasses create the view controls
  /// (<see cref="CreateViewControl"/>), load and save their content, and add what they need.
  /// </summary>
  public class Document : IDocument, IDocumentViewProvider, INotifyPropertyChanged
  {
    /// <summary>The document's name, as shown on its tab.</summary>
    protected string name;

    /// <summary>The view the document is opened in first.</summary>
    protected string initialView;

    /// <summary>The document's views.</summary>
    protected DocumentViewCollection views = new DocumentViewCollection();

    private IHierarchy hierarchy;
    private INode item;
    private IDocumentWindow window;
    private string fileName;
    private bool modified;
    private bool readOnly;
    private int imageId = -1;
    private Guid categoryId;
    protected bool disposed;

    public Document(IHierarchy hierarchy, INode item, string initialView)
    {
      this.hierarchy = hierarchy;
      this.item = item;
      this.initialView = initialView;
      this.IsNew = true;
    }

    ~Document()
    {
      this.Dispose(false);
    }

    #region Events

    public event EventHandler CategoryChanged;

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Properties

    public virtual string Name
    {
      get { return this.name; }
      set { this.name = value; }
    }

    /// <summary>The document's key among the open documents: its file, or its name when it has none.</summary>
    public virtual string Moniker
    {
      get { return string.IsNullOrEmpty(this.fileName) ? this.name : this.fileName; }
    }

    /// <summary>The file the document is kept in.</summary>
    public virtual string FileName
    {
      get { return this.fileName; }
      set { this.fileName = value; }
    }

    public virtual int ImageId
    {
      get { return this.imageId; }
      protected set { this.imageId = value; }
    }

    public virtual Guid CategoryId
    {
      get { return this.categoryId; }
      protected set
      {
        if (this.categoryId == value)
          return;
        this.categoryId = value;
        this.OnCategoryChanged();
      }
    }

    public virtual INode Item
    {
      get { return this.item; }
      set { this.item = value; }
    }

    public virtual IHierarchy Hierarchy
    {
      get { return this.hierarchy; }
      set { this.hierarchy = value; }
    }

    /// <summary>The control that the Document Outline window shows for this document, or null.</summary>
    public virtual Control OutlineControl
    {
      get { return null; }
    }

    public IDocumentViewCollection Views
    {
      get { return this.views; }
    }

    public string InitialView
    {
      get { return this.initialView; }
    }

    /// <summary>The window showing the document; it hears of the views' changes from then on.</summary>
    public virtual IDocumentWindow Window
    {
      get { return this.window; }
      set
      {
        this.window = value;
        foreach (IDocumentView view in this.Views)
          this.ListenTo(view);
      }
    }

    public bool IsNew { get; protected set; }

    public virtual bool ReadOnly
    {
      get { return this.readOnly; }
      set
      {
        if (this.readOnly == value)
          return;
        this.readOnly = value;
        this.OnStateChanged();
      }
    }

    public virtual bool Modified
    {
      get { return this.modified; }
    }

    public virtual bool CanUndo
    {
      get { return false; }
    }

    public virtual bool CanRedo
    {
      get { return false; }
    }

    /// <summary>Whether the document has no file of its own (it is saved by its owner).</summary>
    public virtual bool Virtual { get; set; }

    public virtual object UndoManager
    {
      get { return null; }
    }

    public Guid EditorFactoryId { get; set; }

    /// <summary>The UI contexts that are active while the document is.</summary>
    public virtual IEnumerable<string> DocumentContexts
    {
      get { return new string[0]; }
    }

    /// <summary>Set while the document is being disposed.</summary>
    protected bool IsDisposing { get; set; }

    /// <summary>Whether the document was disposed.</summary>
    public bool Disposed
    {
      get { return this.disposed; }
    }

    #endregion

    #region Views

    /// <summary>
    /// Writes the document's views into the design file: a "Views" element with a "View" element
    /// (Name, Visible) for each view, holding what saveViewData writes for it, or, where it answers false, the view
    /// control's own data. A copy (saveCopy) is written the same way.
    /// </summary>
    protected void SerializeDocumentViewsToXml(System.Xml.XmlWriter writer, bool saveCopy, Func<IDocumentView, System.Xml.XmlWriter, bool> saveViewData)
    {
      writer.WriteStartElement("Views");
      foreach (IDocumentView view in this.Views)
      {
        writer.WriteStartElement("View");
        writer.WriteAttributeString("Name", view.Name);
        writer.WriteAttributeString("Visible", view.Visible ? "true" : "false");
        if ((saveViewData == null || !saveViewData(view, writer)) && view.Control != null && view.Control.HasDataToSerialize)
          view.Control.SaveToXml(writer, saveCopy); // a view the document does not write itself keeps its control's data (the profiler's history)
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// Reads the "Views" element the reader stands on (as SerializeDocumentViewsToXml writes it):
    /// each known view gets its Visible state and loadViewData reads its content (where it answers false, the view's
    /// control reads it). A view that fails
    /// to load does not stop the others: the first such error is given back (null when none).
    /// </summary>
    protected Exception DeserializeDocumentViewsFromXml(System.Xml.XmlReader reader, Func<IDocumentView, System.Xml.XmlReader, bool> loadViewData)
    {
      Exception error = null;
      using (System.Xml.XmlReader views = reader.ReadSubtree())
      {
        while (views.Read())
        {
          if (views.NodeType != System.Xml.XmlNodeType.Element || views.Name != "View")
            continue;
          IDocumentView view = this.Views.Find(views.GetAttribute("Name"));
          if (view == null)
            continue;
          string visible = views.GetAttribute("Visible");
          if (visible != null)
            view.Visible = visible == "true";
          using (System.Xml.XmlReader viewData = views.ReadSubtree())
          {
            viewData.Read();
            try
            {
              if ((loadViewData == null || !loadViewData(view, viewData)) && view.Control != null && !viewData.IsEmptyElement)
                view.Control.LoadFromXml(viewData);
            }
            catch (Exception e)
            {
              if (error == null)
                error = e;
            }
          }
        }
      }
      return error;
    }

    /// <summary>Adds a view to the document's views.</summary>
    protected void RegisterView(IDocumentView view)
    {
      if (view == null)
        throw new ArgumentNullException("view");
      if (this.views.Find(view.Name) == null)
        this.views.Add(view);
      DocumentView documentView = view as DocumentView;
      if (documentView != null && documentView.Document == null)
        documentView.Document = this;
    }

    /// <summary>
    /// Creates the control of a view. The base creates none; subclasses set the view's control
    /// when it has none after calling it.
    /// </summary>
    protected virtual void CreateViewControl(IDocumentView view)
    {
    }

    IDocumentViewControl IDocumentViewProvider.CreateViewControl(IDocumentView view)
    {
      if (view == null)
        throw new ArgumentNullException("view");
      if (view.Control == null)
        this.CreateViewControl(view);
      return view.Control;
    }

    /// <summary>
    /// Makes a view ready to be shown: it gets its control, whose changes the document's window is
    /// told of (its modified mark), and becomes visible in its window.
    /// </summary>
    public virtual void OpenView(IDocumentView view)
    {
      if (view == null)
        throw new ArgumentNullException("view");
      if (view.Control == null)
        this.CreateViewControl(view);
      this.ListenTo(view);
      view.Visible = true;
      if (this.Window != null)
        this.Window.OpenView(view); // its window shows it (as the host's own calls expect)
    }

    private void ListenTo(IDocumentView view)
    {
      if (view.Control == null)
        return;
      view.Control.Changed -= this.OnViewControlChanged;
      view.Control.Changed += this.OnViewControlChanged;
    }

    private void OnViewControlChanged(object sender, EventArgs e)
    {
      if (!this.Modified && ((IDocumentViewControl)sender).Modified)
        this.SetModified(true); // an edit in a view (the SQL document's editor) modifies the document
      this.OnStateChanged();
    }

    /// <summary>The name of the registered view that a logical view name stands for, or an empty string.</summary>
    public virtual string MapLogicalView(string viewName)
    {
      if (string.IsNullOrEmpty(viewName))
        return string.Empty;
      IDocumentView view = this.views.Find(viewName);
      return view != null ? view.Name : string.Empty;
    }

    public virtual void OnActiveViewChanging(IDocumentView view, ref bool cancel)
    {
    }

    public virtual void OnActiveViewChanged(IDocumentView view)
    {
    }

    #endregion

    #region State

    /// <summary>Sets the modified state; the window is told when the state changes.</summary>
    public virtual void SetModified(bool modified)
    {
      bool wasModified = this.Modified;
      this.modified = modified;
      if (wasModified != this.Modified)
      {
        this.OnStateChanged();
        this.OnPropertyChanged("Modified");
      }
    }

    /// <summary>Tells the window that the name, modified or read-only state changed.</summary>
    protected void OnStateChanged()
    {
      if (this.window != null)
        this.window.OnDocumentStateChanged();
    }

    protected virtual void OnCategoryChanged()
    {
      EventHandler handler = this.CategoryChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    protected virtual void OnPropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = this.PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region Lifetime

    public virtual void OnActivate()
    {
    }

    public virtual void OnClosing(ref SaveOptions saveOptions)
    {
    }

    public virtual void OnClose()
    {
    }

    #endregion

    #region Load and save

    /// <summary>Loads the document from a file; the base takes the file's name and read-only state.</summary>
    public virtual void Load(string moniker)
    {
      this.fileName = moniker;
      this.name = Path.GetFileName(moniker);
      this.readOnly = File.Exists(moniker) && (File.GetAttributes(moniker) & FileAttributes.ReadOnly) != 0;
      this.IsNew = false;
    }

    /// <summary>
    /// Whether the text read for the document (071 TextDocument's file text, a SQL document's
    /// script) may be taken into it; the loaders cancel the load with an OperationCanceledException
    /// when it may not. The base takes any text; a document that can't hold some text refuses it.
    /// </summary>
    protected virtual bool CanOpenText(string text)
    {
      return true;
    }

    /// <summary>Loads the document again, dropping its changes.</summary>
    public virtual void Reload(string moniker)
    {
      this.Load(string.IsNullOrEmpty(moniker) ? this.Moniker : moniker);
      this.SetModified(false);
    }

    /// <summary>Saves the document to its file.</summary>
    public virtual void Save()
    {
      this.Save(this.FileName, 0, false);
    }

    /// <summary>
    /// Saves the document to <paramref name="targetFilePath"/> in the format of
    /// <paramref name="formatIndex"/>. A copy leaves the document's file and state as they are;
    /// otherwise the document takes the new file and is no longer new or modified.
    /// </summary>
    public virtual void Save(string targetFilePath, int formatIndex, bool saveCopy)
    {
      if (saveCopy)
        return;
      if (!string.IsNullOrEmpty(targetFilePath) && targetFilePath != this.fileName)
      {
        this.fileName = targetFilePath;
        this.name = Path.GetFileName(targetFilePath);
      }
      this.IsNew = false;
      this.SetModified(false);
    }

    /// <summary>Adds the file dialog filters of the formats the document can be saved in.</summary>
    public virtual void GetFormatList(IList formatList, ref int currentFormatIndex)
    {
      currentFormatIndex = 0;
    }

    public virtual void Undo()
    {
    }

    public virtual void Redo()
    {
    }

    #endregion

    #region IDisposable

    public void Dispose()
    {
      if (this.disposed)
        return;
      this.IsDisposing = true;
      try
      {
        this.Dispose(true);
      }
      finally
      {
        this.IsDisposing = false;
      }
      this.disposed = true;
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Detaches the view controls from the document. A control whose handle was never created is
    /// disposed here; one with a live handle is left to its window, which is disposed with the document.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposing)
        return;
      for (int i = 0; i < this.views.Count; i++)
      {
        IDocumentViewControl control = this.views[i].Control;
        if (control == null)
          continue;
        control.Document = null;
        Control winControl = control as Control;
        if (winControl == null || (!winControl.IsHandleCreated && !winControl.IsDisposed))
          control.Dispose();
      }
      this.views.Clear();
      if (this.window != null)
        this.window.Dispose();
      this.window = null;
    }

    #endregion
  }
}
