/*
 * Recomputes layout in a fixed order: scroll size, then the visible-row window from the scroll
 * offset, then table arrangement and stretching, then a repaint.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl
{
    internal partial class TreeTableControl
    {
        /// <summary>
        /// After an expand only the tables from the expanded row onward are arranged; already
        /// arranged tables are not queued for stretching again.
        /// </summary>
        private void RefreshAfterExpand(int a)
        {
            UpdateScrollSize();
            CalculateVisibleRows(base.VerticalScroll.Value);
            ArrangeTablesFrom(a);
            Invalidate();
        }

        private void UpdateLayout(bool forceTableArrange)
        {
            UpdateLayoutAt(forceTableArrange, base.VerticalScroll.Value);
        }

        /// <summary>
        /// Skipped while UpdateScrollSize is running.
        /// </summary>
        private void UpdateLayoutAt(bool forceTableArrange, int yPosition)
        {
            if (isUpdatingScroll)
            {
                return;
            }

            UpdateScrollSize();
            CalculateVisibleRows(yPosition);
            List<TreeTable> list = new List<TreeTable>();
            ArrangeVisibleTables(forceTableArrange, list);
            StretchTables(list);
            Invalidate();
        }

        /// <summary>
        /// Counts every row touched by the view, including partly visible ones. Example: RowHeight
        /// 18, offset 27, height 100: first is 1 and count is 5; the remainders 9 + 10 = 19 add 1,
        /// and 19 % 18 &gt; 0 adds 1 more, so end is 8. A zero row height or client height leaves
        /// the previous values.
        /// </summary>
        private void CalculateVisibleRows(int a)
        {
            int height = base.ClientRectangle.Height;
            if (RowHeight == 0 || height == 0)
            {
                return;
            }

            firstVisibleRow = a / RowHeight;
            visibleRowCount = height / RowHeight;
            int num = a % RowHeight + height % RowHeight;
            visibleRowCount += num / RowHeight;
            if (num % RowHeight > 0)
            {
                visibleRowCount++;
            }

            endVisibleRow = firstVisibleRow + visibleRowCount;
        }
    }
}
