/*
 * A grid control that shows one row per DetachDatabaseInfo: a read-only name, editable
 * DropConnections and UpdateStatistics checkboxes, and a status icon. It covers itself with a wait
 * control while connections are checked. The presenter sets ViewModel before the control loads.
 * OnLoad then binds the list and configures the generated columns, and later Refresh calls make
 * the grid re-read values the presenter has changed. A tooltip shows the error text for failed
 * rows, and the Delete key removes the focused row while AllowDeleteRows is true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraEditors.Repository;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor.SqlServer.DetachDatabase
{
    internal partial class DetachDatabaseView : ScalableControl, IWaitContainer
    {
        /// <summary>
        /// This is the same list the presenter keeps and the worker updates. It is bound only in
        /// OnLoad, so setting ViewModel afterwards does not rebind the grid.
        /// </summary>
        private IEnumerable<DetachDatabaseInfo> dataSource;
        private RepositoryItemCheckEdit dropConnectionCheckEdit;
        private WaitControl waitControl;

        public DetachDatabaseView()
        {
            InitializeComponent();
            AllowDeleteRows = true;
            // The wait control is placed over this control here and removed again in Dispose.
            waitControl = WaitControl.PlaceStandardWaitControl(this, CommonServicesSR.PleaseWait);
        }

        public IEnumerable<DetachDatabaseInfo> ViewModel
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        /// <summary>
        /// Read by gridView_KeyDown; the presenter clears it while detaches are running.
        /// </summary>
        public bool AllowDeleteRows { get; set; }

        public override void Refresh()
        {
            // DetachDatabaseInfo raises no property-change notification for Status or the counts,
            // so the grid must be told to re-read the rows.
            gridView.RefreshData();
            base.Refresh();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            gridControl.DataSource = dataSource;
            // PopulateColumns creates one column per public property of DetachDatabaseInfo. The
            // lookups below go by property name, so renaming a property breaks this method.
            gridView.PopulateColumns();
            // The error text is shown only in the Status tooltip, and the count only feeds the
            // presenter's status logic.
            gridView.Columns["ErrorMessage"].Visible = false;
            gridView.Columns["OpenedConnectionsCount"].Visible = false;
            var name = gridView.Columns["Name"];
            name.OptionsColumn.AllowEdit = false;
            name.OptionsColumn.AllowSize = false;
            name.Caption = GlossaryRes.Name;
            // Adding the editor to components ties its disposal to this control's Dispose.
            dropConnectionCheckEdit = new RepositoryItemCheckEdit();
            components.Add(dropConnectionCheckEdit);
            dropConnectionCheckEdit.CheckedChanged += dropConnectionCheckEdit_CheckedChanged;
            var connections = gridView.Columns["DropConnections"];
            connections.Caption = MsSqlSR.DropConnections;
            connections.ColumnEdit = dropConnectionCheckEdit;
            // BestFit sizes the column to its content before the width is frozen.
            connections.BestFit();
            connections.OptionsColumn.AllowSize = false;
            connections.OptionsColumn.FixedWidth = true;
            var updateStatistics = gridView.Columns["UpdateStatistics"];
            updateStatistics.Caption = MsSqlSR.UpdateStatistics;
            updateStatistics.BestFit();
            updateStatistics.OptionsColumn.AllowSize = false;
            updateStatistics.OptionsColumn.FixedWidth = true;

            // Status is shown as an icon only: each OperationStatus value maps to an image with
            // empty text.
            var repStatus = (RepositoryItemImageComboBox) gridControl.RepositoryItems.Add("ImageComboBoxEdit");
            repStatus.GlyphAlignment = HorzAlignment.Center;
            repStatus.SmallImages = ServiceManager.Images.ImageList;
            repStatus.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(string.Empty, OperationStatus.Unknown,
                                                                                      ServiceManager.Images.GetImageIndex(
                                                                                          -1)));
            repStatus.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(string.Empty, OperationStatus.Processing,
                                                                                      ServiceManager.Images.GetImageIndex(823)));
            repStatus.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(string.Empty, OperationStatus.Executing,
                                                                                      ServiceManager.Images.GetImageIndex(824)));
            repStatus.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(string.Empty, OperationStatus.Success,
                                                                                      ServiceManager.Images.GetImageIndex(70)));
            repStatus.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(string.Empty, OperationStatus.Error,
                                                                                      ServiceManager.Images.GetImageIndex(20)));

            GridColumn status = gridView.Columns["Status"];
            status.ColumnEdit = repStatus;
            // The column has a fixed width and cannot be edited, because only the presenter sets
            // the status.
            status.Width = 80;
            status.OptionsColumn.AllowEdit = false;
            status.OptionsColumn.AllowSize = false;
            status.OptionsColumn.FixedWidth = true;
            status.Caption = MsSqlSR.OperationStatus;
        }

        private void dropConnectionCheckEdit_CheckedChanged(object sender, EventArgs e)
        {
            // Closing the editor commits the checkbox value to the row at once. That runs the
            // DropConnections setter, so the presenter updates Status without waiting for the cell
            // to lose focus.
            gridView.CloseEditor();
        }

        private void toolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            // Tooltips appear only over Status cells of rows in Error, with ErrorMessage as the
            // text; every other position gets none.
            if (e.SelectedControl != gridControl)
                return;
            var view = gridControl.GetViewAt(e.ControlMousePosition) as GridView;
            if (view == null)
                return;
            GridHitInfo hitInfo = view.CalcHitInfo(e.ControlMousePosition);
            if (hitInfo.HitTest == GridHitTest.RowCell && string.Equals(hitInfo.Column.FieldName, "Status", StringComparison.Ordinal))
            {
                var info = view.GetRow(hitInfo.RowHandle) as DetachDatabaseInfo;
                if (info != null && info.Status == OperationStatus.Error)
                    e.Info = new ToolTipControlInfo(info, info.ErrorMessage, MsSqlSR.ErrorMessage, ToolTipIconType.Error);
            }
        }

        private void gridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete removes the focused row from the grid's data only while AllowDeleteRows is
            // true, so the presenter can block it during execution.
            if (e.KeyCode == Keys.Delete && AllowDeleteRows)
                gridView.DeleteRow(gridView.FocusedRowHandle);
        }

        #region IWaitControl implementation

        public WaitControl WaitControl
        {
            get { return waitControl; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the wait control placed in the constructor, and disposes the grid
                // components along with the checkbox editor added in OnLoad.
                WaitControl.RemoveStandardWaitControl(this);
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
