/*
 * Grid control that lists per-table I/O statistics for a profiler element. The grid's columns are
 * rebuilt from the table returned by GetPropertyTable. The grid is enabled only when the sibling
 * "Diagram" element holds an actual plan.
 */
using System.Xml.Serialization;
using Devart.SytaTor.SqlServer.Profiler.Models;

namespace Devart.SytaTor.SqlServer.Profiler
{
	public class TableIOControl : ProfilerPropertiesControl
	{
		public TableIOControl(SqlProfilerControl profilerControl)
			: base(profilerControl, null, "SqlProfiler")
		{
			this.dgPropertiesView.Images = Devart.Shell.ServiceManager.Images.ImageList;
			this.dgPropertiesView.OptionsHint.ShowColumnHeaderHints = true;
		}
		
		/// <summary>
		/// The data source is set before PopulateColumns so the columns come from the new table.
		/// The column rebuild and best-fit sit inside BeginUpdate/EndUpdate to avoid repainting
		/// midway.
		/// </summary>
		public override void ShowInfo(ProfilerHistoryElement profilerResult, ProfilerElement element, string headerText)
		{
			this.ProfilerResult = profilerResult;
			this.HeaderText = headerText;
			System.Data.DataTable dataTable = GetPropertyTable(element);

			dgProperties.DataSource = dataTable;
			dgPropertiesView.BeginUpdate();
			dgPropertiesView.Columns.Clear();
			dgPropertiesView.PopulateColumns();
			dgPropertiesView.OptionsView.ShowColumnHeaders = true;
			dgPropertiesView.OptionsView.ColumnAutoWidth = true;
			dgPropertiesView.BestFitColumns();
			
			// Estimated plans leave the grid disabled, because only actual plans set Plan.Actual.
			ShowPlanXmlViewModel viewModel = element.Parent.FindElement("Diagram").Data as ShowPlanXmlViewModel;
			dgProperties.Enabled = viewModel.Plan.Actual;
			
			dgPropertiesView.EndUpdate();
		}

		/// <summary>
		/// Builds eight text columns in a fixed order. Each object[] in IoRows is added
		/// positionally, so it must list the values in this same column order.
		/// </summary>
		protected override System.Data.DataTable GetPropertyTable(ProfilerElement element)
		{
			System.Data.DataTable t = new System.Data.DataTable();

            t.Columns.Add(new System.Data.DataColumn(MsSqlProfilerSR.Table));
            t.Columns.Add(new System.Data.DataColumn(MsSqlProfilerSR.ScanCount));
            t.Columns.Add(new System.Data.DataColumn(MsSqlProfilerSR.LogicalReads));
            t.Columns.Add(new System.Data.DataColumn(MsSqlProfilerSR.PhysicalReads));
            t.Columns.Add(new System.Data.DataColumn(MsSqlProfilerSR.ReadAheadReads));
            t.Columns.Add(new System.Data.DataColumn(MsSqlProfilerSR.LOBLogicalReads));
            t.Columns.Add(new System.Data.DataColumn(MsSqlProfilerSR.LOBPhysicalReads));
            t.Columns.Add(new System.Data.DataColumn(MsSqlProfilerSR.LOBReadAheadReads));
			
			QueryStatisticsViewModel viewModel = element.Data as QueryStatisticsViewModel;

			foreach (object[] row in viewModel.IoRows)
				t.Rows.Add(row);

			return t;
		}
	}
}
