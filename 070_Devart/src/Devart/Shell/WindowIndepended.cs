/*
 * Implements the shell's document and tool windows on top of the DevExpress document manager and
 * dock manager. StudioWindow is the shared base: it keeps the selection for the property browser,
 * offers Activate and ShowNoActivate through the InternalShow hook, and exposes a lock-free
 * FocusChanged event. StudioDocumentWindow hosts an IDocument in a DocumentView added to the
 * DocumentManager view; Assign links the two and refreshes caption, tooltip and image, and
 * OnDocumentClosed picks the next document to activate. StudioToolWindow hosts a lazily created
 * tool control in a DockPanel and keeps visibility and auto-hide flags in step with panel events.
 * Each host object carries its window in Tag so the window can be found from it.
 */
namespace Devart.Shell
{
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.Drawing;
	using System.Globalization;
	using System.Reflection;
	using System.Text;
	using System.Windows.Forms;

	using Devart.Shell.Common.Utils;

  using DevExpress.XtraBars.Docking2010.Views;
  using DevExpress.XtraBars.Docking2010.Views.Tabbed;
  using DevExpress.XtraEditors.Container;
  using DevExpress.XtraBars.Docking2010.Base;
  using DevExpress.XtraBars.Docking2010;
  using System.Threading;
  using DevExpress.XtraBars;
  using DevExpress.XtraBars.Docking;

  #region Misc

  #region StudioWindow

	/// <summary>
	/// Base for shell windows; subclasses supply caption, visibility, closing and disposal, and
	/// override InternalShow to decide how a window is actually brought up.
	/// </summary>
	internal abstract class StudioWindow : IWindow
	{
        /// <summary>
        /// Null until the first selection is set; SelectedObject reads only its first element.
        /// </summary>
        private ArrayList _selectedObjects;
        protected Studio.StudioWindowService _windows;
        protected DevExpress.XtraBars.Docking2010.DocumentManager _manager;

        public StudioWindow(Studio.StudioWindowService windows)
        {
            _windows = windows;
            // The manager is read once from the service here and this instance is used for the
            // window's whole life.
            _manager = _windows.DocumentManager;
        }

        public abstract void Dispose();

        public abstract string Caption { get; set; }

        IHelpContext _helpContext;
        public IHelpContext HelpContext
        {
            get
            {
                return _helpContext;
            }
            set
            {
                _helpContext = value;
            }
        }

        /// <summary>
        /// Returns the first selected object, or null when nothing has been selected yet or the
        /// list is empty.
        /// </summary>
        public object SelectedObject
        {
            get
            {
                if (_selectedObjects != null && _selectedObjects.Count > 0)
                    return _selectedObjects[0];

                return null;
            }
            set
            {
                this.SetSelectedObjects(value, false);
            }
        }

        public ICollection SelectedObjects
        {
            get
            {
                return _selectedObjects;
            }
            set
            {
                SetSelectedObjects(value, true);
            }
        }

        /// <summary>
        /// The flag tells MiscUtils whether selectedValue is a single object (false) or a
        /// collection (true); afterwards the property browser is refreshed, which is skipped when
        /// no such service is registered.
        /// </summary>
        void SetSelectedObjects(object selectedValue, bool selectedValues)
        {
            MiscUtils.SetSelectedObjects(ref _selectedObjects, selectedValue, selectedValues);

            IPropertyBrowserService propertyBrowser = ServiceManager.TryGetService<IPropertyBrowserService>();
            if (propertyBrowser != null)
            {
                propertyBrowser.UpdateSelectedObject(false);
            }
        }

        public void Activate()
        {
            InternalShow(true);
        }

        /// <summary>
        /// The focused native handle is saved before showing and restored after, so the caller's
        /// keyboard focus is kept while the window appears.
        /// </summary>
        public void ShowNoActivate()
        {
            IntPtr focusHandle = Devart.Common.UnsafeNativeMethods.GetFocus();
            InternalShow(false);
            Devart.Common.UnsafeNativeMethods.SetFocus(focusHandle);
        }

        /// <summary>
        /// Default behaviour ignores the flag and only sets Visible; both subclasses override this.
        /// </summary>
        protected virtual void InternalShow(bool activate)
        {
            this.Visible = true;
		}

        public abstract bool Close();

        public abstract bool Visible {get; set;}

        /// <summary>
        /// Backing delegate for FocusChanged, changed only through the compare-and-swap loops
        /// below.
        /// </summary>
        private EventHandler _focusChanged;
        /// <summary>
        /// Each accessor builds the new delegate from the value it read and swaps it in only if the
        /// field still holds that value; if another thread changed it meanwhile, the loop retries
        /// with the delegate CompareExchange returned, so no concurrent add or remove is lost.
        /// </summary>
        public event EventHandler FocusChanged
        {
            add
            {
                EventHandler handler = _focusChanged;
                EventHandler currentHandler;
                do
                {
                    currentHandler = handler;
                    EventHandler updateHandler = (EventHandler)Delegate.Combine(currentHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _focusChanged, updateHandler, currentHandler);
                }
                while (handler != currentHandler);
            }
            remove
            {
                EventHandler handler = _focusChanged;
                EventHandler currentHandler;
                do
                {
                    currentHandler = handler;
                    EventHandler updateHandler = (EventHandler)Delegate.Remove(currentHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _focusChanged, updateHandler, currentHandler);
                }
                while (handler != currentHandler);
            }
        }


    }
  #endregion

