/*
 * A DevExpress grid control that shows a list of strings as a single row of cells, one per column,
 * with no headers, sorting, grouping, filtering or editing. It draws each cell itself: centred
 * text, a right-edge separator line and a highlighted focus rectangle. It also hides the focused
 * cell whenever the view loses focus. The saved row handle and column are shared state: the
 * focus-change handlers and SaveSelection write them, and RestoreSelection reads them back when
 * focus returns. Double-clicking a cell or pressing Enter raises CellActivated with that cell's
 * value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.LookAndFeel;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using GridCellActivation;

namespace OperatorGrid
{
    internal class OperatorGridControl: GridControl
    {
        #region Fields

        GridView gvOperators;
        GridColumn savedFocusedColumn;
        /// <summary>
        /// -1 means no row, so restoring before any row was focused leaves the view without a
        /// focused row.
        /// </summary>
        int savedFocusedRowHandle = -1;

        #endregion

        #region Constructor

        public OperatorGridControl()
        {
            InitializeComponent();
        }
       
        protected override void OnLoaded()
        {
            base.OnLoaded();
            // Clears the initial focus after loading unless the control already has focus, so no
            // cell shows as highlighted.
            if (!Focused)
                ResetSelection();
        }

        #endregion

        #region Events

        public event EventHandler<CellActivatedEventArgs> CellActivated;

        protected void OnCellActivated(CellActivatedEventArgs e)
        {
            if (CellActivated != null)
                CellActivated(this, e);
        }

        #endregion

        #region Methods

        private void InitializeComponent()
        {
            gvOperators = new DevExpress.XtraGrid.Views.Grid.GridView(this);
            ((System.ComponentModel.ISupportInitialize)(gvOperators)).BeginInit();
            SuspendLayout();
            // 
            // gvOperators
            // 
            gvOperators.Appearance.FocusedCell.BackColor = SystemColors.Highlight;
            gvOperators.Appearance.FocusedCell.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
            gvOperators.Appearance.FocusedCell.ForeColor = SystemColors.HighlightText;
            gvOperators.Appearance.FocusedCell.Options.UseBackColor = true;
            gvOperators.Appearance.FocusedCell.Options.UseForeColor = true;
            gvOperators.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;
            gvOperators.Name = "gvOperators";
            gvOperators.OptionsBehavior.AllowAddRows = DefaultBoolean.True;
            gvOperators.OptionsBehavior.AllowDeleteRows = DefaultBoolean.True;
            gvOperators.OptionsBehavior.Editable = false;
            gvOperators.OptionsBehavior.FocusLeaveOnTab = true;
            gvOperators.OptionsCustomization.AllowGroup = false;
            gvOperators.OptionsCustomization.AllowSort = false;
            gvOperators.OptionsFilter.AllowColumnMRUFilterList = false;
            gvOperators.OptionsFilter.AllowFilterEditor = false;
            gvOperators.OptionsFilter.AllowMRUFilterList = false;
            gvOperators.OptionsMenu.EnableColumnMenu = false;
            gvOperators.OptionsMenu.EnableFooterMenu = false;
            gvOperators.OptionsNavigation.UseTabKey = false;
            gvOperators.OptionsSelection.EnableAppearanceFocusedRow = false;
            gvOperators.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CellSelect;
            gvOperators.OptionsView.ShowColumnHeaders = false;
            gvOperators.OptionsView.ShowDetailButtons = false;
            gvOperators.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            gvOperators.OptionsView.ShowGroupExpandCollapseButtons = false;
            gvOperators.OptionsView.ShowGroupPanel = false;
            gvOperators.OptionsView.ShowIndicator = false;
            gvOperators.OptionsView.ShowVerticalLines = DefaultBoolean.False;
            gvOperators.ScrollStyle = DevExpress.XtraGrid.Views.Grid.ScrollStyleFlags.None;
            gvOperators.LostFocus += OnGridViewLostFocus;
            gvOperators.GotFocus += OnGridViewGotFocus;
            gvOperators.FocusedRowChanged += OnGridViewFocusedRowChanged;
            gvOperators.FocusedColumnChanged += OnGridViewFocusedColumnChanged;
            gvOperators.RowCellClick += OnGridViewRowCellClick;
            gvOperators.KeyPress += OnGridViewKeyPress;
            gvOperators.CustomDrawCell += gvItem_CustomDrawCell;
            this.MainView = this.gvOperators;
            this.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvOperators});

            ((System.ComponentModel.ISupportInitialize)(gvOperators)).EndInit();
            ResumeLayout(false);
        }

        void gvItem_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // Draws a line at the cell's right edge to separate cells, because the view's own
            // vertical lines are turned off.
            GridCellInfo info = (GridCellInfo)e.Cell;
            Graphics gr = e.Graphics;
            int x = info.Bounds.X + info.Bounds.Width;
            gr.DrawLine(e.Cache.GetPen(SystemColors.WindowFrame), new Point(x, info.Bounds.Y), new Point(x, info.Bounds.Y + info.Bounds.Height));
            bool selectedCell = (info.State & GridRowCellState.FocusedCell) != 0;
            if (selectedCell)
            {
                gr.FillRectangle(e.Cache.GetSolidBrush(gvOperators.Appearance.FocusedCell.BackColor), e.Bounds);

                // Every cell except the first starts its focus rectangle one pixel to the right,
                // which keeps the separator the previous cell drew at this cell's left edge. For
                // example, a cell at X=40 with width 30 gets a rectangle from 41 that is 29 wide.
                int cellMargin = (gvOperators.Columns.IndexOf(e.Column) == 0) ? 0 : 1;
                Rectangle focurRect = new Rectangle(info.Bounds.X + cellMargin, info.Bounds.Y, info.Bounds.Width - cellMargin, info.Bounds.Height);
                DevExpress.Utils.Paint.XPaint.Graphics.DrawFocusRectangle(gr, focurRect, gvOperators.Appearance.FocusedCell.BackColor, gvOperators.Appearance.FocusedCell.ForeColor);
            }

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            Color textColor = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.WindowText);
            gr.DrawString(e.DisplayText, gvOperators.Appearance.Row.Font, 
                e.Cache.GetSolidBrush(selectedCell ? SystemColors.HighlightText : textColor), e.Bounds, sf);
            sf.Dispose();

            // Marks the cell as painted so the grid skips its default drawing.
            e.Handled = true;
        }
        #endregion

        #region Selection

        private void ResetSelection()
        {
            gvOperators.FocusedRowHandle = -1;
            gvOperators.FocusedColumn = null;
        }
        private void SaveSelection()
        {
            savedFocusedColumn = gvOperators.FocusedColumn;
            savedFocusedRowHandle = gvOperators.FocusedRowHandle;
        }

        private void RestoreSelection()
        {
            gvOperators.FocusedRowHandle = savedFocusedRowHandle;
            gvOperators.FocusedColumn = savedFocusedColumn;
        }

        #endregion

        #region Load Data

        public void BindOperators(IList<string> operators)
        {
            // Sizes the single row to the control's height minus two pixels, so the control must
            // be sized before this is called.
            gvOperators.RowHeight = Height - 2;

            DataTable dt = new DataTable();
            dt.Locale = System.Globalization.CultureInfo.InvariantCulture;

            // Each string becomes a column named after itself, so duplicate strings make DataTable
            // reject the second column.
            foreach (string op in operators)
                dt.Columns.Add(new DataColumn(op, op.GetType()));

            // The row is added first and then filled, so value i lands in the column created for
            // operators[i].
            DataRow dr = dt.NewRow();
            dt.Rows.Add(dr);

            for (int i = 0; i < operators.Count; i++)
                dr[i] = operators[i];

            DataSource = dt;
        }
        #endregion

        #region Event Handlers

        private void OnGridViewFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Negative handles are ignored, so clearing the focus does not overwrite the saved
            // row.
            if (e.FocusedRowHandle >= 0)
                savedFocusedRowHandle = e.FocusedRowHandle;
        }

        private void OnGridViewFocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
        {
            if (e.FocusedColumn != null)
                savedFocusedColumn = e.FocusedColumn;
        }

        private void OnGridViewLostFocus(object sender, EventArgs e)
        {
            // Must save before resetting, or the saved row and column would become -1 and null.
            SaveSelection();
            ResetSelection();
        }

        private void OnGridViewGotFocus(object sender, EventArgs e)
        {
            // Restores only when the control itself reports focus.
            if (Focused)
                RestoreSelection();
        }

        private void OnGridViewRowCellClick(object sender, RowCellClickEventArgs e)
        {
            // Only a left-button double-click activates a cell.
            if (e.Button == MouseButtons.Left && e.Clicks >= 2)
                OnCellActivated(new CellActivatedEventArgs(e.CellValue, e.Column, e.RowHandle));
        }

        void OnGridViewKeyPress(object sender, KeyPressEventArgs e)
        {
            // '\r' is the Enter key, and it acts only when a cell is focused.
            if (e.KeyChar == '\r' && gvOperators.FocusedColumn != null && gvOperators.FocusedRowHandle >= 0)
            {
                // The focused column's index in the view is used as an index into the DataRow,
                // which matches because BindOperators creates both in the same order.
                object value = gvOperators.GetDataRow(gvOperators.FocusedRowHandle)[gvOperators.Columns.IndexOf(gvOperators.FocusedColumn)];
                OnCellActivated(new CellActivatedEventArgs(value, gvOperators.FocusedColumn, gvOperators.FocusedRowHandle));
            }
        }

        #endregion
    }
}
