/*
 * Shows a list of DatabaseInfo objects in an editable grid where the user ticks per-database
 * options, sees a status icon for each row and can remove rows. The owner must set DataSource and
 * EnableDeleting before the control loads, because OnLoad binds the grid and builds its columns
 * only once. Status changes made later appear after Refresh. A tooltip shows the stored message
 * for rows in Warning state. The control is also a wait container whose overlay is placed in the
 * constructor and removed on dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor.SqlServer {
	internal class EditDbControl : ScalableControl, IWaitContainer {

		private IEnumerable<DatabaseInfo> _databases;
		private RepositoryItemCheckEdit _checkRepositoryItem;
		private bool _enableDeleting;

		#region DatabaseActionControl

		public EditDbControl() {
			InitializeComponent();
			EnableDeleting = true;
			_waitControl = WaitControl.PlaceStandardWaitControl(this, CommonServicesSR.PleaseWait);
		}

		#endregion

		#region Properties

		/// <summary>
		/// This value is read only in OnLoad, so assigning a new sequence afterwards does not
		/// rebind the grid.
		/// </summary>
		public IEnumerable<DatabaseInfo> DataSource {
			get { return _databases; }
			set { _databases = value; }
		}

		public bool EnableDeleting {
			get { return _enableDeleting; }
			set { _enableDeleting = value; }
		}

		#endregion

		/// <summary>
		/// Re-reads row values from the bound objects so that status and message changes made
		/// elsewhere become visible.
		/// </summary>
		public override void Refresh() {
			_gridView.RefreshData();
			base.Refresh();
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);

			_gridControl.DataSource = _databases;
			// Columns are generated from the public properties of DatabaseInfo, so the field names
			// looked up below must match those property names or the lookups fail.
			_gridView.PopulateColumns();

			_gridView.Columns["ErrorMessage"].Visible = false;
			_gridView.Columns["OpenedConnectionsCount"].Visible = false;

			GridColumn clmnName = _gridView.Columns["Name"];
			clmnName.OptionsColumn.AllowEdit = false;
			clmnName.OptionsColumn.AllowSize = false;
			clmnName.Caption = GlossaryRes.Name;

			//Creates the "Check" column.
			_checkRepositoryItem = new RepositoryItemCheckEdit();
			this.components.Add(_checkRepositoryItem);
			// Closing the editor on each toggle writes the value to the row object at once rather
			// than when the cell loses focus, so DropConnections raises Changed right away.
			_checkRepositoryItem.CheckedChanged += new EventHandler(OnRepositoryItemCheckChanged);

			GridColumn clmnDropConnections = _gridView.Columns["DropConnections"];
			GridColumn clmnUpdateStats = _gridView.Columns["UpdateStatistics"];

			clmnDropConnections.Caption = MsSqlSR.DropConnections;
			clmnDropConnections.ColumnEdit = _checkRepositoryItem;
			clmnDropConnections.BestFit();
			clmnDropConnections.OptionsColumn.AllowSize = false;
			clmnDropConnections.OptionsColumn.FixedWidth = true;

			clmnUpdateStats.Caption = MsSqlSR.UpdateStatistics;
			// UpdateStatistics keeps the grid's default boolean editor, so its edits do not go
			// through the immediate-commit handler.
			clmnUpdateStats.BestFit();
			clmnUpdateStats.OptionsColumn.AllowSize = false;
			clmnUpdateStats.OptionsColumn.FixedWidth = true;

			//Creates the GridColumn object named Status.
			RepositoryItemImageComboBox rep = (RepositoryItemImageComboBox)_gridControl.RepositoryItems.Add("ImageComboBoxEdit");
			rep.GlyphAlignment = HorzAlignment.Center;
			rep.SmallImages = ServiceManager.Images.ImageList;
			// Each listed OperationStatus value is shown as an icon with empty text.
			rep.Items.Add(new ImageComboBoxItem(string.Empty, OperationStatus.NeedAction, ServiceManager.Images.GetImageIndex(-1, SkinColors.Gray)));
			rep.Items.Add(new ImageComboBoxItem(string.Empty, OperationStatus.Progress, ServiceManager.Images.GetImageIndex(823, SkinColors.Gray)));
			rep.Items.Add(new ImageComboBoxItem(string.Empty, OperationStatus.Done, ServiceManager.Images.GetImageIndex(824, SkinColors.Gray)));
			rep.Items.Add(new ImageComboBoxItem(string.Empty, OperationStatus.Failed, ServiceManager.Images.GetImageIndex(70, SkinColors.Gray)));
			rep.Items.Add(new ImageComboBoxItem(string.Empty, OperationStatus.Warning, ServiceManager.Images.GetImageIndex(20, SkinColors.Gray)));

			GridColumn clmnStatus = _gridView.Columns["Status"];
			clmnStatus.ColumnEdit = rep;
			clmnStatus.Width = 80;
			clmnStatus.OptionsColumn.AllowEdit = false;
			clmnStatus.OptionsColumn.AllowSize = false;
			clmnStatus.OptionsColumn.FixedWidth = true;
			clmnStatus.Caption = MsSqlSR.OperationStatus;
		}

		private void OnRepositoryItemCheckChanged(object sender, EventArgs e) {
			_gridView.CloseEditor();
		}

		private void ToolTipControllerGetInfoHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e) {
			if (e.SelectedControl != _gridControl) return;

			GridView view = _gridControl.GetViewAt(e.ControlMousePosition) as GridView;
			if (view == null) return;

			GridHitInfo hitInfo = view.CalcHitInfo(e.ControlMousePosition);
			// Only Status cells get a tooltip, and only for rows whose status is Warning, such as
			// the rows flagged by ConnectionsUtils.CheckConnections.
			if (hitInfo.HitTest == GridHitTest.RowCell && string.Equals(hitInfo.Column.FieldName, "Status")) {
				// getting a database
				DatabaseInfo database = view.GetRow(hitInfo.RowHandle) as DatabaseInfo;
				if (database != null && database.Status == OperationStatus.Warning) {
					// setting info
					e.Info = new ToolTipControlInfo(database, database.ErrorMessage,
						MsSqlSR.ErrorMessage, ToolTipIconType.Asterisk);
				}
			}
		}

		private void GridViewKeyDownHandler(object sender, KeyEventArgs e) {
			// Delete asks the grid to remove the focused row from the bound list; when
			// EnableDeleting is false, the key does nothing here.
			if (e.KeyCode == Keys.Delete && EnableDeleting) {
				// deletes database from list
				_gridView.DeleteRow(_gridView.FocusedRowHandle);
			}
		}

		#region IWaitContainer

		private WaitControl _waitControl;

		public WaitControl WaitControl {
			get {
				return _waitControl;
			}
		}

		/// <summary>
		/// Maps the wait container's Enabled to the control's own Enabled, so the grid inside is
		/// disabled along with it.
		/// </summary>
		bool IWaitContainer.Enabled {
			get {
				return this.Enabled;
			}
			set {
				this.Enabled = value;
			}
		}

		#endregion

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Removes the overlay placed in the constructor before disposing the component
				// container, which also holds the check editor added in OnLoad.
				WaitControl.RemoveStandardWaitControl(this);
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private System.ComponentModel.IContainer components;
		private CustomGridControl _gridControl;
		private CustomGridView _gridView;
		private ToolTipController _errorToolTipController;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this._gridControl = new Devart.Shell.Controls.CustomGridControl();
			this._gridView = new Devart.Shell.Controls.CustomGridView();
			this._errorToolTipController = new DevExpress.Utils.ToolTipController(components);
			((System.ComponentModel.ISupportInitialize)(this._gridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._gridView)).BeginInit();
			this.SuspendLayout();
			//
			//EditDbControl
			//
			this.Padding = new System.Windows.Forms.Padding(8);
			//
			//_gridControl
			//
			this._gridControl.Dock = DockStyle.Fill;
			this._gridControl.MainView = this._gridView;
			this._gridControl.TabIndex = 1;
			this._gridControl.ToolTipController = _errorToolTipController;
			this._errorToolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.ToolTipControllerGetInfoHandler);
			this._gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this._gridView});
			//
			//_gridView
			//
			this._gridView.GridControl = this._gridControl;
			this._gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			this._gridView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
			this._gridView.BorderStyle = BorderStyles.Default;
			this._gridView.OptionsDetail.AllowZoomDetail = false;
			this._gridView.OptionsDetail.ShowDetailTabs = false;
			this._gridView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
			this._gridView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
			this._gridView.OptionsNavigation.UseTabKey = false;
			this._gridView.OptionsCustomization.AllowGroup = false;
			this._gridView.OptionsCustomization.AllowColumnMoving = false;
			this._gridView.OptionsCustomization.AllowFilter = false;
			this._gridView.OptionsCustomization.AllowSort = false;
			this._gridView.OptionsMenu.EnableColumnMenu = false;
			this._gridView.OptionsMenu.EnableFooterMenu = false;
			this._gridView.OptionsMenu.EnableGroupPanelMenu = false;
			this._gridView.OptionsSelection.EnableAppearanceFocusedCell = true;
			this._gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
			this._gridView.OptionsSelection.MultiSelect = false;
			this._gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
			this._gridView.OptionsView.ShowGroupPanel = false;
			this._gridView.OptionsView.ShowIndicator = false;
			this._gridView.KeyDown += new KeyEventHandler(GridViewKeyDownHandler);
			//
			//tooltipcontroller
			//
			this._errorToolTipController.ToolTipType = DevExpress.Utils.ToolTipType.SuperTip;
			this._errorToolTipController.Rounded = true;
			this._errorToolTipController.ShowBeak = true;
			this._errorToolTipController.AutoPopDelay = 10000;
			this._errorToolTipController.ToolTipLocation = DevExpress.Utils.ToolTipLocation.RightTop;
			//
			//EditDbControl
			//
			this.Controls.Add(_gridControl);
			((System.ComponentModel.ISupportInitialize)(this._gridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._gridView)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
