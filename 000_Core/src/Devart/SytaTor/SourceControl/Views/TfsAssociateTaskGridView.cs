using System;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;

namespace Devart.SytaTor.SourceControl.Views
{
  /// <summary>
  /// The grid view of the work items a TFS check-in is associated with (TfsAssociateTaskControl): it tells whether
  /// the focused row is the last data row, so that deleting it shows the new-item row again.
  /// </summary>
  internal class TfsAssociateTaskGridView : GridView
  {
    public bool IsLastVisibleRow
    {
      get { return RowCount > 0 && FocusedRowHandle == RowCount - 1; }
    }

    /// <summary>Raised when the user cancels the edit of the current row (Esc outside an open editor).</summary>
    public event EventHandler UpdateCurrentRowCanceled;

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      if (e.KeyCode == Keys.Escape && UpdateCurrentRowCanceled != null)
        UpdateCurrentRowCanceled(this, EventArgs.Empty);
    }
  }
}
