using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace Devart.SytaTor
{
    /// <summary>
    /// Static class containing methods, extending <see cref="GridView"/> class.
    /// </summary>
    public static class GridViewExtensions
    {
        #region Helper methods

        /// <summary>
        /// Helper class to resolve <see cref="System.Windows.Forms.Control.ProcessDialogKey"/> protected method name.
        /// </summary>
        private class MyControl : Control
        {
            /// <summary>
            /// Gives the name of the protected Control.ProcessDialogKey, which nameof can reach
            /// only from inside a Control subclass.
            /// </summary>
            public static string ProcessDialogKeyName
            {
                get { return nameof(ProcessDialogKey); }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Allows navigate outside a <see cref="GridView"/> when focus is on first or last <see cref="GridCell"/> and pressed <c>Tab</c> or <c>Shift+Tab</c>.
        /// </summary>
        /// <param name="gridView">The <see cref="GridView"/> instance to allow outside navigation.</param>
        public static void AllowNavigateOutside(this GridView gridView)
        {
            //Subscribe to the GridControl.ProcessGridKey event to check whether focus is at the first or last cell.
            string methodName = MyControl.ProcessDialogKeyName;
            // Each call adds another handler, so this should run once per view.
            gridView.GridControl.ProcessGridKey += (s, e) =>
            {
                // Acts only on Tab in this exact view while the view uses Tab for cell navigation.
                // Other keys and nested views keep the grid's own handling.
                if (!gridView.OptionsNavigation.UseTabKey || e.KeyCode != Keys.Tab || gridView.GridControl.FocusedView != gridView)
                    return;
            
                // Tab leaves after the last cell and Shift+Tab leaves before the first. Everywhere
                // else Tab keeps moving between cells.
                if ((gridView.IsLastCellFocused() && e.Modifiers == Keys.None) || (gridView.IsFirstCellFocused() && e.Modifiers == Keys.Shift))
                {
                    //Navigate focus to the outside container. It will be moved by container logic.
                    gridView.GridControl.Parent.GetType()
                        .GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(gridView.GridControl.Parent, new object[] { e.KeyData });
                    // Marks the key as handled so the grid does not also move its own focus after
                    // the parent has taken it.
                    e.Handled = true;
                }
            };
        }

        /// <summary>
        /// Sets the <see cref="ColumnViewOptionsFind.FindFilterColumns"/> property allows column to filter
        /// </summary>
        /// <param name="gridView">The grid view instance.</param>
        /// <param name="allowedColumns">An array of column names which can be used for filter.</param>
        public static void SetFindFilterColumns(this GridView gridView, params string[] allowedColumns)
        {
            // Column names are joined with ';'. An empty array gives an empty string.
            gridView.OptionsFind.FindFilterColumns = string.Join(";", allowedColumns);
        }

        /// <summary>
        /// Recalculates the columns width based on the columns content and sets it as minimal width to each the column.
        /// </summary>
        /// <param name="gridView">The grid view instance.</param>
        /// <remarks>
        ///  Considers the actual grid's <see cref="GridView.BestFitMaxRowCount"/> value while calculating width.
        /// </remarks>
        public static void SetColumnsMinWidthByCaption(this GridView gridView)
        {
            // The row limit is saved and restored in finally, so the view's setting survives even
            // if best-fit throws.
            int bestFitRowCount = gridView.BestFitMaxRowCount;
            try
            {
                foreach (GridColumn column in gridView.Columns)
                {
                    // Minimums are cleared first so BestFitColumns can also shrink columns below
                    // their old minimum.
                    column.MinWidth = 0;
                }

                // A row count of 0 is passed to BestFitColumns along with the other changes.
                gridView.BestFitMaxRowCount = 0;
                gridView.BestFitColumns();

                foreach (GridColumn column in gridView.Columns)
                {
                    // Each fitted width becomes that column's floor, so the user cannot drag it
                    // narrower.
                    column.MinWidth = column.Width;
                }
            }
            finally
            {
                gridView.BestFitMaxRowCount = bestFitRowCount;
            }
        }

        /// <summary>
        /// Returns true when focused cell is the last in the last row and can be navigated outside. 
        /// </summary>
        /// <param name="view">The <see cref="GridView"/> instance.</param>
        public static bool IsLastCellFocused(this GridView view)
        {
            // True only when a column and a valid row are focused and the column is the last
            // visible one. When the new item row sits at the bottom, it counts as the last row.
            return view.FocusedColumn != null && view.FocusedRowHandle != GridControl.InvalidRowHandle && 
                view.FocusedColumn.VisibleIndex == view.VisibleColumns.Count - 1 && (view.OptionsView.NewItemRowPosition == NewItemRowPosition.Bottom ? 
                view.IsNewItemRow(view.FocusedRowHandle) : view.IsLastRow);
        }

        /// <summary>
        /// Returns true when focused cell is the first in the first row and can be navigated outside. 
        /// </summary>
        /// <param name="view">The <see cref="GridView"/> instance.</param>
        public static bool IsFirstCellFocused(this GridView view)
        {
            // Mirror of IsLastCellFocused: first visible column, with the new item row counting as
            // first when it sits at the top.
            return view.FocusedColumn != null && view.FocusedRowHandle != GridControl.InvalidRowHandle && 
                view.FocusedColumn.VisibleIndex == 0 && (view.OptionsView.NewItemRowPosition == NewItemRowPosition.Top ?
                view.IsNewItemRow(view.FocusedRowHandle) : view.IsFirstRow);
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Determines whether columns freely fit in the view area.
        /// </summary>
        /// <param name="gridView">The grid view instance.</param>
        /// <returns>True if columns freely fit and false otherwise.</returns>
        public static bool HasFreeColumnsSpace(this GridView gridView)
        {
            // Uses the view info of the current layout, so the result reflects the last layout
            // pass.
            var viewInfo = (GridViewInfo)gridView.GetViewInfo();
            // Equal widths count as not fitting freely; a strictly smaller total is required.
            return viewInfo.ViewRects.ColumnTotalWidth < viewInfo.ViewRects.ColumnPanelWidth;
        }
        #endregion
    }
}
