/*
 * Presents a DevExpress dock panel as a studio tool window. The constructor creates the panel
 * hidden with a placeholder guard control, and the real hosted control is created lazily, loaded
 * from a module, when the guard becomes visible or HostedControl is read. Tool windows with the
 * same id are chained into a doubly linked list through prev and next in creation order. Requests
 * to auto-hide or tab a window are held in autoHideCommit and atabbedCommit until the window is
 * shown. Panel visibility events feed checkWindowed, which derives the window's Visibility from
 * the active UI contexts.
 */
using System;
using Devart.Shell.Utils;
using System.Drawing;
using System.Globalization;
using System.ComponentModel.Design;
using System.Collections.Generic;

using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Base;

using Devart.Common;
using Devart.Shell;
using Devart.Shell.Studio;
using System.Windows.Forms;

internal sealed class ToolWindowImpl : WindowImpl, IStudioToolWindow {
  #region ctor

  public ToolWindowImpl(StudioWindowService owner, Guid id, string caption, Image icon)
    : base(owner) {
    _moduleId = Guid.Empty;
    _dockManager = owner.DockingManager;
    _toolWindowId = id;
    _icon = icon;
    _visibility = WindowVisibility.Active;
    // Without a docking manager no panel, guard or handlers are created, but the window is still
    // linked into its id chain below.
    if (_dockManager != null) {
      _activatedHandler = new EventHandler(onToolWindowActivated);
      _floatingSizeChangedHandler = new EventHandler(onFloatingSizeChanged);
      // Placeholder inside the panel: its VisibleChanged triggers lazy creation of the hosted
      // control, and its GotFocus forwards focus to that control.
      _guard = new System.Windows.Forms.Control();
      _guard.TabStop = false;
      _guard.GotFocus += new EventHandler(guard_GotFocus);
      _guard.VisibleChanged += new EventHandler(guard_VisibleChanged);
      _dockPanel = _dockManager.AddPanel(DockingStyle.Left);
      _dockPanel.Text = _dockPanel.TabText = _dockPanel.Header = caption;
      _dockPanel.ID = id;
      _dockPanel.ControlContainer.Controls.Add(_guard);
      _dockPanel.Visibility = DockVisibility.Hidden;
      if (icon != null) {
        owner.ImageList.Images.Add(icon);
        // The icon is appended to the shared image list, so its index is the last one.
        _dockPanel.ImageIndex = owner.ImageList.Images.Count - 1;
      }
      _dockManager.ActivePanelChanged +=
        new DevExpress.XtraBars.Docking.ActivePanelChangedEventHandler(OnActivePanelChanged);
      // Tag points back to this window so documents and panels can be mapped back to it.
      _dockPanel.Tag = this;
      _dockPanel.VisibilityChanged +=
        new VisibilityChangedEventHandler(OnVisibilityChanged);
    }
    
    // Finds the first existing window with the same id, walks to the tail of its chain and appends
    // this one.
    ToolWindowImpl source = null;
    foreach (IWindow w in owner) {
      if ((w is IToolWindow) && ((IToolWindow)w).Id == id) {
        source = w as ToolWindowImpl;
        break;
      }
    }
    if (source != null) {
      while (source.next != null)
        source = source.next;
      source.next = this;
      prev = source;
    }
  }

  public ToolWindowImpl(StudioWindowService owner, Guid id, Guid moduleId, string caption, Image icon)
    : this(owner, id, caption, icon) {
    // A non-empty module id makes createToolWindowControl load the hosted control from that
    // module.
    _moduleId = moduleId;
  }

  #endregion ctor

  #region IDisposable implementation

