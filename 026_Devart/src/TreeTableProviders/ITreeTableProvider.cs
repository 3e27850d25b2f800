/*
 * Supplies a TreeTable and per-node data for it: children, expansion state, row and column counts,
 * and per-cell renderer, image index and typed value.
 */
using Devart.SytaTor.ZalbeLia;
using Renderers;
using System.Collections;

namespace TreeTableProviders
{
	internal interface ITreeTableProvider
	{
		TreeTable GetTreeTable();
		TreeTable GetTreeTableFor(object node);
		IList GetChildren(object node);
		int RowCount();
		int ColumnCount();
		CellRendererBase GetCellDisplay(object node, TreeTableColumn column);
		int GetImageIndex(object node, TreeTableColumn column);
		bool IsExpandable(object node);
		bool IsExpanded(object node);
		T GetCellValue<T>(object node, TreeTableColumn column);
	}
}
