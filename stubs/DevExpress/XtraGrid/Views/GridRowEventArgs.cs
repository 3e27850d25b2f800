// Stand-in for DevExpress.XtraGrid.Views.Grid's CustomMasterRowEventArgs (a master row and the index of its detail relation)
// and RowCellClickEventArgs (a click on a cell: its row and column).
using System;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Grid
{
  public class CustomMasterRowEventArgs : EventArgs
  {
    public CustomMasterRowEventArgs(int rowHandle, int relationIndex)
    {
      RowHandle = rowHandle;
      RelationIndex = relationIndex;
    }

    public int RowHandle { get; private set; }

    public int RelationIndex { get; private set; }
  }

  public delegate void CustomMasterRowEventHandler(object sender, CustomMasterRowEventArgs e);

  public class RowCellClickEventArgs : MouseEventArgs
  {
    public RowCellClickEventArgs(MouseEventArgs e, int rowHandle, GridColumn column) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
    {
      RowHandle = rowHandle;
      Column = column;
    }

    public int RowHandle { get; private set; }

    public GridColumn Column { get; private set; }

    public bool Handled { get; set; }
  }

  public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);
}