  public override void Dispose() {
    // Set first so that createToolWindowControl refuses to build a control during teardown.
    _disposing = true;
    if (_toolWindowControl != null) {
      ((IToolWindowControl)_toolWindowControl).Window = null;
      ((IToolWindowControl)_toolWindowControl).Activated -= _activatedHandler;
      ((IToolWindowControl)_toolWindowControl).FloatingSizeChanged -= _floatingSizeChangedHandler;
      _toolWindowControl.Dispose();
      _toolWindowControl = null;
    }
    if (_icon != null) {
      _icon.Dispose();
      _icon = null;
    }
    if (_guard != null) {
      _guard.GotFocus -= new EventHandler(guard_GotFocus);
      _guard.VisibleChanged -= new EventHandler(guard_VisibleChanged);
      _guard.Dispose();
      _guard = null;
    }
    if (_dockPanel != null) {
      // Removing a freshly created delegate works because delegates compare equal by target and
      // method.
      _dockManager.ActivePanelChanged -= new ActivePanelChangedEventHandler(OnActivePanelChanged);
      _dockPanel.VisibilityChanged -=
        new VisibilityChangedEventHandler(OnVisibilityChanged);
      _dockManager = null;
      _dockPanel = null;
    }
    _toolWindowId = Guid.Empty;
    GC.SuppressFinalize(this);
  }

  void IDisposable.Dispose() {
    Dispose();
  }

  #endregion IDisposable implementation

  #region public

  #region IForm Properties
 
  /// <summary>
  /// Setting the caption changes the tab text and header but not Text, which FullCaption exposes,
  /// and then refreshes the main form caption.
  /// </summary>
  public override string Caption {
    get {
      if (_dockPanel == null)
        return string.Empty;
      return _dockPanel.TabText;
    }
    set {
      if (_dockPanel.TabText != value) {
        _dockPanel.TabText = value;
        _dockPanel.Header = value;
        MainForm.MainForm.UpdateCaption();
      }
    }
  }

  public override bool Visible {
    get {
      // An auto-hidden panel counts as visible.
      return (_dockPanel != null) &&
       ((_dockPanel.Visibility == DockVisibility.AutoHide) || (_dockPanel.Visibility == DockVisibility.Visible));
    }
    set {
      // While true, visibility events raised by Show and Hide do not overwrite autoHideCommit in
      // onVisibilityChanged.
      _loaded = true;
      try {
        if (Visible == value)
          return;
        if (_dockManager == null)
          return;
        if (value) {
          _dockPanel.Show();
          // Applies an auto-hide request recorded while the window was hidden, collapsing the
          // slide-out at once.
          if (autoHideCommit) {
            if (Tabbed)
              throw new NotImplementedException("Cannot switch directly from Tabbed to AutoHide");
            _dockPanel.Visibility = DockVisibility.AutoHide;
            _dockPanel.HideImmediately();
          }
          // Applies a tabbing request that failed earlier in the Tabbed setter.
          if (atabbedCommit)
            Windowed = true;
        } else
          Hide();
      } finally {
        _loaded = false;
      }
    }
  }
  #endregion ImdiForm Properties

  #region IToolWindow Members

  bool IToolWindow.AutoHides {
    get {
      if (Tabbed)
        return false;
      // Reports a pending request too, so a value set while the window is hidden reads back
      // unchanged.
      return ((_dockPanel != null) && (_dockPanel.Visibility == DockVisibility.AutoHide)) || autoHideCommit;
    }
    set {
      if (value == AutoHides)
        return;
      // The request is recorded first; if the window is hidden the method stops here and the
      // Visible setter applies it on the next show.
      autoHideCommit = value;
      if (value)
        atabbedCommit = false;
      if (!Visible)
        return;
      if (_dockPanel == null)
        return;
      if (Tabbed)
        throw new NotImplementedException("Cannot switch directly from Tabbed to AutoHide");
      if ((_dockPanel.Visibility == DockVisibility.AutoHide) == value)
        return;
      if (value)
        _dockPanel.Visibility = DockVisibility.AutoHide;
      else
        _dockPanel.Visibility = DockVisibility.Visible;
    }
  }

