/*
 * Hosts a DevExpress master-detail grid that lists databases to attach, with each row expandable
 * into a nested grid of its data and log files. Toolbar Add/Remove commands, the Delete key and
 * in-grid edits are turned into calls on IAttachDatabasePresenter, which adds entries, validates
 * names and file locations and raises the modified notification. The ViewModel collection is bound
 * in OnLoad, and the top-level columns are shaped after PopulateColumns. Each detail view is
 * configured and wired with handlers when its master row expands. Presenter must be assigned
 * before any command or edit reaches it, since every path dereferences it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Devart.SytaTor.SqlServer.DatabaseManagement;
using Devart.Shell.Controls;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer.AttachDatabase {
    /// <summary>
    /// Implements IWaitContainer by exposing the standard wait control placed in the constructor
    /// and by passing Enabled through to the control itself.
    /// </summary>
    internal class AttachDatabaseView : ScalableControl, IWaitContainer
    {
        /// <summary>
        /// Columns are looked up by these field names after PopulateColumns, so each constant has
        /// to match a bound property name of AttachDatabaseInfo or DatabaseFileInfo.
        /// </summary>
        private const string ColumnName = "Name";
        private const string ColumnOwner = "Owner";
        private const string ColumnAttachAs = "AttachAs";
        private const string ColumnStatus = "Status";
        private const string ColumnStatusMessage = "StatusMessage";
        private const string ColumnErrorMessage = "ErrorMessage";
        private const string ColumnLocation = "Location";
        private const string ColumnType = "Type";
        /// <summary>
        /// SizeString is the displayed size text, while the numeric Size column is hidden in detail
        /// views.
        /// </summary>
        private const string ColumnSize = "SizeString";
        private const string ColumnSizeInvisible = "Size";
        /// <summary>
        /// Not a bound property: it names an unbound column added to each detail view only to host
        /// the per-file delete button.
        /// </summary>
        private const string ColumnDeleteFile = "ColumnDeleteFile";
        private Bar toolBar;
        private BarManager barManager;
        private BarButtonItem btAddDatabase;
        private BarButtonItem btRemoveDatabase;
        private PanelControl pnGrid;
        private CustomGridControl gridControl;
        private CustomGridView gridView;
        private LabelControl lbAttachInfo;
        private RepositoryItemButtonEdit buttonDelete;
        private RepositoryItemButtonEdit buttonFilePath;
        private RepositoryItemImageComboBox operationStatusComboBox;
        private RepositoryItemImageComboBox fileStatusComboBox;
        private RepositoryItemMemoEdit fileSizeEditRepository;
        private ToolTipController toolTipController;
        private IContainer components;
        /// <summary>
        /// Stays false until OpenAddFileDialog runs, so the empty-grid hint label never shows
        /// before that call.
        /// </summary>
        private bool showAttachUserInfo;

        /// <summary>
        /// InitializeComponent must run first, because it creates the components container that
        /// InitializeRepositories registers its editors in and the bar items that InitializeStrings
        /// relabels. Remove starts disabled and is re-enabled by Refresh once rows exist.
        /// </summary>
        public AttachDatabaseView()
        {
            this.InitializeComponent();
            this.InitializeStrings();
            this.InitializeRepositories();
            this.barManager.Images = ServiceManager.Images.ImageList;
            this.btAddDatabase.ImageIndex = ServiceManager.Images.GetImageIndex(MsSqlImages.AddNewDatabase);
            this.btRemoveDatabase.ImageIndex = ServiceManager.Images.GetImageIndex(MsSqlImages.DeleteDatabase);
            this.btRemoveDatabase.Enabled = false;
            this.waitControl = WaitControl.PlaceStandardWaitControl(this, Devart.SytaTor.CommonServicesSR.PleaseWait);
            this.ShowDeleteFileColumn = true;
            this.ShowColumnBrowseButton = true;
            this.AllowBarCommands = true;
            this.NeedRenameFiles = false;
        }

        public BarManager BarManager
        {
            get { return this.barManager; }
        }

        public bool AllowBarCommands { get; set; }

        /// <summary>
        /// Also removes the wait control that the constructor placed on this control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                WaitControl.RemoveStandardWaitControl(this);
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        public IAttachDatabasePresenter Presenter { get; set; }

        /// <summary>
        /// OnLoad binds whatever collection is set at that moment, so the value should be assigned
        /// before the control loads.
        /// </summary>
        public ICollection<AttachDatabaseInfo> ViewModel
        {
            get { return this.databases; }
            set { this.databases = value; }
        }

        /// <summary>
        /// Defaults to false and is read each time a detail view is configured on expand, so
        /// changing it affects only rows expanded later.
        /// </summary>
        public bool ShowSizeColumn { get; set; }

        public bool ShowDeleteFileColumn { get; set; }

        public bool ShowColumnBrowseButton { get; set; }

        public WaitControl WaitControl
        {
            get { return this.waitControl; }
        }

        /// <summary>
        /// When true, editing AttachAs also rewrites the file names of that database's files.
        /// </summary>
        public bool NeedRenameFiles { get; set; }

        /// <summary>
        /// Refreshes the master rows and only the first detail view of the focused row; other
        /// expanded detail views are not refreshed here. Remove is enabled only when at least one
        /// row exists.
        /// </summary>
        public override void Refresh()
        {
            this.gridView.RefreshData();
            if (this.gridView.FocusedRowHandle > -1) {
                BaseView view = this.gridView.GetDetailView(this.gridView.FocusedRowHandle, 0);
                if (view != null) {
                    view.RefreshData();
                }
            }
            this.btRemoveDatabase.Enabled = this.gridView.RowCount > 0;
            base.Refresh();
        }

        /// <summary>
        /// Turns on the empty-grid hint, shows it if the grid has no rows, then simulates an Add
        /// click, so the request still depends on AllowBarCommands.
        /// </summary>
        public void OpenAddFileDialog()
        {
            this.showAttachUserInfo = true;
            this.lbAttachInfo.Visible = (this.gridView.RowCount == 0);
            this.btAddDatabase.PerformClick();
        }

        private WaitControl waitControl;
        private ICollection<AttachDatabaseInfo> databases;

        /// <summary>
        /// Falls back to an empty list so the grid has a data source and PopulateColumns can still
        /// create the columns from the item type.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (this.databases == null) {
                this.databases = new List<AttachDatabaseInfo>();
            }
            this.gridControl.DataSource = this.databases;
            this.gridView.PopulateColumns();
            this.gridView.BeginUpdate();
            this.gridView.RowHeight = 30;
            this.gridView.DetailVerticalIndent = 5;
            // ErrorMessage is hidden from the grid but is still read by the status tooltip.
            this.gridView.Columns[ColumnErrorMessage].VisibleIndex = -1;
            this.gridView.Columns[ColumnName].Width = 135;
            this.gridView.Columns[ColumnName].MinWidth = 135;
            this.gridView.Columns[ColumnName].OptionsColumn.AllowEdit = false;
            this.gridView.Columns[ColumnName].Caption = MsSqlSR.AttachDatabaseName_NameColumn_Caption;
            this.gridView.Columns[ColumnAttachAs].Width = 130;
            this.gridView.Columns[ColumnAttachAs].MinWidth = 130;
            this.gridView.Columns[ColumnAttachAs].OptionsColumn.AllowEdit = true;
            this.gridView.Columns[ColumnAttachAs].Caption = MsSqlSR.AttachDatabaseName_AttachAsColumn_Caption;
            this.gridView.Columns[ColumnOwner].Width = 110;
            this.gridView.Columns[ColumnOwner].MinWidth = 80;
            this.gridView.Columns[ColumnOwner].OptionsColumn.AllowEdit = false;
            this.gridView.Columns[ColumnOwner].Caption = MsSqlSR.AttachDatabaseName_OwnerColumn_Caption;
            this.gridView.Columns[ColumnStatus].Width = 80;
            this.gridView.Columns[ColumnStatus].OptionsColumn.FixedWidth = true;
            this.gridView.Columns[ColumnStatus].OptionsColumn.AllowEdit = false;
            this.gridView.Columns[ColumnStatus].AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            // The status column shows only an icon through the image combo, whose items all carry
            // empty text.
            this.gridView.Columns[ColumnStatus].ColumnEdit = this.operationStatusComboBox;
            this.gridView.Columns[ColumnStatus].Caption = MsSqlSR.AttachDatabaseName_StatusColumn_Caption;
            this.gridView.EndUpdate();
            base.OnLoad(e);
        }

        /// <summary>
        /// The browse and delete repository items are shared by every detail view, so toggling
        /// their buttons here changes all expanded file grids at once.
        /// </summary>
        public void EnableEditable()
        {
            this.btAddDatabase.Enabled = true;
            this.btRemoveDatabase.Enabled = true;
            this.gridView.OptionsBehavior.Editable = true;
            this.buttonDelete.Buttons[0].Visible = true;
            this.buttonFilePath.Buttons[0].Visible = true;
            this.buttonFilePath.TextEditStyle = TextEditStyles.Standard;
        }

        /// <summary>
        /// Reverses EnableEditable, and DisableTextEditor makes the file location text read-only
        /// while the browse button is hidden.
        /// </summary>
        public void DisableEditable()
        {
            this.btAddDatabase.Enabled = false;
            this.btRemoveDatabase.Enabled = false;
            this.gridView.OptionsBehavior.Editable = false;
            this.buttonDelete.Buttons[0].Visible = false;
            this.buttonFilePath.Buttons[0].Visible = false;
            this.buttonFilePath.TextEditStyle = TextEditStyles.DisableTextEditor;
        }

        /// <summary>
        /// Each ExpandMasterRow raises MasterRowExpanded, which configures that row's detail view.
        /// BeginUpdate batches the redraw, and finally guarantees EndUpdate even if an expansion
        /// throws.
        /// </summary>
        public void ExpandAllMasterRows()
        {
            this.gridView.BeginUpdate();
            try {
                for (int i = 0; i < this.gridView.RowCount; i++) {
                    this.gridView.ExpandMasterRow(i);
                }
            } finally {
                this.gridView.EndUpdate();
            }
        }

        public void CollapseAllDetails()
        {
            this.gridView.CollapseAllDetails();
        }

        /// <summary>
        /// Centers the hint label in its parent grid control: for a 400 by 300 parent and a 200 by
        /// 20 label, Left becomes 100 and Top becomes 140. The null check covers a resize that
        /// comes before InitializeComponent has created the label.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.lbAttachInfo != null) {
                this.lbAttachInfo.Top = (this.lbAttachInfo.Parent.Height - this.lbAttachInfo.Height) / 2;
                this.lbAttachInfo.Left = (this.lbAttachInfo.Parent.Width - this.lbAttachInfo.Width) / 2;
            }
        }

        /// <summary>
        /// Builds the editors shared by all detail views and registers each in components so it is
        /// disposed with the control.
        /// </summary>
        private void InitializeRepositories()
        {
            this.buttonDelete = new RepositoryItemButtonEdit();
            this.buttonDelete.TextEditStyle = TextEditStyles.HideTextEditor;
            EditorButton deleteButton = this.buttonDelete.Buttons[0];
            deleteButton.Kind = ButtonPredefines.Delete;
            // The delete button has no ButtonClick handler; clicks on its column are handled in
            // gridViewDetails_RowCellClick.
            deleteButton.Width = 10;
            deleteButton.ToolTip = MsSqlSR.AttachDatabaseRemoveToolTipText;
            deleteButton.Appearance.Options.UseBackColor = true;
            deleteButton.Appearance.BackColor = Color.Transparent;
            this.components.Add(this.buttonDelete);

            this.buttonFilePath = new RepositoryItemButtonEdit();
            this.buttonFilePath.TextEditStyle = TextEditStyles.Standard;
            this.buttonFilePath.ButtonClick += new ButtonPressedEventHandler(buttonFilePath_ButtonClick);
            EditorButton browseButton = this.buttonFilePath.Buttons[0];
            browseButton.Kind = ButtonPredefines.Ellipsis;
            browseButton.Width = 10;
            browseButton.Appearance.Options.UseBackColor = true;
            browseButton.Appearance.BackColor = Color.Transparent;
            this.components.Add(this.buttonFilePath);

            this.operationStatusComboBox = new RepositoryItemImageComboBox();
            this.operationStatusComboBox.GlyphAlignment = HorzAlignment.Center;
            this.operationStatusComboBox.SmallImages = ServiceManager.Images.ImageList;
            // Each OperationStatus value maps to an icon with empty text, so the status cell
            // renders as a glyph only.
            this.operationStatusComboBox.Items.Add(new ImageComboBoxItem(String.Empty, OperationStatus.NotStarted, ServiceManager.Images.GetImageIndex(-1, SkinColors.Generic)));
            this.operationStatusComboBox.Items.Add(new ImageComboBoxItem(String.Empty, OperationStatus.InProgress, ServiceManager.Images.GetImageIndex(MsSqlImages.Progress, SkinColors.Generic)));
            this.operationStatusComboBox.Items.Add(new ImageComboBoxItem(String.Empty, OperationStatus.Fault, ServiceManager.Images.GetImageIndex(MsSqlImages.Fault, SkinColors.Generic)));
            this.operationStatusComboBox.Items.Add(new ImageComboBoxItem(String.Empty, OperationStatus.Success, ServiceManager.Images.GetImageIndex(MsSqlImages.Success, SkinColors.Generic)));
            this.operationStatusComboBox.Items.Add(new ImageComboBoxItem(String.Empty, OperationStatus.Error, ServiceManager.Images.GetImageIndex(MsSqlImages.Error, SkinColors.Generic)));
            this.components.Add(this.operationStatusComboBox);

            this.fileStatusComboBox = new RepositoryItemImageComboBox();
            this.fileStatusComboBox.GlyphAlignment = HorzAlignment.Center;
            this.fileStatusComboBox.SmallImages = ServiceManager.Images.ImageList;
            // Only Exists gets the success icon; both missing-directory and missing-file states
            // show the error icon.
            this.fileStatusComboBox.Items.Add(new ImageComboBoxItem(String.Empty, FileStatus.Exists, ServiceManager.Images.GetImageIndex(MsSqlImages.Success, SkinColors.Generic)));
            this.fileStatusComboBox.Items.Add(new ImageComboBoxItem(String.Empty, FileStatus.DirectoryNotFound, ServiceManager.Images.GetImageIndex(MsSqlImages.Error, SkinColors.Generic)));
            this.fileStatusComboBox.Items.Add(new ImageComboBoxItem(String.Empty, FileStatus.NotFound, ServiceManager.Images.GetImageIndex(MsSqlImages.Error, SkinColors.Generic)));
            this.components.Add(this.fileStatusComboBox);

            this.fileSizeEditRepository = new RepositoryItemMemoEdit();
            this.fileSizeEditRepository.DisplayFormat.FormatType = FormatType.Custom;
            this.components.Add(this.fileSizeEditRepository);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.toolBar = new DevExpress.XtraBars.Bar();
            this.btAddDatabase = new DevExpress.XtraBars.BarButtonItem();
            this.btRemoveDatabase = new DevExpress.XtraBars.BarButtonItem();
            this.gridControl = new Devart.Shell.Controls.CustomGridControl();
            this.gridView = new Devart.Shell.Controls.CustomGridView();
            this.pnGrid = new DevExpress.XtraEditors.PanelControl();
            this.toolTipController = new DevExpress.Utils.ToolTipController(this.components);
            this.lbAttachInfo = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            this.pnGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // btAddDatabase
            // 
            this.btAddDatabase.Id = 1;
            this.btAddDatabase.Caption = "&Add";
            this.btAddDatabase.Hint = "Add database";
            this.btAddDatabase.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.btAddDatabase.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btAddDatabase_ItemClick);
            // 
            // btRemoveDatabase
            // 
            this.btRemoveDatabase.Id = 2;
            this.btRemoveDatabase.Caption = "&Remove";
            this.btRemoveDatabase.Hint = "Remove selected item";
            this.btRemoveDatabase.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.btRemoveDatabase.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btRemoveDatabase_ItemClick);
            // 
            // toolBar
            // 
            this.toolBar.BarName = "toolBar";
            this.toolBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.toolBar.DockCol = 2;
            this.toolBar.DockRow = 0;
            this.toolBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.toolBar.BarItemVertIndent = 0;
            this.toolBar.OptionsBar.AllowQuickCustomization = false;
            this.toolBar.OptionsBar.DisableClose = true;
            this.toolBar.OptionsBar.DisableCustomization = true;
            this.toolBar.OptionsBar.DrawDragBorder = false;
            this.toolBar.OptionsBar.UseWholeRow = true;
            this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btAddDatabase, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btRemoveDatabase, true)});
            // 
            // barManager
            // 
            this.barManager.AllowQuickCustomization = false;
            this.barManager.AllowCustomization = false;
            this.barManager.AllowShowToolbarsPopup = false;
            this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.System;
            this.barManager.ShowScreenTipsInToolbars = true;
            this.barManager.Form = this;
            this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.toolBar});
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btAddDatabase,
            this.btRemoveDatabase});
            this.barManager.MaxItemId = 2;
            // 
            // pnGrid
            // 
            this.pnGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnGrid.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnGrid.Name = "pnGrid";
            this.pnGrid.Padding = new System.Windows.Forms.Padding(8);
            // 
            // gridControl
            // 
            this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl.MainView = this.gridView;
            this.gridControl.TabIndex = 1;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            this.gridControl.ToolTipController = this.toolTipController;
            this.gridControl.Controls.Add(this.lbAttachInfo);
            // 
            // gridView
            // 
            this.gridView.GridControl = this.gridControl;
            this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
            this.gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.gridView.OptionsDetail.AllowZoomDetail = false;
            this.gridView.OptionsDetail.ShowDetailTabs = false;
            this.gridView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
            this.gridView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
            this.gridView.OptionsNavigation.AutoFocusNewRow = true;
            this.gridView.OptionsNavigation.UseTabKey = false;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsCustomization.AllowColumnMoving = false;
            this.gridView.OptionsCustomization.AllowFilter = false;
            this.gridView.OptionsCustomization.AllowSort = false;
            this.gridView.OptionsMenu.EnableColumnMenu = false;
            this.gridView.OptionsMenu.EnableFooterMenu = false;
            this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = true;
            this.gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
            this.gridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            this.gridView.OptionsSelection.MultiSelect = false;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowIndicator = false;
            this.gridView.RowCountChanged += new EventHandler(this.GridView_RowCountChanged);
            this.gridView.MasterRowExpanded += new CustomMasterRowEventHandler(this.dgAttachDatabasesView_MasterRowExpanded);
            this.gridView.CellValueChanged += new CellValueChangedEventHandler(this.gridView_CellValueChanged);
            this.gridView.KeyDown += new KeyEventHandler(this.gridView_KeyDown);
            // 
            // lbAttachInfo
            // 
            this.lbAttachInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            this.lbAttachInfo.Appearance.Options.UseBackColor = true;
            this.lbAttachInfo.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            this.lbAttachInfo.Margin = new Padding(0);
            this.lbAttachInfo.AutoEllipsis = true;
            this.lbAttachInfo.Name = "lbAttachInfo";
            this.lbAttachInfo.Text = MsSqlSR.AttachDatabaseInfo;
            // 
            // toolTipController
            // 
            this.toolTipController.ToolTipType = DevExpress.Utils.ToolTipType.SuperTip;
            this.toolTipController.Rounded = true;
            this.toolTipController.ShowBeak = true;
            this.toolTipController.AutoPopDelay = 10000;
            this.toolTipController.SuperTipMaxWidth = 1024;
            this.toolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController_GetActiveObjectInfo);
            // 
            // pnGrid
            // 
            this.pnGrid.Controls.Add(this.gridControl);
            // 
            // AttachDatabaseView
            //
            this.Controls.Add(this.pnGrid);
            this.Size = new Size(408, 275);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.pnGrid.ResumeLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Replaces the literal captions and hints set in InitializeComponent with resource
        /// strings, so it has to run after it.
        /// </summary>
        private void InitializeStrings()
        {
            this.btAddDatabase.Caption = MsSqlRes.AttachDatabaseView_btAddDatabase_Caption;
            this.btAddDatabase.Hint = MsSqlRes.AttachDatabaseView_btAddDatabase_Hint;
            this.btRemoveDatabase.Caption = MsSqlRes.AttachDatabaseView_btRemoveDatabase_Caption;
            this.btRemoveDatabase.Hint = MsSqlRes.AttachDatabaseView_btRemoveDatabase_Hint;
        }

        /// <summary>
        /// Routes Delete through the Remove button so the same AllowBarCommands,
        /// ShowDeleteFileColumn and selection checks apply.
        /// </summary>
        private void gridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete) {
                this.btRemoveDatabase.PerformClick();
            }
        }

        /// <summary>
        /// For a master status cell whose row is in Error, shows ErrorMessage under the error title
        /// at once. Hits elsewhere in the master grid give no tooltip.
        /// </summary>
        private void toolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            GridHitInfo hitInfo = this.gridView.CalcHitInfo(e.ControlMousePosition);
            if (hitInfo.InRowCell) {
                if (string.Equals(hitInfo.Column.FieldName, ColumnStatus, StringComparison.Ordinal)) {
                    AttachDatabaseInfo info = this.gridView.GetRow(hitInfo.RowHandle) as AttachDatabaseInfo;
                    if (info != null && info.Status == OperationStatus.Error)
                    {
                        e.Info = new DevExpress.Utils.ToolTipControlInfo(hitInfo.RowHandle, info.ErrorMessage,
                                                                         MsSqlSR.AttachDatabaseErrorTitle);
                        e.Info.ToolTipImage = ServiceManager.Images.GetImage(MsSqlImages.Error);
                        e.Info.ImmediateToolTip = true;
                    }
                }
            } else if (hitInfo.HitTest ==  GridHitTest.DetailButton) {
                // A hit on the detail area is resolved by re-running hit testing on detail view 0
                // with the same mouse position; no tooltip is shown while the row has no detail
                // view.
                GridView detailView = this.gridView.GetDetailView(hitInfo.RowHandle, 0) as GridView;
                if (detailView == null) {
                    return;
                }
                hitInfo = detailView.CalcHitInfo(e.ControlMousePosition);
                if (hitInfo.Column != null && string.Equals(hitInfo.Column.FieldName, ColumnStatus, StringComparison.Ordinal)) {
                    DatabaseFileInfo info = detailView.GetRow(hitInfo.RowHandle) as DatabaseFileInfo;
                    // Only files whose status is not Exists get a tooltip, and it shows
                    // StatusMessage with the error icon.
                    if (info != null && info.Status != FileStatus.Exists)
                    {
                        e.Info = new DevExpress.Utils.ToolTipControlInfo(hitInfo.RowHandle, info.StatusMessage);
                        e.Info.ToolTipImage = ServiceManager.Images.GetImage(MsSqlImages.Error);
                        e.Info.ImmediateToolTip = true;
                    }
                }
            }
        }

        /// <summary>
        /// Configures a file grid when its master row expands, wiring click, custom-draw and
        /// value-change handlers on that detail view. Visible order is status icon at 0, type at 1,
        /// size at 2 or hidden, location at 3 and the optional delete button at 4. Name is hidden
        /// because the parent row already shows it.
        /// </summary>
        private void dgAttachDatabasesView_MasterRowExpanded(object sender, CustomMasterRowEventArgs e)
        {
            GridView detailView = this.gridView.GetDetailView(e.RowHandle, e.RelationIndex) as GridView;
            detailView.RowCellClick += new RowCellClickEventHandler(this.gridViewDetails_RowCellClick);
            detailView.Tag = ColumnName;
            detailView.CustomDrawCell += new RowCellCustomDrawEventHandler(gridViewDetails_CustomDrawCell);
            detailView.CellValueChanged += new CellValueChangedEventHandler(this.gridViewDetails_CellValueChanged);
            detailView.BeginUpdate();
            detailView.RowHeight = 20;
            detailView.OptionsSelection.EnableAppearanceFocusedRow = false;
            detailView.OptionsBehavior.Editable = true;
            detailView.OptionsView.ShowColumnHeaders = false;
            detailView.OptionsView.ShowHorizontalLines = DefaultBoolean.False;
            detailView.OptionsView.ShowVerticalLines = DefaultBoolean.False;
            detailView.BorderStyle = BorderStyles.NoBorder;
            detailView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            DevExpress.XtraGrid.Columns.GridColumn column = detailView.Columns[ColumnName];
            column.VisibleIndex = -1;
            column.OptionsColumn.AllowEdit = false;
            column = detailView.Columns[ColumnStatusMessage];
            column.Visible = false;
            column = detailView.Columns[ColumnStatus];
            column.ColumnEdit = this.fileStatusComboBox;
            column.OptionsColumn.AllowEdit = false;
            column.OptionsColumn.AllowFocus = false;
            column.OptionsColumn.FixedWidth = true;
            column.Width = 10;
            column.VisibleIndex = 0;

            column = detailView.Columns[ColumnType];
            column.VisibleIndex = 1;
            column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            column.OptionsColumn.AllowFocus = false;
            column.OptionsColumn.AllowEdit = false;
            column.OptionsColumn.FixedWidth = true;
            column.Width = 50;
            column = detailView.Columns[ColumnSize];
            column.ColumnEdit = this.fileSizeEditRepository;
            column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            column.OptionsColumn.AllowFocus = false;
            column.OptionsColumn.AllowEdit = false;
            column.OptionsColumn.FixedWidth = true;
            column.Width = 75;
            // Index -1 hides the size column when ShowSizeColumn is false.
            column.VisibleIndex = this.ShowSizeColumn ? 2 : -1;
            column = detailView.Columns[ColumnSizeInvisible];
            column.Visible = false;

            column = detailView.Columns[ColumnLocation];
            column.VisibleIndex = 3;
            // Without the browse button the location stays a plain editable text cell.
            if (this.ShowColumnBrowseButton) {
                column.ColumnEdit = this.buttonFilePath;
                column.ShowButtonMode = ShowButtonModeEnum.ShowAlways;
            }

            // The unbound delete column shows its button only in the editor, and CustomDrawCell
            // blanks it for data files.
            if (this.ShowDeleteFileColumn) {
                column = new GridColumn();
                column.FieldName = ColumnDeleteFile;
                column.ShowButtonMode = ShowButtonModeEnum.ShowOnlyInEditor;
                column.ColumnEdit = this.buttonDelete;
                column.Width = 10;
                column.OptionsColumn.FixedWidth = true;
                column.OptionsColumn.AllowFocus = false;
                column.VisibleIndex = 4;
                detailView.Columns.Add(column);
            }
            
            detailView.EndUpdate();
        }

        /// <summary>
        /// Only AttachAs edits are handled: the presenter validates the row and, if
        /// NeedRenameFiles, each file location is rebuilt. Example: "C:\Data\old_log.ldf" renamed
        /// from "old" to "new" gives fileName "old_log.ldf", path "C:\Data\" after every occurrence
        /// of fileName is removed, fileName "new_log.ldf", and the result "C:\Data\new_log.ldf".
        /// With an empty old name the new name is prefixed, so "db.mdf" becomes "newdb.mdf".
        /// </summary>
        private void gridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (string.Equals(e.Column.FieldName, ColumnAttachAs, StringComparison.Ordinal)) {
                GridView view = (GridView)sender;
                AttachDatabaseInfo row = (AttachDatabaseInfo)view.GetRow(e.RowHandle);
                this.Presenter.CheckDatabase(row);
                if (NeedRenameFiles) {
                    // The previous name comes from the active editor, so this path relies on the
                    // change having been made through in-grid editing.
                    string oldName = (string)view.ActiveEditor.OldEditValue;
                    foreach (DatabaseFileInfo databaseFileInfo in row.DatabaseFiles) {
                        string fileName = Path.GetFileName(databaseFileInfo.Location);
                        string path = Regex.Replace(databaseFileInfo.Location, Regex.Escape(fileName), string.Empty);
                        if (string.IsNullOrEmpty(oldName)) {
                            fileName = row.AttachAs + fileName;
                        } else {
                            fileName = Regex.Replace(fileName, Regex.Escape(oldName), row.AttachAs);
                        }
                        databaseFileInfo.Location = Path.Combine(path, fileName);
                    }
                    // The whole file list is rechecked after renaming, since every location may
                    // have changed.
                    this.Presenter.CheckFileLocation(row.DatabaseFiles as List<DatabaseFileInfo>);
                }
            }
        }

        /// <summary>
        /// A location typed into a file row is validated for that single file.
        /// </summary>
        private void gridViewDetails_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (string.Equals(e.Column.FieldName, ColumnLocation, StringComparison.Ordinal)) {
                DatabaseFileInfo databaseFileInfo = (DatabaseFileInfo)((GridView)sender).GetRow(e.RowHandle);
                this.Presenter.CheckFileLocation(databaseFileInfo);
            }
        }

        /// <summary>
        /// The hint appears only when the grid is empty and OpenAddFileDialog has enabled it.
        /// </summary>
        private void GridView_RowCountChanged(object sender, EventArgs e)
        {
            this.lbAttachInfo.Visible = this.showAttachUserInfo && (this.gridView.RowCount == 0);
        }

        /// <summary>
        /// The focused view is the detail grid whose browse button was pressed. The presenter picks
        /// the new location and RefreshRow redraws the edited row.
        /// </summary>
        private void buttonFilePath_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            GridView grid = (GridView)this.gridControl.FocusedView;
            this.Presenter.ChangeFileLocation((DatabaseFileInfo)grid.GetRow(grid.FocusedRowHandle));
            grid.RefreshRow(grid.FocusedRowHandle);
        }

        /// <summary>
        /// Only log-file rows can be removed this way; clicks on a data file's delete cell do
        /// nothing, matching the button hidden in CustomDrawCell. The presenter is then told the
        /// list changed.
        /// </summary>
        private void gridViewDetails_RowCellClick(object sender, RowCellClickEventArgs e)
        {
            if (e.Column.FieldName == ColumnDeleteFile) {
                GridView view = (GridView)sender;
                DatabaseFileInfo info = view.GetRow(e.RowHandle) as DatabaseFileInfo;
                if (info.Type == DatabaseFileTypes.Log) {
                    view.DeleteRow(view.FocusedRowHandle);
                    view.RefreshData();
                    this.Presenter.FireModifiedEvent();
                }
            }
        }

        /// <summary>
        /// A zero-size value rectangle keeps the delete button from drawing in data-file rows.
        /// </summary>
        private void gridViewDetails_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            GridView view = (GridView)sender;
            DatabaseFileInfo info = view.GetRow(e.RowHandle) as DatabaseFileInfo;
            if ((e.Column.FieldName == ColumnDeleteFile) && info.Type == DatabaseFileTypes.Data) {
                e.Cell.CellValueRect = new Rectangle(0,0,0,0);
            }
        }

        /// <summary>
        /// Requires AllowBarCommands, ShowDeleteFileColumn and a selected row; MultiSelect is off,
        /// so at most one database is removed per call. Remove stays enabled only while rows
        /// remain.
        /// </summary>
        private void btRemoveDatabase_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (this.AllowBarCommands) {
                if (this.ShowDeleteFileColumn && this.gridView.SelectedRowsCount > 0) {
                    this.gridView.DeleteSelectedRows();
                    this.btRemoveDatabase.Enabled = this.gridView.RowCount > 0;
                    this.Presenter.FireModifiedEvent();
                }
            }
        }

        /// <summary>
        /// Adding is left entirely to the presenter, and only when bar commands are allowed.
        /// </summary>
        private void btAddDatabase_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (this.AllowBarCommands) {
                this.Presenter.AddDatabaseInfo();
            }
        }

        #region IWaitContainer Members

        /// <summary>
        /// Explicit implementation that maps the wait container's Enabled onto this control's
        /// Enabled.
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
    }
}
