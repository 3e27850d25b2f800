/*
 * Describes one column of a tree table: its name, how it is sized, its width limits, border,
 * padding and whether it can be selected or resized. The constructors set only the name, size type
 * and width, and every other setting keeps its field default until a property sets it. Every
 * setter stores its value as given, with no checks. The display, sort and render positions can be
 * read and set only through internal methods.
 */
namespace Devart.SytaTor.ZalbeLia
{
    public class TreeTableColumn  
    {
        private string name;

        /// <summary>
        /// Min and max width both start as TreeTableColumnWidth(-1), the same value the
        /// two-argument constructor gives the width. Nothing compares them with each other or with
        /// Width, so a min above the max is stored as is.
        /// </summary>
        private TreeTableColumnWidth minWidth = new TreeTableColumnWidth(-1);

        private TreeTableColumnWidth maxWidth = new TreeTableColumnWidth(-1);

        private ColumnSizeType sizeType;

        private TreeTableColumnWidth width;

        private ColumnBorder border;

        /// <summary>
        /// Both flags start true, so a new column is selectable and resizable until a setter
        /// changes them.
        /// </summary>
        private bool isSelectable = true;

        private bool isResizable = true;

        private int leftPadding;

        private int rightPadding;

        /// <summary>
        /// The three index fields start at zero and have no public properties.
        /// </summary>
        private int displayIndex;

        private int sortIndex;

        private int renderIndex;

        /// <summary>
        /// Wraps the raw int in a new TreeTableColumnWidth, so the width field is never left unset.
        /// The name is stored without a null check and is readable through Name but cannot be
        /// changed.
        /// </summary>
        public TreeTableColumn(string name, ColumnSizeType sizeType, int width)
        {
            this.name = name;
            this.sizeType = sizeType;
            this.width = new TreeTableColumnWidth(width);
        }

        /// <summary>
        /// Chains to the three-argument constructor with width -1.
        /// </summary>
        public TreeTableColumn(string name, ColumnSizeType sizeType) : this(name, sizeType, -1)
        {
        }

        public string Name => name;

        public ColumnSizeType SizeType
        {
            get
            {
                return sizeType;
            }

            set
            {
                sizeType = value;
            }
        }

        public TreeTableColumnWidth Width
        {
            get
            {
                return width;
            }

            set
            {
                width = value;
            }
        }

        public TreeTableColumnWidth MinWidth
        {
            get
            {
                return minWidth;
            }

            set
            {
                minWidth = value;
            }
        }

        public TreeTableColumnWidth MaxWidth
        {
            get
            {
                return maxWidth;
            }

            set
            {
                maxWidth = value;
            }
        }

        public ColumnBorder Border
        {
            get
            {
                return border;
            }

            set
            {
                border = value;
            }
        }

        public bool IsSelectable
        {
            get
            {
                return isSelectable;
            }

            set
            {
                isSelectable = value;
            }
        }

        public bool IsResizable
        {
            get
            {
                return isResizable;
            }

            set
            {
                isResizable = value;
            }
        }

        /// <summary>
        /// The paddings are plain ints, so negative values are stored as given.
        /// </summary>
        public int LeftPadding
        {
            get
            {
                return leftPadding;
            }

            set
            {
                leftPadding = value;
            }
        }

        public int RightPadding
        {
            get
            {
                return rightPadding;
            }

            set
            {
                rightPadding = value;
            }
        }

        /// <summary>
        /// These get and set pairs are internal, so only code in the same assembly can change a
        /// column's display, sort or render position. Nothing here keeps the indexes unique or in
        /// range.
        /// </summary>
        internal int GetDisplayIndex()
        {
            return displayIndex;
        }

        internal void SetDisplayIndex(int value)
        {
            displayIndex = value;
        }

        internal int GetSortIndex()
        {
            return sortIndex;
        }

        internal void SetSortIndex(int value)
        {
            sortIndex = value;
        }

        internal int GetRenderIndex()
        {
            return renderIndex;
        }

        internal void SetRenderIndex(int value)
        {
            renderIndex = value;
        }
    }
}