  Image IToolWindow.Icon {
    get {
      return _icon;
    }
  }

  Guid IToolWindow.Id {
    get {
      return _toolWindowId;
    }
  }

  bool IToolWindow.IsControlCreated {
    get { return _toolWindowControl != null; }
  }

  bool IToolWindow.IsFloating {
    get {
      return (_dockPanel != null) &&
        (_dockPanel.FloatForm != null) &&
        !Tabbed;
    }
    set {
    }
  }

  Control IToolWindow.HostedControl {
    get {
      // Reading this builds the control on demand; the result stays null if creation failed.
      createToolWindowControl();
      return _toolWindowControl;
    }
  }

  bool IToolWindow.Tabbed {
    get { return DockPanel.IsMdiDocument; }
    set {
      if (value == Tabbed)
        return;
      atabbedCommit = false;

      // A window already hosted as a document is docked or floated through the document view
      // controller, otherwise through the dock controller.
      BaseDocument doc = findDocument();
      if (value) {
        autoHideCommit = false;
        if (doc != null) {
          if (!OwnDocumentManager.View.Controller.Dock(doc))
            atabbedCommit = true;
        } else {
          if (!DockManager.DockController.DockAsTabbedDocument(DockPanel))
            atabbedCommit = true;
        }
      } else {
        if (doc != null)
          OwnDocumentManager.View.Controller.Float(doc);
        else
          DockManager.DockController.Float(DockPanel);
      }
    }
  }

  public Guid ModuleId {
    get { return _moduleId; }
  }

  string IToolWindow.FullCaption {
    get {
      if (_dockPanel != null)
        return _dockPanel.Text;
      return string.Empty;
    }
    set {
      if (_dockPanel != null)
        _dockPanel.Text = value;
    }
  }

  internal bool LayoutSuspended {
    get { return _layoutSuspended; }
    set { _layoutSuspended = value; }
  }

  public DockManager DockManager {
    get { return _dockManager; }
  }

  string IStudioToolWindow.UniqueName {
    get {
      if (_dockPanel != null)
        return _dockPanel.ID.ToString();
      return string.Empty;
    }
  }

  public ToolWindowImpl Previous {
    get { return this.prev; }
  }

  public ToolWindowImpl Next {
    get { return this.next; }
  }

  WindowVisibility IToolWindow.Visibility {
    get {
      return _visibility;
    }
    set {
      _visibility = value;
    }
  }

  public override bool Close() {
    IToolWindowControl toolWindowControl = _toolWindowControl as IToolWindowControl;
    // The hosted control can veto closing.
    if ((toolWindowControl != null) && (!toolWindowControl.OnToolWindowClosing()))
      return false;
    // Visibility is captured before hiding so the windowed state is rechecked only for a window
    // that was open.
    bool visible = Visible;
    Hide();
    if (visible) {
      if (Tabbed)
        checkWindowed();
    }

    // delete from sibling tool windows
    if ((this.prev != null) || (this.next != null)){
      // Unlinks this window from its id chain; only chained windows are removed from the main
      // form.
      if (this.prev != null)
        this.prev.next = this.next;
      if (this.next != null)
        this.next.prev = this.prev;
      MainForm.Remove(this);
    }

    // notification after closed
    if (toolWindowControl != null)
      toolWindowControl.OnToolWindowClosed();
    return true;
  }

  bool IWindow.Close() {      
    return Close();
  }

  #endregion

  #endregion public

  #region internal

  internal void RemoveControls() {
    // Detaches the hosted control and guard from the panel without disposing them.
    _dockPanel.ControlContainer.Controls.Remove(_toolWindowControl);
    _dockPanel.ControlContainer.Controls.Remove(_guard);
  }

  #endregion internal

  #region private

  #region Event handlers

  private bool findDocument(BaseDocument document) {
    return document.Tag == this;
  }

