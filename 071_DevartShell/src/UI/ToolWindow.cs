/*
 * Wraps a dock panel from the shared dock manager so it behaves as a shell tool window: the
 * constructor gets the panel from a supplied provider, starts it hidden and subscribes to its
 * close, visibility and active-panel events. Show and ShowNoActivate in the base class reach
 * DoShow through InternalShow, which applies the remembered auto-hide mode, shows or floats the
 * panel and activates its form. Panel events flow back through the private handlers into the
 * tracked Visibility value, the autoHide flag and the base Closing and Closed events. The hosted
 * control is attached through HostedControlinternal, and Dispose detaches it and all panel
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;

using Devart.Shell;
using Devart.Shell.Core.Interfaces.PropertyBrowser;

namespace Devart.Shell.UI
{
  /// <summary>
  /// Tool window whose state lives mostly on its DockPanel; the fields below only keep what the
  /// panel cannot remember, such as the preferred auto-hide mode while the panel is hidden.
  /// </summary>
  [DebuggerDisplay("{Caption}")]
  internal class ToolWindow : CoreWindow, IToolWindow, IPropertyBrowserItemsSource
  {
    #region Fields

    private IToolWindowControl hosted;

    /// <summary>
    /// Preferred mode for the next show: true means reopen as auto-hidden. UpdateIsAutoHide sets it
    /// from the panel, IsTabbed clears it.
    /// </summary>
    private bool autoHide;
    /// <summary>
    /// True only while DoShow runs, so visibility changes made by DoShow itself do not overwrite
    /// autoHide.
    /// </summary>
    private bool readyToRestoreLayout;
    private DevExpress.XtraBars.Docking.DockPanel dockPanel;

    Guid id;

    /// <summary>
    /// Shell-level visibility state, separate from DockPanel.Visibility; written by
    /// UpdateVisibility and the constructor.
    /// </summary>
    private WindowVisibility visibility;
    private bool suppressUpdateVisibility;

    /// <summary>
    /// Guards Dispose so the detach steps run at most once.
    /// </summary>
    private bool disposed;
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="T:ToolWindow"/> class.
    /// </summary>
    /// <param name="windows">The windows.</param>
    /// <param name="id">The identifier.</param>
    /// <param name="caption">The caption.</param>
    /// <param name="imageIndex">Index of the image.</param>
    /// <param name="dockPanelProvider">The dock panel provider.</param>
    protected ToolWindow(XtraDockingWindows windows, Guid id, string caption, int imageIndex,
      Func<XtraDockManager, IWindow, string, DevExpress.XtraBars.Docking.DockPanel> dockPanelProvider)
      : base(windows)
    {
      // The tracked state starts as AutoHide while the panel itself is set Hidden below; the two
      // are not synchronized until a visibility event arrives.
      this.Visibility = WindowVisibility.AutoHide;
      this.ID = id;
      // The provider receives the shared dock manager, this window and the id as a string; the
      // returned panel gets the same id, so WindowGuid matches ID.
      this.DockPanel = dockPanelProvider(this.PanelManager, (IWindow) this, id.ToString());
      this.DockPanel.ID = id;
      this.DockPanel.Text = this.DockPanel.TabText = this.DockPanel.Header = caption;
      if (imageIndex >= 0)
        this.DockPanel.ImageIndex = ServiceManager.Images.GetImageIndex(imageIndex);
      this.DockPanel.Margin = new Padding(0); 
      this.DockPanel.Visibility = DockVisibility.Hidden;
      // Closing and Closed are unsubscribed on Dispose, so a disposed window no longer raises
      // its close events if the panel closes afterwards.
      this.DockPanel.ClosingPanel += new DockPanelCancelEventHandler(dockPanel_Closing);
      this.DockPanel.ClosedPanel += new DockPanelEventHandler(dockPanel_Closed);
      // The dock manager is shared by all tool windows, so every window receives every
      // active-panel change; the handler filters by panel.
      this.PanelManager.ActivePanelChanged += new ActivePanelChangedEventHandler(documentManager_ActivePanelChanged);
      this.DockPanel.VisibilityChanged += new VisibilityChangedEventHandler(dockPanel_VisibilityChanged);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
      // Check to see if Dispose has already been called.
      if (!this.disposed)
      {
        // If disposing equals true, dispose all managed
        // and unmanaged resources.
        if (disposing)
        {
          if (this.hosted != null)
          {
            this.hosted.Window = null;
            this.hosted.FloatingSizeChanged -= new EventHandler(WindowControl_FloatingSizeChanged);
          }

          // Unsubscribing from the shared dock manager matters most: otherwise the manager would
          // keep this window reachable and keep calling its handler.
          if (this.DockPanel != null)
          {
            this.PanelManager.ActivePanelChanged -= new ActivePanelChangedEventHandler(documentManager_ActivePanelChanged);
            this.DockPanel.VisibilityChanged -= new VisibilityChangedEventHandler(dockPanel_VisibilityChanged);
            this.DockPanel.ClosingPanel -= new DockPanelCancelEventHandler(dockPanel_Closing);
            this.DockPanel.ClosedPanel -= new DockPanelEventHandler(dockPanel_Closed);
          }

          this.ID = Guid.Empty;
        }

        this.disposed = true;
      }

      // Runs on every call, even after this window has already been disposed.
      base.Dispose(disposing);
    }

    #region Properties

    public override string Caption
    {
      // Reads the panel text rather than the base field; with no panel the caption is an empty
      // string.
      get { return this.DockPanel?.Text ?? string.Empty; }
      set
      {
        // An unchanged caption neither touches the panel nor raises CaptionChanged.
        if (this.DockPanel.Text != value)
        {
          this.DockPanel.Text = value;
          // An auto-hidden panel shows its text on a collapsed tab, so it is invalidated to
          // repaint.
          if (this.DockPanel.Visibility == DockVisibility.AutoHide)
          {
            this.DockPanel.Invalidate();
          }
          // The base setter stores the value and raises CaptionChanged after the panel already
          // shows the new text.
          base.Caption = value;
        }
      }
    }

    public DevExpress.XtraBars.Docking.DockPanel DockPanel
    {
      get { return this.dockPanel; }
      protected set { this.dockPanel = value; }
    }

    public override bool Visible
    {
      get
      {
        // Auto-hidden panels count as visible; only Hidden or a missing panel gives false.
        if (this.DockPanel != null && this.DockPanel.Visibility != DockVisibility.Hidden)
        {
          // A panel docked as an MDI document counts as visible only when its document is the
          // selected one, so an open but background tab gives false.
          if (this.DockPanel.IsMdiDocument)
          {
            DocumentContainer documentContainer = this.DockPanel.Parent as DocumentContainer;
            return documentContainer?.Document is XtraDocument document ? document.IsSelected : false;
          }
          return true;
        }
        return false;
      }
      set
      {
        if (this.DockPanel != null)
        {
          if (value)
          {
            // Nothing changes when already visible; a background MDI tab is not visible, so this
            // branch also brings it forward through Show.
            if (!this.Visible)
            {
              // Restores the remembered mode, e.g. a panel last auto-hidden and then hidden comes
              // back auto-hidden.
              DockPanel.Visibility = this.autoHide ? DockVisibility.AutoHide : DockVisibility.Visible;
              if (this.DockPanel.IsMdiDocument)
                this.DockPanel.Show();
            }
          }
          else
          {
            this.DockPanel.Visibility = DockVisibility.Hidden;
          }
        }
      }
    }

    /// <summary>
    /// True when the panel is auto-hidden now or is meant to be auto-hidden on the next show;
    /// always false for a tabbed panel.
    /// </summary>
    public bool AutoHides
    {
      get
      {
        if (this.IsTabbed)
          return false;
        return (this.DockPanel != null && this.DockPanel.Visibility == DockVisibility.AutoHide) ||
          this.autoHide;
      }
      set
      {
        if (value == this.AutoHides)
          return;
        this.autoHide = value;
        // While hidden only the flag is stored; DoShow or the Visible setter applies it when the
        // panel is next shown.
        if (!this.Visible || this.DockPanel == null)
          return;
        if (this.IsTabbed)
          throw new NotImplementedException("Cannot switch directly from Tabbed to AutoHide");
        if (this.autoHide && this.DockPanel.Visibility == DockVisibility.AutoHide)
          return;
        if (value)
          this.DockPanel.Visibility = DockVisibility.AutoHide;
        else
          this.DockPanel.Visibility = DockVisibility.Visible;
      }
    }

    public Guid ID
    {
      get { return this.id; }
      private set { this.id = value; }
    }

    public override IEnumerable<string> Contexts
    {
      // Null when no control is hosted; a hosted control that is not an IUIContextProvider throws
      // an InvalidCastException here.
      get { return ((IUIContextProvider)this.hosted)?.Contexts; }
    }

    public bool IsFloating
    {
      get { return this.DockPanel?.FloatForm != null && !this.IsTabbed; }
      set { }
    }

    public System.Windows.Forms.Control HostedControl
    {
      get { return this.HostedControlinternal as System.Windows.Forms.Control; }
    }

    /// <summary>
    /// Setting replaces the hosted control: the previous one is removed from the panel and unlinked
    /// before the new one is linked, sized and added.
    /// </summary>
    protected IToolWindowControl HostedControlinternal
    {
      get { return this.hosted; }
      set
      {
        if (this.hosted != null)
        {
          ClearDockPanel();
          this.hosted.Window = null;
          this.hosted.FloatingSizeChanged -= new EventHandler(WindowControl_FloatingSizeChanged);
        }

        this.hosted = value;

        if (this.hosted != null)
        {
          this.hosted.Window = this;
          this.hosted.FloatingSizeChanged += new EventHandler(WindowControl_FloatingSizeChanged);
          // Applies the new control's preferred floating size before it is added to the panel.
          UpdateFloatSize();

          // The value must also be a Control; otherwise the next line throws a
          // NullReferenceException.
          var hostedControl = this.hosted as System.Windows.Forms.Control;

          hostedControl.Dock = System.Windows.Forms.DockStyle.Fill;
          // Sized to the container before being added so fill docking starts from the current
          // container size.
          hostedControl.Size = this.DockPanel.ControlContainer.Size;
          hostedControl.TabStop = true;
          this.DockPanel.ControlContainer.Controls.Add(hostedControl);
        }
      }
    }

    public bool IsTabbed
    {
      get
      {
        // Throws when the panel is missing; the message names this window's ID to identify it.
        Guard.ArgumentNotNull(this.DockPanel, "DockPanel, toolwindow : " + this.ID);
        return this.DockPanel.DockedAsTabbedDocument;
      }
      set
      {
        this.DockPanel.DockedAsTabbedDocument = value;

        // Tabbed and auto-hidden are exclusive, so the remembered auto-hide mode is dropped and a
        // later show does not throw in DoShow.
        if (value)
          this.autoHide = false;
      }
    }

    public string WindowGuid
    {
      get { return this.DockPanel?.ID.ToString() ?? string.Empty; }
    }

    public WindowVisibility Visibility
    {
      get { return this.visibility; }
      set { this.visibility = value; }
    }

    /// <inheritdoc />
    public object SelectedObjects
    {
      get
      {
        var source = this.HostedControl as IPropertyBrowserItemsSource;
        // A hosted control that is itself an items source takes precedence over SelectedObject.
        return source != null ? source.SelectedObjects : this.SelectedObject;
      }
    }

    /// <summary>The object the hosted control selected, when it is no items source itself.</summary>
    public object SelectedObject { get; set; }

    #endregion Properties

    #region Methods

    internal bool SuppressUpdateVisibility
    {
      get { return this.suppressUpdateVisibility; }
      set { this.suppressUpdateVisibility = value; }
    }

    /// <summary>
    /// Overrides the base Close without calling it; Closing and Closed are raised only if the panel
    /// raises ClosingPanel and ClosedPanel during UnderlyingClose.
    /// </summary>
    public override bool Close()
    {
      // Captured first because UnderlyingClose changes both values.
      bool wasVisible = this.Visible;
      bool wasTabbed = this.IsTabbed;

      UnderlyingClose();

      // The tracked Visibility is refreshed here only for a panel that was a visible tabbed
      // document.
      if (wasVisible && wasTabbed)
        UpdateVisibility();

      // Success means the panel is gone or hidden; a Closing handler that cancels leaves it
      // visible and gives false.
      return this.DockPanel == null || this.DockPanel.Visibility == DockVisibility.Hidden;
    }

    public void ClearDockPanel()
    {
      this.DockPanel.ControlContainer?.Controls.Remove(this.hosted as System.Windows.Forms.Control);
    }

    /// <summary>
    /// Lets internal callers ask the Closing subscribers whether closing is allowed without closing
    /// anything.
    /// </summary>
    internal bool OnClosingImpl()
    {
      return OnClosing();
    }

    protected override void InternalShow()
    {
      // The panel is shown before the base raises Showed, so Showed subscribers see it already on
      // screen.
      DoShow();
      base.InternalShow();
    }

    private void DoShow()
    {
      this.readyToRestoreLayout = true;
      this.Windows.BeginUpdate();
      try
      {
        if (this.autoHide && this.DockPanel.Visibility != DockVisibility.AutoHide)
        {
          // A tabbed panel cannot be switched to auto-hide, so a remembered auto-hide mode
          // combined with tabbing throws here.
          if (this.IsTabbed)
            throw new NotImplementedException("Cannot switch directly from Tabbed to AutoHide");
          this.DockPanel.Visibility = DockVisibility.AutoHide;
        }

        this.DockPanel.Show();

        // A panel with no parent after Show has no dock site, so it is floated instead, with
        // SavedIndex reset to 0.
        if (this.DockPanel.Parent == null)
        {
          this.DockPanel.SavedIndex = 0;
          this.DockPanel.MakeFloat();
        }

        Form form = this.DockPanel.FindForm();

        // Brings the form holding the panel, e.g. a float form, to the front when it is not the
        // active one.
        if (form != null && form != Form.ActiveForm)
          form.Activate();
      }
      finally
      {
        // Reset in finally so a throw above still lets later visibility events update autoHide and
        // ends the batched update.
        this.readyToRestoreLayout = false;
        this.Windows.EndUpdate();
      }
    }

    private void UnderlyingClose()
    {
      // A panel docked as an MDI document is closed through the document view instead of
      // DockPanel.Close.
      if (this.DockPanel.IsMdiDocument)
      {
        DocumentContainer container = this.DockPanel.Parent as DocumentContainer;

        if (container != null)
        {
          var host = container.Parent as IDocumentsHost;

          if (host != null)
          {
            // When the closing document is the active one, the previous document is activated
            // first so focus moves to another tab.
            if (host.ActiveDocument == container.Document)
              host.ActivatePreviousDocument(host.ActiveDocument, this.DocumentManager.View);
            this.DocumentManager.View.Controller.Close(container.Document);
            // Returns so DockPanel.Close is not also called; any other parent arrangement falls
            // through to it.
            return;
          }
        }
      }

      this.DockPanel.Close();
    }

    private void UpdateVisibility()
    {
      if (this.SuppressUpdateVisibility)
        return;

      // A panel that is not visible, including a background MDI tab, is recorded as
      // HideAtFirstOpening.
      if (this.Visible)
        this.Visibility = DockHelper.IsAutoHidden(this) ? WindowVisibility.AutoHide : WindowVisibility.Visible;
      else
        this.Visibility = WindowVisibility.HideAtFirstOpening;
    }

    private void UpdateIsAutoHide()
    {
      // Only AutoHide and Visible change the flag; a Hidden panel keeps the last mode, so hiding
      // an auto-hidden panel still reopens it auto-hidden.
      DockVisibility dockPanelVisibility = this.DockPanel.Visibility;
      switch (dockPanelVisibility)
      {
        case DockVisibility.AutoHide:
          this.autoHide = true;
          break;
        case DockVisibility.Visible:
          this.autoHide = false;
          break;
      }
    }

    private void DockPanel_VisibilityChanged()
    {
      // In design mode neither tracked state is updated.
      if (!ShellState.IsInDesignMode())
      {
        if (!this.SuppressUpdateVisibility)
          UpdateVisibility();
        if (!this.readyToRestoreLayout)
          UpdateIsAutoHide();
      }
    }

    /// <summary>
    /// Updates size of DockPanel from ToolWindow
    /// </summary>
    private void UpdateFloatSize()
    {
      System.Drawing.Size size = this.hosted.FloatingSize;

      // An empty size means the hosted control gives no floating size, and the panel keeps its
      // own. The panel must be an XtraDockPanel for the cast.
      if (!size.IsEmpty)
      {
        ((XtraDockPanel)this.DockPanel).SetFloatSize(size);
      }
    }

    /// <summary>
    /// Handles the VisibilityChanged event of the dockPanel control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="DevExpress.XtraBars.Docking.VisibilityChangedEventArgs"/> instance containing the event data.</param>
    private void dockPanel_VisibilityChanged(object sender, DevExpress.XtraBars.Docking.VisibilityChangedEventArgs e)
    {
      // Ignores events for other panels and while this panel has no parent.
      if (this.DockPanel.Parent == null || e.Panel != this.DockPanel)
        return;
      DockPanel_VisibilityChanged();
    }

    /// <summary>
    /// Handles the ActivePanelChanged event of the panelManager control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="DevExpress.XtraBars.Docking.ActivePanelChangedEventArgs"/> instance containing the event data.</param>
    private void documentManager_ActivePanelChanged(object sender, DevExpress.XtraBars.Docking.ActivePanelChangedEventArgs e)
    {
      // Events raised before the dock manager finishes initializing are ignored.
      if (!this.PanelManager.IsInitialized)
        return;

      if (e.Panel == this.DockPanel)
        DockPanel_VisibilityChanged();
    }

    /// <summary>
    /// Handles the FloatingSizeChanged event of the WindowControl control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    protected void WindowControl_FloatingSizeChanged(object sender, EventArgs e)
    {
      this.UpdateFloatSize();
    }

    /// <summary>
    /// Handles the Closed event of the dockPanel control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="DevExpress.XtraBars.Docking.DockPanelEventArgs"/> instance containing the event data.</param>
    private void dockPanel_Closed(object sender, DevExpress.XtraBars.Docking.DockPanelEventArgs e)
    {
      this.OnClosed();
    }

    /// <summary>
    /// Handles the Closing event of the dockPanel control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="DevExpress.XtraBars.Docking.DockPanelCancelEventArgs"/> instance containing the event data.</param>
    private void dockPanel_Closing(object sender, DevExpress.XtraBars.Docking.DockPanelCancelEventArgs e)
    {
      // The panel close is cancelled when any Closing subscriber set Cancel.
      e.Cancel = !this.OnClosing();
    }

    #endregion Methods
  }
}
