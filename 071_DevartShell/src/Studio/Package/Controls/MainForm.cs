/*
 * Main studio window that hands most of its behavior to a WindowProcedureEventManager: layout
 * loading, window messages, drag-and-drop, the caption and WindowProcedure subscribers. It exposes
 * its bar, dock and document managers as plain objects and records the active window through an
 * ActiveWindowProvider.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Devart.Shell;

namespace Devart.Shell.Studio.Package.Controls {
  partial class MainForm: XtraForm, IStudioMainForm, IFormMessagePump, IDockingContainerHost, IBarManagerProvider, IProgress<int> {
    private readonly WindowProcedureEventManager _windowProc;
    private readonly ActiveWindowProvider _activeWindowProvider = new ActiveWindowProvider();

    public MainForm() {
      this.InitializeComponent();
      // Must follow InitializeComponent, because components and _barManager exist only after it
      // runs. GetMainMenuLinks is passed as a delegate, so the links are read when needed and are
      // null while MainMenu is null.
      this._windowProc = new WindowProcedureEventManager(this, this.components, this._barManager, this.GetMainMenuLinks);
    }

    protected override void OnLoad(EventArgs e) {
      // The layout is loaded before base.OnLoad raises the Load event, so Load handlers see the
      // restored layout.
      this._windowProc.LoadLayout();
      base.OnLoad(e);
    }

    protected override void WndProc(ref Message m) {
      // BaseWndProc is passed as a callback, so the manager decides whether default message
      // processing runs.
      this._windowProc.ProcessWndProc(ref m, this._documentManager, this.BaseWndProc);
    }

    protected override void OnDragEnter(DragEventArgs e) {
      this._windowProc.OnDragEnter(e);
      base.OnDragEnter(e);
    }

    protected override void OnDragOver(DragEventArgs e) {
      this._windowProc.OnDragOver(e);
      base.OnDragOver(e);
    }

    protected override void OnDragDrop(DragEventArgs e) {
      // Base handling runs only when the manager reports the drop as not handled.
      if(!this._windowProc.OnDragDrop(e)) {
        base.OnDragDrop(e);
      }
    }

    protected override void OnDragLeave(EventArgs e) {
      this._windowProc.OnDragLeave();
      base.OnDragLeave(e);
    }

    /// <summary>
    /// Wraps default processing in the callback's bool shape and always reports true.
    /// </summary>
    private bool BaseWndProc(ref Message m) {
      base.WndProc(ref m);
      return true;
    }

    /// <summary>
    /// Explicit interface member that exposes the protected base method to the message pump.
    /// </summary>
    bool IFormMessagePump.ProcessDialogChar(char charCode) {
      return base.ProcessDialogChar(charCode);
    }
    /// <summary>
    /// Gets or sets the caption base.
    /// </summary>
    /// <value>The caption base.</value>
    public string CaptionBase {
      get { return this._windowProc.CaptionBase; }
      set { this._windowProc.CaptionBase = value; }
    }

    public string Postfix {
      get => this._windowProc.Postfix;
      set => this._windowProc.Postfix = value;
    }

    public object DockManager => this._dockManager;
    public object DocumentManager => this._documentManager;
    public ContainerControl DockingContainer => this;

    public MainMenu CreateMainMenu(BarManager manager, string category, string name, Guid accountGuid) {
      return new StudioMainMenu(manager, category, name, accountGuid);
    }

    public void UpdateCaption() {
      this._windowProc.UpdateCaption();
    }

    /// <summary>
    /// Subscriptions are stored in the window procedure manager, not in this form.
    /// </summary>
    public event WindowProcedureHandler WindowProcedure {
      add => this._windowProc.Attach(value);
      remove => this._windowProc.Detach(value);
    }

    public object BarManager => this._barManager;

    public IWindow ActiveWindow {
      get => this._activeWindowProvider.ActiveWindow;
      set => this._activeWindowProvider.ActiveWindow = value;
    }

    protected override void OnActivated(EventArgs e) {
      base.OnActivated(e);
      // The provider is notified after base.OnActivated, so Activated event handlers run first.
      this._activeWindowProvider.OnActivated();
    }
  }
}