  #region StudioDocumentWindow

  /// <summary>
  /// Wraps an IDocument in a DocumentView control registered as a Document in the manager's view;
  /// the Document's Tag points back here so other code can map a DevExpress document to its window.
  /// </summary>
  internal sealed class StudioDocumentWindow : StudioWindow, IDocumentWindow
  {
    #region Member Variables
    private DocumentView _documentView;
    private IDocument _document;
    private Document _managedDocument;
    #endregion

    #region Member Variables 
    /// <summary>
    /// Diagnostic text (moniker plus stack trace) written in Dispose and traced if
    /// OnDocumentStateChanged later runs without a document.
    /// </summary>
    private string _stack = String.Empty;
    /// <summary>
    /// Moniker captured in Assign for the same diagnostic trace.
    /// </summary>
    private string _moniker = String.Empty;
    #endregion

    #region ' Constructor()
    /// <summary>
    /// The view update lock is released in finally even if AddDocument throws. Assign runs last
    /// because it refreshes caption and tooltip through _managedDocument, which must already exist;
    /// a floated document starts at 1024x768.
    /// </summary>
    public StudioDocumentWindow(Studio.StudioWindowService windows, IDocument document) : base(windows)
    {
      _documentView = new DocumentView();
      _documentView.TabStop = true;
      _documentView.InitializeMF();

      _manager.View.BeginUpdate();
      try
      {
        _managedDocument = _manager.View.AddDocument(_documentView) as Document;
        _managedDocument.Image = null;
        _managedDocument.FloatSize = new Size(1024, 768);
        _managedDocument.ParentChanged += _managedDocument_ParentChanged;
      }
      finally
      {
        _manager.View.EndUpdate();
      }
      _managedDocument.Tag = this;
      Assign(document);
    }
    #endregion

    #region ' Dispose()
    /// <summary>
    /// Order matters: the diagnostic is recorded first, ParentChanged is unhooked so no caption
    /// update runs on disposed objects, the document is closed through the view controller, and
    /// only then are the view and document disposed. All references are nulled, so members that use
    /// _managedDocument or _document must not be called afterwards.
    /// </summary>
    public override void Dispose()
    {
      _stack = string.Format("{0}\r\n{1}", _document.Moniker, Environment.StackTrace);

      _managedDocument.ParentChanged -= _managedDocument_ParentChanged;
      _documentView.Enabled = false;

      ((BaseViewController)_manager.View.Controller).Close(_managedDocument, false);
      _documentView.Dispose();
      _managedDocument.Dispose();

      _document = null;
      _documentView = null;
      _managedDocument = null;
      GC.SuppressFinalize(this);
    }
    #endregion

    #region ' Properties
    public override string Caption
    {
      get
      {
        return _managedDocument.Caption;
      }
      set
      {
        _managedDocument.Caption = value;
      }
    }

    public string Tooltip
    {
      get
      {
        return _managedDocument.Tooltip;
      }
    }

    /// <summary>
    /// Floating documents report their float form's visibility; docked ones report whether their
    /// tab is selected. The setter ignores the assigned value and always shows and activates the
    /// window.
    /// </summary>
    public override bool Visible
    {
      get
      {
        if (_managedDocument.IsFloating)
          return _managedDocument.Form.Visible;

        return _managedDocument.IsSelected;
      }
      set
      {
        InternalShow(true);
      }
    }

    public Document ManagedDocument
    {
      get
      {
        return _managedDocument;
      }
    }

    public IDocument Document
    {
      get
      {
        return _document;
      }
    }

    /// <summary>
    /// The setter does nothing when the view is already active and rejects null; a view that is not
    /// visible or has no control yet is first opened through the document, then made active.
    /// </summary>
    public IDocumentView ActiveView
    {
      get
      {
        if (_documentView != null)
          return _documentView.ActiveView;

        return null;
      }
      set
      {
        if (_documentView.ActiveView != value)
        {
          if (value == null)
            throw new ArgumentException("The active document view cannot be NULL.", "value");

          if (!value.Visible || value.Control == null)
            _document.OpenView(value);
          _documentView.ActiveView = value;
        }
      }
    }
    public IHierarchy Hierarchy
    {
      get
      {
        return _document.Hierarchy;
      }
    }

    public INode Item
    {
      get
      {
        return _document.Item;
      }
    }

    internal ICommandTarget CommandTarget
    {
      get
      {
        return _documentView;
      }
    }
    #endregion

