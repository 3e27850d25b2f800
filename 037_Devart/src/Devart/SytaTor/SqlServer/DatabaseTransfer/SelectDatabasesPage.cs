/*
 * A wizard page that lists databases in a grid with Copy, Move and Override check columns, a name
 * column, a status column and a hidden column holding each row's SelectDatabaseInfo. FillGrid
 * rebuilds the DataTable through AddGridItem, then focuses the first row that has Copy or Move
 * checked. gridView_CheckChanged keeps Copy and Move from both being checked and ties Override to
 * them. The innerCheckSet flag stops the handler from reacting to its own nested changes.
 * SaveState writes the checked rows back into the transfer info's database list, and Refresh saves
 * first so the current choices survive a reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using Devart.Shell;
using Devart.Shell.Wizards;
using Devart.Shell.Controls;

using Devart.SytaTor.SqlServer;


namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
	internal partial class SelectDatabasesPage : WizardPage, IWaitContainer
	{
		#region Controls declaration

		IContainer components = null;
		
		private Bar toolBar;
		private BarManager barManager;
		private BarButtonItem biDeselect;
        private BarButtonItem biRefresh;
        private System.Windows.Forms.TableLayoutPanel tlpMainPanel;
		private ToolTipController toolTipController;
        private Devart.Shell.Controls.CustomGridControl gridControl;
        private Devart.Shell.Controls.CheckColumnGridView gridView;
        private FilterGridControl cbFilter;
		#endregion

		#region Grid Dataset

		/// <summary>
		/// Names given to the data columns in the constructor; PopulateColumns copies them into
		/// grid column FieldNames, so the same strings index both the grid columns and the row
		/// cells.
		/// </summary>
		public const string ColumnCopy = "columnCopy";
		public const string ColumnMove = "columnMove";
		public const string ColumnOverride = "columnOverride";
		public const string ColumnName = "columnName";
		public const string ColumnStatus = "columnStatus";
        public const string ColumnInfo = "columnInfo";
		#endregion

		#region Private members

		int		filteredObjectTextWidth;
        /// <summary>
        /// True while gridView_CheckChanged runs, so that check changes it makes itself through
        /// SetCellCheckState are ignored instead of re-entering the handler.
        /// </summary>
        bool innerCheckSet;
        /// <summary>
        /// DataTable row index of the first row AddGridItem finds with Copy or Move checked; -1
        /// means none. SetFocusedRow reads it and resets it.
        /// </summary>
        int focusedRow;
		WaitControl waitControl;

		private RepositoryItemCheckableEdit repositoryItemCopy;
		private RepositoryItemCheckableEdit repositoryItemMove;
		private RepositoryItemCheckableEdit repositoryItemOverride;

		private DataTable dataTable;
		private DataColumn colMove;
		private DataColumn colCopy;
		private DataColumn colOverride;
		private DataColumn colName;
		private DataColumn colStatus;
        private DataColumn colInfo;
		private TransferWizard transferWizard;
		private SelectDatabasesPageController controller;
		#endregion

		#region Control auto generated code

		/// <summary>
		/// The data columns created here keep default names until the constructor assigns the
		/// column constants, which has to happen before InitializeGrid looks columns up by field
		/// name.
		/// </summary>
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolBar = new DevExpress.XtraBars.Bar();
			this.barManager = new DevExpress.XtraBars.BarManager();
			this.biDeselect = new DevExpress.XtraBars.BarButtonItem();
			this.biRefresh = new DevExpress.XtraBars.BarButtonItem();
			this.tlpMainPanel = new System.Windows.Forms.TableLayoutPanel();
			this.gridControl = new Devart.Shell.Controls.CustomGridControl();
			this.gridView = new Devart.Shell.Controls.CheckColumnGridView();
			this.repositoryItemCopy = new Devart.Shell.Controls.RepositoryItemCheckableEdit();
			this.repositoryItemMove = new Devart.Shell.Controls.RepositoryItemCheckableEdit();
			this.repositoryItemOverride = new Devart.Shell.Controls.RepositoryItemCheckableEdit();
			this.dataTable = new System.Data.DataTable();
			this.colCopy = new System.Data.DataColumn();
			this.colMove = new System.Data.DataColumn();
			this.colOverride = new System.Data.DataColumn();
			this.colName = new System.Data.DataColumn();
			this.colStatus = new System.Data.DataColumn();
			this.colInfo = new System.Data.DataColumn();
			this.toolTipController = new DevExpress.Utils.ToolTipController();
			this.cbFilter = new Devart.Shell.Controls.FilterGridControl();
			((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
			this.tlpMainPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// cbFilter
			// 
			this.cbFilter.Name = "cbFilter";
			this.cbFilter.Size = new System.Drawing.Size(300, 20);
			this.cbFilter.TabIndex = 0;
			this.cbFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.cbFilter.Margin = new System.Windows.Forms.Padding(8, 8, 0, 8);
			// 
			// biDeselect
			// 
			this.biDeselect.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			this.biDeselect.Name = "biDeselect";
			this.biDeselect.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.biDeselect_ItemClick);
			// 
			// biRefresh
			// 
			this.biRefresh.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
			this.biRefresh.Name = "biRefresh";
			this.biRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.biRefresh_ItemClick);
			// 
			// barManager
			// 
			this.barManager.AllowQuickCustomization = false;
			this.barManager.AllowCustomization = false;
			this.barManager.AllowShowToolbarsPopup = false;
			this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.toolBar});
			this.barManager.Form = this;
			this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.biDeselect,
            this.biRefresh});
			this.barManager.MaxItemId = 0;
			this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.System;
			this.barManager.Controller = new Devart.Shell.Controls.StyledBarAndDockingController(this.components);
			this.barManager.DockControls[DevExpress.XtraBars.BarDockStyle.Top].Margin = new System.Windows.Forms.Padding(0);
			// 
			// toolBar
			// 
			this.toolBar.BarName = "toolBar";
			this.toolBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
			this.toolBar.DockCol = 0;
			this.toolBar.DockRow = 0;
			this.toolBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.toolBar.ItemLinks.Add(this.biDeselect);
			this.toolBar.ItemLinks.Add(this.biRefresh);
			this.toolBar.OptionsBar.AllowQuickCustomization = false;
			this.toolBar.OptionsBar.DisableClose = true;
			this.toolBar.OptionsBar.DisableCustomization = true;
			this.toolBar.OptionsBar.DrawDragBorder = false;
			this.toolBar.OptionsBar.UseWholeRow = true;
			// 
            // gridControl
            // 
            this.gridControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridControl.MainView = this.gridView;
            this.gridControl.Margin = new System.Windows.Forms.Padding(0);
            this.gridControl.Name = "gridControl";
            this.gridControl.TabIndex = 0;
            this.gridControl.ToolTipController = this.toolTipController;
			// 
			// toolTipController
			// 
			this.toolTipController.AutoPopDelay = 4000;
			// 
			// gridView
			// 
			this.gridView.AlwaysShowHint = true;
			this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
			this.gridView.GridControl = this.gridControl;
			this.gridView.Name = "gridView";
			this.gridView.RowHeight = 20;
			this.gridView.OptionsBehavior.Editable = true;
			this.gridView.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDown;
			this.gridView.OptionsBehavior.SmartVertScrollBar = true;
			this.gridView.OptionsCustomization.AllowFilter = false;
			this.gridView.OptionsCustomization.AllowGroup = false;
			this.gridView.OptionsCustomization.AllowColumnMoving = false;
			this.gridView.OptionsMenu.EnableColumnMenu = false;
			this.gridView.OptionsMenu.EnableFooterMenu = false;
			this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
			this.gridView.OptionsSelection.MultiSelect = false;
			this.gridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
			this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.gridView.OptionsView.RowAutoHeight = true;
			this.gridView.OptionsView.ShowGroupPanel = false;
			this.gridView.OptionsView.ShowIndicator = false;
			this.gridView.OptionsHint.ShowCellHints = true;
			this.gridView.OptionsBehavior.KeepFocusedRowOnUpdate = false;
			this.gridView.OptionsNavigation.AutoMoveRowFocus = true;
			this.gridView.OptionsBehavior.AllowIncrementalSearch = true;
			this.gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
			this.gridView.AllowEditorNullInput = false;
            this.gridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			gridView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
			this.gridView.CheckChanged += new EventHandler<Devart.Shell.Controls.CheckChangedEventArgs>(this.gridView_CheckChanged);
			// 
			//dataset
			//
            this.colCopy.DataType = typeof(Devart.Shell.Controls.IncludeInfo);
            this.colMove.DataType = typeof(Devart.Shell.Controls.IncludeInfo);
            this.colOverride.DataType = typeof(Devart.Shell.Controls.IncludeInfo);
            this.colName.DataType = typeof(String);
            this.colStatus.DataType = typeof(String);
            this.colInfo.DataType = typeof(SelectDatabasesPageController.SelectDatabaseInfo);

			this.dataTable.Columns.Add(colCopy);
			this.dataTable.Columns.Add(colMove);
			this.dataTable.Columns.Add(colOverride);
			this.dataTable.Columns.Add(colName);
			this.dataTable.Columns.Add(colStatus);
			this.dataTable.Columns.Add(colInfo);
			dataTable.Locale = System.Globalization.CultureInfo.InvariantCulture;
			dataTable.TableName = "databases";
			// 
			// repositoryItemCopy
			// 
			this.repositoryItemCopy.Name = "repositoryItemCopy";
			this.repositoryItemCopy.CheckStyle = unchecked((DevExpress.XtraEditors.Controls.CheckStyles)(-2));
			this.components.Add(this.repositoryItemCopy);
			// 
			// repositoryItemMove
			// 
			this.repositoryItemMove.Name = "repositoryItemMove";
			this.repositoryItemMove.CheckStyle = unchecked((DevExpress.XtraEditors.Controls.CheckStyles)(-2));
			this.components.Add(this.repositoryItemMove);
			// 
			// repositoryItemOverride
			// 
			this.repositoryItemOverride.Name = "repositoryItemOverride";
			this.repositoryItemOverride.CheckStyle = unchecked((DevExpress.XtraEditors.Controls.CheckStyles)(-2));
			this.components.Add(this.repositoryItemOverride);
			// 
			// tlpMainPanel
			// 
			this.tlpMainPanel.AutoSize = true;
			this.tlpMainPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpMainPanel.ColumnCount = 1;
            this.tlpMainPanel.RowCount = 4;
			this.tlpMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tlpMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tlpMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tlpMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpMainPanel.Controls.Add(this.gridControl, 0, 2);
			this.tlpMainPanel.Controls.Add(this.cbFilter, 0, 3);
			this.tlpMainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpMainPanel.Padding = new System.Windows.Forms.Padding(0);
			this.tlpMainPanel.Name = "tlpMainPanel";
			// 
			// captions
			// 
			this.biDeselect.Caption = "&Deselect All";
			this.biRefresh.Caption = "R&efresh";
			this.colCopy.Caption = "Copy";
			this.colMove.Caption = "Move";
			this.colOverride.Caption = "Override";
			this.colName.Caption = "Database Name";
			this.colStatus.Caption = "Status";
			// 
			// SelectDatabasesPage
			// 
			this.Controls.Add(this.tlpMainPanel);
			this.Name = "SelectDatabasesPage";
			((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
			this.tlpMainPanel.ResumeLayout();
			this.ResumeLayout();
		}

		/// <summary>
		/// Replaces the literal captions set in InitializeComponent with resource strings;
		/// InitializeGrid later copies these captions to the grid columns, so this must run first.
		/// </summary>
		private void InitializeStrings()
		{
			biDeselect.Caption = MsSqlRes.SelectDatabasesPage_biDeselect_Caption;
			biRefresh.Caption = MsSqlRes.SelectDatabasesPage_biRefresh_Caption;
			
			colCopy.Caption = MsSqlRes.SelectDatabasesPage_colCopy_Caption;
			colMove.Caption = MsSqlRes.SelectDatabasesPage_colMove_Caption;
			colOverride.Caption = MsSqlRes.SelectDatabasesPage_colOverride_Caption;
			colName.Caption = MsSqlRes.SelectDatabasesPage_colName_Caption;
			colStatus.Caption = MsSqlRes.SelectDatabasesPage_colStatus_Caption;
		}

		#endregion

		#region Control clean-up code

		/// <summary>
		/// Removes the wait control placed by the constructor, then disposes the container that
		/// owns the bar manager, its controller, the repository items and the grid view.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				WaitControl.RemoveStandardWaitControl(this);
				if (components != null)
				{
					components.Dispose();
					components = null;
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Binds the grid to the table and creates one grid column per data column, then configures
		/// each by field name. Widths depend on the shell's UI language: for "ru" the check columns
		/// are wider (115/115/120) than the default (55/55/75).
		/// </summary>
		void InitializeGrid()
		{
            gridControl.DataSource = dataTable;
			gridView.PopulateColumns(dataTable);
            
            //For russian language wide columns
			if (string.Compare(ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                gridView.Columns[ColumnCopy].Width = 115;
                gridView.Columns[ColumnMove].Width = 115;
                gridView.Columns[ColumnOverride].Width = 120;
                gridView.Columns[ColumnName].Width = 70;
                gridView.Columns[ColumnStatus].Width = 55;
            }
            else
            {
                gridView.Columns[ColumnCopy].Width = 55;
                gridView.Columns[ColumnMove].Width = 55;
                gridView.Columns[ColumnOverride].Width = 75;
                gridView.Columns[ColumnName].Width = 90;
                gridView.Columns[ColumnStatus].Width = 75;
            }
			// The info column only carries the SelectDatabaseInfo object that SaveState reads
			// back; it is never shown.
			gridView.Columns[ColumnInfo].Visible = false;

			// Copy column
			gridView.Columns[ColumnCopy].OptionsColumn.AllowSize = false;
			gridView.Columns[ColumnCopy].OptionsColumn.AllowSort = DefaultBoolean.False;
			gridView.Columns[ColumnCopy].OptionsColumn.FixedWidth = true;
			gridView.Columns[ColumnCopy].OptionsFilter.AllowFilter = false;
			gridView.Columns[ColumnCopy].ColumnEdit = this.repositoryItemCopy;
			
			// Move column
			gridView.Columns[ColumnMove].OptionsColumn.AllowSize = false;
			gridView.Columns[ColumnMove].OptionsColumn.AllowSort = DefaultBoolean.False;
			gridView.Columns[ColumnMove].OptionsColumn.FixedWidth = true;
			gridView.Columns[ColumnMove].OptionsFilter.AllowFilter = false;
			gridView.Columns[ColumnMove].ColumnEdit = this.repositoryItemMove;

			// Override column
			gridView.Columns[ColumnOverride].OptionsColumn.AllowSize = false;
			gridView.Columns[ColumnOverride].OptionsColumn.AllowSort = DefaultBoolean.False;
			gridView.Columns[ColumnOverride].OptionsColumn.FixedWidth = true;
			gridView.Columns[ColumnOverride].OptionsFilter.AllowFilter = false;
			gridView.Columns[ColumnOverride].ColumnEdit = this.repositoryItemOverride;

			// Database Name
			gridView.Columns[ColumnName].OptionsColumn.AllowEdit = false;
			gridView.Columns[ColumnName].OptionsColumn.ReadOnly = true;
			gridView.Columns[ColumnName].OptionsColumn.AllowFocus = true;
			gridView.Columns[ColumnName].OptionsFilter.AllowFilter = true;
			gridView.Columns[ColumnName].FilterInfo = new ColumnFilterInfo();

			// Status
			gridView.Columns[ColumnStatus].OptionsColumn.AllowEdit = false;
			gridView.Columns[ColumnStatus].OptionsColumn.AllowFocus = true;
			gridView.Columns[ColumnStatus].OptionsColumn.ReadOnly = true;
			
			dataTable.AcceptChanges();

			// Grid columns do not take their captions from the DataTable here, so each visible one
			// gets its data column's localized caption; the hidden info column is skipped.
			foreach (DevExpress.XtraGrid.Columns.GridColumn gridColumn in gridView.Columns)
			{
				if (gridColumn.Visible)
				{
					gridColumn.Caption = dataTable.Columns[gridColumn.FieldName].Caption;
				}
			}

			// The filter box skips the check and status columns.
			this.cbFilter.ExcludeColumnNames = new string[] { ColumnCopy, ColumnMove, ColumnOverride, ColumnStatus};
            this.cbFilter.View = gridView;
		}

		#endregion

		#region Public event methods

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="wizard"></param>
        public SelectDatabasesPage(IWizard wizard)
            : base(wizard)
		{
			// Order matters: controls first, then localized captions, then column names, and
			// InitializeGrid last, because it looks columns up by those names.
			InitializeComponent();
			InitializeStrings();

		    // Select table fields
			colCopy.ColumnName = ColumnCopy;
			colMove.ColumnName = ColumnMove;
			colOverride.ColumnName = ColumnOverride;
			colName.ColumnName = ColumnName;
			colStatus.ColumnName = ColumnStatus;
			colInfo.ColumnName = ColumnInfo;

			waitControl = WaitControl.PlaceStandardWaitControl(
				this, 
				CommonServicesSR.PleaseWait);

            controller = new SelectDatabasesPageController(this);
			barManager.Images = ServiceManager.Images.ImageList;
			
			biDeselect.ImageIndex = ServiceManager.Images.GetImageIndex((int)GlyphIndex.ggDeselectAll);
			biRefresh.ImageIndex = ServiceManager.Images.GetImageIndex((int)GlyphIndex.ggRefresh);
			
			// Registering these in components lets Dispose release them with the page.
			components.Add(barManager);
			components.Add(barManager.Controller);
			
			components.Add(repositoryItemCopy);
			components.Add(repositoryItemMove);
			components.Add(repositoryItemOverride);
			components.Add(gridView);

            // Throws InvalidCastException if the page is hosted by any other IWizard.
            this.transferWizard = (TransferWizard)wizard;
			InitializeGrid();
			// Starts with no remembered row, so the first FillGrid focuses the first checked
			// database.
			focusedRow = -1;
		}

		/// <summary>
		/// Properly update controls after font change
		/// </summary>
		protected override void AdjustControls()
		{
			//bug fix: sometimes grid row is not visible
			if(gridControl!=null)
			{
				// Setting TopRowIndex to -1 and then back to the same value forces the view to
				// recompute which rows are visible.
				int idx = gridView.TopRowIndex;
				gridView.TopRowIndex = -1;
				gridView.TopRowIndex = idx;
			}
		}

		#endregion

		#region WizardPage members
        protected override void LoadStateInternal(bool reload)
		{
			base.LoadStateInternal(reload);

            // The databases list is requested from the controller only when reload is true;
            // otherwise the grid keeps its current rows.
            if (reload)
            {
                controller.UpdateDatabasesList(transferWizard.TransferInfo);
            }
		}

		/// <summary>
		/// Rebuilds transferInfo.Databases from the grid. Existing entries are kept in ops and the
		/// list is cleared. Each checked row reuses the entry with the exactly matching (ordinal)
		/// name, or gets a new one. Entries for unchecked rows or databases missing from the grid
		/// are dropped, and the new list follows grid row order.
		/// </summary>
		public override void SaveState()
		{
            var transferInfo = transferWizard.TransferInfo;

            var ops = new List<DatabaseOperationInfo>(transferInfo.Databases);
            transferInfo.Databases.Clear();
            foreach (DataRow row in dataTable.Rows)
            {
                var copy = (IncludeInfo)row[colCopy];
                var move = (IncludeInfo)row[colMove];

                var dbName = (string)row[colName];
                var op = ops.Find(o => string.Equals(o.DatabaseName, dbName, StringComparison.Ordinal));

                // A row counts only if its Copy or Move cell is both enabled and checked; Included
                // is nullable, and null counts as unchecked.
                if ((copy.Enabled && copy.Included == true) || (move.Enabled && move.Included == true))
                {
                    // If both were checked, Copy would win; gridView_CheckChanged normally
                    // prevents that state.
                    var opType = copy.Included == true ? TransferOperationTypes.Copy : TransferOperationTypes.Move;
                    var isOverride = ((IncludeInfo)row[colOverride]).Included == true;
                    var isTarget = ((SelectDatabasesPageController.SelectDatabaseInfo)row[ColumnInfo]).Target != null;
                    if (op == null)
                    {
                        op = new DatabaseOperationInfo { DatabaseName = dbName, AttachAs = dbName, Override = isOverride, Operation = opType, TargetDatabaseExists = isTarget};
                    }
                    else
                    {
                        // A reused entry keeps its AttachAs and TargetDatabaseExists if already
                        // set, but always takes the current Override and operation from the grid.
                        if (op.AttachAs == null)
                            op.AttachAs = dbName;

                        op.Override = isOverride;
                        op.Operation = opType;

                        if (op.TargetDatabaseExists == null)
                            op.TargetDatabaseExists = isTarget;

                        // Removing the matched entry keeps a second row with the same name from
                        // reusing the same object.
                        ops.Remove(op);
                    }
                    transferInfo.Databases.Add(op);
                }
            }

			base.SaveState();
		}

        /// <summary>
        /// Detaches the data source while rows are reloaded; the finally block resets the filter
        /// and reattaches the table even if adding a row throws. A null or empty list leaves the
        /// grid empty.
        /// </summary>
        public void FillGrid(List<SelectDatabasesPageController.SelectDatabaseInfo> databases)
		{
			gridView.BeginUpdate();
			
			gridControl.Focus();
			gridControl.DataSource = null;

			dataTable.BeginLoadData();
			try
			{
				dataTable.Rows.Clear();
				if (databases != null && databases.Count > 0)
				{
                    for (int i = 0; i < databases.Count; i++)
					{
                        AddGridItem(databases[i]);
					}
				}
			}
			finally
			{
				dataTable.EndLoadData();
				cbFilter.ResetFilter();
                gridControl.DataSource = dataTable;
			}

			dataTable.AcceptChanges();

			// After the reload, the check columns are registered with the view again so their
			// header check boxes work.
			foreach (string fieldName in new string[] { ColumnCopy, ColumnMove, ColumnOverride })
			{
				GridColumn column = gridView.Columns[fieldName];
				if (column != null)
				{
					gridView.AddCheckColumn(column);
					column.OptionsColumn.ShowCaption = true;
				}
			}

			gridView.EndUpdate();

			SetFocusedRow();
			
			cbFilter.Invalidate(true);

			// update buttons state
			UpdateButtons();
		}

        /// <summary>
        /// Each check cell starts as a new IncludeInfo(null). Only when CanOperate is true are the
        /// flags filled from the existing OperationInfo. For example, Operation Move with Override
        /// true checks Move and Override and leaves Copy false.
        /// </summary>
        void AddGridItem(SelectDatabasesPageController.SelectDatabaseInfo selectDbInfo)
        {
            var row = dataTable.NewRow();
            var copy = new IncludeInfo(null);
            var move = new IncludeInfo(null);
            var over = new IncludeInfo(null);
            if (selectDbInfo.CanOperate)
            {
                copy.Included = selectDbInfo.OperationInfo != null && selectDbInfo.OperationInfo.Operation == TransferOperationTypes.Copy;
                move.Included = selectDbInfo.OperationInfo != null && selectDbInfo.OperationInfo.Operation == TransferOperationTypes.Move;
                over.Included = selectDbInfo.OperationInfo != null && selectDbInfo.OperationInfo.Override;
            }
            row[ColumnCopy] = copy;
            row[ColumnMove] = move;
            row[ColumnOverride] = over;
            row[ColumnName] = selectDbInfo.Source.Name;
            row[ColumnStatus] = selectDbInfo.StatusMessage;
            row[ColumnInfo] = selectDbInfo;
            dataTable.Rows.Add(row);
            // Only the first match is kept: if rows 0 and 1 have nothing checked and row 2 has
            // Move, focusedRow becomes 2.
            if (focusedRow < 0 && ((copy.Included.HasValue && copy.Included.Value) || (move.Included.HasValue && move.Included.Value)))
                focusedRow = dataTable.Rows.Count - 1;
        }

        /// <summary>
        /// Converts the remembered table index to a grid row handle, but passes -1 straight
        /// through. It then focuses, selects and scrolls to that row and clears focusedRow so the
        /// next FillGrid starts fresh.
        /// </summary>
        void SetFocusedRow()
        {
            int rowHandle = focusedRow < 0 ? focusedRow : gridView.GetRowHandle(focusedRow);
            gridView.FocusedRowHandle = rowHandle;
            gridView.SelectRow(rowHandle);
            gridView.TopRowIndex = rowHandle;

            this.focusedRow = -1;
        }
		#endregion

		#region Events

		private void biRefresh_ItemClick(object sender, ItemClickEventArgs e)
		{
            // Saving first puts the current check states into TransferInfo, which is what the
            // controller receives for the reload.
            this.SaveState();
            this.controller.UpdateDatabasesList(this.transferWizard.TransferInfo);
		}

		/// <summary>
		/// Clears Copy and Move in every row whose Copy cell is enabled, then refreshes the header
		/// check state of all three check columns inside one BeginUpdate/EndUpdate pair.
		/// </summary>
		private void biDeselect_ItemClick(object sender, ItemClickEventArgs e)
		{
			this.gridView.BeginUpdate();
			try
			{
				for (int i = 0; i < dataTable.Rows.Count; i++)
				{
					int rowHandle = gridView.GetRowHandle(i);
					// ItemArray[0] is the Copy cell, because colCopy was the first column added to
					// the table.
					if (((IncludeInfo)dataTable.Rows[i].ItemArray[0]).Enabled)
					{
						this.SetCellCheckState(ColumnCopy, rowHandle, false);
						this.SetCellCheckState(ColumnMove, rowHandle, false);
					}
				}
				gridView.UpdateCheckStates(gridView.Columns[ColumnCopy]);
				gridView.UpdateCheckStates(gridView.Columns[ColumnMove]);
				gridView.UpdateCheckStates(gridView.Columns[ColumnOverride]);
			}
			finally
			{
				this.gridView.EndUpdate();
			}
		}

		/// <summary>
		/// Applies per-row rules only when the Copy cell is enabled. Checking Move clears Copy, and
		/// checking Copy clears Move. Unchecking one of them clears Override when the other is also
		/// unchecked. Checking Override with neither checked checks Copy.
		/// </summary>
		private void gridView_CheckChanged(object sender, CheckChangedEventArgs e)
		{
			if (this.innerCheckSet)
			{
				return;
			}
			this.innerCheckSet = true;
			try
			{
				DataRow dr = this.gridView.GetDataRow(e.RowHandle);
				IncludeInfo copy = (IncludeInfo)dr[ColumnCopy];
				if (copy == null || !copy.Enabled)
					return;
				IncludeInfo move = (IncludeInfo)dr[colMove];

				if (e.Column.FieldName == ColumnMove)
				{
					if (e.CheckState == CheckState.Checked)
					{
						this.SetCellCheckState(ColumnCopy, e.RowHandle, false);
					}
					else if (!copy.Included.Value)
					{
						this.SetCellCheckState(ColumnOverride, e.RowHandle, false);
					}
				}
				else if (e.Column.FieldName == ColumnCopy)
				{
					if (e.CheckState == CheckState.Checked)
					{
						this.SetCellCheckState(ColumnMove, e.RowHandle, false);
					}
					else if (!move.Included.Value)
					{
						this.SetCellCheckState(ColumnOverride, e.RowHandle, false);
					}
				}
				else if ((e.Column.FieldName == ColumnOverride) && (e.CheckState == CheckState.Checked))
				{
					if (!(copy.Included.Value || move.Included.Value))
					{
						this.SetCellCheckState(ColumnCopy, e.RowHandle, true);
					}
				}
				// Header check boxes are refreshed once, after all cells in the row have been
				// adjusted.
				this.gridView.UpdateAllCheckStates();
			}
			finally
			{
				this.innerCheckSet = false;
			}
		}

		private void SetCellCheckState(string columnName, int rowHandle, bool isCheck)
		{
			// Maps the bool to Checked or Unchecked for the named column's cell.
			this.gridView.SetCellCheckState(this.gridView.Columns[columnName], rowHandle, isCheck ? CheckState.Checked : CheckState.Unchecked);
		}
		#endregion

		#region IWaitContainer Members

		/// <summary>
		/// Exposes the wait control placed in the constructor to IWaitContainer users.
		/// </summary>
		public WaitControl WaitControl
		{
			get
			{
				return this.waitControl;
			}
		}

		/// <summary>
		/// Maps the interface's Enabled onto the page's own Enabled property.
		/// </summary>
		bool IWaitContainer.Enabled
		{
			get
			{
				return this.Enabled;
			}
			set
			{
				this.Enabled = value;
			}
		}

		#endregion
	}
}
