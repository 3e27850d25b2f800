/*
 * Grid view that flags the focused row as modified only while editing, allows editors only on a
 * visible grid, and uses the focused value as selected data.
 */
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.Handler;

namespace Devart.SytaTor.QueryBuilder
{
	public class SelectionGridView : GridView
	{
		public override bool FocusedRowModified => base.FocusedRowModified && State == GridState.Editing;

		protected override object GetSelectedData() => GetFocusedValue();

		public override bool CanShowEditor => GridControl.Visible && base.CanShowEditor;

		public override void ResetCursor()
		{
			// Keeps a non-default control cursor rather than resetting it.
			if (GridControl.Cursor == Cursors.Default)
				base.ResetCursor();
			else
				SetCursor(GridControl.Cursor);
		}
	}
}