    #region ' Activate()
    /// <summary>
    /// The parameter is ignored, so this always activates. The active view is captured first and
    /// restored in finally because activation can switch it; the cast requires the manager to be a
    /// StudioDocumentManager.
    /// </summary>
    protected override void InternalShow(bool visible)
    {
      IDocumentView activeView = ActiveView;
      try
      {
        ((Studio.StudioDocumentManager)_manager).Activate(_managedDocument);
        if (_managedDocument != null)
        {
          _windows.ActiveWindow = this;
        }
      }
      finally
      {
        if (activeView != null)
          ActiveView = activeView;
      }
    }
    #endregion
    #region ' OpenView()
    public void OpenView(IDocumentView documentView)
    {
      _documentView.OpenView(documentView);
    }
    #endregion

    #region ' CloseView()
    public void CloseView(IDocumentView documentView)
    {
      _documentView.CloseView(documentView);
    }
    #endregion

    #region OnDocumentStateChanged
    /// <summary>
    /// Called on any document state change. A missing document (before Assign or after Dispose) is
    /// traced with the stored stack before Guard throws. Tooltip choice: a non-empty
    /// IDocumentTooltip caption wins; file-format documents get the moniker, the read-only text,
    /// the category name and the suffix, e.g. "C:\a.sql", read-only, category "P1", suffix "x"
    /// gives "C:\a.sql &lt;read-only text&gt; (P1) - x"; any other document shows its name.
    /// </summary>
    public void OnDocumentStateChanged()
    {
      if (_document == null)
      {
        Common.Tracer.WriteInfoLine("StudioDocumentWindow.OnDocumentStateChanged\r\n {0}\r\nmiss document {1}\r\n", _stack, _moniker);
      }
      Guard.ArgumentNotNull(_document, "document");
      Guard.ArgumentNotNull(_windows, "windows");

      UpdateDocumentCaption();

      IDocumentTooltip tooltip = _document as IDocumentTooltip;
      if (tooltip != null && !string.IsNullOrEmpty(tooltip.GetCaption()))
      {
        _managedDocument.Tooltip = tooltip.GetCaption();
      }
      else
	      if (_document is IPersistFileFormat)
        {
          StringBuilder caption = new StringBuilder(_document.Moniker);
          if (_document.ReadOnly)
            caption.Append(" ").Append(ShellSR.CaptionReadOnly);

          // The category name is added only when the category service is registered and knows the
          // id.
          if (_document.CategoryId != Guid.Empty)
          {
            ICategoryService catalogService = ServiceManager.TryGetService<ICategoryService>();
            if (catalogService != null)
            {
              ICategory projectData = catalogService.GetCategory(_document.CategoryId);
              if (projectData != null)
                caption.Append(" (").Append(projectData.Name).Append(")");
            }
          }

          IPropertyProvider providerSource = _document as IPropertyProvider;
          if (providerSource != null && providerSource.IsPropertySupported("DocumentTooltipSuffix"))
          {
            string tooltipSuffix = (string)providerSource.GetProperty("DocumentTooltipSuffix");
            if (!string.IsNullOrEmpty(tooltipSuffix))
              caption.Append(" - ").Append(tooltipSuffix);
          }

          _managedDocument.Tooltip = caption.ToString();
        }
        else
	      	_managedDocument.Tooltip = _document.Name;

      // Image and main form caption are refreshed last so they reflect the updated document state.
      UpdateImageIndex();
      Guard.ArgumentNotNull(_windows.MainForm, "windows.MainForm");
      _windows.MainForm.UpdateCaption();
    }
    #endregion

    #region OnDocumentClosed
    /// <summary>
    /// If this was the active document, it is first handed to ActivateWindow. After removal from
    /// the service, the docked documents are scanned for the first visible one belonging to another
    /// document; that document becomes active, and its window is activated unless it is already the
    /// active window or the active window is tabbed. Only the first such candidate is considered,
    /// since both branches leave the loop.
    /// </summary>
    public void OnDocumentClosed()
    {
      if (ActiveView != null && Document != null &&
        (ServiceManager.Documents.ActiveDocument == Document))
      {
        WindowService.ActivateWindow(this, false);
      }

      _windows.Remove(this);

      if (ServiceManager.Documents.Count > 0)
      {
        DockedDocumentCollection documents = ((DockView)_manager.View).Documents;
        for (int i = 0; i < documents.Count; ++i)
        {
          BaseDocument document = documents[i];
          if (document.IsVisible)
          {
            IDocumentWindow window = document.Tag as IDocumentWindow;
            if (window != null && window.Document != Document)
            {
              ServiceManager.Documents.ActiveDocument = window.Document;
              if (_windows.ActiveWindow == window || WindowService.IsTabbed(_windows.ActiveWindow))
                break;
              WindowService.ActivateWindow(window, true);
              return;
            }
          }
        }
      }
    }
    #endregion

    #region Close()
    public override bool Close()
    {
      // Closing goes through the document service so the normal close path (and its result)
      // applies; the window itself is torn down later through OnDocumentClosed and Dispose.
      return ServiceManager.Documents.CloseDocuments(new IDocument[] { this._document });
    }
    #endregion

