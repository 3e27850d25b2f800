// Stand-in for the DevExpress XtraVerticalGrid.Events custom-draw event arguments of row header and value cells.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraVerticalGrid.Events
{
  public abstract class CustomDrawRowCellEventArgs : EventArgs
  {
    protected CustomDrawRowCellEventArgs(Graphics graphics, Rectangle bounds, GridItem row, AppearanceObject appearance)
    {
      Graphics = graphics;
      Bounds = bounds;
      Row = row;
      Appearance = appearance;
    }

    public Graphics Graphics { get; private set; }

    public Rectangle Bounds { get; private set; }

    /// <summary>The grid item (row) drawn, or null when no row is selected.</summary>
    public GridItem Row { get; private set; }

    public AppearanceObject Appearance { get; private set; }

    public bool Handled { get; set; }
  }

  public class CustomDrawRowHeaderCellEventArgs : CustomDrawRowCellEventArgs
  {
    public CustomDrawRowHeaderCellEventArgs(Graphics graphics, Rectangle bounds, GridItem row, AppearanceObject appearance)
      : base(graphics, bounds, row, appearance)
    {
    }

    public string Caption
    {
      get { return Row == null ? string.Empty : Row.Label; }
    }
  }

  public class CustomDrawRowValueCellEventArgs : CustomDrawRowCellEventArgs
  {
    public CustomDrawRowValueCellEventArgs(Graphics graphics, Rectangle bounds, GridItem row, AppearanceObject appearance)
      : base(graphics, bounds, row, appearance)
    {
    }

    public object CellValue
    {
      get { return Row == null ? null : Row.Value; }
    }
  }

  public delegate void CustomDrawRowHeaderCellEventHandler(object sender, CustomDrawRowHeaderCellEventArgs e);

  public delegate void CustomDrawRowValueCellEventHandler(object sender, CustomDrawRowValueCellEventArgs e);
}
