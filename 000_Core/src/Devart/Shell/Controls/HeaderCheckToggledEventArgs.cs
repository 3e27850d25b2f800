using System;
using DevExpress.XtraGrid.Columns;

namespace Devart.Shell.Controls
{
  /// <summary>The check box in a check column's header is toggled: all rows take its state.</summary>
  public class HeaderCheckToggledEventArgs : EventArgs
  {
    public HeaderCheckToggledEventArgs(GridColumn column, bool isChecked)
    {
      Column = column;
      Checked = isChecked;
    }

    public GridColumn Column { get; private set; }

    public bool Checked { get; private set; }
  }
}
