/*
 * Keyboard and mouse handling. Keys arrive through ProcessCmdKey and through WM_KEYDOWN in
 * WndProc, and go to ProcessKey, which first offers them to the selected row's cell controls and
 * then handles navigation. A mouse-down hit-tests to a cell or a column border, runs the cell
 * control's action and selects the row. A mouse move either drags a column width or tracks hover.
 * SelectRow is the single path for selection changes: it clamps, activates, scrolls and raises
 * SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using U3FA;

namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl
{
    internal partial class TreeTableControl
    {
        /// <summary>
        /// Read from the options on every access, so changing the option takes effect at once.
        /// </summary>
        private bool AllowCircularList => ServiceManager.Options.GetValue<bool>("ZalbeLiaOptions", "AllowCircularList");

        /// <summary>
        /// Every cell control on the selected row gets the key in column order, and each returned
        /// action is executed. The key counts as handled if any control returns something other
        /// than None.
        /// </summary>
        private bool ProcessCellKey(Keys keyData)
        {
            TreeTableRow row = dataController.GetRow(selectedIndex);
            TreeTable table = GetTable(row);
            ActionTreeCellArgs args = new ActionTreeCellArgs(this)
            {
                Row = row,
                InternalRowIndex = selectedIndex
            };
            bool handled = false;
            for (int i = 0; i < table.Columns.Count; i++)
            {
                args.Column = table.Columns[i];
                TreeCellControl control = View.GetControl(row.Item, args.Column);
                if (control != null)
                {
                    TreeCellAction action = control.KeyDown(keyData, args);
                    handled |= action != TreeCellAction.None;
                    ExecuteCellAction(action, row, selectedIndex);
                }
            }

            return handled;
        }

        /// <summary>
        /// Cell controls see keys only while the selection is active and in range. PageUp and
        /// PageDown move by visibleRowCount with no wrap, since no key is passed, and
        /// CoerceRowIndex clamps the result. The control repaints whenever there are rows, even for
        /// unhandled keys.
        /// </summary>
        private bool ProcessKey(Keys keyData)
        {
            bool result = false;
            if (dataController.VisibleCount > 0)
            {
                result = (SelectionActive && selectedIndex >= 0 && selectedIndex < dataController.VisibleCount && ProcessCellKey(keyData));
                if (!result)
                {
                    // Assigns and tests in one step, so result is true exactly when the key
                    // matched.
                    if (result = keyData == Keys.Up)
                    {
                        SelectRow(selectedIndex - 1, scrollToSelection: true, activateSelection: true, keyData);
                    }
                    else if (result = keyData == Keys.Down)
                    {
                        SelectRow(selectedIndex + 1, scrollToSelection: true, activateSelection: true, keyData);
                    }
                    else if (keyData == Keys.Left)
                    {
                        result = NavigateHierarchy(forward: false);
                    }
                    else if (keyData == Keys.Right)
                    {
                        result = NavigateHierarchy(forward: true);
                    }
                    else if (result = keyData == Keys.PageUp)
                    {
                        SelectRow(selectedIndex - visibleRowCount, true);
                    }
                    else if (result = keyData == Keys.PageDown)
                    {
                        SelectRow(selectedIndex + visibleRowCount, true);
                    }
                    else if (result = keyData == (Keys.PageUp | Keys.Control))
                    {
                        SelectRow(0, true);
                    }
                    else if (result = keyData == (Keys.PageDown | Keys.Control))
                    {
                        SelectRow(dataController.VisibleCount - 1, true);
                    }
                    else if (result = keyData == Keys.Return)
                    {
                        OnEnterPressed();
                    }
                }

                Invalidate();
            }

            return result;
        }

        /// <summary>
        /// Needs an active selection. Right moves to the next row only when the current row is
        /// expanded and that row is its child. Left searches backward for the parent row. If the
        /// parent is not found, i ends at -1 and SelectRow clamps it to 0.
        /// </summary>
        private bool NavigateHierarchy(bool forward)
        {
            TreeTableRow row = dataController.GetRow(selectedIndex);
            if (row == null || !SelectionActive)
            {
                return false;
            }

            if (forward)
            {
                int num = selectedIndex + 1;
                if (row.IsExpanded && num < dataController.VisibleCount && dataController.GetRow(num).ParentRow == row)
                {
                    SelectRow(num, true);
                    return true;
                }

                return false;
            }

            if (row.ParentRow == null)
            {
                return false;
            }

            // Searches backward for the parent row, starting at the row before this one.
            int i = selectedIndex - 1;
            for (; i >= 0 && dataController.GetRow(i) != row.ParentRow; i--)
            {
            }

            SelectRow(i, true);
            return true;
        }

        /// <summary>
        /// While the selection is inactive on an ordinary row, Up and Down leave the index
        /// unchanged and only activate it. Example: inactive on row 0, Down keeps row 0 and makes
        /// it active. An incomplete-item row never becomes active, and leaving it moves at once.
        /// SelectionChanged is raised even when the index does not change.
        /// </summary>
        private void SelectRow(int a, bool scrollToSelection, bool activateSelection = true, Keys key = Keys.None)
        {
            if (key != Keys.Up && key != Keys.Down || SelectionActive || IsIncompleteItemRow(selectedIndex))
            {
                selectedIndex = CoerceRowIndex(a, key);
            }

            SelectionActive = activateSelection && !IsIncompleteItemRow(selectedIndex);
            if (scrollToSelection && !IsRowVisible(selectedIndex, allowPartial: false))
            {
                base.AutoScrollPosition = GetScrollPositionForRow(selectedIndex);
                UpdateLayout(forceTableArrange: false);
            }

            OnSelectionChanged();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return ProcessKey(keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Message 256 is WM_KEYDOWN. The key code is combined with the current modifier keys. A
        /// handled key gets result 1 and does not reach the base procedure.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            bool flag = false;
            if (m.Msg == 256)
            {
                flag = ProcessKey((Keys)m.WParam.ToInt32() | ModifierKeys);
            }

            if (flag)
            {
                m.Result = new IntPtr(1);
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// The cell control gets the double-click first. DoubleClickOnItem is raised only if the
        /// control does not handle it.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            TreeTableHitInfo treeTableHitInfo = HitTest(e.Location, out _);
            if (treeTableHitInfo == null)
            {
                return;
            }

            TreeTableRow row = treeTableHitInfo.Row;
            TreeTableColumn column = treeTableHitInfo.Column;
            int internalRowIndex = treeTableHitInfo.InternalRowIndex;
            TreeCellControl control = View.GetControl(row.Item, column);
            bool flag = false;
            if (control != null)
            {
                MouseCellArgs a = new MouseCellArgs(this, e.Location, e.Button)
                {
                    Row = row,
                    Column = column,
                    InternalRowIndex = internalRowIndex
                };
                flag |= control.MouseDoubleClick(a);
            }

            if (!flag)
            {
                OnDoubleClickOnItem(treeTableHitInfo);
            }

            Invalidate();
        }

        /// <summary>
        /// Takes focus, then hit-tests only for the left button. The hit test also sets
        /// activeResizeInfo when the pointer is on a border; in that case there is no row, so the
        /// method returns and the drag stays armed.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            base.Select();
            TreeTableHitInfo treeTableHitInfo = (e.Button == MouseButtons.Left) ? HitTest(e.Location, out activeResizeInfo) : null;
            TreeTableRow row = treeTableHitInfo?.Row;
            if (row == null)
            {
                return;
            }

            TreeTableColumn column = treeTableHitInfo.Column;
            int internalRowIndex = treeTableHitInfo.InternalRowIndex;
            TreeCellControl control = View.GetControl(row.Item, column);
            TreeCellAction treeCellAction = TreeCellAction.None;
            if (control != null)
            {
                MouseCellArgs a = new MouseCellArgs(this, e.Location, e.Button)
                {
                    Row = row,
                    Column = column,
                    InternalRowIndex = internalRowIndex
                };
                treeCellAction = control.MouseDown(a);
            }

            ExecuteCellAction(treeCellAction, row, internalRowIndex);
            // The row is selected only for these single actions. InsertItem, MoveSelectionDown or
            // combined flags leave the selection to ExecuteCellAction.
            if (treeCellAction == TreeCellAction.Collapse || treeCellAction == TreeCellAction.Expand || treeCellAction == TreeCellAction.None || treeCellAction == TreeCellAction.ToggleCheckBox)
            {
                SelectRow(internalRowIndex, scrollToSelection: false);
                Invalidate();
            }
        }

        /// <summary>
        /// Leaving the control also cancels a drag in progress.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hotHitInfo = null;
            hoverResizeInfo = null;
            activeResizeInfo = null;
            Invalidate();
        }

        /// <summary>
        /// Drag resize: the new width is the width before the drag plus the horizontal distance,
        /// clamped. Example: width 100 pressed at x = 200, now at x = 230, gives 130, and
        /// PreferredWidth grows by 30 when MeasuredWidth was 100. Later columns are then
        /// repositioned and the table stretched again.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (activeResizeInfo != null)
            {
                TreeTableColumn column = activeResizeInfo.Column;
                TreeTable treeTable = GetTable(activeResizeInfo.Row);
                int num = e.X - activeResizeInfo.HitPoint.X;
                TreeCellArgs treeCellArgs = new TreeCellArgs(this)
                {
                    Column = activeResizeInfo.Column,
                    InternalRowIndex = activeResizeInfo.InternalRowIndex,
                    Row = activeResizeInfo.Row
                };
                int num2 = CoerceColumnWidth(activeResizeInfo.WidthBeforeResize + num, treeCellArgs);
                treeTable.PreferredWidth += num2 - column.MeasuredWidth;
                column.ActualWidth = (column.MeasuredWidth = num2);
                for (int i = treeTable.Columns.IndexOf(column) + 1; i < treeTable.Columns.Count; i++)
                {
                    treeTable.Columns[i].ActualPosition = GetColumnPosition(treeTable, i);
                }

                if (treeTable.StrechColumns.Count > 0)
                {
                    StretchTables(new List<TreeTable> { treeTable });
                }
            }
            else
            {
                hotHitInfo = HitTest(e.Location, out var cursorPosition);
                this.Cursor = ((cursorPosition != null) ? Cursors.VSplit : Cursors.Default);
                hoverResizeInfo = cursorPosition;
            }

            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            activeResizeInfo = null;
        }

        /// <summary>
        /// The row comes from (y + scroll) / RowHeight. Example: y 40, scroll 36, height 18 gives
        /// row 4. Columns are checked left to right and the first match stops the search.
        /// </summary>
        private TreeTableHitInfo HitTest(Point a, out ResizeTableInfo c)
        {
            c = null;
            if (dataController.VisibleCount == 0)
            {
                return null;
            }

            int num = (a.Y + base.VerticalScroll.Value) / RowHeight;
            if (num < 0 || num >= dataController.VisibleCount)
            {
                return null;
            }

            TreeTableHitInfo result = null;
            TreeTableRow treeTableRow = dataController.GetRow(num);
            TreeTable treeTable = GetTable(treeTableRow);
            for (int i = 0; i < treeTable.Columns.Count; i++)
            {
                TreeTableColumn treeTableColumn = treeTable.Columns[i];
                bool flag = false;
                int num2 = treeTableColumn.ActualPosition + treeTableColumn.ActualWidth;
                // The resize zone runs from a resizable column's right edge to the next column's
                // start. When that gap is under 5 pixels, both edges move outward by half the
                // difference: a 0 gap gives 2 pixels on each side. The cell's right edge moves in
                // by the same amount, so a point in the zone returns a resize info and no cell
                // hit.
                if (treeTableColumn.IsResizable)
                {
                    int num3 = i + 1;
                    int num4 = num2;
                    if (num3 < treeTable.Columns.Count)
                    {
                        num4 = treeTable.Columns[num3].ActualPosition;
                    }

                    int num5 = num4 - num2;
                    if (num5 < 5)
                    {
                        num2 -= (5 - num5) / 2;
                        num4 += (5 - num5) / 2;
                    }

                    if (a.X >= num2 && a.X < num4)
                    {
                        c = new ResizeTableInfo(a, treeTableRow, treeTableColumn, num, i);
                        flag = true;
                    }
                }

                if (a.X >= treeTableColumn.ActualPosition && a.X < num2)
                {
                    result = new TreeTableHitInfo(a, treeTableRow, treeTableColumn, num, i);
                    flag = true;
                }

                if (flag)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// When the selection is at or after ExpandedRowIndex, it moves down by ExpandedCount so it
        /// stays on the same item.
        /// </summary>
        private void OnRowsExpanded(object a, ExpandedEventArgs c)
        {
            if (c.ExpandedCount > 0 && selectedIndex >= c.ExpandedRowIndex)
            {
                SelectRow(selectedIndex + c.ExpandedCount, scrollToSelection: false, activateSelection: true);
            }

            RefreshAfterExpand(c.ExpandedRowIndex);
        }

        private void OnRowsFiltered(object a, FilteredEventArgs c)
        {
            ApplyFilterResult(c);
        }

        /// <summary>
        /// Forwarded to subscribers as UpdateRequested.
        /// </summary>
        private void OnRowsLoaded(object a, EventArgs c)
        {
            UpdateRequested?.Invoke(this, c);
        }

        private void OnViewInvalidated(object a, EventArgs c)
        {
            Invalidate();
        }
    }
}
