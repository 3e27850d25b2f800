/*
 * Public entry points and event wiring of the control. The constructor subscribes to the data
 * controller's events and turns on double-buffered user painting with autoscroll. ShowCompletions
 * picks the view, fills the controller and lays out the rows, while Clear resets selection, data,
 * checks and view. Wheel, scroll, resize and the first show each trigger a relayout. Filter
 * results return through OnRowsFiltered into ApplyFilterResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl
{
    internal partial class TreeTableControl
    {
        /// <summary>
        /// ResizeRedraw repaints the whole control on every resize, not just the newly exposed
        /// area.
        /// </summary>
        public TreeTableControl()
        {
            dataController = new TreeTableDataController();
            dataController.Expanded += OnRowsExpanded;
            dataController.Filtered += OnRowsFiltered;
            dataController.Loaded += OnRowsLoaded;
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            AutoScroll = true;
        }

        /// <summary>
        /// Both selection colours come from the SelectedLine back colour, so the border matches the
        /// fill. The casts require the option value to be a SortedList of ColoredElement that holds
        /// a TextElement under SelectedLine.
        /// </summary>
        public void ApplyVisualStyle()
        {
            TextElement selectedLine = (TextElement)((SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions"))["SelectedLine"];
            selectionBackColor = selectedLine.BackColor;
            selectionBorderColor = selectedLine.BackColor;
            views?.ForEach(i =>
                {
                    i.Value.UpdateColorSchema();
                });
        }

        /// <summary>
        /// SetView(null) detaches the view's Invalidated handler and drops the main table.
        /// </summary>
        public void Clear()
        {
            SelectionActive = false;
            dataController.Clear();
            checkedItems.Clear();
            SetView(null);
        }

        /// <param name="filter">Text to filter</param>
        public void FilterRows(string filter)
        {
            dataController.FilterRows(filter);
        }

        /// <summary>
        /// Returns -1 when there is no main table. When there is one, First requires a column named
        /// NameColumn.
        /// </summary>
        public int GetNamesPosition()
        {
            return mainTable?.Columns.First(c => c.Name == "NameColumn")?.ActualPosition ?? -1;
        }

        /// <summary>
        /// SetView must run before Fill, because Fill takes the newly chosen View. Layout runs only
        /// when at least one row is visible.
        /// </summary>
        public void ShowCompletions(MemberListViewModel viewModel, CompletionMode completionMode)
        {
            SetView(viewModel);
            dataController.Fill(GetCompletionItems(viewModel, completionMode), View, viewModel.Filter);
            if (dataController.VisibleCount > 0)
            {
                UpdateLayout(true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                Clear();
            }
        }

        /// <summary>
        /// Repaints, lets the base class scroll, then relays out using the new scroll value.
        /// </summary>
        protected override void OnMouseWheelCore(MouseEventArgs e)
        {
            Invalidate();
            base.OnMouseWheelCore(e);
            UpdateLayout(forceTableArrange: false);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (IsHandleCreated && base.Visible)
            {
                UpdateLayout(true);
            }
        }

        /// <summary>
        /// Vertical scrolls lay out at e.NewValue instead of reading VerticalScroll.
        /// </summary>
        protected override void OnScroll(object sender, XtraScrollEventArgs e)
        {
            base.OnScroll(sender, e);
            if (e.ScrollOrientation == DevExpress.XtraEditors.ScrollOrientation.VerticalScroll)
            {
                UpdateLayoutAt(forceTableArrange: false, e.NewValue);
            }
            else
            {
                UpdateLayout(forceTableArrange: false);
            }
        }

        /// <summary>
        /// The first time the control becomes visible, it does one full arrangement.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (base.Visible && firstShow)
            {
                firstShow = false;
                UpdateLayout(true);
            }
        }

        /// <summary>
        /// Order: subscribers are notified, the scroll size is updated, then the selection is
        /// restored. SelectRow may scroll and relay out, and the repaint comes last.
        /// </summary>
        private void ApplyFilterResult(FilteredEventArgs a)
        {
            OnFiltered(a);
            UpdateScrollSize();
            SelectRow(a.SelectedIndex, scrollToSelection: true, a.ActivateSelection);
            Invalidate();
        }

        /// <summary>
        /// The callback returns the index to continue from, and the loop adds 1. Example: the
        /// callback at row 5 returns 9, so the next call gets 10. The loop is bounded by both
        /// endVisibleRow and VisibleCount.
        /// </summary>
        private void ForEachVisibleRow(Func<int, int> a)
        {
            for (int i = firstVisibleRow; i < endVisibleRow && i < dataController.VisibleCount; i = a(i), i++)
            {
            }
        }
    }
}
