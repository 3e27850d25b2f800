/*
 * Defines plain data holders for a tree table: double-click event arguments, hit-test results,
 * resize state that also records the column width when the resize began, and the row model with
 * its parent link, child lists and a per-row property bag. Apart from a row's flags, index, table,
 * child lists and bag, every value is fixed at construction.
 */
namespace Devart.SytaTor.ZalbeLia {
	using System;
	using System.Collections.Generic;
	using System.Drawing;

	using Devart.SytaTor.Utils.Controls;
	using Devart.SytaTor.Utils;
	using System.Windows.Forms;

#pragma warning disable 612, 618
	internal class TreeTableDoubleClickArgs : EventArgs {
		private Point position;
		private TreeTableRow row;
		private TreeTableColumn column;

		private int internalRowIndex;
		private int columnIndex;

		public TreeTableDoubleClickArgs(Point position, TreeTableRow row,
			TreeTableColumn column, int rowIndex, int columnIndex) {
			this.position = position;
			this.row = row;
			this.column = column;
			this.internalRowIndex = rowIndex;
			this.columnIndex = columnIndex;
		}

		public Point Position {
			get { return position; }
		}

		public TreeTableRow Row {
			get { return row; }
		}

		public TreeTableColumn Column {
			get { return column; }
		}

		private int InternalRowIndex {
			get { return internalRowIndex; }
		}

		public int ColumnIndex {
			get { return columnIndex; }
		}
	}

	/// <summary>
	/// Holds the same values as the double-click arguments, but InternalRowIndex is public here.
	/// </summary>
	internal class TreeTableHitInfo {
		private Point hitPoint;
		private TreeTableRow row;
		private TreeTableColumn column;

		private int internalRowIndex;
		private int columnIndex;

		public TreeTableHitInfo(Point point, TreeTableRow row, TreeTableColumn column, int rowIndex, int columnIndex) {
			hitPoint = point;
			this.row = row;
			this.column = column;
			this.internalRowIndex = rowIndex;
			this.columnIndex = columnIndex;
		}

		public Point HitPoint {
			get { return hitPoint; }
		}

		public TreeTableRow Row {
			get { return row; }
		}

		public TreeTableColumn Column {
			get { return column; }
		}

		public int InternalRowIndex {
			get { return internalRowIndex; }
		}

		public int ColumnIndex {
			get { return columnIndex; }
		}
	}

	internal class ResizeTableInfo : TreeTableHitInfo {
		private int widthBeforeResize;

		public ResizeTableInfo(Point point, TreeTableRow row, TreeTableColumn column, int rowIndex, int columnIndex)
			: base(point, row, column, rowIndex, columnIndex) {
			// The width is read once here, so later changes to the column do not alter it; a null
			// column throws NullReferenceException.
			widthBeforeResize = column.ActualWidth;
		}

		public int WidthBeforeResize {
			get { return widthBeforeResize; }
		}
	}

	public class TreeTableRow {
		object item;
		TreeTableRow parentRow;
		bool isExpanded;
		bool filterChildren;
		int index;
		TreeTable table;
		List<TreeTableRow> allChildren;
		List<TreeTableRow> filteredChildren;

		/// <summary>
		/// Creates a row with no parent.
		/// </summary>
		public TreeTableRow(object item)
			: this(item, null) {
		}

		public TreeTableRow(object item, TreeTableRow parentRow) {
			this.item = item;
			this.parentRow = parentRow;
		}

		public object Item {
			get { return item; }
		}

		public TreeTableRow ParentRow {
			get { return parentRow; }
		}

		public bool IsExpanded {
			get { return isExpanded; }
			set { isExpanded = value; }
		}

		public bool FilterChildren {
			get { return filterChildren; }
			set { filterChildren = value; }
		}

		public int Index {
			get { return index; }
			set { index = value; }
		}

		public TreeTable Table {
			get { return table; }
			set { table = value; }
		}

		/// <summary>
		/// All children and filtered children are separate lists, each null until assigned.
		/// </summary>
		public List<TreeTableRow> AllChildren {
			get { return allChildren; }
			set { allChildren = value; }
		}

		public List<TreeTableRow> FilteredChildren {
			get { return filteredChildren; }
			set { filteredChildren = value; }
		}

		/// <summary>
		/// Per-row named values: SetProperty adds or overwrites the entry for a name, and
		/// TryGetProperty returns false with null for a name never set.
		/// </summary>
		Dictionary<string, object> properties = new Dictionary<string, object>();

		internal bool TryGetProperty(string name, out object value) {
			return properties.TryGetValue(name, out value);
		}

		internal void SetProperty(string name, object value) {
			properties[name] = value;
		}
	}
}
