using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars;

namespace Devart.Shell
{
  /// <summary>
  /// A tool window control with a toolbar along its top: the bar manager, its controller, the
  /// dock controls and the toolbar are made here, before the derived control's
  /// InitializeComponent fills the toolbar with its items. The toolbar joins the manager's bars
  /// when the control loads, unless the derived control has added it already.
  /// </summary>
  [DesignerCategory("UserControl")]
  public partial class ToolWindowControlWithToolbar : ToolWindowControl
  {
    protected BarManager barManager;
    protected BarAndDockingController barAndDockingController;
    protected Bar toolBar;
    protected BarDockControl barDockControlTop;
    protected BarDockControl barDockControlBottom;
    protected BarDockControl barDockControlLeft;
    protected BarDockControl barDockControlRight;

    public ToolWindowControlWithToolbar()
    {
      barAndDockingController = new BarAndDockingController();
      barAndDockingController.PropertiesBar.AllowLinkLighting = false;
      barManager = new BarManager();
      barDockControlTop = new BarDockControl();
      barDockControlBottom = new BarDockControl();
      barDockControlLeft = new BarDockControl();
      barDockControlRight = new BarDockControl();
      toolBar = new Bar();
      ((ISupportInitialize)barManager).BeginInit();
      SuspendLayout();

      barManager.Controller = barAndDockingController;
      barManager.DockControls.Add(barDockControlTop);
      barManager.DockControls.Add(barDockControlBottom);
      barManager.DockControls.Add(barDockControlLeft);
      barManager.DockControls.Add(barDockControlRight);
      barManager.Form = this;

      toolBar.BarName = "toolBar";
      toolBar.DockCol = 0;
      toolBar.DockRow = 0;
      toolBar.DockStyle = BarDockStyle.Top;
      toolBar.OptionsBar.AllowQuickCustomization = false;
      toolBar.OptionsBar.DisableClose = true;
      toolBar.OptionsBar.DrawDragBorder = false;
      toolBar.OptionsBar.UseWholeRow = true;

      barDockControlTop.CausesValidation = false;
      barDockControlTop.Dock = DockStyle.Top;
      barDockControlTop.Manager = barManager;
      barDockControlBottom.CausesValidation = false;
      barDockControlBottom.Dock = DockStyle.Bottom;
      barDockControlBottom.Manager = barManager;
      barDockControlLeft.CausesValidation = false;
      barDockControlLeft.Dock = DockStyle.Left;
      barDockControlLeft.Manager = barManager;
      barDockControlRight.CausesValidation = false;
      barDockControlRight.Dock = DockStyle.Right;
      barDockControlRight.Manager = barManager;

      Controls.Add(barDockControlLeft);
      Controls.Add(barDockControlRight);
      Controls.Add(barDockControlBottom);
      Controls.Add(barDockControlTop);

      ((ISupportInitialize)barManager).EndInit();
      ResumeLayout(false);
    }

    /// <summary>The toolbar of the window.</summary>
    [Browsable(false)]
    public Bar ToolBar
    {
      get { return toolBar; }
    }

    protected override void OnLoad(EventArgs e)
    {
      EnsureToolbarInitialized();
      AttachToolBar();
      // The derived control's children came after the dock controls: these dock first (as a designer orders them), a Fill child takes what is left.
      foreach (Control dock in new Control[] { barDockControlLeft, barDockControlRight, barDockControlBottom, barDockControlTop })
        dock.SendToBack();
      base.OnLoad(e);
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      AttachToolBar();
    }

    private void AttachToolBar()
    {
      if (barManager != null && toolBar != null && !barManager.Bars.Contains(toolBar))
        barManager.Bars.Add(toolBar);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (barManager != null)
        {
          barManager.Dispose();
          barManager = null;
        }
        if (barAndDockingController != null)
        {
          barAndDockingController.Dispose();
          barAndDockingController = null;
        }
      }
      base.Dispose(disposing);
    }
  }
}
