// Stand-in for the DevExpress XtraBars BarDockInfo: where a bar docks (side, row, column, offset), handed to Bar.ApplyDocking.
using System.Drawing;

namespace DevExpress.XtraBars
{
  public class BarDockInfo
  {
    public BarDockInfo(BarDockStyle dockStyle, int dockRow, int dockCol, int offset)
    {
      DockStyle = dockStyle;
      DockRow = dockRow;
      DockCol = dockCol;
      Offset = offset;
    }

    public BarDockStyle DockStyle { get; private set; }

    public int DockRow { get; private set; }

    public int DockCol { get; private set; }

    public int Offset { get; private set; }
  }
}
