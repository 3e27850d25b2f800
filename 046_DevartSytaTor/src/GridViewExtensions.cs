using DevExpress.XtraGrid.Views.Grid;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System.Reflection;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;

namespace Devart.SytaTor
{
	/// <summary>
	/// Provides extension methods for <see cref="GridView"/> class.
	/// </summary>
	public static class GridViewExtensions
	{
		/// <summary>
		/// Determines whether the last cell of the last row the grid is focused.
		/// </summary>
		/// <returns>true if last cell of the last row is focused; otherwise false.</returns>
		public static bool IsLastCellFocused(this GridView view)
		{
			//Is last column and not new item
			if ((view.FocusedColumn == null)
			    || (view.FocusedRowHandle == GridControl.InvalidRowHandle)
			    || view.FocusedColumn.VisibleIndex != view.VisibleColumns.Count - 1)
				return false;
			
			// When the new item row sits at the bottom, it is the last cell that Tab reaches, so
			// it decides the result in place of IsLastRow.
			if (view.OptionsView.NewItemRowPosition == NewItemRowPosition.Bottom)
				return view.IsNewItemRow(view.FocusedRowHandle);
			
			return view.IsLastRow;
		}
		
		/// <summary>
		/// Determines whether the first cell of the first row the grid is focused.
		/// </summary>
		/// <returns>true if first cell of the first row is focused; otherwise false.</returns>
		public static bool IsFirstCellFocused(this GridView view)
		{
			//Is first column and not new item
			if ((view.FocusedColumn == null)
			    || (view.FocusedRowHandle == GridControl.InvalidRowHandle)
			    || view.FocusedColumn.VisibleIndex != 0)
				return false;
			
			// When the new item row sits at the top, it is the first cell that Shift+Tab reaches.
			if (view.OptionsView.NewItemRowPosition == NewItemRowPosition.Top)
				return view.IsNewItemRow(view.FocusedRowHandle);
			
			return view.IsFirstRow;
		}
		
		public static void AllowNavigateOutside(this GridView gridView)
		{
			// The method name is read once through a nested Control subclass, so nameof can refer
			// to the protected ProcessDialogKey.
			string methodName = Dummy.ProcessDialogKeyMethodName;
			gridView.GridControl.ProcessGridKey += delegate(object s, KeyEventArgs e) {
				if (!gridView.OptionsNavigation.UseTabKey || e.KeyCode != Keys.Tab 
				    || gridView.GridControl.FocusedView != gridView)
					return;
				
				// Tab on the last cell or Shift+Tab on the first cell is passed to the parent's
				// ProcessDialogKey, so focus leaves the grid instead of wrapping around inside it.
				if ((gridView.IsLastCellFocused() && e.Modifiers == Keys.None) || (gridView.IsFirstCellFocused() && e.Modifiers == Keys.Shift))  {
					// This call needs the grid to have a parent control; reflection is used
					// because ProcessDialogKey is not public.
					gridView.GridControl.Parent.GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance)
									.Invoke(gridView.GridControl.Parent, new object[] { e.KeyData });
					e.Handled = true;
				}
			};
		}

		public static void SetFindFilterColumns(this GridView gridView, params string[] allowedColumns)
		{
			// FindFilterColumns takes a semicolon-separated list of field names.
			gridView.OptionsFind.FindFilterColumns = string.Join(";", allowedColumns);
		}
		
		public static void SetColumnsMinWidthByCaption(this GridView gridView)
		{
			int bestFitMaxRowCount = gridView.BestFitMaxRowCount;
			try
			{
				foreach (GridColumn column in gridView.Columns)
				{
					column.MinWidth = 0;
				}
				
				// With a row count of 0, BestFitColumns sizes each column by its caption alone and
				// ignores the cell data.
				gridView.BestFitMaxRowCount = 0;
				gridView.BestFitColumns();
				
				foreach (GridColumn column in gridView.Columns)
				{
					column.MinWidth = column.Width;
				}
			}
			finally
			{
				// The previous best-fit row count is restored even if sizing throws.
				gridView.BestFitMaxRowCount = bestFitMaxRowCount;
			}
		}

		public static bool HasFreeColumnsSpace(this GridView gridView)
		{
			return gridView.ViewInfo.ViewRects.ColumnTotalWidth < gridView.ViewInfo.ViewRects.ColumnPanelWidth;
		}

		private class Dummy
			: Control
		{
			public static string ProcessDialogKeyMethodName
			{
				get { return nameof(ProcessDialogKey); }
			}
		}
	}
}
