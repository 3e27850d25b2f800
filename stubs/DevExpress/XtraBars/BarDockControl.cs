// Stand-in for the DevExpress XtraBars BarDockControl: the strip along a side of a form where bars dock, a ToolStripPanel.
using System.ComponentModel;
using System.Drawing;
using System.Linq;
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

    /// <summary>
    /// Stacks the shown strips of a top or bottom dock in rows by their bars' DockRow, left to right by DockCol, and
    /// takes their height. Mono's ToolStripPanel ignores the row a strip joins at, stacks strips in the order they
    /// came and gives a hidden strip a row too, so a toolbar joined before the main menu hid the menu.
    /// </summary>
    protected override void OnLayout(LayoutEventArgs e)
    {
      if (Orientation != Orientation.Horizontal)
      {
        base.OnLayout(e);
        return;
      }
      int top = 0;
      ToolStrip[] strips = Controls.OfType<ToolStrip>().ToArray();
      foreach (ToolStrip strip in strips.Where(strip => !Shown(strip)))
        strip.Location = Point.Empty;
      foreach (IGrouping<int, ToolStrip> row in strips.Where(Shown).OrderBy(strip => strip.Tag is Bar ? ((Bar)strip.Tag).DockCol : 0)
        .GroupBy(strip => strip.Tag is Bar ? ((Bar)strip.Tag).DockRow : 0).OrderBy(row => row.Key))
      {
        int left = 0;
        foreach (ToolStrip strip in row)
        {
          strip.Bounds = new Rectangle(left, top, strip.Stretch ? Width : strip.GetPreferredSize(Size.Empty).Width, strip.Height);
          left += strip.Width;
        }
        top += row.Max(strip => strip.Height);
      }
      if (Height != top)
        Height = top;
    }

    /// <summary>A bar's strip is shown when the bar is, whether or not the form is shown yet.</summary>
    private static bool Shown(ToolStrip strip)
    {
      return strip.Tag is Bar ? ((Bar)strip.Tag).Visible : strip.Visible;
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
