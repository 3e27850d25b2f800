using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.ObjectModel;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>Represents a tree table with its list of columns.</summary>
	public class TreeTable
	{
        #region Fields

        private List<TreeTableColumn> _columns;
		private ReadOnlyCollection<TreeTableColumn> _readOnlyColumns;
        private List<TreeTableColumn> _strechColumns;
        private ReadOnlyCollection<TreeTableColumn> _readOnlyStrechColumns;

		internal int headerHeight;
		internal int rowHeight;
		internal int _minStrechColumnWidth;
		internal int scrollOffset;
		internal bool hasSparseColumns;

        #endregion Fields

        #region Constructors (1)

        /// <summary>Initializes a new instance of the TreeTable class.</summary>
        public TreeTable()        {
            _columns = new List<TreeTableColumn>();
			// These wrappers are views over the live lists, so they show later additions without
			// being rebuilt.
			_readOnlyColumns = new ReadOnlyCollection<TreeTableColumn>(_columns);
            _strechColumns = new List<TreeTableColumn>();
            _readOnlyStrechColumns = new ReadOnlyCollection<TreeTableColumn>(_strechColumns);
        }

        #endregion Constructors

        #region Properties (2)

        /// <summary>Gets a list of the columns.</summary>
        public ReadOnlyCollection<TreeTableColumn> Columns
        {
            get { return _readOnlyColumns; }
        }

        /// <summary>Gets a list of the streched columns.</summary>
        public ReadOnlyCollection<TreeTableColumn> StrechColumns
        {
            get { return _readOnlyStrechColumns; }
        } 

        #endregion Properties

        #region Methods (3)

        // Public Methods (3) 

        /// <summary>Adds a tree table column to the tree table.</summary>
        /// <param name="column">A <see cref="TreeTableColumn"/> that represents the column to add.</param>
        public void AddColumn(TreeTableColumn column)
        {
			// Stretch columns are appended in the same order as they appear in _columns.
			_columns.Add(column);
            if (column.SizeType == ColumnSizeType.Sparse)
			{
				_strechColumns.Add(column);
			}
        }

        /// <summary>Adds a tree table column to the tree table at the specified index.</summary>
        /// <param name="index">The index at which column should be inserted.</param>
        /// <param name="column">A <see cref="TreeTableColumn"/> that represents the column to add.</param>
        public void InsertColumn(int index, TreeTableColumn column)
        {
			_columns.Insert(index, column);
            
            // Keeps _strechColumns in the same relative order as _columns: the new column goes in
            // front of the first Sparse column after it, or at the end if there is none.
            if (column.SizeType == ColumnSizeType.Sparse)
			{
				//Check if sparse column already exists after this index.
				int startIndex = _columns.FindIndex(index + 1, delegate(TreeTableColumn match) { return match.SizeType == ColumnSizeType.Sparse; });
				if (startIndex < 0)
				{
					_strechColumns.Add(column);
				}
				else
				{
					TreeTableColumn sparseColumn = _columns[startIndex];

					// The sparse column was found in _columns, so it is also in _strechColumns,
					// provided every column was added through these methods.
					int newIndex = _strechColumns.FindIndex(delegate(TreeTableColumn match) { return match == sparseColumn; });
					_strechColumns.Insert(newIndex, column);
				}
			}
        }

        /// <summary>Gets the tree table column.</summary>
        /// <param name="columnName">Name of the column.</param>
        public TreeTableColumn GetColumn(string columnName)
        {
            // The name comparison is ordinal and case-sensitive; it returns the first column with
            // that name, or null if none matches.
            for (int i = 0; i < _columns.Count; i++)
            {
                TreeTableColumn column = _columns[i];
                if (column.Name == columnName)
                {
                    return column;
                }
            }
            return null;
        }

        #endregion Methods
    }

	/// <summary>Specifies values that indicate the type and value of a <see cref="TreeTableColumn"/> width.</summary>
	public struct TreeTableColumnWidth
	{
		#region Data members

		private int _width;
		private WidthValueType _widthType;

		#endregion

		#region Ctor

		/// <summary>Initializes a new instance of the TreeTableColumnWidth class.</summary>
		/// <param name="value">The value of the column width.</param>
		public TreeTableColumnWidth(int value)
			: this(value, WidthValueType.Pixel)
		{

		}
		
		/// <summary>Initializes a new instance of the TreeTableColumnWidth class.</summary>
		/// <param name="value">The value of the column width.</param>
		/// <param name="type">The type of the column width.</param>
		public TreeTableColumnWidth(int value, WidthValueType type)
		{
			// The field is given a value first because a struct constructor must assign every
			// field before calling a property setter.
			this._width = -1;
			this._widthType = type;

			this.Value = value;
		} 

		#endregion

		#region Properties

		/// <summary>Gets the value of the column width.</summary>
		public int Value
		{
			get { return _width; }
            set
            {
                // For Percent only the upper limit of 100 is enforced; negative values are
                // accepted whatever the width type.
                if (_widthType == WidthValueType.Percent)
                {
                    if (value > 100)
                    {
                        throw new ArgumentException("Unacceptable value for the property Width. Value is " + value);
                    }
                }

                _width = value;
            }
		}

		/// <summary>Gets the type of the column width.</summary>
		public WidthValueType WidthType
		{
			get { return _widthType; }
		}
		
		#endregion

		#region Methods

		/// <summary>Returns width in pixel.</summary>
		/// <param name="globalWidth">A width of the control that contains the column.</param>
		public int GetValueInPixel(int globalWidth)
		{
			if (_widthType != WidthValueType.Percent)
			{
				return _width;
			}
			
			// Percent of the container width, truncated: a globalWidth of 350 at 25 percent gives
			// 87.5, which becomes 87. Pixel widths are returned as they are.
			return (int)((double)globalWidth / 100 * _width);
		}
		
		#endregion
	}
}
