using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Devart.Shell.Studio;
using Devart.Shell.UI.XtraBars;
using fE2I;

namespace Devart.Shell.Studio.Package.Controls {
  partial class MainForm {
    IContainer components;
    private DBar _statusBar;
    private StudioBarManager _barManager;
    private StudioDockManager _dockManager;
    private StudioDocumentManager _documentManager;
    private StudioTabbedView _tabbedView;

    protected override void Dispose(bool disposing) {
      if(disposing) {
        this.components.Dispose();
        this._windowProc.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this._barManager = new StudioBarManager(this.components);
      this._statusBar = new Devart.Shell.UI.XtraBars.DBar();
      this._dockManager = new StudioDockManager(this.components);
      this._documentManager = new Devart.Shell.Studio.StudioDocumentManager(this.components);
      this._tabbedView = new StudioTabbedView(this.components);
      ((System.ComponentModel.ISupportInitialize)(this._barManager)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._dockManager)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._documentManager)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._tabbedView)).BeginInit();
      this.SuspendLayout();
      // 
      // _barManager
      // 
      this._barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this._statusBar});
      this._barManager.DockManager = this._dockManager;
      this._barManager.Form = this;
      this._barManager.MaxItemId = 0;
      this._barManager.StatusBar = this._statusBar;
      this._barManager.UseF10KeyForMenu = false;
      // 
      // _statusBar
      // 
      this._statusBar.BarName = "StatusBar";
      this._statusBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
      this._statusBar.DockCol = 0;
      this._statusBar.DockRow = 0;
      this._statusBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
      this._statusBar.OptionsBar.AllowQuickCustomization = false;
      this._statusBar.OptionsBar.DisableClose = true;
      this._statusBar.OptionsBar.DisableCustomization = true;
      this._statusBar.OptionsBar.DrawDragBorder = false;
      this._statusBar.OptionsBar.DrawSizeGrip = true;
      this._statusBar.OptionsBar.Hidden = true;
      this._statusBar.OptionsBar.UseWholeRow = true;
      // 
      // _dockManager
      // 
      this._dockManager.Form = this;
      this._dockManager.MenuManager = this._barManager;
      this._dockManager.DockingOptions.HideImmediatelyOnAutoHide = true;
      this._dockManager.AutoHideSpeed = 100;
      this._dockManager.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "Devart.Shell.UI.XtraBars.DBar"});
      // 
      // _documentManager
      // 
      this._documentManager.BarAndDockingController = this._barManager.Controller;
      this._documentManager.ClientControl = null;
      this._documentManager.ContainerControl = this;
      this._documentManager.MenuManager = this._barManager;
      this._documentManager.ShowToolTips = DevExpress.Utils.DefaultBoolean.True;
      this._documentManager.View = this._tabbedView;
      this._documentManager.ViewCollection.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
            this._tabbedView});
      // 
      // _tabbedView
      // 
      this._tabbedView.DocumentProperties.UseFormIconAsDocumentImage = true;
      this._tabbedView.DocumentSelectorProperties.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
      this._tabbedView.DocumentSelectorProperties.ShowPreview = false;
      this._tabbedView.UseDocumentSelector = DevExpress.Utils.DefaultBoolean.True;
      // 
      // MainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ClientSize = new System.Drawing.Size(792, 573);
      this.MinimumSize = new System.Drawing.Size(200, 200);
      this.Name = "MainForm";
      this.StartPosition = FormStartPosition.CenterScreen;
      ((System.ComponentModel.ISupportInitialize)(this._barManager)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._dockManager)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._documentManager)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._tabbedView)).EndInit();
      this.ResumeLayout(false);
    }
    public void Report(int value) {
      this._windowProc.OnStatusReport(value);
    }
    bool IFormMessagePump.IsHandleCreated {
      get { return base.IsHandleCreated; }
    }
    bool IFormMessagePump.IsDisposed {
      get { return base.IsDisposed; }
    }
    bool IFormMessagePump.Visible {
      get { return base.Visible; }
    }
    FormWindowState IFormMessagePump.WindowState {
      get { return base.WindowState; }
    }
    void IFormMessagePump.Activate() {
      base.Activate();
    }
    private BarItemLinkCollection GetMainMenuLinks() {
      return this._barManager.MainMenu?.ItemLinks;
    }
  }
}
