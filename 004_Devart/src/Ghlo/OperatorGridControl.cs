/*
 * Shows a list of operator strings as a single-row grid of headerless, read-only cells. It raises
 * OperatorSelected with the cell's value, column and row handle when a cell is double-clicked with
 * the left button or Enter is pressed on the focused cell. SetOperators builds the data,
 * InitializeComponent configures the view and wires its events, and OnCustomDrawCell paints every
 * cell itself. While the view lacks focus its focused cell is hidden: the row and column are saved
 * and cleared on LostFocus and put back on GotFocus. The change handlers keep the saved pair from
 * being overwritten by the cleared values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Paint;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Devart.Windows.Forms.XtraGrid;

namespace Ghlo
{
	internal class OperatorGridControl : DGridControl
	{
		private GridView operatorsView;

		private GridColumn savedFocusedColumn;

		public event EventHandler<xBHE> OperatorSelected;

		/// <summary>
		/// -1 means no saved row; only non-negative handles replace it.
		/// </summary>
		private int savedFocusedRowHandle = -1;

		public OperatorGridControl()
		{
			InitializeComponent();
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
			if (!Focused)
			{
				ClearFocus();
			}
		}

		protected void OnOperatorSelected(xBHE args)
		{
			if (OperatorSelected != null)
			{
				OperatorSelected(this, args);
			}
		}

		private void InitializeComponent()
		{
			operatorsView = new GridView(this);
			((ISupportInitialize)operatorsView).BeginInit();
			SuspendLayout();
			operatorsView.Appearance.FocusedCell.BackColor = SystemColors.Highlight;
			operatorsView.Appearance.FocusedCell.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);
			operatorsView.Appearance.FocusedCell.ForeColor = SystemColors.HighlightText;
			operatorsView.Appearance.FocusedCell.Options.UseBackColor = true;
			operatorsView.Appearance.FocusedCell.Options.UseForeColor = true;
			operatorsView.OptionsView.GroupFooterShowMode = GroupFooterShowMode.Hidden;
			operatorsView.Name = "gvOperators";
			operatorsView.OptionsBehavior.AllowAddRows = DefaultBoolean.True;
			operatorsView.OptionsBehavior.AllowDeleteRows = DefaultBoolean.True;
			operatorsView.OptionsBehavior.Editable = false;
			operatorsView.OptionsBehavior.FocusLeaveOnTab = true;
			operatorsView.OptionsCustomization.AllowGroup = false;
			operatorsView.OptionsCustomization.AllowSort = false;
			operatorsView.OptionsFilter.AllowColumnMRUFilterList = false;
			operatorsView.OptionsFilter.AllowFilterEditor = false;
			operatorsView.OptionsFilter.AllowMRUFilterList = false;
			operatorsView.OptionsMenu.EnableColumnMenu = false;
			operatorsView.OptionsMenu.EnableFooterMenu = false;
			operatorsView.OptionsNavigation.UseTabKey = false;
			operatorsView.OptionsSelection.EnableAppearanceFocusedRow = false;
			operatorsView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CellSelect;
			operatorsView.OptionsView.ShowColumnHeaders = false;
			operatorsView.OptionsView.ShowDetailButtons = false;
			operatorsView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
			operatorsView.OptionsView.ShowGroupExpandCollapseButtons = false;
			operatorsView.OptionsView.ShowGroupPanel = false;
			operatorsView.OptionsView.ShowIndicator = false;
			operatorsView.OptionsView.ShowVerticalLines = DefaultBoolean.False;
			operatorsView.ScrollStyle = ScrollStyleFlags.None;
			operatorsView.LostFocus += OnViewLostFocus;
			operatorsView.GotFocus += OnViewGotFocus;
			operatorsView.FocusedRowChanged += OnFocusedRowChanged;
			operatorsView.FocusedColumnChanged += OnFocusedColumnChanged;
			operatorsView.RowCellClick += OnRowCellClick;
			operatorsView.KeyPress += OnViewKeyPress;
			operatorsView.CustomDrawCell += OnCustomDrawCell;
			base.Height = 32;
			base.MainView = operatorsView;
			base.ViewCollection.Add(operatorsView);
			((ISupportInitialize)operatorsView).EndInit();
			ResumeLayout(performLayout: false);
		}

		/// <summary>
		/// Paints the whole cell and sets Handled so the grid draws nothing itself; since vertical
		/// grid lines are turned off, the right-edge line drawn here is the cell separator.
		/// </summary>
		private void OnCustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
		{
			GridCellInfo gridCellInfo = (GridCellInfo)e.Cell;
			Graphics graphics = e.Graphics;
			int num = gridCellInfo.Bounds.X + gridCellInfo.Bounds.Width;
			graphics.DrawLine(e.Cache.GetPen(SystemColors.WindowFrame), new Point(num, gridCellInfo.Bounds.Y), new Point(num, gridCellInfo.Bounds.Y + gridCellInfo.Bounds.Height));
			if ((gridCellInfo.State & GridRowCellState.FocusedCell) != 0)
			{
				graphics.FillRectangle(e.Cache.GetSolidBrush(operatorsView.Appearance.FocusedCell.BackColor), e.Bounds);
				// Insets the focus rectangle by one pixel except in the first column, so it clears
				// the separator drawn by the cell to its left; e.g. column index 2 with X=40,
				// Width=30 gives X=41, Width=29.
				int num2 = ((operatorsView.Columns.IndexOf(e.Column) != 0) ? 1 : 0);
				Rectangle bounds = new Rectangle(gridCellInfo.Bounds.X + num2, gridCellInfo.Bounds.Y, gridCellInfo.Bounds.Width - num2, gridCellInfo.Bounds.Height);
				XPaint.Graphics.DrawFocusRectangle(graphics, bounds, operatorsView.Appearance.FocusedCell.BackColor, operatorsView.Appearance.FocusedCell.ForeColor);
			}
			StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
			Color systemColor = LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.WindowText);
			graphics.DrawString(e.DisplayText, operatorsView.Appearance.Row.Font, e.Cache.GetSolidBrush(((gridCellInfo.State & GridRowCellState.FocusedCell) != 0) ? SystemColors.HighlightText : systemColor), e.Bounds, stringFormat);
			stringFormat.Dispose();
			e.Handled = true;
		}

		private void ClearFocus()
		{
			operatorsView.FocusedRowHandle = -1;
			operatorsView.FocusedColumn = null;
		}

		private void SaveFocus()
		{
			savedFocusedColumn = operatorsView.FocusedColumn;
			savedFocusedRowHandle = operatorsView.FocusedRowHandle;
		}

		private void RestoreFocus()
		{
			operatorsView.FocusedRowHandle = savedFocusedRowHandle;
			operatorsView.FocusedColumn = savedFocusedColumn;
		}

		public void SetOperators(IList<string> operators)
		{
			// With the Height of 32 set in InitializeComponent the row is 30 pixels tall.
			operatorsView.RowHeight = base.Height - 2;
			DataTable dataTable = new DataTable();
			dataTable.Locale = System.Globalization.CultureInfo.InvariantCulture;
			// Each operator becomes a string column named after itself and the single row holds
			// the same strings; a duplicate name makes DataColumnCollection.Add throw
			// DuplicateNameException.
			foreach (string item in operators)
			{
				dataTable.Columns.Add(new DataColumn(item, item.GetType()));
			}
			DataRow dataRow = dataTable.NewRow();
			dataTable.Rows.Add(dataRow);
			for (int num = 0; num < operators.Count; num++)
			{
				dataRow[num] = operators[num];
			}
			base.DataSource = dataTable;
		}

		private void OnFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			// Skips the -1 set by ClearFocus so the row saved on LostFocus survives until GotFocus
			// restores it.
			if (e.FocusedRowHandle >= 0)
			{
				savedFocusedRowHandle = e.FocusedRowHandle;
			}
		}

		private void OnFocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
		{
			if (e.FocusedColumn != null)
			{
				savedFocusedColumn = e.FocusedColumn;
			}
		}

		private void OnViewLostFocus(object sender, EventArgs e)
		{
			SaveFocus();
			ClearFocus();
		}

		private void OnViewGotFocus(object sender, EventArgs e)
		{
			if (base.Focused)
			{
				RestoreFocus();
			}
		}

		private void OnRowCellClick(object sender, RowCellClickEventArgs e)
		{
			if (e.Button == MouseButtons.Left && e.Clicks >= 2)
			{
				OnOperatorSelected(new xBHE(e.CellValue, e.Column, e.RowHandle));
			}
		}

		private void OnViewKeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r' && operatorsView.FocusedColumn != null && operatorsView.FocusedRowHandle >= 0)
			{
				object value = operatorsView.GetDataRow(operatorsView.FocusedRowHandle)[operatorsView.Columns.IndexOf(operatorsView.FocusedColumn)];
				OnOperatorSelected(new xBHE(value, operatorsView.FocusedColumn, operatorsView.FocusedRowHandle));
			}
		}
	}
}
