/*
 * Column definition: name, size type, width limits, border, selectability, resizability and
 * paddings. Everything except the name can be changed after construction. ActualPosition,
 * ActualWidth and MeasuredWidth are internal values that start at 0 and are set from outside the
 * class.
 */
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia {
    public class TreeTableColumn {
        private string name;
        private ColumnSizeType sizeType;
        private TreeTableColumnWidth width;
        /// <summary>
        /// Starts at -1 pixels, the same value the two-argument constructor gives Width.
        /// </summary>
        private TreeTableColumnWidth minWidth = new TreeTableColumnWidth(-1);
        private TreeTableColumnWidth maxWidth = new TreeTableColumnWidth(-1);
        private ColumnBorder border;
        /// <summary>
        /// Columns start selectable and resizable unless these flags are cleared.
        /// </summary>
        private bool isSelectable = true;
        private bool isResizable = true;
        private int leftPadding;
        private int rightPadding;
        private int actualPosition;
        private int actualWidth;

        public TreeTableColumn(string name, ColumnSizeType sizeType, int width) {
            this.name = name;
            this.sizeType = sizeType;
            // A plain int width is always taken as pixels.
            this.width = new TreeTableColumnWidth(width);
        }

        public TreeTableColumn(string name, ColumnSizeType sizeType) : this(name, sizeType, -1) {
        }

        public string Name {
            get {
                return this.name;
            }
        }

        public ColumnSizeType SizeType {
            get {
                return this.sizeType;
            }
            // Setting this after the column is in a TreeTable does not update that table's
            // StrechColumns.
            set {
                this.sizeType = value;
            }
        }

        public TreeTableColumnWidth Width {
            get {
                return this.width;
            }
            // TreeTableColumnWidth is a struct, so the getter returns a copy. To change the width,
            // assign a new value here rather than setting Value on the returned copy.
            set {
                this.width = value;
            }
        }

        public TreeTableColumnWidth MinWidth {
            get {
                return this.minWidth;
            }
            set {
                this.minWidth = value;
            }
        }

        public TreeTableColumnWidth MaxWidth {
            get {
                return this.maxWidth;
            }
            set {
                this.maxWidth = value;
            }
        }

        public ColumnBorder Border {
            get {
                return this.border;
            }
            set {
                this.border = value;
            }
        }

        public bool IsSelectable {
            get {
                return this.isSelectable;
            }
            set {
                this.isSelectable = value;
            }
        }

        public bool IsResizable {
            get {
                return this.isResizable;
            }
            set {
                this.isResizable = value;
            }
        }

        public int LeftPadding {
            get {
                return this.leftPadding;
            }
            set {
                this.leftPadding = value;
            }
        }

        public int RightPadding {
            get {
                return this.rightPadding;
            }
            set {
                this.rightPadding = value;
            }
        }

        internal int ActualPosition {
            get {
                return this.actualPosition;
            }
            set {
                this.actualPosition = value;
            }
        }

        internal int ActualWidth {
            get {
                return this.actualWidth;
            }
            set {
                this.actualWidth = value;
            }
        }

        /// <summary>
        /// Stays 0 until assigned.
        /// </summary>
        internal int MeasuredWidth { get; set; }
    }
}