    #region SwapViews()
    public void SwapViews()
    {
      _documentView.SwapViews();
    }
    #endregion
  
    #region Assign
    /// <summary>
    /// The back-link and moniker are set before the view is assigned, and the view is assigned
    /// before OnDocumentStateChanged reads captions from it. Documents supporting split layout get
    /// their active view opened again after assignment.
    /// </summary>
    internal void Assign(IDocument document)
    {
      _document = document;
      _document.Window = this;
      _moniker = _document.Moniker;
      _documentView.Assign(_document);
      OnDocumentStateChanged();
      UpdateImageIndex();
      if (_document is ISupportSplittedLayout)
        _documentView.OpenView(_documentView.ActiveView);
    }
    #endregion
    #region UpdateImageIndex
    /// <summary>
    /// A negative image id leaves the image untouched. With a known category the image becomes the
    /// provider's composite image, or null when the category has no image provider, and the method
    /// returns. Otherwise Image is cleared and ImageIndex used, e.g. id 5 with an empty category
    /// sets ImageIndex to the list index of image 5.
    /// </summary>
    private void UpdateImageIndex()
    {
      int imageId = _document.ImageId;
      Guid projectItemsId = _document.CategoryId;
      if (imageId >= 0 && projectItemsId != Guid.Empty)
      {
        ICategoryService catalog = ServiceManager.TryGetService<ICategoryService>();
        if (catalog != null)
        {
          ICategory packageData = catalog.GetCategory(projectItemsId);
          if (packageData != null)
          {
            Image image = ServiceManager.Images.GetImage(imageId);
            image.Tag = imageId;
            ICategoryImageProvider packageProvider = catalog.GetCategoryImageProviderByCategory(packageData.Id);
            _managedDocument.Image = packageProvider != null ? packageProvider.GetComplexImage(packageData, image, ImageLocationType.IDE) : null;
            return;
          }
        }
      }

      if (imageId >= 0)
      {
        _managedDocument.Image = null;
        _managedDocument.ImageIndex = ServiceManager.Images.GetImageIndex(imageId);
      }
    }
    #endregion
    /// <summary>
    /// With a parent the name is shortened against the main form; without one the full name is
    /// used. A modified document gets a trailing "*", e.g. "query.sql*".
    /// </summary>
    private void UpdateDocumentCaption()
    {
      string caption;
      caption = (_managedDocument.Parent != null) ? MiscUtils.GetShortCaption(_document.Name, _windows.MainForm as Control) :
        _document.Name;

      if (_document.Modified)
        caption = caption + "*";

      Caption = FileUtils.DuplicateMnemonicChar(caption);
    }

    #region Event Handle
    /// <summary>
    /// Shortening depends on the parent, so the caption is recomputed whenever the parent changes.
    /// </summary>
    private void _managedDocument_ParentChanged(object sender, DocumentEventArgs e)
    {
      UpdateDocumentCaption();
    } 
    #endregion
  }
  #endregion

  #region StudioToolWindow


  /// <summary>
  /// Hosts a tool control in a DockPanel; a placeholder control fills the panel until the real
  /// control is created on demand. Several instances with the same Id form a doubly linked chain.
  /// </summary>
  internal sealed class StudioToolWindow : StudioWindow, Studio.IStudioToolWindow
  {
    #region StudioDockPanel
    public DockPanel DockPanel
    {
      get
      {
        return _dockPanel;
      }
      private set
      {
        _dockPanel = value;
      }
    }
    #endregion

    #region ' Constructor()
    /// <summary>
    /// Without a DockManager no panel or placeholder is created and DockPanel stays null. The panel
    /// starts hidden on the left side. Chaining: the first registered window with this Id is found,
    /// walked to the tail and linked to this one, e.g. existing A-&gt;B plus new C gives
    /// B._nextWindow = C and C._firstWindow = B.
    /// </summary>
    public StudioToolWindow(Studio.StudioWindowService windows, Guid toolWindowId, string type, string caption, int imageId) : base(windows)
    {
      _dockManager = windows.DockManager;
      _typeName = type;
      _toolWindowId = toolWindowId;
      _visibility = WindowVisibility.Default;
      _imageIndex = imageId;
      if (_dockManager != null)
      {
        _controlContainer = new Control();
        _controlContainer.TabStop = false;
        _controlContainer.GotFocus += _ControlContainerGotFocus;
        _controlContainer.VisibleChanged += _controlContainer_VisibleChanged;

        DockPanel = _dockManager.AddPanel(DockingStyle.Left);
        DockPanel.Margin = new Padding(0);
        DockPanel.TabText = DockPanel.Header = caption;
        DockPanel.Text = caption;
        DockPanel.ID = toolWindowId;
        DockPanel.ControlContainer.Controls.Add(_controlContainer);
        DockPanel.Visibility = DockVisibility.Hidden;
        if (imageId >= 0)
          DockPanel.ImageIndex = imageId;

        _dockManager.ActivePanelChanged += _dockManager_ActivePanelChanged;
          this.DockPanel.Tag = this;
          this.DockPanel.VisibilityChanged += DockPanel_VisibilityChanged;

      }

      StudioToolWindow firstWindow = null;

      foreach (IWindow window in (ICollection)windows)
      {
        // Only a StudioToolWindow can start a chain; any other IToolWindow with the same Id leaves
        // firstWindow null.
        if(window is IToolWindow && ((IToolWindow)window).Id == toolWindowId)
        {
          firstWindow = window as StudioToolWindow;
          break;
        }
      }
      if(firstWindow != null)
      {
        while(firstWindow._nextWindow != null)
          firstWindow = firstWindow._nextWindow;

        firstWindow._nextWindow = this;
        _firstWindow = firstWindow;
      }
    }
    #endregion

