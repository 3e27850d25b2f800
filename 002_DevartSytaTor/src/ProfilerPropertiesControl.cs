/*
 * Shows profiling properties in a grid in two modes: ShowInfo shows one element's name/value
 * table, and CompareElements shows several elements side by side. A comparison takes each
 * element's DataTable and merges them through SqlProfiler.MergeTablesForComparison with a numeric
 * tolerance. It then binds the result, tags each value column with its history element and sizes
 * the columns. The IsCompare flag, set by each mode, turns on difference highlighting and raises
 * SelectedResultChanged when the focused column changes. Property names are shown through a
 * description dictionary, and the control serves copy, select-all, print and a context popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System.Data;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor
{
	public class ProfilerPropertiesControl : ProfilerResultBaseControl, IProfilerElementView, IClipboardUser
	{
		protected Container components = null;

		#region DataGrid
		protected CustomGridControl dgProperties;
		protected CustomGridView dgPropertiesView;

		#endregion
		#region variables

		protected SqlProfilerControl profilerControl;
		/// <summary>
		/// Maps raw property names to display text for the Name column; it must be non-null,
		/// because the display-text handler queries it for every Name cell.
		/// </summary>
		private IDictionary<string, string> propertiesDescriptions;
        private string optionGroupId;
		#endregion

        public ProfilerPropertiesControl(SqlProfilerControl profilerControl, IDictionary<string, string> propertiesDescriptions, string optionGroupId)
			: base()
		{
			InitializeComponent();
            this.profilerControl = profilerControl;
            this.optionGroupId = optionGroupId;
			this.propertiesDescriptions = propertiesDescriptions;
		}

        protected override string OptionGroupId
        {
            get { return optionGroupId; }
        }
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Properties
		/// <summary>
		/// Обеспечивает доступ к информации о выбранном в визуальном представлении профайлинге.
		/// </summary>
		public ProfilerHistoryElement SelectedResult
		{
			// In compare mode each value column's Tag holds the history element it came from, so
			// the focused column decides the result; column 0's Tag is elements[0], which yields
			// null here unless it is itself a ProfilerHistoryElement.
			get
			{
				if(dgPropertiesView.FocusedColumn != null) {
					return dgPropertiesView.FocusedColumn.Tag as ProfilerHistoryElement;
				}				
				return null;
			}
		}

		private bool HasData
		{
			get
			{
				// Needs both a bound source and at least one row in the view.
				return dgProperties.DataSource != null && dgPropertiesView.RowCount > 0;
			}
		}
		#endregion
		#region events

		/// <summary>
		/// Происходит при выборке элемента в визуальном представлении.
		/// </summary>
		public event EventHandler SelectedResultChanged;

		#endregion
		#region methods

		/// <summary>
		/// Отображает информацию профайлинга в виде таблицы сравнения.
		/// </summary>
		public void CompareElements(IList<ProfilerElement> elements, string headerText, float differenceDelta)
		{
			// The steps run in order: extraction throws before the grid is touched if any element
			// lacks a DataTable, then the tables are merged, then the result is bound.
			ShowCompareTable(ComparePropertyTables(GetPropertyTables(elements), differenceDelta), elements, headerText);
		}

		private IList<DataTable> GetPropertyTables(IList<ProfilerElement> elements)
		{
			IList<DataTable> tables = new List<DataTable>();
			for(int i = 0; i < elements.Count; i++) {
				DataTable table = GetPropertyTable(elements[i]);
				if(table == null)
					throw new InvalidOperationException(string.Format("The data of profiler element '{0}' is not a '{1}'.",  elements[i].Name, typeof(DataTable).FullName));
				tables.Add(table);
			}
			return tables;
		}


		private static DataTable ComparePropertyTables(IList<DataTable> tables, float differenceDelta)
		{
			IList<string> columnNames = new List<string>();
			// Only the lowercased value column is compared across the tables.
			columnNames.Add("Value".ToLower());
			return SqlProfiler.MergeTablesForComparison(tables, columnNames, 0, delegate(object key, object x, object y) {
				// Missing values and equal objects are never marked as differing.
				if (x == null || y == null)
					return ProfilerDifference.Nonsignificant;
				if(Equals(x, y))
					return ProfilerDifference.Nonsignificant;
                float xFloat;
                float yFloat;
				// With delta 0.5: "3.5" against "3.2" differ by 0.3 and are Nonsignificant; "10"
				// against "4" differ by 6, which is positive, so Lesser, and "4" against "10"
				// gives Greater. Text that does not parse, such as two different names, yields
				// Any.
				if (TryParse(x, out xFloat) && TryParse(y, out yFloat))
				{
					float subtract = xFloat - yFloat;
					if (Math.Abs(subtract) < differenceDelta)
						return ProfilerDifference.Nonsignificant;
					if (subtract > 0)
						return ProfilerDifference.Lesser;
					else 
						return ProfilerDifference.Greater;
				}
				else
					return ProfilerDifference.Any;
			});
		}

		private static bool TryParse(object initial, out float result)
		{
			// Null and DBNull count as zero, so an empty cell against "5" compares as 0 against 5;
			// other values must be strings for the cast, and they are parsed with the invariant
			// culture, so a dot is the decimal separator.
			if (initial == null || initial == DBNull.Value)
			{
				result = 0f;
			}
			else if(! float.TryParse((string)initial, System.Globalization.NumberStyles.Float,
			                   System.Globalization.CultureInfo.InvariantCulture, out result))
				return false;
			return true;
		}

		private void ShowCompareTable(DataTable compareTable, IList<ProfilerElement> elements, string headerText)
		{
			// BeginUpdate holds back repainting until EndUpdate in the finally block, which runs
			// even if the setup throws.
			dgPropertiesView.BeginUpdate();
			try
			{
				compareTable.Columns[0].Caption = GlossaryRes.Name;
				List<ProfilerHistoryElement> historyElements = new List<ProfilerHistoryElement>();
				// Columns 1 to Count-2 are value columns, one per element in order, and the last
				// column holds difference flags and is skipped; for example, three elements give
				// five columns, and only indices 1 to 3 get names.
				for (int i = 1; i < compareTable.Columns.Count - 1; i++)
				{
                    // An element that is not a history element is replaced by the root of its
                    // Parent chain, which must be a ProfilerHistoryElement or the cast throws.
                    ProfilerHistoryElement historyElement = elements[i - 1] as ProfilerHistoryElement;
                    if (historyElement == null)
                    {
                        ProfilerElement element = elements[i - 1];
                        while (element.Parent != null)
                        {
                            element = element.Parent;
                        }
                        historyElement = (ProfilerHistoryElement)element;
                    }
					compareTable.Columns[i].Caption = profilerControl.GetHistoryElementName(historyElement);
					historyElements.Add(historyElement);
				}
				IsCompare = true;
				dgPropertiesView.OptionsView.ShowColumnHeaders = true;
				dgPropertiesView.OptionsView.ColumnAutoWidth = false;
				dgPropertiesView.OptionsPrint.PrintHeader = true;

				// ProfilerResult is cleared because no single run backs a comparison.
				ProfilerResult = null;

				HeaderText = headerText;
				dgProperties.DataSource = compareTable;
				// The columns are rebuilt from the new table, so the settings and Tags below must
				// be applied after this call.
				dgPropertiesView.PopulateColumns();

				// The difference-flag column stays in the data for RowCellStyle but is hidden from
				// view.
				dgPropertiesView.Columns["IsDifferent"].Visible = false;

				dgPropertiesView.Columns[0].OptionsColumn.AllowIncrementalSearch = true;
				dgPropertiesView.Columns[0].MinWidth = 150;
				dgPropertiesView.Columns[0].SortOrder = ColumnSortOrder.Ascending;
				// With more than two elements the Name column is pinned to the left, so it stays
				// visible during horizontal scrolling.
				if (elements.Count > 2)
				{
					dgPropertiesView.Columns[0].Fixed = FixedStyle.Left;
				}
				else
				{
					dgPropertiesView.Columns[0].Fixed = FixedStyle.None;
				}
				// задаем Tag для столбцов
				dgPropertiesView.Columns[0].Tag = elements[0];
                // Tags use the same index range as the captions, pairing each value column with
                // its history element for SelectedResult.
                for (int i = 1; i < dgPropertiesView.Columns.Count - 1; i++)
				{
                    dgPropertiesView.Columns[i].Tag = historyElements[i - 1];
				}

				dgPropertiesView.RefreshData();
				// Raising the event here lets listeners read the new SelectedResult.
				OnSqlProfilerResultChanged();
			}
			finally
			{
				dgPropertiesView.EndUpdate();
                // Sizing runs after EndUpdate so that widths are measured on the finished layout.
                BestFitCompareTable();
			}
		}

        /// <summary>
        /// Best-fits the columns while ignoring the ConnectionString row. Its cells in visible
        /// columns are blanked, the columns are fitted, then the values are restored and each
        /// fitted width becomes that column's minimum. A long connection string thus does not widen
        /// the columns, and turning on auto width afterwards can stretch them but not shrink them
        /// below the fitted width.
        /// </summary>
        private void BestFitCompareTable()
        {
            DataTable t = dgProperties.DataSource as DataTable;
            DataRow connectionString = null;
            foreach (DataRow dataRow in t.Rows)
            {
                // The match on the first cell is exact and case-sensitive, and only the first
                // matching row is handled.
                if (dataRow[0].ToString().CompareTo("ConnectionString") == 0)
                {
                    connectionString = dataRow;
                    break;
                }
            }
            if (connectionString != null)
            {
                List<Tuple<int, object>> connectionStrings = new List<Tuple<int, object>>();
                foreach (GridColumn column in dgPropertiesView.VisibleColumns)
                {
                    // AbsoluteIndex serves as both the table column index and the view column
                    // index, which relies on the columns having been populated from this table in
                    // order.
                    connectionStrings.Add(new Tuple<int, object>(column.AbsoluteIndex, connectionString[column.AbsoluteIndex]));
                    connectionString[column.AbsoluteIndex] = string.Empty;
                }
                // A value of -1 makes best fit measure every row.
                dgPropertiesView.BestFitMaxRowCount = -1;
                dgPropertiesView.BestFitColumns();
                foreach(Tuple<int, object> tuple in connectionStrings)
                {
                    connectionString[tuple.Item1] = tuple.Item2;
                    dgPropertiesView.Columns[tuple.Item1].MinWidth = dgPropertiesView.Columns[tuple.Item1].Width;
                }
            }
            else
            {
                dgPropertiesView.BestFitMaxRowCount = -1;
                dgPropertiesView.BestFitColumns();
            }
            dgPropertiesView.OptionsView.ColumnAutoWidth = true;
        }
		private void OnSqlProfilerResultChanged()
		{
			if (SelectedResultChanged != null) {
				SelectedResultChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Возвращает значение, определяющее, можно ли выбрать все записи в визуальном представлении.
		/// </summary>
		public bool CanSelectAll
		{
			get { return dgPropertiesView.RowCount > 0; }
		}

		/// <summary>
		/// Возвращает значение, которое определяет, можно ли напечатать выборку.
		/// </summary>
		public bool CanPrint
		{
			get { return HasData && dgProperties.IsPrintingAvailable; }
		}

		/// <summary>
		/// Печатает визуальное представление записей.
		/// </summary>
		public void Print()
		{
			Print(dgProperties);
		}


		/// <summary>
		/// Выбирает все записи в визуальном представлении.
		/// </summary>
		public void SelectAll()
		{
			dgPropertiesView.SelectAll();
		}

		/// <summary>
		/// Отображает в клиенте выбранные свойства.
		/// </summary>
		/// <param name="profilerResult">Объект, содержащий свойства профайлинга.</param>
		/// <param name="element">Профайлинговый элемент, свойства которого следует отобразить.</param>
        public virtual void ShowInfo(ProfilerHistoryElement profilerResult, ProfilerElement element, string headerText)
		{
			// Single-element mode: profilerResult is only null-checked and stored, while the grid
			// shows the table of element with its headers hidden.
			if (profilerResult == null)
				throw new ArgumentNullException("profilerResult");
			IsCompare = false;
			ProfilerResult = profilerResult;
			dgPropertiesView.OptionsView.ShowColumnHeaders =  false;
			dgPropertiesView.OptionsView.ColumnAutoWidth = true;
			dgPropertiesView.OptionsPrint.PrintHeader = false;
			HeaderText = headerText;
			dgProperties.DataSource = GetPropertyTable(element);
			dgPropertiesView.PopulateColumns();
			// The guard skips column setup when population produced no columns, as with an empty
			// or missing table.
			if (dgPropertiesView.Columns.Count > 0)
			{
				dgPropertiesView.Columns[0].OptionsColumn.AllowIncrementalSearch = true;
				dgPropertiesView.Columns[0].SortOrder = ColumnSortOrder.Ascending;
			}
			dgPropertiesView.RefreshData();
			dgPropertiesView.BestFitColumns();
		}

		/// <summary>
		/// Deactivates view.
		/// </summary>
		public virtual void OnDeactivate()
		{
		}
		#endregion


		#region Helpers
		/// <summary>
		/// Virtual so that subclasses can take a different table from an element; both modes
		/// extract through it, and a null result here makes compare mode throw.
		/// </summary>
		protected virtual DataTable GetPropertyTable(ProfilerElement element)
		{
			return element.Data as DataTable;
		}

		#endregion

		#region IClipboardUser Members

		/// <summary>
		/// Returns whether `Copy` method may be called.
		/// </summary>
		/// <value><c>true</c> if `Copy` method may be called; otherwise, <c>false</c>.</value>
		public bool CanCopy
		{
			// Copy is offered only while the grid itself is the active control and has selected
			// rows.
			get { return ActiveControl == dgProperties && dgPropertiesView.SelectedRowsCount > 0; }
		}
		/// <summary>
		/// Copies selected text into the clipboard.
		/// </summary>
		public void Copy()
		{
			dgPropertiesView.CopyToClipboard();
		}

		/// <summary>
		/// Returns whether `Paste` method may be called.
		/// </summary>
		/// <value><c>true</c> if `Paste` method may be called; otherwise, <c>false</c>.</value>
		public bool CanPaste
		{
			get { return false; }
		}

		/// <summary>
		/// Cuts content of clipboard to current selection.
		/// </summary>
		public void Cut()
		{
		}

		/// <summary>
		/// Returns whether `Cut` method may be called.
		/// </summary>
		/// <value><c>true</c> if `Cut` method may be called; otherwise, <c>false</c>.</value>
		public bool CanCut
		{
			get { return false; }
		}
		/// <summary>
		/// Сopies content of clipboard to current selection.
		/// </summary>
		public void Paste()
		{
		}
		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			dgProperties = new CustomGridControl();
			dgPropertiesView = new CustomGridView();
			((ISupportInitialize)(dgProperties)).BeginInit();
			((ISupportInitialize)(dgPropertiesView)).BeginInit();
			this.SuspendLayout();
			// 
			// dgProperties
			// 
			dgProperties.EmbeddedNavigator.Name = "";
			dgProperties.Enabled = true;
			dgProperties.Location = new Point(0, 0);
			dgProperties.MainView = dgPropertiesView;
			dgProperties.Name = "dgProperties";
			dgProperties.TabIndex = 0;
			dgProperties.TabStop = true;
			dgProperties.Dock = DockStyle.Fill;
			dgProperties.MouseUp += dgProperties_MouseUp;
            dgProperties.KeyUp += dgProperties_KeyUp;
			// 
			// dgPropertiesView
			// 
			dgPropertiesView.BestFitMaxRowCount = -1;
			dgPropertiesView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			dgPropertiesView.GridControl = dgProperties;
			dgPropertiesView.Name = "dgPropertiesView";
			dgPropertiesView.OptionsBehavior.Editable = false;
			dgPropertiesView.OptionsBehavior.FocusLeaveOnTab = true;
			dgPropertiesView.OptionsCustomization.AllowColumnMoving = false;
			dgPropertiesView.OptionsCustomization.AllowColumnResizing = true;
			dgPropertiesView.OptionsCustomization.AllowFilter = true;
			dgPropertiesView.OptionsCustomization.AllowGroup = false;
			dgPropertiesView.OptionsCustomization.AllowSort = true;
			dgPropertiesView.OptionsHint.ShowCellHints = true;
			dgPropertiesView.OptionsHint.ShowColumnHeaderHints = false;
			dgPropertiesView.OptionsMenu.EnableColumnMenu = true;
			dgPropertiesView.OptionsMenu.EnableFooterMenu = true;
			dgPropertiesView.OptionsMenu.EnableGroupPanelMenu = false;
			dgPropertiesView.OptionsNavigation.EnterMoveNextColumn = false;
			dgPropertiesView.OptionsNavigation.UseTabKey = false;
			dgPropertiesView.OptionsPrint.PrintHeader = true;
			dgPropertiesView.OptionsSelection.EnableAppearanceFocusedCell = false;
			dgPropertiesView.OptionsSelection.EnableAppearanceFocusedRow = true;
			dgPropertiesView.OptionsSelection.InvertSelection = true;
			dgPropertiesView.OptionsSelection.MultiSelect = true;
			dgPropertiesView.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
			dgPropertiesView.OptionsView.ShowColumnHeaders = false;
			dgPropertiesView.OptionsView.ShowDetailButtons = true;
			dgPropertiesView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Default;
			dgPropertiesView.OptionsView.ShowGroupPanel = false;
			dgPropertiesView.OptionsView.ShowIndicator = false;
			dgPropertiesView.CustomColumnDisplayText += dgPropertiesView_CustomColumnDisplayText;
			dgPropertiesView.RowCellStyle += dgPropertiesView_RowCellStyle;
			dgPropertiesView.FocusedColumnChanged += dgPropertiesView_FocusedColumnChanged;
			ClientSize = new Size(536, 565);
			Controls.Add(dgProperties);
			Name = "ProfilerPropertiesControl";
			((ISupportInitialize)(dgPropertiesView)).EndInit();
			((ISupportInitialize)(dgProperties)).EndInit();
			ResumeLayout(false);
		}
		#endregion

		#region EventHandlers

		private void dgProperties_MouseUp(object sender, MouseEventArgs e)
		{
			// A right-click takes focus and opens the shared PopupQueryProfiler command bar at the
			// cursor.
			if (e.Button == MouseButtons.Right)
			{
				Focus();
				ServiceManager.CommandBars.ShowPopup("PopupQueryProfiler", Cursor.Position, null);
			}
		}

        private void dgProperties_KeyUp(object sender, KeyEventArgs e)
        {
            // The context-menu key opens the same popup at the current cell's bottom-left corner,
            // as the keyboard counterpart of a right-click.
            if (e.KeyCode == Keys.Apps)
                ServiceManager.CommandBars.ShowPopup("PopupQueryProfiler", SqlProfilerControl.GetCellBottomLeftPoint(dgProperties), null);
        }

		private void dgPropertiesView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
		{
			// Only the display text changes, and the underlying Name value still drives sorting
			// and incremental search. The row is read from the bound table by ListSourceRowIndex,
			// and names without a description show unchanged.
			if (e.Column.FieldName == "Name" && dgPropertiesView.IsDataRow(e.RowHandle))
			{
				string key = ((DataTable)dgProperties.DataSource).Rows[e.ListSourceRowIndex]["Name"].ToString();
				if (propertiesDescriptions.ContainsKey(key))
					e.DisplayText = propertiesDescriptions[key];
			}
		}

		private void dgPropertiesView_RowCellStyle(object sender, RowCellStyleEventArgs e)
		{
			if (IsCompare)
			{
                // The IsDifferent cell is read as a map from column index to ProfilerDifference
                // for this row.
                IDictionary<int, ProfilerDifference> differences = (IDictionary<int, ProfilerDifference>)((DataTable)(dgProperties.DataSource)).Rows[dgPropertiesView.GetDataSourceRowIndex(e.RowHandle)]["IsDifferent"];
                // Example: {1: Nonsignificant, 2: Greater} marks the row, so its Name cell turns
                // bold and column 2 is drawn in the Greater style while column 1 keeps the
                // default; a row with only Nonsignificant entries stays plain.
                if (differences.Values.Contains(ProfilerDifference.Any) || differences.Values.Contains(ProfilerDifference.Greater) || differences.Values.Contains(ProfilerDifference.Lesser))
                {
                    if (e.Column.FieldName == "Name")
                    {
                        e.Appearance.Font = VisualStyleConstants.FontUIBold;
                        return;
                    }

                    // Keys are matched against the column's position in the view, which follows
                    // the table's column order.
                    int columnIndex = dgPropertiesView.Columns.IndexOf(e.Column);
                    foreach (KeyValuePair<int, ProfilerDifference> data in differences)
                    {
                        if (data.Key == columnIndex)
                        {
                            SetDrawingStyle(e.Appearance, data.Value);
                            break;
                        }
                    }
                }
            }
		}

		private void dgPropertiesView_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
		{
			// Only compare mode puts history elements in column Tags, so the event is raised only
			// then.
			if (IsCompare)
			{
				OnSqlProfilerResultChanged();
			}
		}
		#endregion

	}
}
