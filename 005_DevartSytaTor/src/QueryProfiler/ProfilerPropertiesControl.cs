/*
 * Shows profiler element properties in a read-only grid, either one element's table through
 * ShowInfo or several side by side through CompareElements. A comparison turns each element into
 * its property table and merges the tables with a delegate that classifies each pair of values. It
 * then labels each column after the history run it came from and tags the column with that run, so
 * SelectedResult follows the focused column. IsCompare is set by both entry points and decides
 * whether cell styling reads the hidden IsDifferent column and whether focus changes raise
 * SelectedResultChanged. Printing, header text and difference colors come from the base class.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Devart.Common;
using DevExpress.Data;
using Devart.Shell.Controls;
using DevExpress.Data.Filtering;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using Devart.Windows;
using DevExpress.XtraGrid.Columns;
using Devart.Shell;
using DevExpress.XtraPrinting;

namespace Devart.SytaTor.QueryProfiler
{
	public class ProfilerPropertiesControl : ProfilerResultBaseControl, IProfilerElementView, IClipboardUser
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		protected System.ComponentModel.Container components = null;
		protected CustomGridControl dgProperties;
		protected CustomGridView dgPropertiesView;

		protected SqlProfilerControl profilerControl;

		/// <summary>
		/// Maps a property name to the text shown in its place in the Name column;
		/// dgPropertiesView_CustomColumnDisplayText reads it without a null check, so it must not
		/// be null.
		/// </summary>
		private IDictionary<string, string> propertiesDescriptions;

		public ProfilerPropertiesControl(SqlProfilerControl profilerControl, IDictionary<string, string> propertiesDescriptions)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.profilerControl = profilerControl;
			this.propertiesDescriptions = propertiesDescriptions;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the run stored in the focused column's Tag, or null when no column has focus or
		/// the tag is not a ProfilerHistoryElement.
		/// </summary>
		public ProfilerHistoryElement SelectedResult 
		{
			get
			{
				if(dgPropertiesView.FocusedColumn != null)
					return dgPropertiesView.FocusedColumn.Tag as ProfilerHistoryElement;
				else
					return null;
			}
		}

		/// <summary>
		/// True only when a table is bound and the view has rows; CanPrint depends on it.
		/// </summary>
		private bool HasData
		{
			get
			{ 
				return dgProperties.DataSource != null 
					&& dgPropertiesView.RowCount > 0;
			}
		}

		//
		// Events
		//
		private event EventHandler selectedResultChanged;
		public event EventHandler SelectedResultChanged
		{
			add	{ selectedResultChanged += value; }
			remove	{ selectedResultChanged -= value; }
		}

		//
		// Operations
		//
		public void CompareElements(IList<IQueryProfilerElement> elements, string headerText, float differenceDelta)
		{
			// Elements become tables and are merged before the grid is touched, so an element
			// without a table throws and leaves the current view as it was.
			DataTable datasource = SetHeader(GetTables(elements), differenceDelta);
			SetDatasourceToGrid(datasource, elements, headerText);
		}			

		/// <summary>
		/// Transforms the list of IQueryProfilerElement to list of DataTables
		/// </summary>
		/// <param name="elements">List of elements to transform</param>
		/// <returns>List of data tables</returns>
		private IList<DataTable> GetTables(IList<IQueryProfilerElement> elements)
		{
			// Keeps element order, because SetDatasourceToGrid maps merged column i back to
			// elements[i - 1].
			IList<DataTable> tables = new List<DataTable>();
			for (int i = 0; i < elements.Count; i++)
			{
				DataTable t = GetPropertyTable(elements[i]);
				if (t == null)
				{
					// A non-table element stops the whole comparison instead of leaving a gap that
					// would shift the column-to-element mapping.
					throw new InvalidOperationException(String.Format("The data of profiler element '{0}' is not a '{1}'.", elements[i].Name, typeof(DataTable).FullName));
				}

				tables.Add(t);
			}

			return tables;
		}		
		
		/// <summary>
		/// Return data table with specific headers
		/// </summary>
		/// <param name="tables">Property tables to merge</param>
		/// <param name="delta">Smallest numeric difference treated as significant</param>
		/// <returns>Merged table for comparison</returns>
		private static DataTable SetHeader(IList<DataTable> tables, float delta)
		{
			// compare each pair of values using the delegate
			RowComparisonDelegate del = delegate(object key, object x, object y)
			{
				// A missing value on either side never counts as a difference.
				if (x == null || y == null)
				{
					return ProfilerDifference.Nonsignificant;
				}

				if (Object.Equals(x, y))
				{
					return ProfilerDifference.Nonsignificant;
				}

				float x1;
				float y1;
				// Both values must parse as numbers, and the sign of x - y picks the label. For
				// example, x "1.5" and y "1.2" give 0.3, which is Lesser with delta 0.1 and
				// Nonsignificant with delta 0.5.
				if (CanConvertToDouble(x, out x1)
					&& CanConvertToDouble(y, out y1))
				{
					float deltaValue = x1 - y1;

					if (Math.Abs(deltaValue) < delta)
						return ProfilerDifference.Nonsignificant;
					else if (deltaValue > 0)
						return ProfilerDifference.Lesser;
					else
						return ProfilerDifference.Greater;
				}

				// Unequal values that are not both numeric become Any, which SetDrawingStyle shows
				// as bold without color.
				return ProfilerDifference.Any;
			};
			
			IList<string> keyColumns = new List<string>() { "Value".ToLower() };

			return SqlProfiler.MergeTablesForComparison(tables, keyColumns, 0, del);
		}

		/// <summary>
		/// Null and DBNull count as 0 and succeed. Any other value is cast to string and parsed
		/// with the invariant culture, so "1.5" succeeds and "1,5" fails.
		/// </summary>
		private static bool CanConvertToDouble(object value, out float result)
		{
			if (value == null || value == DBNull.Value)
				result = 0;
			else if (!Single.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
				return false;
			return true;
		}

		private void SetDatasourceToGrid(DataTable data, IList<IQueryProfilerElement> elements, string headerText)
		{
			// Updates are batched, and EndUpdate and column fitting sit in finally so the view is
			// unlocked even if binding throws.
			dgPropertiesView.BeginUpdate();
			try
			{
				data.Columns[0].Caption = GlossaryRes.Name;
				List<ProfilerHistoryElement> historyElements = new List<ProfilerHistoryElement>();
				// Skips column 0, which holds names, and the last column, taken to be the hidden
				// IsDifferent column, so column i pairs with elements[i - 1].
				for (int i = 1; i < data.Columns.Count - 1; i++)
				{
					ProfilerHistoryElement profilerHistoryElement = elements[i - 1] as ProfilerHistoryElement;
					if (profilerHistoryElement == null)
					{
						IQueryProfilerElement currentElement = elements[i - 1];
						// An element that is not itself a run is walked up its Parent chain; the
						// root must be a ProfilerHistoryElement or the cast throws.
						while (currentElement.Parent != null)
							currentElement = (ProfilerElement)currentElement.Parent;

						profilerHistoryElement = (ProfilerHistoryElement)currentElement;
					}

					data.Columns[i].Caption = profilerControl.GetHistoryElementName(profilerHistoryElement);
					historyElements.Add(profilerHistoryElement);
				}

				// IsCompare is set before binding so RowCellStyle reads IsDifferent for the new
				// rows. ProfilerResult is cleared because compare-mode printing never adds query
				// text.
				IsCompare = true;
				dgPropertiesView.OptionsView.ShowColumnHeaders = true;
				// Auto width stays off while BestFitColumns sizes the columns and is turned back
				// on at its end.
				dgPropertiesView.OptionsView.ColumnAutoWidth = false;
				dgPropertiesView.OptionsPrint.PrintHeader = true;
				ProfilerResult = null;
				HeaderText = headerText;
				dgProperties.DataSource = data;
				dgPropertiesView.PopulateColumns();
				dgPropertiesView.Columns["IsDifferent"].Visible = false;
				dgPropertiesView.Columns[0].OptionsColumn.AllowIncrementalSearch = true;
				dgPropertiesView.Columns[0].MinWidth = 150;
				dgPropertiesView.Columns[0].SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
				// With more than two elements the name column is pinned to the left so it stays in
				// view while scrolling across many runs.
				if (elements.Count > 2)
					dgPropertiesView.Columns[0].Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Left;
				else
					dgPropertiesView.Columns[0].Fixed = DevExpress.XtraGrid.Columns.FixedStyle.None;
				// Column 0 is tagged with the first element's run, so SelectedResult is never null after
				// a comparison, even with the name column focused.
				dgPropertiesView.Columns[0].Tag = historyElements[0];
				// Grid columns follow the table's order, so column i shows the run of element i - 1.
				// SelectedResult reads this tag.
				for (int i = 1; i < dgPropertiesView.Columns.Count - 1; i++)
					dgPropertiesView.Columns[i].Tag = historyElements[i - 1];

				dgPropertiesView.RefreshData();
				// Listeners learn of the new comparison even when focus has not moved.
				RaiseSelectedResultChanged();
			}
			finally
			{
				dgPropertiesView.EndUpdate();

				BestFitColumns();
				
			}
		}

		private void BestFitColumns()
		{
			//Calculating width of all columns by queries values
			DataTable dt = dgProperties.DataSource as DataTable;
			// Looks for the row named "ConnectionString", whose long values would otherwise drive
			// the column widths.
			DataRow row = null;
			foreach (DataRow r in dt.Rows)
			{
				if (r[0].ToString().CompareTo("ConnectionString") == 0)
				{
					row = r;
					break;
				}
			}

			if (row != null)
			{
				// Blanks that row's visible cells, fits the columns, restores the values and keeps
				// each fitted width as MinWidth. Cells are indexed by AbsoluteIndex, which matches
				// the table's column order because the columns were populated from the table.
				List<Tuple<int, object>> savedRowValues = new List<Tuple<int, object>>();
				foreach (GridColumn col in dgPropertiesView.VisibleColumns)
				{
					savedRowValues.Add(new Tuple<int, object>(col.AbsoluteIndex, row[col.AbsoluteIndex]));
					row[col.AbsoluteIndex] = String.Empty;
				}
				// -1 lets the fit consider every row rather than a sample.
				dgPropertiesView.BestFitMaxRowCount = -1;
				dgPropertiesView.BestFitColumns();
				foreach (Tuple<int, object> saveValue in savedRowValues)
				{
					row[saveValue.Item1] = saveValue.Item2;
					dgPropertiesView.Columns[saveValue.Item1].MinWidth = dgPropertiesView.Columns[saveValue.Item1].Width;
				}
			}
			else
			{
				dgPropertiesView.BestFitMaxRowCount = -1;
				dgPropertiesView.BestFitColumns();
			}

			// Restores auto width, which SetDatasourceToGrid turned off before fitting.
			dgPropertiesView.OptionsView.ColumnAutoWidth = true;
		}

		private void RaiseSelectedResultChanged()
		{
			if (selectedResultChanged != null)
				selectedResultChanged(this, EventArgs.Empty);
		}

		//
		// IProfilerElementView
		//
		public bool CanSelectAll
		{
			get
			{
				return dgPropertiesView.RowCount > 0;
			}
		}

		public bool CanPrint
		{
			get { return HasData && dgProperties.IsPrintingAvailable; }
		}

		public void Print()
		{
			 Print(dgProperties, profilerControl.AllowPrintQueryText);
		}

		public void SelectAll()
		{
			dgPropertiesView.SelectAll();
		}

		/// <summary>
		/// Single-element mode hides column and print headers. A null profilerResult is rejected
		/// because Print may read its SqlText.
		/// </summary>
		public virtual void ShowInfo(ProfilerHistoryElement profilerResult, IQueryProfilerElement element, string headerText)
		{
			IsCompare = false;
			ProfilerResult = profilerResult ?? throw new ArgumentNullException(nameof(profilerResult));
			dgPropertiesView.OptionsView.ShowColumnHeaders = false;
			dgPropertiesView.OptionsView.ColumnAutoWidth = true;
			dgPropertiesView.OptionsPrint.PrintHeader = false;
			HeaderText = headerText;
			dgProperties.DataSource = GetPropertyTable(element);
			dgPropertiesView.PopulateColumns();
			// The guard covers a null property table, which binds no columns.
			if(dgPropertiesView.Columns.Count > 0)
			{
				dgPropertiesView.Columns[0].OptionsColumn.AllowIncrementalSearch = true;
				dgPropertiesView.Columns[0].SortOrder = DevExpress.Data.ColumnSortOrder.Ascending; 
			}

			dgPropertiesView.RefreshData();
			dgPropertiesView.BestFitColumns();
		}

		public virtual void OnDeactivate()
		{
		}

		/// <summary>
		/// Subclasses may supply the table another way. A null result makes GetTables throw and
		/// leaves ShowInfo with an empty grid.
		/// </summary>
		protected virtual DataTable GetPropertyTable(IQueryProfilerElement element)
		{
			return element.Data as DataTable;
		}

		#region IClipboardUser Members

		/// <summary>
		/// Copy is offered only when the grid itself is active and at least one row is selected.
		/// </summary>
		public bool CanCopy => ActiveControl == dgProperties && dgPropertiesView.SelectedRowsCount > 0;

		public void Copy()
		{
			this.dgPropertiesView.CopyToClipboard();
		}

		public bool CanPaste
		{
			get { return false; }
		}

		public void Cut()
		{
		}

		public bool CanCut
		{
			get { return false; }
		}

		public void Paste()
		{
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.dgProperties = new Devart.Shell.Controls.CustomGridControl();
			this.dgPropertiesView = new Devart.Shell.Controls.CustomGridView();
			((System.ComponentModel.ISupportInitialize)(this.dgProperties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dgPropertiesView)).BeginInit();
			this.SuspendLayout();
			// 
			// dgProperties
			// 
			this.dgProperties.EmbeddedNavigator.Name = "";
			this.dgProperties.Enabled = true;
			this.dgProperties.Location = new System.Drawing.Point(0, 0);
			this.dgProperties.MainView = this.dgPropertiesView;
			this.dgProperties.Name = "dgProperties";
			this.dgProperties.TabIndex = 0;
			this.dgProperties.TabStop = true;
			this.dgProperties.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgProperties.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dgProperties_MouseUp);
			this.dgProperties.KeyUp += this.dgProperties_KeyUp;
			// 
			// dgPropertiesView
			// 
			this.dgPropertiesView.BestFitMaxRowCount = -1;
			this.dgPropertiesView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.dgPropertiesView.GridControl = this.dgProperties;
			this.dgPropertiesView.Name = "dgPropertiesView";
			this.dgPropertiesView.OptionsBehavior.Editable = false;
			this.dgPropertiesView.OptionsBehavior.FocusLeaveOnTab = true;
			this.dgPropertiesView.OptionsCustomization.AllowColumnMoving = false;
			this.dgPropertiesView.OptionsCustomization.AllowColumnResizing = true;
			this.dgPropertiesView.OptionsCustomization.AllowFilter = true;
			this.dgPropertiesView.OptionsCustomization.AllowGroup = false;
			this.dgPropertiesView.OptionsCustomization.AllowSort = true;
			this.dgPropertiesView.OptionsHint.ShowCellHints = true;
			this.dgPropertiesView.OptionsHint.ShowColumnHeaderHints = false;
			this.dgPropertiesView.OptionsMenu.EnableColumnMenu = true;
			this.dgPropertiesView.OptionsMenu.EnableFooterMenu = true;
			this.dgPropertiesView.OptionsMenu.EnableGroupPanelMenu = false;
			this.dgPropertiesView.OptionsNavigation.EnterMoveNextColumn = false;
			this.dgPropertiesView.OptionsNavigation.UseTabKey = false;
			this.dgPropertiesView.OptionsPrint.PrintHeader = true;
			this.dgPropertiesView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.dgPropertiesView.OptionsSelection.EnableAppearanceFocusedRow = true;
			this.dgPropertiesView.OptionsSelection.InvertSelection = true;
			this.dgPropertiesView.OptionsSelection.MultiSelect = true;
			this.dgPropertiesView.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.None;
			this.dgPropertiesView.OptionsView.ShowColumnHeaders = false;
			this.dgPropertiesView.OptionsView.ShowDetailButtons = true;
			this.dgPropertiesView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Default;
			this.dgPropertiesView.OptionsView.ShowGroupPanel = false;
			this.dgPropertiesView.OptionsView.ShowIndicator = false;
			this.dgPropertiesView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.dgPropertiesView_CustomColumnDisplayText);
			this.dgPropertiesView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.dgPropertiesView_RowCellStyle);
			this.dgPropertiesView.FocusedColumnChanged += this.dgPropertiesView_FocusedColumnChanged;
			// 
			// ProfilerPropertiesControl
			// 
			this.ClientSize = new System.Drawing.Size(536, 565);
			this.Controls.Add(this.dgProperties);
			this.Name = "ProfilerPropertiesControl";
			((System.ComponentModel.ISupportInitialize)(this.dgPropertiesView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dgProperties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		
		void dgProperties_MouseUp(object sender, MouseEventArgs e)
		{
			//фокус на гриде и поп-меню показываем в месте мыши
			if (e.Button == MouseButtons.Right)
			{
				Focus();
				ServiceManager.CommandBars.ShowPopup("PopupQueryProfiler", Cursor.Position, null);
			}
		}			

		void dgProperties_KeyUp(object sender, KeyEventArgs e)
		{
			// The context-menu key opens the same popup, anchored at the focused cell instead of
			// the mouse.
			if (e.KeyCode == Keys.Apps)
			{
				ServiceManager.CommandBars.ShowPopup("PopupQueryProfiler", SqlProfilerControl.GetCellBottomLeftPoint(dgProperties), null);
			}
		}		

		private void dgPropertiesView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
		{
			// The text is looked up by list-source index directly in the bound table. Only data
			// rows of the Name column are replaced, and names without a description keep their own
			// text.
			var rHandle = dgPropertiesView.GetRowHandle(e.ListSourceRowIndex);

			if(e.Column.FieldName == "Name" && dgPropertiesView.IsDataRow(rHandle))
			{
				string key = ((System.Data.DataTable)dgProperties.DataSource).Rows[e.ListSourceRowIndex]["Name"].ToString();

				if (propertiesDescriptions.ContainsKey(key))
				{
					e.DisplayText = propertiesDescriptions[key]; 
				}
			}
		}

		private void dgPropertiesView_RowCellStyle(object sender, RowCellStyleEventArgs e)
		{
			if(IsCompare)
			{
				// IsDifferent holds a map from grid column index to difference. Any entry other
				// than Nonsignificant bolds the row's name and styles the cell of the matching
				// column.
				var isDifference = (IDictionary<int, ProfilerDifference>)((System.Data.DataTable)dgProperties.DataSource).Rows[dgPropertiesView.GetDataSourceRowIndex(e.RowHandle)]["IsDifferent"];

				if (isDifference.Values.Contains(ProfilerDifference.Any) ||
					isDifference.Values.Contains(ProfilerDifference.Greater) ||
					isDifference.Values.Contains(ProfilerDifference.Lesser))
				{
					if (e.Column.FieldName == "Name")
					{
						e.Appearance.Font = VisualStyleConstants.FontUIBold;
					}
					else
					{
						var columnIndex = dgPropertiesView.Columns.IndexOf(e.Column);
						foreach (var differenceType in isDifference)
						{
							if (differenceType.Key == columnIndex)
							{
								SetDrawingStyle(e.Appearance, differenceType.Value);
								break;
							}
						}
					}
				}
			}
		}

		private void dgPropertiesView_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
		{
			// In compare mode each column carries a run, so moving focus can change
			// SelectedResult.
			if (IsCompare)
			{
				RaiseSelectedResultChanged();
			}
		}
	}
}
