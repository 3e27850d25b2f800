// Stand-in for the DevExpress XtraBars BarDockControl: the strip along a side of a form where bars dock, a ToolStripPanel.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
  [ToolboxItem(false)]
  public class BarDockControl : ToolStripPanel
  {
    private BarManager manager;

    public BarDockControl()
    {
      AutoSize = true;
    }

    public BarManager Manager
    {
      get { return manager; }
      set
      {
        manager = value;
        if (manager != null && !manager.DockControls.Contains(this))
          manager.DockControls.Add(this);
      }
    }

    /// <summary>The rows of bars docked here, top to bottom.</summary>
    public new DevExpress.XtraBars.Helpers.Docking.DockRowCollection Rows
    {
      get { return DevExpress.XtraBars.Helpers.Docking.DockRowCollection.FromPanel(this); }
    }

    public BarDockStyle DockStyle
    {
      get
      {
        switch (Dock)
        {
          case System.Windows.Forms.DockStyle.Left:
            return BarDockStyle.Left;
          case System.Windows.Forms.DockStyle.Right:
            return BarDockStyle.Right;
          case System.Windows.Forms.DockStyle.Bottom:
            return BarDockStyle.Bottom;
          case System.Windows.Forms.DockStyle.Top:
            return BarDockStyle.Top;
          default:
            return BarDockStyle.Standalone;
        }
      }
    }
  }
}
