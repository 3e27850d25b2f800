/*
 * Shows the operators of one profiled statement as a sortable grid. GetPropertyTable turns the
 * element's StmtInfoViewModel and its operation models into a DataTable with one row per model.
 * ShowInfo binds that table and, when the element has changed, rebuilds and formats the grid
 * columns. Columns for actual runtime figures appear only when the models carry actual values, so
 * formatting tolerates their absence. Each row keeps its view model in a hidden Model column,
 * which the tooltip, cell-drawing and focus handlers read to flag costly operations and to pass
 * the selection to the document window.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Devart.SytaTor.SqlServer.Profiler
{
    using System.Text;

    using DevExpress.Data;
    using DevExpress.Utils;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;

    using Devart.SytaTor.SqlServer.Profiler.Models;
    using Devart.Shell;

    /// <summary>
	/// Container class for the properties of the query main operations control
	/// </summary>
	public class TopOperationsControl : ProfilerPropertiesControl
	{
		/// <summary>
		/// The column set built by the latest GetPropertyTable call; the cell-drawing handler
		/// relies on its first two entries being Statement and Object.
		/// </summary>
		List<DataColumn> columns = new List<DataColumn>();

        /// <summary>
        /// Editor for the Statement column that shows each statement or operation with its image;
        /// GetPropertyTable adds an item for every row model.
        /// </summary>
        private RepositoryItemImageComboBox objectRepositoryItemImageComboBox;
        private DevExpress.Utils.ToolTipController toolTipController;
        /// <summary>
        /// The element last shown, compared in ShowInfo to decide whether the columns need
        /// rebuilding.
        /// </summary>
        private ProfilerElement currentElement;

		/// <summary>
		/// Initializes a new instance of the <see cref="TopOperationsControl"/> class.
		/// </summary>
		/// <param name="profilerControl">The profiler control.</param>
		public TopOperationsControl(SqlProfilerControl profilerControl)
			: base(profilerControl, null, "SqlProfiler")
		{
            this.InitializeComponent();
            this.dgPropertiesView.Images = ServiceManager.Images.ImageList;
            this.InitializeToolTipController();
		}

		#region ProfilerPropertiesControl members

		protected override void SetupVisualStyles(IVisualStyleService visualService)
		{
		}
		#endregion

		/// <summary>
		/// Fill containers by columns
		/// </summary>
		/// <param name="profilerResult"></param>
		/// <param name="element"></param>
		/// <param name="headerText"></param>
		public override void ShowInfo(ProfilerHistoryElement profilerResult, ProfilerElement element, string headerText)
		{
			if (profilerResult == null)
			{
				throw new ArgumentNullException("profilerResult");
			}

			this.IsCompare = false;
			this.ProfilerResult = profilerResult;
			this.HeaderText = headerText;

		    // Columns are rebuilt and formatted only when a different element arrives; showing the
		    // same element again just rebinds the data source.
		    bool updated = this.currentElement != element;
            this.currentElement = element;

			// Returns null when the element's data is not a StmtInfoViewModel, and the grid is
			// then bound to null and its columns are left as they are.
			DataTable table = this.GetPropertyTable(element);

			this.dgProperties.DataSource = table;
            if (!updated || table == null)
            {
                return;
            }

            // BeginUpdate and EndUpdate bracket the rebuild so the grid redraws once;
            // PopulateColumns creates one grid column per DataTable column.
            this.dgPropertiesView.BeginUpdate();
            this.dgPropertiesView.Columns.Clear();
            this.dgPropertiesView.PopulateColumns();
            this.dgPropertiesView.OptionsView.ShowColumnHeaders = true;

            // These columns are always in the table, so direct indexing is used; the Actual
            // columns may be absent and are only touched through FormatColumn.
            this.dgPropertiesView.Columns["EstCost"].ToolTip = MsSqlProfilerSR.EstimatedCost;
            this.dgPropertiesView.Columns["EstSubtreeCost"].ToolTip = MsSqlProfilerSR.EstimatedTotalSubtreeCost;
            this.dgPropertiesView.Columns["EstCPUCost"].ToolTip = MsSqlProfilerSR.EstimateCPUCost;
            this.dgPropertiesView.Columns["EstTotalCost"].ToolTip = MsSqlProfilerSR.EstimatedOperatorCost;
            this.dgPropertiesView.Columns["EstIOCost"].ToolTip = MsSqlProfilerSR.EstimatedIOCost;

		    // Statement and Object are not sortable, so their rows keep the order of the model
		    // list.
		    this.dgPropertiesView.Columns["Statement"].ColumnEdit = this.objectRepositoryItemImageComboBox;
		    this.dgPropertiesView.Columns["Statement"].OptionsColumn.AllowSort = DefaultBoolean.False;
		    this.dgPropertiesView.Columns["Statement"].SortOrder = ColumnSortOrder.None;
		    this.dgPropertiesView.Columns["Object"].OptionsColumn.AllowSort = DefaultBoolean.False;

		    // The Model column only carries the view model for the handlers and is never shown.
		    this.dgPropertiesView.Columns["Model"].Visible = false;

            foreach (GridColumn c in this.dgPropertiesView.Columns)
            {
                c.OptionsColumn.AllowMove = false;
                c.OptionsColumn.AllowSize = true;
            }

		    // The grid opens sorted by subtree cost, highest first, comparing numeric values
		    // rather than displayed text.
		    this.dgPropertiesView.Columns["EstSubtreeCost"].SortMode = ColumnSortMode.Value;
            this.dgPropertiesView.Columns["EstSubtreeCost"].SortOrder = ColumnSortOrder.Descending;

		    this.FormatColumn("EstCost", FormatType.Numeric, "#0.0 %");
		    this.FormatColumn("EstSubtreeCost", FormatType.Numeric, "#0.0 %");

			// Records, for each cost column, the longest fractional part over all rows, so every
			// value in that column is shown with the same number of decimals.
			var maxFractionalLength = new Dictionary<string, int>();
		    foreach (DataRow row in table.Rows)
		    {
			    this.UpdateMaxFractionalLength(row, "EstTotalCost", maxFractionalLength);
			    this.UpdateMaxFractionalLength(row, "EstIOCost", maxFractionalLength);
			    this.UpdateMaxFractionalLength(row, "EstCPUCost", maxFractionalLength);
		    }

            this.FormatDoubleColumn("EstTotalCost", maxFractionalLength);
            this.FormatDoubleColumn("EstIOCost", maxFractionalLength);
            this.FormatDoubleColumn("EstCPUCost", maxFractionalLength);

            // Whole-number columns; Actual columns missing from the table are skipped inside
            // FormatColumn.
            this.FormatIntergralColumn("ActualRebinds");
            this.FormatIntergralColumn("ActualRewinds");
            this.FormatIntergralColumn("EstRebinds");
            this.FormatIntergralColumn("EstRewinds");
            this.FormatIntergralColumn("ActualRows");
            this.FormatIntergralColumn("ActualExecutions");
            this.FormatIntergralColumn("EstRows");
            this.FormatIntergralColumn("EstExecutions");
            this.FormatIntergralColumn("ActualDataSize");
            this.FormatIntergralColumn("EstDataSize");

            // Widths are fitted after formatting so they match the formatted text.
            this.dgPropertiesView.BestFitColumns();
            this.dgPropertiesView.EndUpdate();
		}

		/// <summary>
		/// Gets the datatable from the profiler element
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		protected override DataTable GetPropertyTable(ProfilerElement element)
		{
			// Any other element data yields no table.
			var stReportModel = element.Data as StmtInfoViewModel;
			if (stReportModel == null)
			{
				return null;
			}

			List<BaseInfoViewModel> updatedModels = ProfilerUtils.GetUpdatedModelsList(stReportModel);
			// A leading StmtSimpleViewModel is dropped only when other models follow it, so a list
			// holding just that model still gives one row.
			if (updatedModels.Count > 1 && updatedModels[0].GetType().Equals(typeof(StmtSimpleViewModel)))
			{
				updatedModels.RemoveAt(0);
			}

			// Decides for the whole table whether the Actual columns exist; the same flag governs
			// both the column list and the row values below.
			bool isActualSpecified = ProfilerUtils.IsActualSpecified(updatedModels);

			// Rows are filled by position, so the order of additions here must match the order in
			// which the row loop writes values, including the isActualSpecified branches. For
			// example, with actual values present ActualRows is at index 4 and EstRows at 5;
			// otherwise EstRows is at 4.
			this.columns.Clear();
			this.columns.Add(new DataColumn("Statement") { Caption = MsSqlProfilerSR.StatementOrOperation });
			this.columns.Add(new DataColumn("Object") { Caption = MsSqlProfilerSR.Object });
			this.columns.Add(new DataColumn("EstCost", typeof(double)) { Caption = MsSqlProfilerSR.EstCost });
			this.columns.Add(new DataColumn("EstSubtreeCost", typeof(double)) { Caption = MsSqlProfilerSR.EstSubtreeCost });
			if (isActualSpecified)
			{
				this.columns.Add(new DataColumn("ActualRows", typeof(long)) { Caption = MsSqlProfilerSR.ActualRows });
			}
			this.columns.Add(new DataColumn("EstRows", typeof(long)) { Caption = MsSqlProfilerSR.EstimatedRows });
			if (isActualSpecified)
			{
				this.columns.Add(new DataColumn("ActualExecutions", typeof(ulong)) { Caption = MsSqlProfilerSR.ActualExecutions });
			}
			this.columns.Add(new DataColumn("EstExecutions", typeof(ulong)) { Caption = MsSqlProfilerSR.EstimatedExecutions });
			this.columns.Add(new DataColumn("EstCPUCost", typeof(double)) { Caption = MsSqlProfilerSR.EstCPUCost });
			this.columns.Add(new DataColumn("EstIOCost", typeof(double)) { Caption = MsSqlProfilerSR.EstIOCost });
			if (isActualSpecified)
			{
				this.columns.Add(new DataColumn("ActualDataSize", typeof(double)) { Caption = MsSqlProfilerSR.ActualDataSize });
			}
			this.columns.Add(new DataColumn("EstDataSize", typeof(double)) { Caption = MsSqlProfilerSR.EstimatedDataSize });
			this.columns.Add(new DataColumn("Parallel", typeof(bool)) { Caption = MsSqlProfilerSR.Parallel });
			this.columns.Add(new DataColumn("Ordered", typeof(bool)) { Caption = MsSqlProfilerSR.Ordered });
			if (isActualSpecified)
			{
				this.columns.Add(new DataColumn("ActualRebinds", typeof(ulong)) { Caption = MsSqlProfilerSR.ActualRebinds });
			}
			this.columns.Add(new DataColumn("EstRebinds", typeof(double)) { Caption = MsSqlProfilerSR.EstimatedRebinds });
			if (isActualSpecified)
			{
				this.columns.Add(new DataColumn("ActualRewinds", typeof(ulong)) { Caption = MsSqlProfilerSR.ActualRewinds });
			}
			this.columns.Add(new DataColumn("EstRewinds", typeof(double)) { Caption = MsSqlProfilerSR.EstimatedRewinds });
			this.columns.Add(new DataColumn("Partitioned", typeof(bool)) { Caption = MsSqlProfilerSR.Partitioned });
			this.columns.Add(new DataColumn("EstTotalCost", typeof(double)) { Caption = MsSqlProfilerSR.EstOperatorCost });
			// Holds the view model itself; the tooltip, drawing and focus handlers read it back.
			this.columns.Add(new DataColumn("Model", typeof(BaseInfoViewModel)));

			var table = new DataTable();
			table.Columns.AddRange(this.columns.ToArray());

			// One buffer is reused for every row; Rows.Add copies its values into the new row.
			var values = new object[this.columns.Count];
			foreach (BaseInfoViewModel m in updatedModels)
			{
                // Registers the row's statement text with its image so the Statement editor can
                // display it.
                this.objectRepositoryItemImageComboBox.Items.Add(new ImageComboBoxItem(m.StatementValue, ServiceManager.Images.GetImageIndex(m.ImageIndex, SkinColors.Default)));
                // Models that are not RelOperationViewModel get zero in the operation count
                // columns and false in the flag columns.
                var op = m as RelOperationViewModel;
                var indexScanType = op == null ? null : op.Operation.Item as IndexScanType;
				int v = 0;
				values[v++] = m.StatementValue;
				values[v++] = m.ObjectValue;
				values[v++] = m.EstOperatorPercentCostValue;
				values[v++] = m.EstSubtreeCostValue;
				if (isActualSpecified)
				{
					values[v++] = op == null ? 0 : op.ActualRows;
				}
				values[v++] = op == null ? 0 : op.Operation.EstimateRows;
				if (isActualSpecified)
				{
					values[v++] = op == null ? 0 : op.Operation.ActualExecutions;
				}
				values[v++] = op == null ? 0 : op.Operation.EstimatedExecutions;
				values[v++] = m.EstCPUCostValue;
				values[v++] = m.EstIOCostValue;
				if (isActualSpecified)
				{
					values[v++] = op == null ? 0 : op.ActualDatafowSize;
				}
				values[v++] = m.EstDataSize;
				values[v++] = op != null && op.Operation.Parallel;
				// Ordered is true only for operations whose item is an IndexScanType marked as
				// ordered.
				values[v++] = indexScanType != null && indexScanType.Ordered;
				if (isActualSpecified)
				{
					values[v++] = op == null ? 0 : op.Operation.ActualRebinds;
				}
				values[v++] = op == null ? 0 : op.Operation.EstimateRebinds;
				if (isActualSpecified)
				{
					values[v++] = op == null ? 0 : op.Operation.ActualRewinds;
				}
				values[v++] = op == null ? 0 : op.Operation.EstimateRewinds;
				values[v++] = op != null && op.Operation.Partitioned;
				values[v++] = m.EstTotalCostValue;
				values[v++] = m;
				table.Rows.Add(values);
			}
			return table;
		}

        private void InitializeComponent()
        {
            this.objectRepositoryItemImageComboBox = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.objectRepositoryItemImageComboBox)).BeginInit();
            this.dgPropertiesView.OptionsView.ColumnAutoWidth = false;
            this.dgPropertiesView.OptionsHint.ShowColumnHeaderHints = true;
            this.dgPropertiesView.FocusRectStyle = DrawFocusRectStyle.CellFocus;
            this.dgPropertiesView.FocusedRowChanged += this.dgPropertiesView_FocusedRowChanged;
            this.dgPropertiesView.CustomDrawCell += this.dgPropertiesView_CustomDrawCell;
            // 
            // dgProperties
            // 
            this.dgProperties.RepositoryItems.AddRange(new RepositoryItem[] { this.objectRepositoryItemImageComboBox });
            // 
            // objectRepositoryItemImageComboBox
            // 
            this.objectRepositoryItemImageComboBox.LargeImages = ServiceManager.Images.ImageList;
            this.objectRepositoryItemImageComboBox.SmallImages = ServiceManager.Images.ImageList;
            this.objectRepositoryItemImageComboBox.Name = "objectRepositoryItemImageComboBox";
            this.objectRepositoryItemImageComboBox.TextEditStyle = TextEditStyles.HideTextEditor;
            ((System.ComponentModel.ISupportInitialize)(this.objectRepositoryItemImageComboBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		/// <summary>
		/// Builds a format with at least one integer digit and a fixed number of decimals; e.g. 3
		/// gives ###0.000, and 0 gives ###0 with no decimal point.
		/// </summary>
		private static string GetDoubleFormat(int fractionalLenght)
		{
			var result = new StringBuilder();
			result.Append('#', 3);
			result.Append('0');
			if (fractionalLenght > 0)
			{
				result.Append('.');
				result.Append('0', fractionalLenght);
			}

			return result.ToString();
		}

		/// <summary>
		/// Folds this row's value into the running maximum for the column; if the column is not in
		/// the table, the existing count is stored again, or 0 the first time.
		/// </summary>
		private void UpdateMaxFractionalLength(DataRow row, string name, Dictionary<string, int> maxFractionalLength)
		{
			int count = 0;
			if (maxFractionalLength.ContainsKey(name))
			{
				count = maxFractionalLength[name];
			}

			if (row.Table.Columns.Contains(name))
			{
				this.SetMaxFractionalLength((double)row[name], ref count);
			}

			maxFractionalLength[name] = count;
		}

		/// <summary>
		/// Counts the decimals in the invariant text, where the format always forces a digit after
		/// the point. For example, 1.25 gives "1.25": length 4 minus index 1 minus 1 is 2. A whole
		/// number such as 3 gives "3.0", which counts as 1.
		/// </summary>
		private void SetMaxFractionalLength(double value, ref int fractionalLenght)
		{
			string s = value.ToString("###0.0##############", System.Globalization.CultureInfo.InvariantCulture);
			int curFractionalLenght = s.Length - s.IndexOf('.');
			--curFractionalLenght;

			if (fractionalLenght < curFractionalLenght)
			{
				fractionalLenght = curFractionalLenght;
			}
		}

		private void FormatDoubleColumn(string columnName, Dictionary<string, int> maxFractionalLength)
		{
			// Columns with no recorded length get the zero-decimal format.
			int fractionalLength = maxFractionalLength.ContainsKey(columnName) ? maxFractionalLength[columnName] : 0;
			this.FormatColumn(columnName, FormatType.Numeric, GetDoubleFormat(fractionalLength));
		}

        private void FormatIntergralColumn(string columnName)
        {
            this.FormatColumn(columnName, FormatType.Numeric, "### ### ### ### ### ### ### ### ##0");
        }

		/// <summary>
		/// Does nothing when no grid column has this field name, which covers the Actual columns
		/// left out of the table.
		/// </summary>
		private void FormatColumn(string columnName, FormatType formatType, string formatString)
		{
            GridColumn column = this.dgPropertiesView.Columns.ColumnByFieldName(columnName);
			if (column != null)
			{
				column.DisplayFormat.FormatType = formatType;
				column.DisplayFormat.FormatString = formatString;
			}
		}

        private void InitializeToolTipController()
        {
            this.toolTipController = new ToolTipController();
            this.toolTipController.CloseOnClick = DefaultBoolean.True;
            // Tooltips close on click and hide after 1500 ms.
            this.toolTipController.AutoPopDelay = 1500;
            this.dgProperties.ToolTipController = this.toolTipController;

            this.toolTipController.GetActiveObjectInfo += this.toolTipController_GetActiveObjectInfo;
        }

        /// <summary>
        /// Finds the hovered row in one of two ways: when the grid has already supplied cell
        /// tooltip info, its row is used; otherwise a hit test at the mouse position finds the row
        /// and creates the tooltip info. Statement and Object cells are skipped in both cases. The
        /// title and warning icon are added only for models that ProfilerUtils reports as
        /// resource-consuming.
        /// </summary>
        private void toolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            BaseInfoViewModel model = null;
            if (e.Info != null)
            {
                var ti = (e.Info.Object as GridToolTipInfo).Object as CellToolTipInfo;
                if (ti != null 
                    && ti.Column.FieldName != "Statement"
                    && ti.Column.FieldName != "Object")
                {
                    model = this.dgPropertiesView.GetRowCellValue(ti.RowHandle, this.dgPropertiesView.Columns["Model"]) as BaseInfoViewModel;
                }
            }
            else
            {
                GridHitInfo hi = this.dgPropertiesView.CalcHitInfo(e.ControlMousePosition);
                if (hi.InRow && hi.RowHandle >= 0
                    && hi.Column.FieldName != "Statement"
                    && hi.Column.FieldName != "Object")
                {
                    model = this.dgPropertiesView.GetRowCellValue(hi.RowHandle, this.dgPropertiesView.Columns["Model"]) as BaseInfoViewModel;
                    // Created here because this path starts with no tooltip info, and the title
                    // and icon below are set on it.
                    e.Info = new ToolTipControlInfo(model, String.Empty);
                }
            }

            if (model != null && ProfilerUtils.IsResourceConsumingOperation(model))
            {
                e.Info.Title = MsSqlProfilerSR.ScanMore100Rows;
                e.Info.IconType = ToolTipIconType.Warning;
            }
        }

        private void dgPropertiesView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Handles with no data row are ignored.
            DataRow dataRow = this.dgPropertiesView.GetDataRow(e.FocusedRowHandle);
            if (dataRow == null)
                return;

            object selectedObject = dataRow["Model"];
            // Passes the row's view model to the document window as its selected object.
            this.profilerControl.Document.Window.SelectedObject = selectedObject;
        }

        private void dgPropertiesView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // Statement and Object cells keep the default drawing; every other cell is styled by
            // ProfilerUtils from the row's model.
            if (e.Column.FieldName == columns[0].ColumnName || e.Column.FieldName == columns[1].ColumnName)
            {
                return;
            }

            ProfilerUtils.ExecutionPlanCustomDrawCell(e.Appearance, e.Column.FieldName, 
                (BaseInfoViewModel)this.dgPropertiesView.GetDataRow(e.RowHandle)["Model"]);
        }
	}
}
