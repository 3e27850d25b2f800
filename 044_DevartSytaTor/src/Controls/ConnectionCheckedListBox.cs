/*
 * Shows the connections of a data connection service as grid rows, each with a check box, a
 * category image and the connection, optionally narrowed to one provider. InitializeDataSource
 * must run first: it builds the DataTable that the check, query and disable methods all cast
 * DataSource back to, and the column index constants must match the order in which it adds
 * columns. Ticking a box writes straight into the focused table row and then raises
 * ConnectionCheckedChanged. DisableConnections stores table row indexes in disabledRows and, only
 * while that list exists, hooks grid events that grey those rows and block their editors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace Devart.SytaTor.Controls
{
    public partial class ConnectionCheckedListBox : GridControl
    {
        /// <summary>
        /// Main view created in InitializeComponent; all later column and event setup goes through
        /// it.
        /// </summary>
        private GridView gridView;
        /// <summary>
        /// Table row indexes of disabled rows. It is null whenever no row is disabled, and that
        /// also means the grid event handlers are detached.
        /// </summary>
        private List<int> disabledRows;
        /// <summary>
        /// Foreground appearance copied onto disabled rows; it exists only together with
        /// disabledRows.
        /// </summary>
        private AppearanceObject appearanceDisabledRow;

        /// <summary>
        /// Positions of the columns InitializeDataSource adds. They index both the DataTable rows
        /// and the grid columns, so reordering the Columns.Add calls breaks every lookup.
        /// </summary>
        private const int RowIdColumnIndex = 0;
        private const int CheckedColumnIndex = 1;
        private const int ImageColumnIndex = 2;
        private const int ConnectionColumnIndex = 3;

        public void InitializeComponent()
        {
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();

            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();

            // ConnectionCheckedListBox
            this.MainView = this.gridView;
            this.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});

            // gridView
            this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView.GridControl = this;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridView.OptionsView.RowAutoHeight = true;
            this.gridView.OptionsView.ShowColumnHeaders = false;
            this.gridView.OptionsView.ShowDetailButtons = false;
            this.gridView.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
            this.gridView.OptionsView.ShowIndicator = false;
            this.gridView.OptionsView.ShowPreviewRowLines = DevExpress.Utils.DefaultBoolean.False;
            this.gridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;

            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
        }

        /// <summary>
        /// Provider filter, where Guid.Empty keeps connections of every provider. It is read only
        /// when InitializeDataSource builds rows, so a later change needs another
        /// InitializeDataSource call.
        /// </summary>
        public Guid Provider { get; set; }

        public bool HasRows => gridView.RowCount > 0;

        public bool HasCheckedConnections
        {
            get
            {
                // A DataSource never set by InitializeDataSource gives null here, which counts as
                // nothing checked.
                var dataSource = (DataTable)DataSource;
                if (dataSource == null)
                {
                    return false;
                }

                for (var i = 0; i < dataSource.Rows.Count; i++)
                {
                    if ((bool)dataSource.Rows[i][CheckedColumnIndex])
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the connections of checked rows in table order. Unlike HasCheckedConnections, it
        /// throws instead of returning an empty result when no table was built.
        /// </summary>
        public IEnumerable<IDataConnection> GetCheckedConnections()
        {
            var dataSource = (DataTable)DataSource;
            if (dataSource == null)
            {
                throw new InvalidOperationException("The data source was not initialized.");
            }

            var list = new List<IDataConnection>();
            for (var i = 0; i < dataSource.Rows.Count; i++)
            {
                var row = dataSource.Rows[i];
                if ((bool)row[CheckedColumnIndex])
                {
                    list.Add((IDataConnection)row[ConnectionColumnIndex]);
                }
            }
            return list;
        }

        public event EventHandler<EventArgs> ConnectionCheckedChanged = null;

        /// <summary>
        /// Writes the new value into the focused row, on the assumption that the edited cell is in
        /// that row, so the table is current before ConnectionCheckedChanged listeners read it.
        /// </summary>
        private void checkEdit_CheckedChanged(object sender, EventArgs e)
        {
            var checkEdit = (CheckEdit)sender;
            gridView.GetDataRow(gridView.FocusedRowHandle)[CheckedColumnIndex] = checkEdit.EditValue;
            if (ConnectionCheckedChanged != null)
                ConnectionCheckedChanged(this, e);
        }

        /// <summary>
        /// Rebuilds every row from the connection service, so earlier check marks and disabled rows
        /// are lost.
        /// </summary>
        public void InitializeDataSource()
        {
            // The handlers are detached so a stale disabled list cannot grey the new rows, whose
            // indexes may map to different connections.
            if (disabledRows != null)
            {
                gridView.RowStyle -= new RowStyleEventHandler(OnRowStyle);
                gridView.ShowingEditor -= new System.ComponentModel.CancelEventHandler(OnShowingEditor);
                gridView.CustomDrawCell -= new RowCellCustomDrawEventHandler(OnCustomDrawCell);
                disabledRows.Clear();
                disabledRows = null;
                appearanceDisabledRow = null;
            }

            // The connection service is required. The category service is optional, and without it
            // no images appear.
            var service = Shell.ServiceManager.GetService<IDataConnectionService>();
            var categoryService = Shell.ServiceManager.TryGetService<Shell.ICategoryService>();
            Shell.ICategoryImageProvider imageProvider = null;
            if (categoryService != null)
            {
                imageProvider = categoryService.GetCategoryImageProvider(this.Provider);
            }

            // Creating data source
            var dataSource = new DataTable();
            // RowId holds the connection's index in the service, not in the table, and the two
            // differ once the filter skips connections. Example: service A(p1), B(p2), C(p1) with
            // Provider p1 gives table rows 0 and 1 with RowId 0 and 2.
            dataSource.Columns.Add("RowId", typeof(int));
            dataSource.Columns.Add("Checked", typeof(bool));
            dataSource.Columns.Add("Image", typeof(Image));
            dataSource.Columns.Add("Connection", typeof(IDataConnection));
            // Load mode batches the adds. AcceptChanges then marks every row unchanged, so the
            // table starts with no pending edits.
            dataSource.BeginLoadData();
            for (int i = 0; i < service.Count; i++)
            {
                var conn = service[i];
                if (Provider == Guid.Empty || Provider == conn.Provider)
                {
                    var categoryId = conn.CategoryId;
                    // The image is null when there is no image provider or the connection has no
                    // category; the picture editor then shows its blank NullText.
                    dataSource.Rows.Add(i, false, imageProvider == null || categoryId == Guid.Empty ? null : imageProvider.GetImage(categoryId), conn);
                }
            }
            dataSource.EndLoadData();
            dataSource.AcceptChanges();
            DataSource = dataSource;

            // Columns settings
            gridView.Columns[RowIdColumnIndex].Visible = false;
            // These index lookups assume the grid built its columns from the new table in the
            // table's column order. RowId is hidden and the connection cell cannot take focus.
            gridView.Columns[ConnectionColumnIndex].OptionsColumn.AllowFocus = false;

            var checkedColumn = gridView.Columns[CheckedColumnIndex];
            checkedColumn.Width = 20;
            checkedColumn.OptionsColumn.FixedWidth = true;
            // Each call creates a new check editor, and its CheckedChanged is the only path by
            // which a click reaches the table.
            var checkEditor = new RepositoryItemCheckEdit();
            checkEditor.CheckedChanged += new EventHandler(checkEdit_CheckedChanged);
            checkedColumn.ColumnEdit = checkEditor;

            var imageColumn = gridView.Columns[ImageColumnIndex];
            imageColumn.Width = 15;
            var repositoryImage = new RepositoryItemPictureEdit();
            repositoryImage.SizeMode = PictureSizeMode.Zoom;
            repositoryImage.NullText = " ";
            imageColumn.ColumnEdit = repositoryImage;
            imageColumn.OptionsColumn.AllowFocus = false;
        }

        /// <summary>
        /// Only sets check marks and never clears them. An empty sequence returns before the data
        /// source check, so it does not throw even when no table exists. The given sequence is
        /// enumerated once per row by Contains.
        /// </summary>
        public void CheckConnections(IEnumerable<IDataConnection> connections)
        {
            Guard.ArgumentNotNull(connections, "connections");
            if (connections.Count() == 0)
            {
                return;
            }

            var dataSource = (DataTable)DataSource;
            if (dataSource == null)
            {
                throw new InvalidOperationException("The data source was not initialized.");
            }

            dataSource.BeginLoadData();
            for (var i = 0; i < dataSource.Rows.Count; i++)
            {
                var row = dataSource.Rows[i];
                if (connections.Contains((IDataConnection)row[ConnectionColumnIndex]))
                {
                    row[CheckedColumnIndex] = true;
                }
            }
            dataSource.EndLoadData();
            dataSource.AcceptChanges();
            // Redraws the grid so the new check values show.
            RefreshDataSource();
        }

        /// <summary>
        /// Replaces the disabled set rather than adding to it; an empty sequence just re-enables
        /// every row.
        /// </summary>
        public void DisableConnections(IEnumerable<IDataConnection> connections)
        {
            Guard.ArgumentNotNull(connections, "connections");
            if (disabledRows != null)
            {
                gridView.RowStyle -= new RowStyleEventHandler(OnRowStyle);
                gridView.ShowingEditor -= new System.ComponentModel.CancelEventHandler(OnShowingEditor);
                gridView.CustomDrawCell -= new RowCellCustomDrawEventHandler(OnCustomDrawCell);
                // Previously disabled rows are repainted so they lose the grey style now that the
                // handlers are gone.
                for (int i = 0; i < disabledRows.Count; i++)
                {
                    // GetRowHandle takes a data source index, which is what disabledRows stores.
                    gridView.RefreshRow(gridView.GetRowHandle(disabledRows[i]));
                }
                disabledRows.Clear();
                disabledRows = null;
                appearanceDisabledRow = null;
            }

            if (connections.Count() > 0)
            {
                var dataSource = (DataTable)DataSource;
                if (dataSource == null)
                {
                    throw new InvalidOperationException("The data source was not initialized.");
                }

                disabledRows = new List<int>();
                for (var i = 0; i < dataSource.Rows.Count; i++)
                {
                    if (connections.Contains((IDataConnection)dataSource.Rows[i][ConnectionColumnIndex]))
                    {
                        // The data source row index is stored here, matching what IsRowDisabled
                        // is later given, even when a provider filter skipped connections.
                        var rowIndex = i;
                        disabledRows.Add(rowIndex);
                        gridView.RefreshRow(gridView.GetRowHandle(rowIndex));
                    }
                }

                // If nothing matched, the control is left with no disabled rows and no handlers
                // attached.
                if (disabledRows.Count == 0)
                {
                    disabledRows = null;
                    return;
                }

                appearanceDisabledRow = new AppearanceObject();
                // The grey comes from the active skin's InactiveCaptionText, so it follows the
                // look and feel.
                appearanceDisabledRow.ForeColor = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.InactiveCaptionText);
                appearanceDisabledRow.Options.UseForeColor = true;
                // Any earlier handlers were removed above, so each handler is attached once and
                // never fires twice.
                gridView.RowStyle += new RowStyleEventHandler(OnRowStyle);
                gridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(OnShowingEditor);
                gridView.CustomDrawCell += new RowCellCustomDrawEventHandler(OnCustomDrawCell);
            }
        }

        /// <summary>
        /// Reached only from handlers that are attached while disabledRows is non-null. The lookup
        /// is a linear scan.
        /// </summary>
        private bool IsRowDisabled(int dataSourceRowIndex)
        {
            return disabledRows.Contains(dataSourceRowIndex);
        }

        /// <summary>
        /// Cancelling the editor keeps a disabled row's check box from being toggled, so its
        /// Checked value changes only through CheckConnections.
        /// </summary>
        private void OnShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsRowDisabled(gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle)))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs for each painted row; rows that are not disabled keep the default appearance.
        /// </summary>
        private void OnRowStyle(object sender, RowStyleEventArgs e)
        {
            if (IsRowDisabled(gridView.GetDataSourceRowIndex(e.RowHandle)))
            {
                e.Appearance.Assign(appearanceDisabledRow);
            }
        }
    }
}