    #region Dispose()
    /// <summary>
    /// _disposed is set first so EnsureControl cannot recreate the control during teardown. The
    /// tool control is detached from this window and disposed if it is IDisposable; event handlers
    /// are removed before the references are dropped, and the Id is reset to Guid.Empty.
    /// </summary>
    public override void Dispose()
    {
      _disposed = true;
      if (this._toolWindow != null)
      {
        this._toolWindow.Window = null;
        this._toolWindow.Activated -= _ToolWindow_Activated;
        this._toolWindow.FloatingSizeChanged -= _ToolWindow_FloatingSizeChanged;
        IDisposable disposable = this._toolWindow as IDisposable;
        if (disposable != null)
          disposable.Dispose();
        _toolWindow = null;
      }
      if (_controlContainer != null)
      {
        _controlContainer.GotFocus -= _ControlContainerGotFocus;
        _controlContainer.VisibleChanged -= _controlContainer_VisibleChanged;
        _controlContainer.Dispose();
        _controlContainer = null;
      }

      if (DockPanel != null)
      {
        _dockManager.ActivePanelChanged -= _dockManager_ActivePanelChanged;
        DockPanel.VisibilityChanged -= DockPanel_VisibilityChanged;
        _dockManager = null;
        DockPanel = null;
      }
      _toolWindowId = Guid.Empty;
      GC.SuppressFinalize(this);
    }
    #endregion

    #region ' Properties

    public Guid Id
    {
      get
      {
        return _toolWindowId;
      }
    }

    /// <summary>
    /// True once EnsureControl has created the control.
    /// </summary>
    public bool IsControlCreated
    {
      get
      {
        return this._toolWindow != null;
      }
    }

    /// <summary>
    /// Updates tab text, header and the main form caption only when the text changes; the setter
    /// needs a DockPanel.
    /// </summary>
    public override string Caption
    {
      get
      {
        if (DockPanel == null)
          return string.Empty;
        return DockPanel.TabText;
      }
      set
      {
        if (DockPanel.TabText != value)
        {
          DockPanel.TabText = value;
          DockPanel.Header = value;
          _windows.MainForm.UpdateCaption();
        }
      }
    }
    /// <summary>
    /// True only for a panel with a float form that is not docked as a tabbed document.
    /// </summary>
    public bool IsFloating
    {
      get
      {
        if (DockPanel != null)
          return ((DockPanel.FloatForm != null) && !Tabbed);
        return false;
      }
      set
      {
         
      }
    }

    /// <summary>
    /// Reading this triggers lazy creation; it yields null when creation is skipped or has failed.
    /// </summary>
    public Control HostedControl
    {
      get
      {
        this.EnsureControl();
        return this._toolWindow as Control;
      }
    }

    /// <summary>
    /// The getter throws through Guard, naming the window id, when there is no panel. Turning
    /// tabbed on clears the remembered auto-hide flag, since AutoHides reports false for tabbed
    /// panels.
    /// </summary>
    public bool Tabbed
    {
      get
      {
        Guard.ArgumentNotNull(DockPanel, "DockPanel, toolwindow : "+ this._toolWindowId.ToString());
        return DockPanel.DockedAsTabbedDocument;
      }
      set
      {
        DockPanel.DockedAsTabbedDocument = value;
        if (value)
        {
          _autoHide = false;
        }
      }
    }

    public string FullCaption
    {
      get
      {
        return DockPanel != null ? DockPanel.Text : string.Empty;
      }
      set
      {
        if (DockPanel != null)
          DockPanel.Text = value;
      }
    }

    #region ' DockManager

    public DockManager DockManager
    {
      get
      {
        return _dockManager;
      }
    }

    #endregion

    /// <summary>
    /// The panel's ID as text, or an empty string without a panel.
    /// </summary>
    public string UniqueName
    {
      get
      {
        if (DockPanel != null)
          return DockPanel.ID.ToString();
        return string.Empty;
      }
    }

    #region '  Firstwindow, NextWindow

    public StudioToolWindow FirstWindow
    {
      get
      {
        return _firstWindow;
      }
    }

