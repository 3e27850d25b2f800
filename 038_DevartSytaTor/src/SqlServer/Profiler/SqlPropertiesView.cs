/*
 * Shows the properties of a selected profiler element in the base properties grid, adapted for
 * statement data. The constructor registers a memo editor and turns on automatic row height.
 * ShowInfo lets the base fill the grid, then removes the sort from the first column and gives the
 * second column the memo editor so long values wrap. GetPropertyTable supplies the rows to the
 * base class from either of two data shapes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.SytaTor;
using DevExpress.XtraEditors.Repository;

namespace Devart.SytaTor.SqlServer.Profiler
{
    internal class SqlPropertiesView : ProfilerPropertiesControl
    {
        private RepositoryItemMemoEdit memoEdit;

        public SqlPropertiesView(SqlProfilerControl profilerControl, IDictionary<string, string> propertyDescriptions)
            : base (profilerControl, propertyDescriptions, "SqlProfiler")
        {
            memoEdit = new RepositoryItemMemoEdit();
            // AutoHeight together with RowAutoHeight lets a row grow to fit a multi-line value.
            memoEdit.AutoHeight = true;
            // Registered in components so it is tracked with the control's other components.
            components.Add(memoEdit);

            dgPropertiesView.OptionsView.RowAutoHeight = true;
        }

        #region Public properties

        /// <summary>
        /// Reads the focused column's Tag; returns null when no column is focused or the Tag is not
        /// a ProfilerElement.
        /// </summary>
        public ProfilerElement SelectedProfilerResult
        {
            get
            {
                if (dgPropertiesView.FocusedColumn == null)
                return null;

                return dgPropertiesView.FocusedColumn.Tag as Devart.SytaTor.ProfilerElement;
            }
        }

        #endregion

        #region Public methods

        public override void ShowInfo(ProfilerHistoryElement profilerResult, ProfilerElement element, string headerText)
        {
            base.ShowInfo(profilerResult, element, headerText);
            // Applied after the base call, once the grid has columns; it assumes any filled grid
            // has at least two.
            if (dgPropertiesView.Columns.Count > 0)
            {
                dgPropertiesView.Columns[0].SortOrder = DevExpress.Data.ColumnSortOrder.None;
                dgPropertiesView.Columns[1].ColumnEdit = memoEdit;
            }
        }

        #endregion

        /// <summary>
        /// StmtData yields its PropertyTable, and a DataTable is returned as it is. Any other type,
        /// or null Data, throws InvalidOperationException, and a null element throws
        /// ArgumentNullException.
        /// </summary>
        protected override DataTable GetPropertyTable(ProfilerElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            
            if (element.Data == null)
                throw new InvalidOperationException("The Data of the element is null.");

            StmtData stmtData = element.Data as StmtData;
            if (stmtData == null)
            {           
                DataTable dt = element.Data as DataTable;
                if (dt == null)
                    throw new InvalidOperationException("Unexpected type of data in the profiler element.");
                else
                    return dt;
            }
            return stmtData.PropertyTable;
        }
    }
}