  private BaseDocument findDocument() {
    // Returns the first document whose Tag is this window, or null.
    return OwnDocumentManager.View.Documents.FindFirst(new Predicate<BaseDocument>(findDocument));
  }

  private void guard_GotFocus(object sender, EventArgs e) {
    if (_toolWindowControl != null && _toolWindowControl.IsHandleCreated)
      _toolWindowControl.Focus();
  }

  private void guard_VisibleChanged(object sender, EventArgs e) {
    // Creation is skipped during layout loading, application unloading, once a control exists, and
    // for a tabbed window that is not the active one.
    if (StudioLayoutManager.IsLoading)
      return;
    if (!(sender as System.Windows.Forms.Control).Visible)
      return;
    if (MainForm.Unloading || _dockPanel == null || _toolWindowControl != null)
      return;
    if (Tabbed && MainForm.ActiveWindow != this)
      return;
    // Force create tool window control
    createToolWindowControl();
    IToolWindowControl toolWindowControl = _toolWindowControl as IToolWindowControl;
    // A control created while another window is active is told it was activated.
    if (toolWindowControl != null && (sender as System.Windows.Forms.Control).Visible && MainForm.ActiveWindow != this)
      toolWindowControl.OnToolWindowActivated();
  }

  private void OnVisibilityChanged(object sender, VisibilityChangedEventArgs e) {
    if (e.Panel == _dockPanel)
      onVisibilityChanged();
  }

  private void OnActivePanelChanged(object sender, ActivePanelChangedEventArgs e) {
    if (e.Panel == _dockPanel)
      onVisibilityChanged();
  }

  private void onToolWindowActivated(object sender, EventArgs e) {
    // When the hosted control reports activation and this is not yet the active window, focus
    // moves to the panel and then to its first tab stop.
    if (MainForm.ActiveWindow != this) {
      _dockPanel.Focus();
      _dockPanel.SelectNextControl(_dockPanel, true, false, true, true);
    }
  }

  private void onFloatingSizeChanged(object sender, EventArgs e) {
    IToolWindowControl toolWindowControl = sender as IToolWindowControl;
    if (toolWindowControl != null) {
      // An empty floating size is ignored rather than stored.
      if (toolWindowControl.FloatingSize == Size.Empty)
        return;
      MainForm.SetFloatingSize(this, toolWindowControl.FloatingSize);
    }
  }

  #endregion Event handlers

  #region Private methods
  private void Hide() {
    BaseDocument document = null;
    // A tabbed window is closed as its document, any other as a dock panel; an active window is
    // then cleared.
    foreach (BaseDocument doc in MainForm.DocumentManager.View.Documents) {
      if (doc.Tag == this) {
        document = doc;
        break;
      }
    }
    if (document != null)
      ((BaseViewController)OwnDocumentManager.View.Controller).Close(document, false);
    else
      _dockPanel.Close();
    if (MainForm.ActiveWindow == this)
      MainForm.ActiveWindow = null;
  }