    public StudioToolWindow NextWindow
    {
      get
      {
        return _nextWindow;
      }
    }

    #endregion

    
    /// <summary>
    /// Visibility remembered for restoring; ToggleVisible writes it from the panel state and
    /// nothing here applies it back to the panel.
    /// </summary>
    public WindowVisibility Visibility
    {
      get
      {
        return _visibility;
      }
      set
      {
        _visibility = value;
      }
    }
    #endregion

    #region ' Close()
    /// <summary>
    /// The tool control can veto closing. Visibility is read before hiding; for a tabbed window
    /// ToggleVisible then records the state after hiding. Only chained windows are unlinked
    /// (predecessor and successor joined) and removed from the service; a standalone window stays
    /// registered so it can be shown again. Returns true unless vetoed.
    /// </summary>
    public override bool Close()
    {
      if ((this._toolWindow != null) && !this._toolWindow.OnToolWindowClosing())
      {
        return false;
      }
      bool visible = this.Visible;
      this.HideWindow();
      if (visible && this.Tabbed)
      {
        this.ToggleVisible();
      }
      if (_firstWindow != null || _nextWindow != null)
      {
        if (this._firstWindow != null)
        {
          this._firstWindow._nextWindow = this._nextWindow;
        }
        if (this._nextWindow != null)
        {
          this._nextWindow._firstWindow = this._firstWindow;
        }
        _windows.Remove(this);
      }
      if (this._toolWindow != null)
      {
        this._toolWindow.OnToolWindowClosed();
      }
      return true;
    }
    #endregion

    #region ' ClearContainer()
    /// <summary>
    /// Removes the tool control and the placeholder from the panel without disposing either.
    /// </summary>
    internal void ClearContainer()
    {
      DockPanel.ControlContainer.Controls.Remove(_toolWindow as Control);
      DockPanel.ControlContainer.Controls.Remove(_controlContainer);
    }
    #endregion

    #region ' InternalShow
    /// <summary>
    /// The base call sets Visible to true first, which already shows the panel through the Visible
    /// setter. Activation then focuses the panel and moves focus to its first tab stop (forward,
    /// tab stops only, nested, wrapping) and marks this window active; without activation the panel
    /// is shown only if it or its root panel is not hidden.
    /// </summary>
    protected override void InternalShow(bool activate)
    {
      base.InternalShow(activate);
      if (activate)
      {
        DockPanel.Show();
        DockPanel.Focus();
        this.DockPanel.SelectNextControl(DockPanel, true, true, true, true);
        _windows.ActiveWindow = this;
      }
      else
      {
        if (DockPanel.Visibility != DockVisibility.Hidden || DockPanel.RootPanel.Visibility != DockVisibility.Hidden)
          DockPanel.Show();
      }
    }
    #endregion

    /// <summary>
    /// A panel docked as a tabbed document lives in the DocumentManager, found by Tag, and is
    /// closed through its controller; otherwise the dock panel itself is closed. The active window
    /// is cleared if it was this one.
    /// </summary>
    private void HideWindow()
    {
      BaseDocument targetDocument = null;
      foreach (BaseDocument document in _windows.DocumentManager.View.Documents)
      {
        if (document.Tag == this)
        {
          targetDocument = document;
          break;
        }
      }
      if (targetDocument != null)
        ((BaseViewController)_manager.View.Controller).Close(targetDocument, false);
      else
      {
        DockPanel.Close();
      }
      if (_windows.ActiveWindow == this)
      {
        _windows.ActiveWindow = null;
      }
    }

    #region ' Private Methods


    #region ' EnsureControl()
    /// <summary>
    /// Returns early when the control exists, a previous attempt failed, the manager is disposing,
    /// this window is disposed, or creation is already in progress. It throws when called off the
    /// UI thread. Any failure, including a null instance, is reported through HandleException and
    /// sets _creationFailed, so later calls never retry. On success the VisibleChanged handler is
    /// detached, since it only serves to trigger creation.
    /// </summary>
    private void EnsureControl()
    {
      if (_toolWindow != null)
      {
        return;
      }
      if(_creationFailed)
        return;
      if (_manager.IsDisposing)
        return;
      if (_disposed)
        return;
      if (this.inCreateControl)
        return;

      if (ServiceManager.SyncInvoke.InvokeRequired)
        throw new InvalidOperationException("Cross-thread operation not valid: Cannot create ToolWindow Control from alternative thread.");
      this.inCreateControl = true;
      try
      {
        _toolWindow = (IToolWindowControl)MiscUtils.CreateInstanceWithContainer(this._typeName, Guid.Empty);
        if (_toolWindow == null)
        {
          throw new MessageException(string.Format(CultureInfo.CurrentCulture, "Failed to initialize tool window \"{0}\".", Caption));
        }
        _toolWindow.Window = this;
        _toolWindow.Activated += _ToolWindow_Activated;
        _toolWindow.FloatingSizeChanged += _ToolWindow_FloatingSizeChanged;

        Control ctrl = _toolWindow as Control;
        ctrl.Dock = DockStyle.Fill;

                // Size is set before adding so the control starts at the container's size before
                // docking fill applies.
                ctrl.Size = this.DockPanel.ControlContainer.Size;

                ctrl.TabStop = true;
        DockPanel.ControlContainer.Controls.Add(ctrl);

      }
      catch (Exception e)
      {
        ServiceManager.HandleException(this, e);
        _creationFailed = true;
      }
      finally
      {
        this.inCreateControl = false;
        if(!_creationFailed)
          _controlContainer.VisibleChanged -= _controlContainer_VisibleChanged;
      }
    }
    #endregion

