using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;

namespace Devart.SytaTor
{
    /// <summary>
    /// Static class containing methods, extending <see cref="GridColumn"/> class.
    /// </summary>
    public static class GridColumnExtensions
    {
        /// <summary>
        /// Returns the best column width with the possibility of taking into account the sorting glyph size.
        /// </summary>
        /// <remarks>
        /// Extends a <see cref="GridColumn"/> class by the possibility of taking into account 
        /// the sorting glyph when calculation best column width.
        /// </remarks>
        /// <param name="column">The column.</param>
        /// <param name="checkSortingGlyph">Defines if the sorting glyph should be counted in the best width.</param>
        /// <returns>The column best width.</returns>
        public static int GetBestWidth(this GridColumn column, DefaultBoolean checkSortingGlyph)
        {
            // A null column fails here, before the view is touched.
            Guard.ArgumentNotNull(column, nameof(column));

            // Starts from the width the grid computes for the column itself.
            int width = column.GetBestWidth();
            bool isSorted = column.SortOrder == DevExpress.Data.ColumnSortOrder.None;
            // The glyph space is added only when the view allows sorting this column, the sort
            // check passes, and the caller's flag is not false. Default counts as true.
            bool needToCheckSorting = column.View.CanSortColumn(column) && isSorted && EnumExtensions.ToBoolean(checkSortingGlyph, true);
            if (needToCheckSorting)
            {
                // The glyph size comes from the grid skin of the column's own view, so it follows
                // the active look and feel.
                Skin skin = SkinManager.Default.GetSkin(SkinProductId.Grid, column.View);
                SkinElement skinElement = skin[GridSkins.SkinSortShape] as SkinElement;
                // The extra 1 leaves one pixel between the content and the sort shape.
                width += skinElement.Size.MinSize.Width + 1;
            }

            return width;
        }

        /// <summary>
        /// Sets the column's minimal width to one, which apt for the column's contents.
        /// </summary>
        /// <remarks>
        /// Sets the column minimal width to the value one so that its width can be set 
        /// to best value automatically. If the column width will be set to best using 
        /// <see cref="DevExpress.XtraGrid.Columns.GridColumn.BestFit"/> method without changing the minimal column width, 
        /// it will restore its minimal width value to the interrupted one set before such call. 
        /// </remarks>
        /// <param name="column">An instance of the column to set best minimal width for.</param>
        public static void SetBestMinSize(this GridColumn column)
        {
            // The minimum is dropped first; otherwise setting Width below the old minimum would be
            // ignored.
            column.MinWidth = 0;
            // Shrinks the column so the best width is measured from the content rather than the
            // current size.
            column.Width = 1;
            // Default is passed, so the sorting glyph is counted under the same rules as
            // GetBestWidth.
            column.MinWidth = column.GetBestWidth(DefaultBoolean.Default);
        }
    }
}
