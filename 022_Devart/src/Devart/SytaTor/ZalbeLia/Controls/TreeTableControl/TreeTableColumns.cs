/*
 * Keeps an ordered list of all tree table columns and a second list of just the Content columns in
 * the same relative order. Both lists are exposed through read-only wrappers that reflect later
 * changes. AddColumn and InsertColumn keep the two lists in step, while the left, center and right
 * indexes and UseHScroll are plain stored values.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl
{
	internal class TreeTableColumns
	{
		#region Fields

		private readonly List<TreeTableColumn> _columns;
		private readonly List<TreeTableColumn> _hscrollColumns;
		private readonly ReadOnlyCollection<TreeTableColumn> _columnsDataView;
		private readonly ReadOnlyCollection<TreeTableColumn> _hscrollColumnsDataView;
		private int _indexColumnLeft;
		private int _indexColumnCenter;
		private int _indexColumnRight;
		private bool _useHScroll;

		#endregion Fields

		#region .ctor's

		public TreeTableColumns()
		{
			_columns = new List<TreeTableColumn>();
			_columnsDataView = new ReadOnlyCollection<TreeTableColumn>(_columns);

			_hscrollColumns = new List<TreeTableColumn>();
			_hscrollColumnsDataView = new ReadOnlyCollection<TreeTableColumn>(_hscrollColumns);
		}

		#endregion .ctor's

		#region Properties

		public int IndexColumnLeft
		{
			get { return _indexColumnLeft; }
			set { _indexColumnLeft = value; }
		}

		public int IndexColumnCenter
		{
			get { return _indexColumnCenter; }
			set { _indexColumnCenter = value; }
		}

		public int IndexColumnRight
		{
			get { return _indexColumnRight; }
			set { _indexColumnRight = value; }
		}

		public bool UseHScroll
		{
			get { return _useHScroll; }
			set { _useHScroll = value; }
		}

		public ReadOnlyCollection<TreeTableColumn> Columns
		{
			get { return _columnsDataView; }
		}

		public ReadOnlyCollection<TreeTableColumn> HScrollColumns
		{
			get { return _hscrollColumnsDataView; }
		}

		#endregion Properties

		#region Methods

		public void AddColumn(TreeTableColumn column)
		{
			_columns.Add(column);
			if (column.Type == TreeTableColumnType.Content)
				_hscrollColumns.Add(column);
		}

		public void InsertColumn(int index, TreeTableColumn column)
		{
			_columns.Insert(index, column);
			if (column.Type == TreeTableColumnType.Content)
			{
				// Finds the next Content column after the inserted one and inserts before it in
				// the scroll list, or appends if there is none. For example, in [Nodes, A, B],
				// inserting C at 1 finds A at 2, so the scroll list [A, B] becomes [C, A, B].
				int hscrollIndex = _columns.FindIndex(index + 1, match => match.Type == TreeTableColumnType.Content);
				if (hscrollIndex < 0)
				{
					_hscrollColumns.Add(column);
				}
				else
				{
					var hscrollColumn = _columns[hscrollIndex];
					int insertIndex = _hscrollColumns.FindIndex(match => match == hscrollColumn);
					_hscrollColumns.Insert(insertIndex, column);
				}
			}
		}

		public TreeTableColumn SearchColumn(string name)
		{
			// Returns the first column whose name matches by ordinal comparison, or null if none
			// does.
			foreach (var col in _columns)
				if (col.Name == name)
					return col;

			return null;
		}

		#endregion Methods
	}
}