    #region ' ToggleVisible()
    /// <summary>
    /// Skipped while internal moves are flagged. A visible window records Default when auto-hidden
    /// and Dock otherwise; a hidden one records Invisible.
    /// </summary>
    private void ToggleVisible()
    {
      if (this.ignoreVisibilityChanged)
        return;

      switch (this.Visible)
      {
        case true:
          this.Visibility = DockUtils.IsAutoHide(this) ? WindowVisibility.Default : WindowVisibility.Dock;
          break;

        default:
          this.Visibility = WindowVisibility.Invisible;
          break;
      }
    }
    #endregion

    #region ' CheckAutoHide()
    /// <summary>
    /// Hidden and other states leave _autoHide as it is, so a hidden panel keeps its auto-hide
    /// setting for the next show.
    /// </summary>
    private void CheckAutoHide()
    {
      switch (this.DockPanel.Visibility)
      {
        case DockVisibility.AutoHide:
          _autoHide = true;
          break;

        case DockVisibility.Visible:
          _autoHide = false;
          break;
        default:
          break;
      }
    }
    #endregion

    #region ' ApplyAutoHide()
    /// <summary>
    /// Nothing is recorded while a wizard runs. The auto-hide flag is not synced during the Visible
    /// setter: its Show call yields a Visible panel before it switches to AutoHide, and syncing
    /// then would clear _autoHide before the setter reads it.
    /// </summary>
    private void ApplyAutoHide()
    {
      if (WizardService.IsWizardRunning)
        return;

      if (!IsInternalVisibility)
        this.ToggleVisible();

      if (!visible_changing)
        this.CheckAutoHide();
    }
    #endregion

    private BaseDocument FindBaseDocument()
    {
      return this._manager.View.Documents.FindFirst(
        delegate(BaseDocument containingControl)
        {

          return containingControl.Tag == this;
        }
        );
    }

    /// <summary>
    /// Applies only to a floating window with a created control; a zero dimension is left alone.
    /// Height is the requested height plus the caption bar, and width only grows, e.g. requested
    /// (300, 200), caption 20, client width 400 gives height 220 and width unchanged.
    /// </summary>
    private void SetSize()
    {
      if (_toolWindow == null || !this.IsFloating)
      {
        return;
      }
      
      DevExpress.XtraBars.Docking.FloatForm floatingContainer = this.DockPanel.FloatForm;
      if (floatingContainer != null)
      {
        Size floatingSize = this._toolWindow.FloatingSize;
        if (floatingSize.Height != 0)
        {
          floatingContainer.Height = floatingSize.Height + floatingContainer.FloatLayout.CaptionBounds.Height;
        }
        if (floatingSize.Width != 0)
        {
          if (floatingContainer.ClientSize.Width < floatingSize.Width)
            floatingContainer.Width = floatingSize.Width;
        }
      }
    }
    #endregion

    #region ' Event Handlers

    /// <summary>
    /// Forwards focus from the placeholder to the real control once its handle exists.
    /// </summary>
    private void _ControlContainerGotFocus(object sender, EventArgs e)
    {
      Control ctlControl = this._toolWindow as Control;
      if ((ctlControl != null) && ctlControl.IsHandleCreated)
      {
        ctlControl.Focus();
      }
    }

    /// <summary>
    /// Creates the control lazily when the placeholder becomes visible, except during a wizard or
    /// layout loading, without a panel, or when it already exists; a tabbed window is created only
    /// while it is the active one. The new control is told it was activated unless this is already
    /// the active window.
    /// </summary>
    private void _controlContainer_VisibleChanged(object sender, EventArgs e)
    {
      if(WizardService.IsWizardRunning || ((Control) sender).Visible == false || _windows.IsLoadingLayout || DockPanel == null || _toolWindow != null)
        return;
      if(this.Tabbed && _windows.ActiveWindow != this)
        return;
      EnsureControl();

      if(_toolWindow != null && ((Control) sender).Visible && _windows.ActiveWindow != this)
        _toolWindow.OnToolWindowActivated();

    }

    /// <summary>
    /// Only events for this window's own panel are handled.
    /// </summary>
    private void DockPanel_VisibilityChanged(object sender, VisibilityChangedEventArgs e)
    {
      if (e.Panel != DockPanel)
        return;

      this.ApplyAutoHide();
      this.SetSize();
    }

