/*
 * Computes a grid column's best width with room for the sort glyph, and can pin the column's
 * minimum width to that value.
 */
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using DevExpress.Skins;
using DevExpress.Utils;

namespace Devart.SytaTor
{
	/// <summary>
	/// Provides extension methods for <see cref="GridColumn"/> class.
	/// </summary>
	public static class GridColumnExtensions
	{
		public static int GetBestWidth(this GridColumn column, DefaultBoolean checkSortingGlyph)
		{
			Guard.ArgumentNotNull(column, nameof(column));

			int bestWidth = column.GetBestWidth();

            // Room is added only for an unsorted, sortable column, and only when the caller passes
            // True or Default, since Default counts as true here.
            bool checkSortSymbol = column.SortOrder == ColumnSortOrder.None && checkSortingGlyph.ToBoolean(true);
			if (column.View.CanSortColumn(column) && checkSortSymbol)
			{
				var skin = SkinManager.Default.GetSkin(SkinProductId.Grid, (ISkinProvider)column.View); 
                var element = skin[GridSkins.SkinSortShape];
                bestWidth += element.Size.MinSize.Width + 1;
			}
			return bestWidth;
		}

		public static void SetBestMinSize(this GridColumn column)
		{
			// The old minimum is cleared first so it cannot hold Width above 1; the new MinWidth
			// is then set from the computed width.
			column.MinWidth = 0;
			column.Width = 1;
			column.MinWidth = column.GetBestWidth(DefaultBoolean.Default);
		}

    }
}
