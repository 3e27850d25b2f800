/*
 * Main application window built on a toolbar form. It owns the bar manager, status bar, docking
 * and document managers, and a title item shown among the toolbar's title links. Window messages,
 * drag and drop, caption text, progress and the info bar are delegated to a FormEventRouter, and a
 * WindowTracker holds the active window. On load the title item is created and coloured from the
 * border painter. A subscription makes the title's position and visibility follow the
 * TabsAndWindows options once the option service exists. Title colours are refreshed on
 * activation, deactivation and look-and-feel changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.ToolbarForm;
using DevExpress.Skins.XtraForm;
using Devart.Shell;
using Devart.Windows.Forms.XtraBars;
using Devart.Shell.Studio.XtraBars.Docking2010;

namespace CommandBarInterop
{
  internal sealed class ToolbarMainForm : ToolbarForm, IToolbarForm, IFormWindow, IContainerControl, IWin32Window, IDockingContainer, IBarManagerProvider, IProgress<int>, IInfoBarProvider
  {
    private System.ComponentModel.IContainer components;
    private DBar statusBar;
    private ToolbarBarManager barManager;
    private ToolbarFormControl toolbarFormControl;
    private DockingManager dockManager;
    private StudioDocumentManager documentManager;
    private DocumentView documentView;
    /// <summary>
    /// Null until OnLoad adds the title item; reassigned whenever ApplyTitleOptions moves the
    /// title.
    /// </summary>
    private BarItemLink titleItemLink;

    private readonly FormEventRouter eventRouter;

    /// <summary>
    /// Token from DoWhenServiceCreated, disposed together with the form.
    /// </summary>
    private IDisposable optionServiceSubscription;

    private readonly WindowTracker windowTracker = new WindowTracker();

    public ToolbarMainForm()
    {
      this.InitializeComponent();
      // Built after InitializeComponent because it needs the components, bar manager and toolbar
      // control created there.
      this.eventRouter = new FormEventRouter(this, this.components, this.barManager, new TitleItemAdder(this.toolbarFormControl));
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        this.components.Dispose();
        this.eventRouter.Dispose();
        this.optionServiceSubscription?.Dispose();
      }

      base.Dispose(disposing);
    }

    public override string Text
    {
      get => base.Text;
      set
      {
        base.Text = value;
        // Before OnLoad creates the link only the form text changes; afterwards the title caption
        // and hint follow it.
        if (this.titleItemLink != null)
          this.titleItemLink.Item.Caption = this.titleItemLink.Item.Hint = value;
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      this.eventRouter.HandleLoad();
      // The title starts with the current form text and stays hidden until ApplyTitleOptions finds
      // ShowMainFormTitle set.
      BarStaticItem barStaticItem = new DBarStaticItem
      {
        Name = "lbTitle",
        Id = int.MaxValue,
        Caption = base.Text,
        Hint = base.Text,
        ShowInCustomizationForm = false,
        LeftIndent = 12,
        RightIndent = 12,
        Visibility = BarItemVisibility.Never
      };

      this.barManager.Items.Add(barStaticItem);
      this.titleItemLink = this.toolbarFormControl.TitleItemLinks.Add(barStaticItem);

      this.UpdateTitleAppearance();
      // When the option service exists or appears later, OnOptionServiceCreated hooks option
      // changes and applies the current title options; on removal the handler is detached.
      this.optionServiceSubscription = ServiceManager.DoWhenServiceCreated<IOptionService>(this.OnOptionServiceCreated, this.OnOptionServiceRemoved);
      base.OnLoad(e);
    }

    protected override void OnLookAndFeelChangedCore()
    {
      base.OnLookAndFeelChangedCore();
      this.UpdateTitleAppearance();
    }

    protected override void WndProc(ref Message m)
    {
      // The router decides how each message is handled and calls CallBaseWndProc when the base
      // form should process it.
      this.eventRouter.ProcessWindowMessage(ref m, this.documentManager, this.CallBaseWndProc);
    }

    protected override void OnDragEnter(DragEventArgs e)
    {
      this.eventRouter.HandleDragEnter(e);
      base.OnDragEnter(e);
    }

    protected override void OnDragOver(DragEventArgs e)
    {
      this.eventRouter.HandleDragOver(e);
      base.OnDragOver(e);
    }

    protected override void OnDragDrop(DragEventArgs e)
    {
      // The base drop handling runs only when the router did not handle the drop itself.
      if (!this.eventRouter.HandleDragDrop(e))
        base.OnDragDrop(e);
    }

    protected override void OnDragLeave(EventArgs e)
    {
      this.eventRouter.HandleDragLeave();
      base.OnDragLeave(e);
    }

    protected override FormPainter CreateFormBorderPainter() => new ToolbarIconPainter(this, this.LookAndFeel);

    private bool CallBaseWndProc(ref Message m)
    {
      base.WndProc(ref m);
      // Reports the message as processed once the base form has handled it.
      return true;
    }

    /// <summary>
    /// Moves the title link to index 0 when TitleToTheLeft is set, or to the end otherwise, only if
    /// it is not already there. The item is removed and inserted again, so titleItemLink is
    /// reassigned. Example: links [a, title] with TitleToTheLeft set become [title, a].
    /// </summary>
    private void ApplyTitleOptions(IOptionGroup optionGroup)
    {
      if (optionGroup.GetValue<bool>("TitleToTheLeft"))
      {
        if (this.toolbarFormControl.TitleItemLinks.IndexOf(this.titleItemLink) != 0)
        {
          // The try/finally ensures EndUpdate runs even if the move throws, so bar manager updates
          // always resume.
          this.barManager.BeginUpdate();
          try
          {
            var item = this.titleItemLink.Item;
            this.toolbarFormControl.TitleItemLinks.Remove(this.titleItemLink);
            this.titleItemLink = this.toolbarFormControl.TitleItemLinks.Insert(0, item);
          }
          finally
          {
            this.barManager.EndUpdate();
          }
        }
      }
      else if (this.toolbarFormControl.TitleItemLinks.IndexOf(this.titleItemLink) == 0)
      {
        this.barManager.BeginUpdate();
        try
        {
          var item = this.titleItemLink.Item;
          this.toolbarFormControl.TitleItemLinks.Remove(this.titleItemLink);
          this.titleItemLink = this.toolbarFormControl.TitleItemLinks.Add(item);
        }
        finally
        {
          this.barManager.EndUpdate();
        }
      }

      // Visibility is applied on every call, whether or not the link moved.
      this.titleItemLink.Item.Visibility = optionGroup.GetValue<bool>("ShowMainFormTitle") ? BarItemVisibility.Always : BarItemVisibility.Never;
    }

    /// <summary>
    /// Sets the title's fore colour from the painter for the current active state, and its back
    /// colour to the active fore colour at alpha 40 of 255. It does nothing before the title exists
    /// or once the form is disposed. A NullReferenceException is swallowed, leaving the previous
    /// colours.
    /// </summary>
    private void UpdateTitleAppearance()
    {
      try
      {
        if (!this.IsDisposed && this.titleItemLink != null)
        {
          var painter = this.FormPainter as ToolbarIconPainter;
          if (painter != null)
          {
            this.titleItemLink.Item.ItemAppearance.Normal.ForeColor = painter.GetForeColor(this.IsActive);
            this.titleItemLink.Item.ItemAppearance.Normal.BackColor = Color.FromArgb(40, painter.GetForeColor(true));
          }
        }
      }
      catch (NullReferenceException)
      {
      }
    }

    private void OnOptionsChanged(object o, OptionsChangedEventArgs optionsChangedEventArgs)
    {
      // Only the TabsAndWindows group affects the title; other groups are ignored.
      if (optionsChangedEventArgs.OptionGroupId == "TabsAndWindows")
        this.ApplyTitleOptions(optionsChangedEventArgs.OptionGroup);
    }

    bool IFormWindow.ProcessDialogChar(char charCode) => this.ProcessDialogChar(charCode);

    public string CaptionBase
    {
      get => this.eventRouter.GetCaptionBase();
      set => this.eventRouter.SetCaptionBase(value);
    }

    public string Postfix
    {
      get => this.eventRouter.GetPostfix();
      set => this.eventRouter.SetPostfix(value);
    }

    public object DockManager => this.dockManager;

    public object DocumentManager => this.documentManager;

    public ContainerControl DockingContainer => this;

    public IMainMenu CreateMainMenu(DevExpress.XtraBars.BarManager barManager, string uniqueId, string menuBarName, System.Guid menuId) => new MainMenu(this.toolbarFormControl, barManager, uniqueId, menuBarName, menuId);

    public void UpdateCaption() => this.eventRouter.UpdateCaption();

    public event WindowProcHandler WindowProcedure
    {
      add => this.eventRouter.AddWindowProcedure(value);
      remove => this.eventRouter.RemoveWindowProcedure(value);
    }

    public object BarManager => this.barManager;

    public IWindow ActiveWindow
    {
      get => this.windowTracker.GetActiveWindow();
      set => this.windowTracker.SetActiveWindow(value);
    }

    protected override void OnActivated(EventArgs e)
    {
      base.OnActivated(e);

      this.UpdateTitleAppearance();
      // The tracker is told about activation after base handling and title recolouring.
      this.windowTracker.OnFormActivated();
    }

    protected override void OnDeactivate(EventArgs e)
    {
      base.OnDeactivate(e);

      this.UpdateTitleAppearance();
    }

    /// <summary>
    /// All components begin initialisation before their properties are wired and end it afterwards,
    /// with layout suspended. The docking and document managers share the bar manager's controller
    /// and tooltip controller. The status bar starts hidden, docked at the bottom over the whole
    /// row.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      barManager = new ToolbarBarManager(components);
      statusBar = new DBar();
      dockManager = new DockingManager(components);
      documentManager = new StudioDocumentManager(components);
      toolbarFormControl = new TitleToolbarControl();
      documentView = new DocumentView(components);
      ((System.ComponentModel.ISupportInitialize)this.barManager).BeginInit();
      ((System.ComponentModel.ISupportInitialize)this.dockManager).BeginInit();
      ((System.ComponentModel.ISupportInitialize)this.documentManager).BeginInit();
      ((System.ComponentModel.ISupportInitialize)this.documentView).BeginInit();
      ((System.ComponentModel.ISupportInitialize)this.toolbarFormControl).BeginInit();
      this.SuspendLayout();
      // 
      // barManager
      // 
      this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.statusBar});
      this.barManager.DockManager = this.dockManager;
      this.barManager.Form = this;
      this.barManager.MaxItemId = 0;
      this.barManager.StatusBar = this.statusBar;
      this.barManager.UseF10KeyForMenu = false;
      // 
      // statusBar
      // 
      this.statusBar.BarName = "StatusBar";
      this.statusBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
      this.statusBar.DockCol = 0;
      this.statusBar.DockRow = 0;
      this.statusBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
      this.statusBar.OptionsBar.AllowQuickCustomization = false;
      this.statusBar.OptionsBar.DisableClose = true;
      this.statusBar.OptionsBar.DisableCustomization = true;
      this.statusBar.OptionsBar.DrawDragBorder = false;
      this.statusBar.OptionsBar.DrawSizeGrip = true;
      this.statusBar.OptionsBar.Hidden = true;
      this.statusBar.OptionsBar.UseWholeRow = true;
      // 
      // dockManager
      // 
      this.dockManager.Form = this;
      this.dockManager.MenuManager = this.barManager;
      this.dockManager.Controller = this.barManager.Controller;
      this.dockManager.ToolTipController = this.barManager.ToolTipController;
      this.dockManager.DockingOptions.HideImmediatelyOnAutoHide = true;
      this.dockManager.AutoHideSpeed = 100;
      this.dockManager.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "Devart.Windows.Forms.XtraBars.DBar",
            typeof(TitleToolbarControl).FullName,
            "Devart.Windows.Forms.XtraBars.DBar",
            "Devart.Shell.Studio.MainView.InfoBarHost"});
      // 
      // documentManager
      // 
      this.documentManager.BarAndDockingController = this.barManager.Controller;
      this.documentManager.ClientControl = null;
      this.documentManager.ContainerControl = this;
      this.documentManager.MenuManager = this.barManager;
      this.documentManager.ToolTipController = this.barManager.ToolTipController;
      this.documentManager.ShowToolTips = DevExpress.Utils.DefaultBoolean.True;
      this.documentManager.View = this.documentView;
      this.documentManager.ViewCollection.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
            this.documentView});
      // 
      // documentView
      // 
      this.documentView.DocumentProperties.UseFormIconAsDocumentImage = true;
      this.documentView.DocumentSelectorProperties.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
      this.documentView.DocumentSelectorProperties.ShowPreview = false;
      this.documentView.UseDocumentSelector = DevExpress.Utils.DefaultBoolean.True;
      // 
      // toolbarFormControl
      // 
      this.toolbarFormControl.Location = new System.Drawing.Point(0, 0);
      this.toolbarFormControl.Name = "toolbarFormControl";
      this.toolbarFormControl.Size = new System.Drawing.Size(1700, 45);
      this.toolbarFormControl.Manager = this.barManager;
      this.toolbarFormControl.TabIndex = 13;
      this.toolbarFormControl.TabStop = false;
      this.toolbarFormControl.ToolbarForm = this;
      this.toolbarFormControl.HandleBarStaticItemClicks = false;
      // 
      // MainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ClientSize = new System.Drawing.Size(792, 573);
      this.Controls.Add(this.toolbarFormControl);
      ToolbarFormControl = this.toolbarFormControl;
      this.MinimumSize = new System.Drawing.Size(200, 200);
      this.Name = "MainForm";
      this.ShowText = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      ((System.ComponentModel.ISupportInitialize)this.barManager).EndInit();
      ((System.ComponentModel.ISupportInitialize)this.dockManager).EndInit();
      ((System.ComponentModel.ISupportInitialize)this.documentManager).EndInit();
      ((System.ComponentModel.ISupportInitialize)this.documentView).EndInit();
      ((System.ComponentModel.ISupportInitialize)this.toolbarFormControl).EndInit();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Progress values pass to the router unchanged.
    /// </summary>
    public void Report(int value) => this.eventRouter.ReportProgress(value);

    public Devart.Shell.Studio.MainView.InfoBarHost InfoBarHost => this.eventRouter.GetInfoBarHost();

    bool IFormWindow.IsHandleCreated => this.IsHandleCreated;

    bool IFormWindow.IsDisposed => this.IsDisposed;

    bool IFormWindow.Visible => this.Visible;

    FormWindowState IFormWindow.WindowState => this.WindowState;

    void IFormWindow.Activate() => this.Activate();

    private void OnOptionServiceCreated(IOptionService service)
    {
      service.OptionsChanged += this.OnOptionsChanged;
      // Current values are applied at once; later changes arrive through OnOptionsChanged.
      this.ApplyTitleOptions(service.GetOptionGroup("TabsAndWindows"));
    }

    private void OnOptionServiceRemoved(IOptionService service) => service.OptionsChanged -= this.OnOptionsChanged;

    /// <summary>
    /// Item collection given to the router. It inserts new items at index 1, right after the first
    /// title link, or appends when the collection is empty. Example: with links [title, x], adding
    /// y gives [title, y, x].
    /// </summary>
    private class TitleItemAdder : IBarItemCollection
    {
      public TitleItemAdder(ToolbarFormControl toolbar) => this.toolbar = toolbar;

      public void Add(BarItem barItem)
      {
        var collection = this.toolbar.TitleItemLinks;
        if (collection.Count > 0)
        {
          collection.Insert(1, barItem);
          return;
        }

        collection.Add(barItem);
      }

      private readonly ToolbarFormControl toolbar;
    }
  }
}
