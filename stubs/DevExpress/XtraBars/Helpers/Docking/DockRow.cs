// Stand-in for the DevExpress XtraBars.Helpers.Docking rows (DockRow, DockRowObject, DockRowCollection): the rows of a bar dock
// control, top to bottom, each holding the bars docked in it from left to right, read from the tool strip panel's rows.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using DevExpress.XtraBars.Utils;

namespace DevExpress.XtraBars.Helpers.Docking
{
  public class DockRowObject
  {
    public DockRowObject(IDockableObject dockable)
    {
      Dockable = dockable;
    }

    public IDockableObject Dockable { get; private set; }
  }

  public class DockRow : ReadOnlyCollection<DockRowObject>
  {
    public DockRow(IList<DockRowObject> objects) : base(objects)
    {
    }
  }

  public class DockRowCollection : ReadOnlyCollection<DockRow>
  {
    public DockRowCollection(IList<DockRow> rows) : base(rows)
    {
    }

    /// <summary>The rows of a tool strip panel: the bars whose tool strips stand in each row, by position.</summary>
    internal static DockRowCollection FromPanel(ToolStripPanel panel)
    {
      List<DockRow> rows = new List<DockRow>();
      foreach (ToolStripPanelRow panelRow in panel.Rows)
      {
        List<Control> controls = new List<Control>(panelRow.Controls);
        controls.Sort((a, b) => panel.Orientation == Orientation.Horizontal ? a.Left.CompareTo(b.Left) : a.Top.CompareTo(b.Top));
        List<DockRowObject> objects = new List<DockRowObject>();
        foreach (Control control in controls)
        {
          IDockableObject dockable = control.Tag as IDockableObject;
          if (dockable != null)
            objects.Add(new DockRowObject(dockable));
        }
        rows.Add(new DockRow(objects));
      }
      return new DockRowCollection(rows);
    }
  }
}
