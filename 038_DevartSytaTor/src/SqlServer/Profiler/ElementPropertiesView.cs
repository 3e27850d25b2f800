/*
 * Shows a profiler element's properties in tabs. The first tab holds the inherited property grid,
 * whose second column gets a wrapping memo editor. The second tab shows wait statistics when the
 * element holds a ProfilerDataTable. GetPropertyTable supplies the grid data from either StmtData
 * or a plain DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Resources;
using System.Drawing.Design;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTab;
using DevExpress.XtraGrid.Views.Base;

using Devart.SytaTor;
using Devart.SytaTor.UI;

using Devart.SytaTor.SqlServer.Profiler.Statistics;
using Devart.SytaTor.SqlServer.Profiler.Models;
using DevExpress.XtraLayout;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal partial class ElementPropertiesView : ProfilerPropertiesControl
	{
		public ElementPropertiesView(SqlProfilerControl profilerControl, IDictionary<string, string> propertyDescriptions)
			: base(profilerControl, propertyDescriptions, "SqlProfiler") {
			// The editor must exist before ShowInfo assigns it to column 1; adding it to
			// components ties its disposal to the container.
			descriptionEditor = new RepositoryItemMemoEdit();
			descriptionEditor.AutoHeight = true;
			components.Add(descriptionEditor);
			dgPropertiesView.OptionsView.RowAutoHeight = true;
			// Clearing the controls the base constructor placed lets InitializeComponent move
			// dgProperties into the first tab page.
			Controls.Clear();
			InitializeComponent();
		}

		public ProfilerElement SelectedProfilerResult {
			get {
				// Null when no column is focused or its Tag is not a ProfilerElement.
				if (dgPropertiesView.FocusedColumn != null)
					return dgPropertiesView.FocusedColumn.Tag as ProfilerElement;

				return null;
			}
		}

		public override void ShowInfo(ProfilerHistoryElement profilerResult, ProfilerElement element, string headerText) {
			base.ShowInfo(profilerResult, element, headerText);

			// Column 0 is left unsorted so properties keep their table order, and column 1, when
			// present, gets the wrapping memo editor.
			if (dgPropertiesView.Columns.Count > 0) {
				dgPropertiesView.Columns[0].SortOrder = DevExpress.Data.ColumnSortOrder.None;
				if (dgPropertiesView.Columns.Count > 1)
					dgPropertiesView.Columns[1].ColumnEdit = descriptionEditor;
			}

			pageProfilingResults.Text = headerText;

			// Other data types leave the wait stats tab showing its previous content.
			if (element.Data is ProfilerDataTable) {
				ProfilerDataTable table = element.Data as ProfilerDataTable;
				//WaitStats
				waitStatsView.ShowInfo(table.WaitStats);
			}
		}

		protected override DataTable GetPropertyTable(ProfilerElement element) {
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Data == null)
				throw new InvalidOperationException(@"The Data of the element is null.");

			// StmtData is tried first, then a plain DataTable returned as is; anything else
			// throws.
			StmtData data = element.Data as StmtData;
			if (data == null) {
				DataTable table = element.Data as DataTable;
				if (table == null)
					throw new InvalidOperationException(@"Unexpected type of data in the profiler element.");

				return table;
			}

			return data.PropertyTable;
		}
	}
}
