/*
 * Grid control that shows a query's per-table I/O statistics in the SQL profiler. ShowInfo records
 * the history element and header text, then binds the table built by GetPropertyTable. It then
 * regenerates and fits the grid columns. The grid is enabled only when the plan held by the
 * sibling Diagram element is an actual plan.
 */
using System.Windows.Forms;
using System.Data;

using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraBars.InternalItems;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;

using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.Resources;
using Devart.SytaTor.SqlServer.Profiler.Models;
using Devart.SytaTor.UI;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer.Profiler
{ 
    public class TableIOControl : ProfilerPropertiesControl
    {
        public TableIOControl(SqlProfilerControl profilerControl)
            : base(profilerControl, null, "SqlProfiler")
        {
            dgPropertiesView.Images = ServiceManager.Images.ImageList;

            dgPropertiesView.OptionsHint.ShowColumnHeaderHints = true;
        }

        public override void ShowInfo(ProfilerHistoryElement profilerResult, ProfilerElement element, string headerText)
        {
            ProfilerResult = profilerResult;
            HeaderText = headerText;

            DataTable dataSource = GetPropertyTable(element);
            this.dgProperties.DataSource = dataSource;

            dgPropertiesView.BeginUpdate();
            // Columns are cleared and rebuilt from the new table inside BeginUpdate and EndUpdate,
            // so no columns from an earlier data source remain.
            dgPropertiesView.Columns.Clear();
            dgPropertiesView.PopulateColumns();
            dgPropertiesView.OptionsView.ShowColumnHeaders = true;
            dgPropertiesView.OptionsView.ColumnAutoWidth = true;
            dgPropertiesView.BestFitColumns();

            // The sibling Diagram element must exist and hold a ShowPlanXmlViewModel, because its
            // Plan is read without a null check.
            ShowPlanXmlViewModel planViewModel = element.Parent.FindElement("Diagram").Data as ShowPlanXmlViewModel;
            dgProperties.Enabled = planViewModel.Plan.Actual;

            dgPropertiesView.EndUpdate();
        }

        /// <summary>
        /// Builds eight text columns with localized captions and adds each IoRows entry as one row.
        /// The values in each object array are matched to those columns by position, so every array
        /// must follow the same column order.
        /// </summary>
        protected override DataTable GetPropertyTable(ProfilerElement element)
        {
            DataTable propertyTable = new DataTable();

            propertyTable.Columns.Add(new DataColumn(MsSqlProfilerSR.Table));
            propertyTable.Columns.Add(new DataColumn(MsSqlProfilerSR.ScanCount));
            propertyTable.Columns.Add(new DataColumn(MsSqlProfilerSR.LogicalReads));
            propertyTable.Columns.Add(new DataColumn(MsSqlProfilerSR.PhysicalReads));
            propertyTable.Columns.Add(new DataColumn(MsSqlProfilerSR.ReadAheadReads));
            propertyTable.Columns.Add(new DataColumn(MsSqlProfilerSR.LOBLogicalReads));
            propertyTable.Columns.Add(new DataColumn(MsSqlProfilerSR.LOBPhysicalReads));
            propertyTable.Columns.Add(new DataColumn(MsSqlProfilerSR.LOBReadAheadReads));

            QueryStatisticsViewModel value = element.Data as QueryStatisticsViewModel;

            foreach (object[] item in value.IoRows)
            {
                propertyTable.Rows.Add(item);
            }
            return propertyTable;
        }
    }
}