  private void createToolWindowControl() {
    if ((_toolWindowControl == null) &&
      !_failed && !((BaseComponent)OwnDocumentManager).IsDisposing && !_disposing) {
      if (_connect)
        return;
      // Must run on the UI thread.
      if (ServiceManager.SyncInvoke.InvokeRequired)
        throw new InvalidOperationException("Cross-thread operation not valid: Cannot create ToolWindow Control from alternative thread.");
      _connect = true;
      try {
        if (_moduleId != Guid.Empty) {
          IModule module = ServiceManager.Modules.LoadModule(_moduleId);
          if (module == null)
            throw new OperationAbortedException();
          _toolWindowControl = (Control)module.CreateToolWindowControl(_toolWindowId);
          if (_toolWindowControl == null)
            throw new MessageException(
              string.Format(CultureInfo.CurrentCulture,
              "Failed to initialize tool window \"{0}\".", this.Caption));
        }
        _toolWindowControl.TabStop = true;
        IToolWindowControl toolWindowControl = _toolWindowControl as IToolWindowControl;
        toolWindowControl.Window = this;
        toolWindowControl.Activated += _activatedHandler;
        toolWindowControl.FloatingSizeChanged += _floatingSizeChangedHandler;
        _toolWindowControl.Dock = System.Windows.Forms.DockStyle.Fill;
        // The control fills the panel and starts at the container's current size.
        _toolWindowControl.Size = _dockPanel.ControlContainer.Size;
        _dockPanel.ControlContainer.Controls.Add(_toolWindowControl);
      } catch (Exception ex) {
        ServiceManager.HandleException(this, ex);
        // Errors are reported through the service manager instead of thrown, and later calls do
        // nothing.
        _failed = true;
      } finally {
        _connect = false;
        // After success the guard no longer triggers creation; after failure it stays subscribed
        // but the _failed check stops further attempts.
        if (!_failed)
          _guard.VisibleChanged -= new EventHandler(guard_VisibleChanged);
      }
    }
  }

  private void checkWindowed() {
    // Skipped while the layout is suspended.
    if (_layoutSuspended)
      return;
    checkWindowedCore();
  }

  private void checkWindowedCore() {
    bool offActive = false;
    IUIContextCollection uiContexts = ServiceManager.UIContexts.ActiveContexts;
    // A hidden window is Collapsed; a visible one is Active if any active UI context lists it and
    // Hidden otherwise.
    if (!Visible) {
      Visibility = WindowVisibility.Collapsed;
      return;
    }
    foreach (IUIContext uiContext in uiContexts) {
      offActive = false;
      for (int i = 0; i < uiContext.ToolWindows.Count; i++) {
        if (uiContext.ToolWindows[i] == this) {
          offActive = true;
          break;
        }
      }
      if (offActive)
        break;
    }
    if (offActive)
      Visibility = WindowVisibility.Active;
    else
      Visibility = WindowVisibility.Hidden;
  }

  private void updateAutoHideCommit() {
    // Copies the panel's current auto-hide state into the pending flag; other dock states leave it
    // unchanged.
    switch (DockPanel.Visibility) {
      case DevExpress.XtraBars.Docking.DockVisibility.AutoHide:
        autoHideCommit = true;
        break;
      case DevExpress.XtraBars.Docking.DockVisibility.Visible:
        autoHideCommit = false;
        break;
    }
  }

  private void onVisibilityChanged() {
    if (StudioLayoutManager.IsLoading)
      return;
    if (!_layoutSuspended)
      checkWindowed();
    // Only changes made outside the Visible setter update the pending auto-hide flag.
    if (!_loaded)
      updateAutoHideCommit();
  }
  #endregion Private methods

  #endregion private

  #region private members

  private EventHandler _activatedHandler;
  private EventHandler _floatingSizeChangedHandler;

  private Guid _moduleId;
  private DockManager _dockManager;
  private DockPanel _dockPanel;
  private Image _icon;

  private Guid _toolWindowId;
  private Control _toolWindowControl;
  private Control _guard;

  private bool _disposing = false;
  private bool _layoutSuspended = false;
  private bool _loaded = false;

  private WindowVisibility _visibility;

  /// <summary>To provide short-circuit to previous tool window.</summary>
  private ToolWindowImpl prev = null;
  /// <summary>To provide short-circuit to next tool window.</summary>
  private ToolWindowImpl next = null;

  /// <summary>
  /// Pending auto-hide request, applied when the window is shown.
  /// </summary>
  private bool autoHideCommit = false;
  /// <summary>
  /// Pending tabbing request after a failed dock, applied when the window is shown.
  /// </summary>
  private bool atabbedCommit = false;

  /// <summary>
  /// True only while createToolWindowControl is running.
  /// </summary>
  private bool _connect = false;
  private bool _failed = false;

  #endregion private members

}
