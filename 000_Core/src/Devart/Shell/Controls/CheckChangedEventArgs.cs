using System;
using DevExpress.XtraGrid.Columns;

namespace Devart.Shell.Controls
{
  /// <summary>A row's check box in a check column was checked or cleared.</summary>
  public class CheckChangedEventArgs : EventArgs
  {
    public CheckChangedEventArgs(GridColumn column, int rowHandle, bool isChecked)
    {
      Column = column;
      RowHandle = rowHandle;
      Checked = isChecked;
    }

    public GridColumn Column { get; private set; }

    public int RowHandle { get; private set; }

    public bool Checked { get; private set; }

    public System.Windows.Forms.CheckState CheckState
    {
      get { return Checked ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked; }
    }
  }
}
