/*
 * Immutable result of locating a point in the list: the point itself, the TablesListNode and
 * ColumnInfo found there, and their row and column indices, all fixed at construction and only
 * read back through getters.
 */
namespace Ind8
{
	internal class HitInfo
	{
		private System.Drawing.Point location;
		private readonly TablesListNode node;
		private readonly ColumnInfo column;
		private readonly int rowIndex;
		private readonly int columnIndex;
		public HitInfo(System.Drawing.Point hitLocation, TablesListNode hitNode, ColumnInfo hitColumn, int hitRowIndex, int hitColumnIndex){
			location = hitLocation;
			node = hitNode;
			column = hitColumn;
			rowIndex = hitRowIndex;
			columnIndex = hitColumnIndex;
		}
		public System.Drawing.Point GetLocation() {
			return location;
		}
		public TablesListNode GetNode() {
			return node;
		}
		public ColumnInfo GetColumn() {
			return column;
		}
		public int GetRowIndex() {
			return rowIndex;
		}
		public int GetColumnIndex() {
			return columnIndex;
		}
	}
}
