/*
 * Lays out and paints a table of rows, each an optional image followed by text cells, as a fixed
 * grid. Assigning DataSource measures every row into a list of rectangles, widens the inner text
 * columns to a common width across rows, then resizes the control to fit. OnPaint later draws each
 * row into those stored rectangles. The rectangle list is indexed in step with DataSource, so the
 * two must match in length.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Devart.Shell;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
    public class TableControl : UserControl
    {
        /// <summary>
        /// Shared by measuring and drawing so text lands where it was measured;
        /// UpdateColumnsMetrics declares an identical local copy.
        /// </summary>
        const TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
        private List<Row> dataSource;
        private IImageRepository images;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Left sits between the image slot and the first cell; Left plus Right separate aligned
        /// columns.
        /// </summary>
        public Padding columnMargin = new Padding(5, 0, 10, 0);
        /// <summary>
        /// Top and Bottom add to each row's vertical step; Left and Top offset the first row from
        /// the control's Padding.
        /// </summary>
        public Padding rowMargin = new Padding(0, 0, 0, 2);

        // indices: row, column
        private List<List<Rectangle>> itemsDisplayRects = new List<List<Rectangle>>();
        public TableControl()
            : base()
        {
            InitializeComponent();
            this.images = ServiceManager.Images;
        }

        public List<Row> DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                // Layout is rebuilt only here, so in-place edits to the list or a later font
                // change are not measured until the property is assigned again.
                UpdateMetrics();
            }
        }

        /// <summary>
        /// Stacks rows top to bottom. Each text row advances Y by the taller of image and font
        /// height plus rowMargin, e.g. 16-pixel images, a 13-pixel font and default margins give an
        /// 18-pixel step. Each separator records one zero-width rect and advances 5 plus rowMargin.
        /// Null or empty data clears the rects and returns before resizing.
        /// </summary>
        void UpdateMetrics()
        {
            itemsDisplayRects.Clear();
            if (dataSource == null || dataSource.Count == 0)
                return;

            Point lastLocation = new Point(Padding.Left + rowMargin.Left, Padding.Top + rowMargin.Top);
            int rowHeight = Math.Max(images.ImageSize.Height, Font.Height) + rowMargin.Top + rowMargin.Bottom;
            int maxColumnAmount = 0;
            for (int i = 0; i < dataSource.Count; i++)
            {
                Row row = dataSource[i];
                if (row.RowType == RowType.Separator)
                {
                    Rectangle rect = new Rectangle(lastLocation, new Size(0, 5));
                    itemsDisplayRects.Add(new List<Rectangle>() { rect });
                    lastLocation.Y += rect.Height + rowMargin.Top + rowMargin.Bottom;
                }
                else
                {
                    List<Rectangle> columnDisplayRects = UpdateColumnsMetrics(row, lastLocation);
                    if (maxColumnAmount < columnDisplayRects.Count)
                        maxColumnAmount = columnDisplayRects.Count;
                    itemsDisplayRects.Add(columnDisplayRects);

                    lastLocation.Y += rowHeight;
                }
            }
            AlignColumns(maxColumnAmount);

            AdjustControlSize();
        }

        /// <summary>
        /// Runs from column 1, the first text cell, to the second-to-last column; the image column
        /// and the last column keep their widths. For each column it finds the widest cell among
        /// rows that have it, gives every such cell that width, and moves the following cell to
        /// start after it. Separator rows, holding one rect, never take part.
        /// </summary>
        void AlignColumns(int maxColumnAmount)
        {
            for (int columnIndex = 1; columnIndex < maxColumnAmount - 1; columnIndex++)
            {
                IEnumerable<int> rowIndices = Algorithms.FindIndicesWhere(itemsDisplayRects, delegate(List<Rectangle> row)
                {
                    return row.Count > columnIndex;
                });
                int maxRowIndex = Algorithms.Maximum(rowIndices, delegate(int index1, int index2)
                {
                    Rectangle size = itemsDisplayRects[index1][columnIndex];
                    int width = size.Width;
                    return width.CompareTo(itemsDisplayRects[index2][columnIndex].Width);
                });

                Rectangle maxColumnRect = itemsDisplayRects[maxRowIndex][columnIndex];
                // E.g. a column at X 21 whose widest cell is 40 wide, with default margins, puts
                // the next column at 21 + 40 + 5 + 10 = 76.
                int nextColumnX = maxColumnRect.Left + maxColumnRect.Width + columnMargin.Left + columnMargin.Right;
                // The next column's X is set here before its own pass, so each later column
                // inherits the shifts of all columns before it.
                Algorithms.ForEach(rowIndices, delegate(int rowIndex)
                {
                    Rectangle rect = itemsDisplayRects[rowIndex][columnIndex];
                    rect.Width = maxColumnRect.Width;
                    itemsDisplayRects[rowIndex][columnIndex] = rect;
                    
                    int nextColumnIndex = columnIndex + 1;
                    if (itemsDisplayRects[rowIndex].Count > nextColumnIndex)
                    {
                        rect = itemsDisplayRects[rowIndex][nextColumnIndex];
                        rect.X = nextColumnX;
                        itemsDisplayRects[rowIndex][nextColumnIndex] = rect;
                    }
                });
            }
        }

        /// <summary>
        /// Width comes from the row with the most rects, ties going to the wider last rect; height
        /// comes from the bottom of the last row's last rect. Needs at least one row, which
        /// UpdateMetrics ensures.
        /// </summary>
        void AdjustControlSize()
        {
            List<Rectangle> maxWidthRow = Algorithms.Maximum(itemsDisplayRects, delegate(List<Rectangle> lhs, List<Rectangle> rhs)
            {
                int result = lhs.Count - rhs.Count;
                if (result != 0)
                    return result;
                return lhs[lhs.Count - 1].Width - rhs[lhs.Count - 1].Width;
            });

            List<Rectangle> lastRow = itemsDisplayRects[itemsDisplayRects.Count - 1];
            int newHeight = lastRow[lastRow.Count - 1].Bottom;
            int newWidth = maxWidthRow[maxWidthRow.Count - 1].Right;
            this.Size = new Size(newWidth + Padding.Right, newHeight + Padding.Bottom);
        }

        /// <summary>
        /// Returns the image rect first, then one rect per cell laid end to end. Only the first
        /// cell is offset by columnMargin.Left; later cells butt against the previous one until
        /// AlignColumns spaces them.
        /// </summary>
        private List<Rectangle> UpdateColumnsMetrics(Row row, Point location)
        {
            const TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
            List<Rectangle> list = new List<Rectangle>();

            int leftMargin = columnMargin.Left;

            Rectangle rect = new Rectangle(
                location.X,
                location.Y,
                images.ImageSize.Width,
                Math.Max(images.ImageSize.Height, Font.Height));

            list.Add(rect);

            rect.X += leftMargin;
            using (Graphics g = CreateGraphics())
            {
                for (int i = 0; i < row.Cells.Count; i++)
                {
                    Cell cell = row.Cells[i];
                    rect.X += rect.Width;
                    // The current rect size is passed as the proposed size, but only the measured
                    // width is kept; height stays the row's content height.
                    rect.Size = new Size(TextRenderer.MeasureText(g, cell.Text, Font, rect.Size, flags).Width, rect.Height);
                    list.Add(rect);
                }
            }
            return list;
        }

        /// <summary>
        /// Separators are skipped, leaving blank space where their rect was reserved.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (dataSource == null || dataSource.Count == 0)
            {
                base.OnPaint(e);
                return;
            }
            Graphics g = e.Graphics;
            for (int rowIndex = 0; rowIndex < dataSource.Count; rowIndex++)
            {
                Row row = dataSource[rowIndex];
                List<Rectangle> columnDisplayRects = itemsDisplayRects[rowIndex];

                if (row.RowType == RowType.Separator)
                    continue;

                DrawRow(g, row, columnDisplayRects);
            }
        }

        private Image GetRowImage(Row row)
        {
            return images.GetImage(row.ImageIndex, row.OverlayIndex);
        }

        private void DrawRow(Graphics g, Row row, List<Rectangle> columnDisplayRects)
        {
            // A negative ImageIndex leaves the image slot empty, while text still starts after it.
            if (row.ImageIndex >= 0)
            {
                g.DrawImageUnscaled(GetRowImage(row), columnDisplayRects[0]);
            }
            for (int columnIndex = 0; columnIndex < row.Cells.Count; columnIndex++)
            {
                Cell cell = row.Cells[columnIndex];
                // Rect 0 is the image slot, so cell i is drawn in rect i + 1.
                Rectangle rect = columnDisplayRects[columnIndex + 1];

                // A cell color of Color.Empty falls back to the control's ForeColor.
                Color foreColor = cell.ForeColor == Color.Empty ? ForeColor : cell.ForeColor;
                TextRenderer.DrawText(g, cell.Text, Font, rect, foreColor, flags);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "TableControl";
            this.Size = new System.Drawing.Size(410, 377);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
