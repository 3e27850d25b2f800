/*
 * Paints the visible rows and computes the table layout. OnPaint fills the background, then draws
 * each visible row cell by cell through the view's cell controls. The selection frame goes on the
 * first selectable cell, and a resize marker is drawn at the hovered column border. For layout,
 * ArrangeTable walks the rows of a table, recursing into nested tables, and measures cells to set
 * column widths and positions. Tables with sparse columns are collected, and StretchTables shares
 * the leftover view width among those columns. CoerceColumnWidth clamps every width to the
 * column's minimum and maximum, resolved against the row's available width.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl
{
    internal partial class TreeTableControl
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            using (Brush brush = new SolidBrush(BackColor))
            {
                graphics.FillRectangle(brush, ClientRectangle);
            }

            DrawRows(graphics);
        }

        /// <summary>
        /// Zero-width rectangles are skipped. The fill appears only while the selection is active,
        /// but the border is always drawn, so an inactive selection shows as an outline.
        /// </summary>
        private void DrawSelection(Graphics a, Rectangle c)
        {
            if (c.Width <= 0)
            {
                return;
            }

            if (SelectionActive)
            {
                using (Brush brush = new SolidBrush(selectionBackColor))
                {
                    a.FillRectangle(brush, c);
                }
            }

            using (Pen pen = new Pen(selectionBorderColor))
            {
                a.DrawRectangle(pen, c);
            }
        }

        /// <summary>
        /// One DrawCellArgs object is reused for every cell, and each field is overwritten before
        /// each draw. The hovered table is looked up once so DrawRow can limit the marker to rows
        /// of that table.
        /// </summary>
        private void DrawRows(Graphics a)
        {
            DrawCellArgs drawCellArgs = new DrawCellArgs(this)
            {
                Graphics = a,
                IsMouseOver = false
            };
            TreeTable treeTable = ((hoverResizeInfo != null) ? GetTable(hoverResizeInfo.Row) : null);
            ForEachVisibleRow(i =>
            {
                DrawRow(drawCellArgs, i, treeTable);
                return i;
            });
        }

        /// <summary>
        /// list collects the indexes of empty SkipWhenEmpty columns, so the next drawn cell moves
        /// left over them. It is cleared after a non-Auto column draws a control. A column that
        /// occupies the whole row reaches to the last column and ends the loop.
        /// </summary>
        private void DrawRow(DrawCellArgs a, int c, TreeTable e)
        {
            TreeTableRow treeTableRow = dataController.GetRow(c);
            TreeTable treeTable = GetTable(treeTableRow);
            a.Row = treeTableRow;
            a.InternalRowIndex = c;
            bool flag = (a.IsRowSelected = c == selectedIndex);
            ReadOnlyCollection<TreeTableColumn> columns = treeTable.Columns;
            List<int> list = new List<int>(columns.Count);
            for (int i = 0; i < columns.Count; i++)
            {
                TreeTableColumn treeTableColumn = columns[i];
                bool flag2 = View.IsWholeRowOccupying(treeTableRow.Item, treeTableColumn);
                Rectangle rectangle = GetCellBounds(c, i, list, flag2, CellBounds.Content);
                a.CheckState = treeTableRow.CheckState;
                a.Column = treeTableColumn;
                a.ClipRectangle = rectangle;
                a.Enabled = treeTableRow.Enabled;
                a.IsMouseOver = hotHitInfo != null && hotHitInfo.InternalRowIndex == c && hotHitInfo.ColumnIndex == i;
                // The selection is drawn once per row, on the first selectable column, and reaches
                // to the row end. It is drawn before the cell control, so the content paints on
                // top of it.
                if (flag && treeTableColumn.IsSelectable)
                {
                    Rectangle rectangle2 = GetCellBounds(c, i, list, f: true, CellBounds.Border);
                    DrawSelection(a.Graphics, rectangle2);
                    flag = false;
                }

                TreeCellControl control = View.GetControl(treeTableRow.Item, treeTableColumn);
                if (control != null)
                {
                    control.Draw(a);
                    if (treeTableColumn.SizeType != ColumnSizeType.Auto)
                    {
                        list.Clear();
                    }
                }
                else if (treeTableColumn.SkipWhenEmpty)
                {
                    list.Add(i);
                }

                // The marker sits at the left edge of the column after the hovered border, with
                // the padding removed. e can equal treeTable only while hoverResizeInfo is set.
                if (e != null && e == treeTable && hoverResizeInfo.ColumnIndex + 1 == i)
                {
                    using Pen pen = new Pen(Color.Black);
                    int num = rectangle.Left - treeTableColumn.LeftPadding;
                    a.Graphics.DrawLine(pen, num, rectangle.Top, num, rectangle.Bottom - 1);
                }

                if (flag2)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// a is passed by ref. On return it holds the last row processed, so the caller's loop
        /// continues after this table and its nested tables. Measuring stops at a row whose table
        /// is at this table's level or higher. A table that is already arranged is queued for
        /// stretching again only when e is set and it has stretch columns.
        /// </summary>
        private void ArrangeTable(ref int a, Graphics c, bool e, List<TreeTable> f)
        {
            TreeTableRow treeTableRow = dataController.GetRow(a);
            TreeTable treeTable = GetTable(treeTableRow);
            int level = treeTable.Level;
            if (!treeTable.IsArranged)
            {
                // Caps how many rows are measured: 75 for a top-level table, 20 for a nested one.
                // A nested table reached through recursion counts as a single step.
                int num = ((level == 0) ? 75 : 20);
                int num2 = 0;
                // Example: level 2 with an indent of 20 starts at x = 40.
                treeTable.ActualPosition = level * tablesIndent;
                for (int i = a; i < dataController.VisibleCount && num2 < num; i++)
                {
                    TreeTableRow treeTableRow2 = dataController.GetRow(i);
                    TreeTable treeTable2 = GetTable(treeTableRow2);
                    if (treeTable2 == treeTable)
                    {
                        // The first measured row resets the column widths, and later rows can only
                        // grow them. mustArrange is set only for the first row, so the table is
                        // added once.
                        MeasureRow(treeTableRow2, treeTable, c, num2 > 0, i, out var mustArrange);
                        if (mustArrange)
                        {
                            f.Add(treeTable);
                        }
                    }
                    else
                    {
                        if (treeTable2.Level <= level)
                        {
                            break;
                        }

                        ArrangeTable(ref i, c, e, f);
                    }

                    num2++;
                    a = i;
                }

                treeTable.IsArranged = true;
            }
            else if (f != null && treeTable.StrechColumns.Count > 0 && e)
            {
                f.Add(treeTable);
            }
        }

        /// <summary>
        /// Arranges each distinct table among the visible rows once, starting at its first visible
        /// row. The lambda returns the index advanced by ArrangeTable, so rows already covered by
        /// that table are not visited again.
        /// </summary>
        private void ArrangeVisibleTables(bool a, List<TreeTable> c)
        {
            if (dataController.VisibleCount == 0)
            {
                return;
            }

            using Graphics graphics = CreateGraphics();
            _ = new TreeCellArgs(this);
            List<TreeTable> handled = new List<TreeTable>();
            ForEachVisibleRow(i =>
            {
                TreeTable treeTable = GetTableAt(i);
                if (handled.LastIndexOf(treeTable) < 0)
                {
                    ArrangeTable(ref i, graphics, a, c);
                    handled.Add(treeTable);
                }

                return i;
            });
        }

        /// <summary>
        /// Applies only to Auto, resizable columns whose width is a positive percentage; every
        /// other column returns 0. The percentage is taken of the row's available width.
        /// </summary>
        private int GetPercentWidth(TreeCellArgs a)
        {
            TreeTableColumn column = a.Column;
            if (column.SizeType != ColumnSizeType.Auto || !column.IsResizable || column.Width.WidthType != WidthValueType.Percent || column.Width.Value <= 0)
            {
                return 0;
            }

            int valueInPixel = a.Control.GetAvailableRowWidth(a.InternalRowIndex);
            return column.Width.GetValueInPixel(valueInPixel);
        }

        /// <summary>
        /// f is false for a table's first measured row: there widths start from the cell measure or
        /// the percent width, and later rows take the larger of the cell measure and the stored
        /// MeasuredWidth. A cell that occupies the whole row adds 0 on the first row and keeps the
        /// stored width later. Columns are positioned left to right, and the table width takes the
        /// maximum with PreferredWidth, so it never shrinks here.
        /// </summary>
        private void MeasureRow(TreeTableRow a, TreeTable c, Graphics e, bool f, int g, out bool i)
        {
            TreeCellArgs treeCellArgs = new TreeCellArgs(this)
            {
                InternalRowIndex = g,
                Row = a
            };
            i = false;
            int num = 0;
            for (int j = 0; j < c.Columns.Count; j++)
            {
                TreeTableColumn treeTableColumn = c.Columns[j];
                treeCellArgs.Column = treeTableColumn;
                int num2 = (View.IsWholeRowOccupying(a.Item, treeTableColumn) ? (f ? treeTableColumn.MeasuredWidth : 0) : MeasureCell(e, treeCellArgs));
                if (!f && treeTableColumn.SizeType == ColumnSizeType.Sparse)
                {
                    i = true;
                }

                num2 = (f ? Math.Max(treeTableColumn.MeasuredWidth, num2) : Math.Max(num2, GetPercentWidth(treeCellArgs)));
                treeTableColumn.MeasuredWidth = (treeTableColumn.ActualWidth = CoerceColumnWidth(num2, treeCellArgs));
                treeTableColumn.ActualPosition = GetColumnPosition(c, j);
                num += treeTableColumn.MeasuredWidth;
            }

            c.PreferredWidth = (c.ActualWidth = Math.Max(num, c.PreferredWidth));
        }

        /// <summary>
        /// Column 0 starts at the table position. Every other column starts at the end of the
        /// previous one, which must already be positioned.
        /// </summary>
        private int GetColumnPosition(TreeTable a, int c)
        {
            if (c == 0)
            {
                return a.ActualPosition;
            }

            TreeTableColumn treeTableColumn = a.Columns[c - 1];
            return treeTableColumn.ActualPosition + treeTableColumn.ActualWidth;
        }

        /// <summary>
        /// Auto columns with a fixed pixel width return that width plus both paddings without
        /// asking the control. A control measure of zero or less is returned without padding, so an
        /// empty cell reserves no padding; CoerceColumnWidth later raises it to the minimum.
        /// </summary>
        private int MeasureCell(Graphics a, TreeCellArgs c)
        {
            TreeTableColumn column = c.Column;
            if (column.SizeType == ColumnSizeType.Auto && column.Width.WidthType == WidthValueType.Pixel)
            {
                return column.Width.Value + column.LeftPadding + column.RightPadding;
            }

            TreeCellControl control = View.GetControl(c.Row.Item, c.Column);
            int num = ((control != null) ? control.MeasureWidth(a, c) : 0);
            if (num <= 0)
            {
                return num;
            }

            return num + column.LeftPadding + column.RightPadding;
        }

        /// <summary>
        /// Sets only the vertical minimum scroll size, leaving width at 0. It also refreshes
        /// viewRectangle, which later layout steps rely on.
        /// </summary>
        private void UpdateScrollSize()
        {
            isUpdatingScroll = true;
            try
            {
                int num = GetContentHeight();
                base.AutoScrollMinSize = new Size(0, num);
                viewRectangle = ClientRectangle;
            }
            finally
            {
                isUpdatingScroll = false;
            }
        }

        /// <summary>
        /// Example: 10 rows of height 18 give 9 * 18 + 18 = 180.
        /// </summary>
        private int GetContentHeight()
        {
            if (dataController.VisibleCount <= 0)
            {
                return 0;
            }

            return GetRowTop(dataController.VisibleCount - 1, relativeToScroll: false) + RowHeight;
        }

        /// <summary>
        /// Uses the whole-row border rectangle starting at column 0. Its right edge is at or below
        /// -1 only when the columns end at or left of x = 0, such as zero widths at position 0; the
        /// client width from the left edge is used instead.
        /// </summary>
        private int GetAvailableRowWidth(int a)
        {
            Rectangle rectangle = GetCellBounds(a, 0, null, f: true, CellBounds.Border);
            if (rectangle.Right <= -1)
            {
                return ClientSize.Width - rectangle.Left;
            }

            return rectangle.Width;
        }

        /// <summary>
        /// Minimum and maximum are resolved against the row's available width. A negative or
        /// too-small width is raised to the minimum, and a maximum of zero means no upper limit.
        /// Example: min 30 and a = -5 give 30; max 200 and a = 250 give 200.
        /// </summary>
        private int CoerceColumnWidth(int a, TreeCellArgs c)
        {
            int valueInPixel = c.Control.GetAvailableRowWidth(c.InternalRowIndex);
            int valueInPixel2 = c.Column.MinWidth.GetValueInPixel(valueInPixel);
            int valueInPixel3 = c.Column.MaxWidth.GetValueInPixel(valueInPixel);
            if (a < 0 || a < valueInPixel2)
            {
                a = valueInPixel2;
            }

            if (valueInPixel3 > 0 && a > valueInPixel3)
            {
                a = valueInPixel3;
            }

            return a;
        }

        /// <summary>
        /// Each table first goes back to its preferred width. Leftover view width is divided evenly
        /// among its Sparse columns, and integer remainder pixels stay unused. Example: view 500,
        /// position 20, width 380 leaves 100; with 3 stretch columns each gets 33. Positions are
        /// recomputed in order, so later columns move right by the extra width already given.
        /// </summary>
        private void StretchTables(List<TreeTable> a)
        {
            if (a == null)
            {
                return;
            }

            for (int i = 0; i < a.Count; i++)
            {
                TreeTable treeTable = a[i];
                treeTable.ActualWidth = treeTable.PreferredWidth;
                int num = viewRectangle.Width - (treeTable.ActualPosition + treeTable.ActualWidth);
                if (num <= 0)
                {
                    continue;
                }

                int num2 = num / treeTable.StrechColumns.Count;
                int num3 = 0;
                for (int j = 0; j < treeTable.Columns.Count; j++)
                {
                    TreeTableColumn treeTableColumn = treeTable.Columns[j];
                    treeTableColumn.ActualPosition = GetColumnPosition(treeTable, j);
                    if (treeTableColumn.SizeType == ColumnSizeType.Sparse)
                    {
                        treeTableColumn.ActualWidth = treeTableColumn.MeasuredWidth + num2;
                        treeTable.ActualWidth += num2;
                        num3++;
                    }
                }
            }
        }
    }
}
