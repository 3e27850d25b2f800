// Stand-in for the DevExpress.XtraBars.Docking FloatForm: the tool window that holds a floating dock panel; closing
// it hides the panel, and activating it makes the panel the dock manager's active panel.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking
{
  [ToolboxItem(false)]
  public class FloatForm : Form
  {
    private DockManager dockManager;
    private DockPanel panel;

    public FloatForm()
    {
      FormBorderStyle = FormBorderStyle.SizableToolWindow;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
    }

    public DockManager DockManager
    {
      get { return dockManager; }
    }

    /// <summary>The layout record of the panel that floats in this form.</summary>
    public DevExpress.XtraBars.Docking.Helpers.DockLayout FloatLayout
    {
      get { return panel == null ? null : panel.DockLayout; }
    }

    internal void Attach(DockManager manager, DockPanel dockPanel)
    {
      dockManager = manager;
      panel = dockPanel;
    }

    protected override void OnActivated(EventArgs e)
    {
      base.OnActivated(e);
      if (dockManager != null && panel != null && panel.Parent == this)
        dockManager.ActivePanel = panel.ActiveChild ?? panel;
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);
      if (e.CloseReason == CloseReason.UserClosing && panel != null && panel.Parent == this)
      {
        e.Cancel = true;
        panel.Close();
      }
    }
  }
}