    /// <summary>
    /// The dock manager raises this for every panel, so other panels are filtered out.
    /// </summary>
    private void _dockManager_ActivePanelChanged(object sender, ActivePanelChangedEventArgs e)
    {
      if (e.Panel != DockPanel)
        return;
      this.ApplyAutoHide();
    }

    /// <summary>
    /// When the tool control reports activation but this is not the active window, focus moves into
    /// the panel, this time to any control rather than only tab stops.
    /// </summary>
    private void _ToolWindow_Activated(object sender, EventArgs e)
    {
      if (_windows.ActiveWindow != this)
      {
        DockPanel.Focus();
        this.DockPanel.SelectNextControl(DockPanel, true, false, true, true);
      }
    }

    private void _ToolWindow_FloatingSizeChanged(object sender, EventArgs e)
    {
      this.SetSize();
    }

    #endregion

    #region Fields
    private DockManager _dockManager;
    private Control _controlContainer;
    private Guid _toolWindowId;
    private IToolWindowControl _toolWindow;
    /// <summary>
    /// Predecessor in the chain of windows sharing an Id (not necessarily the head), null for the
    /// first or a standalone window.
    /// </summary>
    private StudioToolWindow _firstWindow;
    /// <summary>
    /// Successor in the same chain, null at the tail.
    /// </summary>
    private StudioToolWindow _nextWindow;
    private int _imageIndex;
    /// <summary>
    /// Reentrancy guard for EnsureControl.
    /// </summary>
    private bool inCreateControl;
    /// <summary>
    /// When docking inside, and etc. its not real visibility changes
    /// </summary>
    private bool ignoreVisibilityChanged;
    private bool _disposed;
    /// <summary>
    /// Set after a failed creation and never reset here, which stops further attempts.
    /// </summary>
    private bool _creationFailed;
    /// <summary>
    /// Type name passed to MiscUtils.CreateInstanceWithContainer to build the tool control.
    /// </summary>
    private string _typeName;
    private DockPanel _dockPanel;
    /// <summary>
    /// WindowVisibility for restoring
    /// </summary>
    private WindowVisibility _visibility;
    #endregion

    #region ' Internal Properties 
    /// <summary>
    /// Lets callers flag internal rearrangements so ToggleVisible does not record them as user
    /// visibility changes.
    /// </summary>
    internal bool IsInternalVisibility
    {
      get
      {
        return this.ignoreVisibilityChanged;
      }
      set
      {
        this.ignoreVisibilityChanged = value;
      }
    }

    #endregion

    /// <summary>
    /// Remembered auto-hide setting, kept while the panel is hidden and applied by the Visible
    /// setter on the next show.
    /// </summary>
    bool _autoHide;
    /// <summary>
    /// Reports false for tabbed panels (and throws through Tabbed without a panel), otherwise true
    /// when the panel is auto-hidden or the flag is set. The setter stores the flag even for a
    /// hidden window; for a visible one it switches the panel between AutoHide and Visible, and
    /// throws for a tabbed panel.
    /// </summary>
    public bool AutoHides
    {
      get
      {
        if (Tabbed)
          return false;
        if (DockPanel != null && DockPanel.Visibility == DockVisibility.AutoHide || _autoHide)
          return true;
        return false;
      }
      set
      {
        if (value == AutoHides)
        {
          return;
        }
        _autoHide = value;

        if(!Visible || DockPanel == null)
          return;
        if (Tabbed)
        {
          throw new NotImplementedException("Cannot switch directly from Tabbed to AutoHide");
        }
        if (_autoHide && DockPanel.Visibility == DockVisibility.AutoHide)
          return;

        if (_autoHide)
        {
          DockPanel.Visibility = DockVisibility.AutoHide;
        }
        else
          DockPanel.Visibility = DockVisibility.Visible;
      }
    }

    /// <summary>
    /// True only while the Visible setter runs; read by ApplyAutoHide.
    /// </summary>
    private bool visible_changing;
    /// <summary>
    /// Auto-hidden panels count as visible. Showing brings the panel up and, when auto-hide is
    /// remembered, switches it to AutoHide and collapses it at once; hiding goes through
    /// HideWindow. Without a DockManager nothing changes, and the flag is reset in finally even if
    /// an exception is thrown.
    /// </summary>
    public override bool Visible
    {
      get
      {
        return DockPanel != null && DockPanel.Visibility != DockVisibility.Hidden;
      }
      set
      {
        visible_changing = true;
        try
        {
        if (this.Visible != value)
        {
          if((_dockManager != null))
          {
            
            if (value)
            {
              DockPanel.Show();

              if (_autoHide)
              {
                if(this.Tabbed)
                  throw new NotImplementedException("Cannot switch directly from Tabbed to AutoHide");
                DockPanel.Visibility = DockVisibility.AutoHide;
                DockPanel.HideImmediately();

              }
            }
            else
            {
              this.HideWindow();
              
            }
          }
        }
      }
      finally
      {
        visible_changing = false;
      }
      }
    }
  }
  #endregion

  #endregion
}
