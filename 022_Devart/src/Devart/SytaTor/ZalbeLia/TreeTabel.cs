/*
 * Holds the column model of a tree table. TreePath copies a sequence of objects into its own
 * array. TreeTable keeps every column in display order, plus a second list of the Sparse-sized
 * columns in the same relative order. TreeTableColumnWidth stores a pixel or percent amount and
 * converts percent to pixels against a given total. TreeTableColumn holds a column's configured
 * widths, flags and padding next to the pixel values the layout writes. Columns must go through
 * AddColumn or InsertColumn so the two lists stay in step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Devart.SytaTor.ZalbeLia
{
    public class TreePath
    {
        /// <summary>
        /// Stays null when built from a null or empty array, or from a null list, so Items can
        /// return null; IsEmpty treats null and zero length alike.
        /// </summary>
        object[] _path;

        /// <summary>
        /// Copies the arguments, so later changes to the caller's array do not reach this path.
        /// </summary>
        public TreePath(params object[] path)
        {
            if (path != null && path.Length > 0)
            {
                _path = new object[path.Length];
                System.Array.Copy(path, _path, path.Length);
            }
        }

        /// <summary>
        /// A non-null empty list still yields a zero-length array rather than null.
        /// </summary>
        public TreePath(IList list)
        {
            if (list != null)
            {
                _path = new object[list.Count];
                list.CopyTo(_path, 0);
            }
        }

        /// <summary>
        /// Returns the internal array itself, not a copy, so its elements can be changed through
        /// this property.
        /// </summary>
        public object[] Items => _path;

        public bool IsEmpty => (_path == null || _path.Length == 0);
    }

    public class TreeTable
    {
        // Layout state that TreeTableControl fills in when it arranges the table.
        internal int Level;
        internal int ActualPosition;
        internal int ActualWidth;
        internal int PreferredWidth;
        internal bool IsArranged;

        internal bool _isLayoutValid;

        internal int _xScrollPos;

        internal int _allColumnsWidth;

        internal int _columnWidthWithoutStrech;

        internal int _lastStrechColumnWidth;

        List<TreeTableColumn> _columns;

        ReadOnlyCollection<TreeTableColumn> _columnsReadOnly;

        /// <summary>
        /// Subset of _columns whose SizeType was Sparse when they were added. Changing SizeType
        /// afterwards does not move a column into or out of this list.
        /// </summary>
        List<TreeTableColumn> _strechColumns;

        ReadOnlyCollection<TreeTableColumn> _strechColumnsReadOnly;

        public TreeTable()
        {
            _columns = new System.Collections.Generic.List<TreeTableColumn>();
            // The wrapper is a live view of the list, so later adds show through it without
            // rebuilding.
            _columnsReadOnly = new System.Collections.ObjectModel.ReadOnlyCollection<TreeTableColumn>(_columns);

            _strechColumns = new System.Collections.Generic.List<TreeTableColumn>();
            _strechColumnsReadOnly = new System.Collections.ObjectModel.ReadOnlyCollection<TreeTableColumn>(_strechColumns);
        }

        public ReadOnlyCollection<TreeTableColumn> Columns => _columnsReadOnly;

        public ReadOnlyCollection<TreeTableColumn> StrechColumns => _strechColumnsReadOnly;

        /// <summary>
        /// The column is appended last, so appending it to the stretch list also keeps that list in
        /// column order.
        /// </summary>
        public void AddColumn(TreeTableColumn column)
        {
            _columns.Add(column);
            if (column.SizeType == ColumnSizeType.Sparse)
            {
                _strechColumns.Add(column);
            }
        }

        /// <summary>
        /// Keeps StrechColumns in column order by putting a new Sparse column before the next
        /// Sparse column that follows it, or last if none follows. Example: columns [A*, B, C*]
        /// with stretch [A, C]; inserting D* at 1 gives [A, D, B, C]. The search from index 2 finds
        /// C, C sits at stretch index 1, and the stretch list becomes [A, D, C]. A bad index throws
        /// from List.Insert before either list changes.
        /// </summary>
        public void InsertColumn(int index, TreeTableColumn column)
        {
            _columns.Insert(index, column);
            if (column.SizeType == ColumnSizeType.Sparse)
            {
                // The search starts past the inserted column so it does not find itself; when the
                // column is last, startIndex equals Count and FindIndex returns -1.
                int strechIndex = _columns.FindIndex(index + 1, delegate(TreeTableColumn match) { return match.SizeType == ColumnSizeType.Sparse; });
                if (strechIndex < 0)
                {
                    _strechColumns.Add(column);
                }
                else
                {
                    TreeTableColumn nextSrechColumn = _columns[strechIndex];
                    int itemIndex = _strechColumns.FindIndex(delegate(TreeTableColumn match) { return match == nextSrechColumn; });
                    _strechColumns.Insert(itemIndex, column);
                }
            }
        }

        /// <summary>
        /// Linear search with ordinal string equality; the first match wins if names repeat, and
        /// null is returned when nothing matches.
        /// </summary>
        public TreeTableColumn GetColumn(string columnName)
        {
            for (int i = 0; i < _columns.Count; i++)
            {
                TreeTableColumn col = _columns[i];
                if (col.Name == columnName)
                {
                    return col;
                }
            }
            return null;
        }
    }

    public struct TreeTableColumnWidth
    {
        int _value;
        WidthValueType _type;

        public TreeTableColumnWidth(int value) : this(value, WidthValueType.Pixel) { }

        public TreeTableColumnWidth(int value, WidthValueType type)
        {
            // The struct fields must all be assigned before the Value setter can run, and _type
            // must come first because the setter checks it.
            _value = -1;
            _type = type;
            Value = value;
        }

        public int Value
        {
            get { return _value; }
            set
            {
                // Only Percent values above 100 are rejected. Negative values, such as the -1
                // defaults in TreeTableColumn, and any pixel value pass.
                if ((_type == WidthValueType.Percent) && (value > 100))
                {
                    throw new System.ArgumentException("Unacceptable value for the property Width. Value is " + value.ToString());
                }
                _value = value;
            }
        }

        public WidthValueType WidthType => _type;

        public int GetValueInPixel(int globalWidth)
        {
            // Any type other than Percent returns the stored amount unchanged and ignores
            // globalWidth.
            if (_type != WidthValueType.Percent)
            {
                return _value;
            }
            // The fraction is truncated toward zero: 333 wide at 50 percent gives 3.33 * 50 =
            // 166.5, returned as 166.
            return (int)((double)globalWidth / 100f * _value);
        }
    }

    public class TreeTableColumn
    {
        // Computed by TreeTableControl's layout pass; MeasuredWidth is the content width its cells measured.
        internal int ActualPosition;
        internal int ActualWidth;
        internal int MeasuredWidth;

        string _name;

        ColumnSizeType _sizeType;

        TreeTableColumnWidth _width;

        /// <summary>
        /// Min and max default to -1 pixels, the same value the two-argument constructor uses for
        /// Width.
        /// </summary>
        TreeTableColumnWidth _minWidth = new TreeTableColumnWidth(-1);

        TreeTableColumnWidth _maxWidth = new TreeTableColumnWidth(-1);

        ColumnBorder _border;

        bool _isSelectable = true;

        bool _isResizable = true;

        int _leftPadding;

        int _rightPadding;

        /// <summary>
        /// The drawing widths are pixel values written through the internal setters below; they are
        /// separate from the configured Width, MinWidth and MaxWidth.
        /// </summary>
        int _pixelWidth;

        int _minPixelWidth;

        int _maxPixelWidth;

        public TreeTableColumn(string name, ColumnSizeType sizeType, int width)
        {
            _name = name;
            _sizeType = sizeType;
            // A width passed here is always taken as pixels; percent widths need the Width setter.
            _width = new TreeTableColumnWidth(width);
        }

        public TreeTableColumn(string name, ColumnSizeType sizeType) : this(name, sizeType, -1) { }

        public string Name => _name;

        public ColumnSizeType SizeType
        {
            get { return _sizeType; }
            set { _sizeType = value; }
        }

        public TreeTableColumnWidth Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public TreeTableColumnWidth MinWidth
        {
            get { return _minWidth; }
            set { _minWidth = value; }
        }

        public TreeTableColumnWidth MaxWidth
        {
            get { return _maxWidth; }
            set { _maxWidth = value; }
        }

        public ColumnBorder Border
        {
            get { return _border; }
            set { _border = value; }
        }

        public bool IsSelectable
        {
            get { return _isSelectable; }
            set { _isSelectable = value; }
        }

        public bool IsResizable
        {
            get { return _isResizable; }
            set { _isResizable = value; }
        }

        public int LeftPadding
        {
            get { return _leftPadding; }
            set { _leftPadding = value; }
        }

        public int RightPadding
        {
            get { return _rightPadding; }
            set { _rightPadding = value; }
        }

        internal int GetDrawingWidth() => _pixelWidth;

        internal void SetDrawingWidth(int value)
        {
            _pixelWidth = value;
        }

        internal int GetDrawingMinWidth() => _minPixelWidth;

        internal void SetDrawingMinWidth(int value)
        {
            _minPixelWidth = value;
        }

        internal int GetDrawingMaxWidth() => _maxPixelWidth;

        internal void SetDrawingMaxWidth(int value)
        {
            _maxPixelWidth = value;
        }
    }
}
