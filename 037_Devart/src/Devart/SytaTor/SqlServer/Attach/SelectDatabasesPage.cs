/*
 * Shows the databases the attach wizard can handle in an editable grid, where each row has Copy,
 * Move and Override checkboxes and writes the checked rows back into the wizard options. On the
 * first visit the controller loads the databases and hands them to UpdateDataSource, which
 * rebuilds the data table and pre-checks rows from their stored settings. gridView_CheckChanged
 * keeps the checkboxes consistent and empties the options list into clearedDatabases. SaveState
 * then rebuilds that list from the rows, reusing earlier entries by exact name. Refresh saves
 * first and reloads, so the reload starts from options that match the current checkmarks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.SqlServer;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Wizards;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using BorderStyles = DevExpress.XtraEditors.Controls.BorderStyles;
using CheckStyles = DevExpress.XtraEditors.Controls.CheckStyles;
using CustomGridView = Devart.Shell.Controls.CustomGridView;
using FilterControl = Devart.Shell.Controls.FilterControl;
using IncludeInfo = Devart.Shell.Controls.IncludeInfo;

namespace Devart.SytaTor.SqlServer.Attach
{
    internal class SelectDatabasesPage : WizardPage, IWaitContainer
    {
        private IContainer components;
        private Bar toolBar;
        private BarManager barManager;
        private BarButtonItem biDeselect;
        private BarButtonItem biRefresh;
        private TableLayoutPanel tlpMainPanel;
        private ToolTipController toolTipController;
        private CustomGridControl gridControl;
        private CheckColumnGridView gridView;
        private FilterControl cbFilter;
        /// <summary>
        /// Re-entrancy guard for gridView_CheckChanged: while it is true, check changes made by the
        /// handler itself return at once instead of being processed again.
        /// </summary>
        private bool checkIsChanging;
        /// <summary>
        /// Data-table index of the first row loaded with Copy or Move checked, or -1 when there is
        /// none. AddRow sets it and EnsureVisibleRow uses it once, then resets it to -1.
        /// </summary>
        private int fromDatabase;
        private WaitControl waitControl;
        private RepositoryItemCheckableEdit repositoryItemCopy;
        private RepositoryItemCheckableEdit repositoryItemMove;
        private RepositoryItemCheckableEdit repositoryItemOverride;
        private DataTable dataTable;
        private DataColumn colMove;
        private DataColumn colCopy;
        private DataColumn colOverride;
        private DataColumn colName;
        private DataColumn colStatus;
        /// <summary>
        /// Hidden column that holds each row's SelectDatabasesController.AttachDatabaseInfo, so
        /// SaveState can read the backup header.
        /// </summary>
        private DataColumn colInfo;
        private WizardEngine attachWizard;
        private SelectDatabasesController controller;
        /// <summary>
        /// Option entries removed by a check change, kept until the next SaveState so their stored
        /// settings, such as AttachAs, survive being rebuilt.
        /// </summary>
        private List<AttachStorage> clearedDatabases = new List<AttachStorage>();

        public SelectDatabasesPage(IWizard wizard) : base(wizard)
        {
            InitializeComponent();
            ApplyLocalizedCaptions();
            // The columns are renamed before CreateGridView, which looks up the grid columns by
            // exactly these names after PopulateColumns has built them from the table.
            colCopy.ColumnName = "columnCopy";
            colMove.ColumnName = "columnMove";
            colOverride.ColumnName = "columnOverride";
            colName.ColumnName = "columnName";
            colStatus.ColumnName = "columnStatus";
            colInfo.ColumnName = "columnInfo";
            waitControl = WaitControl.PlaceStandardWaitControl(this, CommonServicesSR.PleaseWait);
            controller = new SelectDatabasesController(this);
            barManager.Images = ServiceManager.Images.ImageList;
            biDeselect.ImageIndex = ServiceManager.Images.GetImageIndex(831);
            biRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(43);
            components.Add(barManager);
            components.Add(barManager.Controller);
            components.Add(repositoryItemCopy);
            components.Add(repositoryItemMove);
            components.Add(repositoryItemOverride);
            components.Add(gridView);
            attachWizard = (WizardEngine) wizard;
            CreateGridView();
            // Set last, because the field starts at 0, and AddRow only records a row when the
            // value is negative.
            fromDatabase = -1;
        }

        private void InitializeComponent()
        {
            components = new Container();
            toolBar = new Bar();
            barManager = new BarManager();
            biDeselect = new BarButtonItem();
            biRefresh = new BarButtonItem();
            tlpMainPanel = new TableLayoutPanel();
            gridControl = new CustomGridControl();
            gridView = new CheckColumnGridView();
            repositoryItemCopy = new RepositoryItemCheckableEdit();
            repositoryItemMove = new RepositoryItemCheckableEdit();
            repositoryItemOverride = new RepositoryItemCheckableEdit();
            dataTable = new DataTable();
            colCopy = new DataColumn();
            colMove = new DataColumn();
            colOverride = new DataColumn();
            colName = new DataColumn();
            colStatus = new DataColumn();
            colInfo = new DataColumn();
            toolTipController = new ToolTipController();
            cbFilter = new FilterControl();
            ((ISupportInitialize) gridControl).BeginInit();
            ((ISupportInitialize) dataTable).BeginInit();
            ((ISupportInitialize) gridView).BeginInit();
            tlpMainPanel.SuspendLayout();
            SuspendLayout();

            cbFilter.Name = "cbFilter";
            cbFilter.Size = new Size(300, 20);
            cbFilter.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            cbFilter.Margin = new Padding(8, 8, 0, 8);
            cbFilter.TabIndex = 0;
            cbFilter.ShowCount = true;
            cbFilter.ApplyFilter += cbFilter_ApplyFilter;

            biDeselect.PaintStyle = BarItemPaintStyle.CaptionGlyph;
            biDeselect.Name = "biDeselect";
            biDeselect.ItemClick += biDeselect_ItemClick;

            biRefresh.PaintStyle = BarItemPaintStyle.CaptionGlyph;
            biRefresh.Name = "biRefresh";
            biRefresh.ItemClick += biRefresh_ItemClick;

            barManager.AllowQuickCustomization = false;
            barManager.AllowCustomization = false;
            barManager.AllowShowToolbarsPopup = false;
            barManager.Bars.AddRange(new Bar[] {toolBar});
            barManager.Form = this;
            barManager.Items.AddRange(new BarItem[] {biDeselect, biRefresh});
            barManager.MaxItemId = 0;
            barManager.MenuAnimationType = AnimationType.System;
            barManager.Controller = new StyledBarAndDockingController(components);
            barManager.DockControls[BarDockStyle.Top].Margin = new Padding(0);

            toolBar.BarName = "toolBar";
            toolBar.CanDockStyle = BarCanDockStyle.Top;
            toolBar.DockCol = 0;
            toolBar.DockRow = 0;
            toolBar.DockStyle = BarDockStyle.Top;
            toolBar.ItemLinks.Add(biDeselect);
            toolBar.ItemLinks.Add(biRefresh);
            toolBar.OptionsBar.AllowQuickCustomization = false;
            toolBar.OptionsBar.DisableClose = true;
            toolBar.OptionsBar.DisableCustomization = true;
            toolBar.OptionsBar.DrawDragBorder = false;
            toolBar.OptionsBar.UseWholeRow = true;

            gridControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            gridControl.MainView = gridView;
            gridControl.Margin = new Padding(0);
            gridControl.Name = "gridControl";
            gridControl.TabIndex = 0;
            gridControl.ToolTipController = toolTipController;

            toolTipController.AutoPopDelay = 4000;

            gridView.AlwaysShowHint = true;
            gridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            gridView.GridControl = gridControl;
            gridView.Name = "gridView";
            gridView.RowHeight = 20;
            gridView.OptionsBehavior.Editable = true;
            gridView.OptionsBehavior.EditorShowMode = EditorShowMode.MouseDown;
            gridView.OptionsBehavior.SmartVertScrollBar = true;
            gridView.OptionsCustomization.AllowFilter = false;
            gridView.OptionsCustomization.AllowGroup = false;
            gridView.OptionsCustomization.AllowColumnMoving = false;
            gridView.OptionsMenu.EnableColumnMenu = false;
            gridView.OptionsMenu.EnableFooterMenu = false;
            gridView.OptionsMenu.EnableGroupPanelMenu = false;
            gridView.OptionsSelection.MultiSelect = false;
            gridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
            gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridView.OptionsView.RowAutoHeight = true;
            gridView.OptionsView.ShowGroupPanel = false;
            gridView.OptionsView.ShowIndicator = false;
            gridView.OptionsHint.ShowCellHints = true;
            gridView.OptionsBehavior.KeepFocusedRowOnUpdate = false;
            gridView.OptionsNavigation.AutoMoveRowFocus = true;
            gridView.OptionsBehavior.AllowIncrementalSearch = true;
            gridView.BorderStyle = BorderStyles.Default;
            gridView.AllowEditorNullInput = false;
            gridView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            gridView.ShowButtonMode = ShowButtonModeEnum.ShowAlways;
            gridView.CheckChanged += gridView_CheckChanged;

            colCopy.DataType = typeof(IncludeInfo);
            colMove.DataType = typeof(IncludeInfo);
            colOverride.DataType = typeof(IncludeInfo);
            colName.DataType = typeof(string);
            colStatus.DataType = typeof(string);
            colInfo.DataType = typeof(SelectDatabasesController.AttachDatabaseInfo);

            dataTable.Columns.AddRange(new DataColumn[] {colCopy, colMove, colOverride, colName, colStatus, colInfo});
            dataTable.Locale = CultureInfo.InvariantCulture;
            dataTable.TableName = "databases";

            repositoryItemCopy.Name = "repositoryItemCopy";
            repositoryItemCopy.CheckStyle = (CheckStyles) (-2);
            components.Add(repositoryItemCopy);

            repositoryItemMove.Name = "repositoryItemMove";
            repositoryItemMove.CheckStyle = (CheckStyles) (-2);
            components.Add(repositoryItemMove);

            repositoryItemOverride.Name = "repositoryItemOverride";
            repositoryItemOverride.CheckStyle = (CheckStyles) (-2);
            components.Add(repositoryItemOverride);

            tlpMainPanel.AutoSize = true;
            tlpMainPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tlpMainPanel.Dock = DockStyle.Fill;
            tlpMainPanel.Padding = new Padding(0);
            tlpMainPanel.Name = "tlpMainPanel";
            tlpMainPanel.Controls.Add(gridControl, 0, 2);
            tlpMainPanel.Controls.Add(cbFilter, 0, 3);
            tlpMainPanel.ColumnCount = 1;
            tlpMainPanel.RowCount = 4;
            tlpMainPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tlpMainPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tlpMainPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            tlpMainPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tlpMainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));

            biDeselect.Caption = "&Deselect All";
            biRefresh.Caption = "R&efresh";
            colCopy.Caption = "Copy";
            colMove.Caption = "Move";
            colOverride.Caption = "Override";
            colName.Caption = "Database Name";
            colStatus.Caption = "Status";

            Name = "SelectDatabasesPage";
            Controls.Add(tlpMainPanel);
            ((ISupportInitialize) gridControl).EndInit();
            ((ISupportInitialize) dataTable).EndInit();
            ((ISupportInitialize) gridView).EndInit();
            tlpMainPanel.ResumeLayout();
            ResumeLayout();
        }

        private void ApplyLocalizedCaptions()
        {
            biDeselect.Caption = MsSqlRes.SelectDatabasesPage_biDeselect_Caption;
            biRefresh.Caption = MsSqlRes.SelectDatabasesPage_biRefresh_Caption;
            colCopy.Caption = MsSqlRes.SelectDatabasesPage_colCopy_Caption;
            colMove.Caption = MsSqlRes.SelectDatabasesPage_colMove_Caption;
            colOverride.Caption = MsSqlRes.SelectDatabasesPage_colOverride_Caption;
            colName.Caption = MsSqlRes.SelectDatabasesPage_colName_Caption;
            colStatus.Caption = MsSqlRes.SelectDatabasesPage_colStatus_Caption;
        }

        /// <summary>
        /// Moves the top row away and then back, so the second assignment is a real change that
        /// re-applies the saved scroll position.
        /// </summary>
        protected override void AdjustControls()
        {
            if (gridControl != null)
            {
                int top = gridView.TopRowIndex;
                gridView.TopRowIndex = -1;
                gridView.TopRowIndex = top;
            }
        }

        protected override void LoadStateInternal(bool firstTime)
        {
            base.LoadStateInternal(firstTime);
            // Databases load only on the first visit, so returning to the page keeps the user's
            // checkmarks and the grid contents.
            if (firstTime)
            {
                controller.LoadDatabases(attachWizard.GetOptions());
            }
        }

        public override void SaveState()
        {
            // Builds a pool of candidate entries from the current options plus the ones cleared by
            // check changes. Each row takes its match out of the pool, so a second row with the
            // same name gets a new entry.
            var attachStorage = new List<AttachStorage>(attachWizard.GetOptions().Databases);
            attachStorage.AddRange(clearedDatabases);
            clearedDatabases.Clear();

            attachWizard.GetOptions().Databases.Clear();

            foreach (var row in dataTable.Rows)
            {
                var copyChk = (IncludeInfo) ((DataRow) row)[colCopy];
                var moveChk = (IncludeInfo) ((DataRow) row)[colMove];
                var databaseName = (string) ((DataRow) row)[colName];

                var existingItem = attachStorage.Find(a => string.Equals(a.DatabaseName, databaseName, StringComparison.Ordinal));
                // A row is saved only when an enabled Copy or Move box is checked. The comparison
                // with true treats a null Included as unchecked, and rows not saved drop out of
                // the options.
                if ((copyChk.Enabled && copyChk.Included == true) || (moveChk.Enabled && moveChk.Included == true))
                {
                    // Copy wins when it is checked. Otherwise Move must be the checked one,
                    // because the condition above held.
                    var operation = copyChk.Included == true ? AttachOperation.Copy : AttachOperation.Move;
                    var toOverride = ((IncludeInfo) ((DataRow) row)[colOverride]).Included == true;
                    var hasHeader = ((SelectDatabasesController.AttachDatabaseInfo) ((DataRow) row)["columnInfo"]).GetBackupHeader() != null;
                    if (existingItem == null)
                    {
                        existingItem = new AttachStorage
                        {
                            DatabaseName = databaseName,
                            AttachAs = databaseName,
                            Override = toOverride,
                            Operation = operation
                        };
                        existingItem.SaveHeader(hasHeader);
                    }
                    else
                    {
                        // A previously stored AttachAs is kept. For example, an entry with
                        // AttachAs "B2" for database "B" stays "B2" while its Operation and
                        // Override follow the grid.
                        if (existingItem.AttachAs is null)
                        {
                            existingItem.AttachAs = databaseName;
                        }
                        existingItem.Override = toOverride;
                        existingItem.Operation = operation;
                        // The header flag is written only when the entry has none recorded yet, so
                        // an existing value is not overwritten.
                        if (existingItem.HasBackupHeader() == null)
                        {
                            existingItem.SaveHeader(hasHeader);
                        }
                        attachStorage.Remove(existingItem);
                    }
                    attachWizard.GetOptions().Databases.Add(existingItem);
                }
            }
            
            base.SaveState();
        }

        /// <summary>
        /// Called with the controller's results. A null or empty list leaves an empty table.
        /// </summary>
        public void UpdateDataSource(List<SelectDatabasesController.AttachDatabaseInfo> infos)
        {
            gridView.BeginUpdate();
            this.gridControl.Focus();
            // The data source is detached while the rows are replaced, and BeginLoadData suspends
            // table notifications. The finally block restores both and clears the filter even if
            // adding a row throws.
            this.gridControl.DataSource = null;
            this.dataTable.BeginLoadData();
            try
            {
                this.dataTable.Rows.Clear();
                if (infos != null && infos.Count > 0)
                {
                    for (int index = 0; index < infos.Count; index++)
                    {
                        AddRow(infos[index]);
                    }
                }
            }
            finally
            {
                this.dataTable.EndLoadData();
                cbFilter.ClearFilter();
                this.gridControl.DataSource = this.dataTable;
            }

            // Marks the freshly loaded rows as unchanged.
            this.dataTable.AcceptChanges();

            // Registers the three IncludeInfo columns with the view as check columns and keeps
            // their captions visible. A column the view does not have is skipped.
            foreach (string column in new string[] {"columnCopy", "columnMove", "columnOverride"})
            {
                var gridColumn = gridView.Columns[column];
                if (gridColumn != null)
                {
                    this.gridView.AddCheckColumn(gridColumn);
                    gridColumn.OptionsColumn.ShowCaption = true;
                }
            }
            
            gridView.EndUpdate();
            EnsureVisibleRow();
            this.cbFilter.Invalidate(true);
            this.UpdateButtons();
        }

        private void AddRow(SelectDatabasesController.AttachDatabaseInfo info)
        {
            DataRow row = this.dataTable.NewRow();

            IncludeInfo copy = new IncludeInfo(null);
            IncludeInfo move = new IncludeInfo(null);
            IncludeInfo over = new IncludeInfo(null);

            // Checkboxes are pre-filled only for databases with a backup header. Otherwise all
            // three keep the Included value they were constructed with.
            if (info.HasBackupHeader())
            {
                copy.Included = info.StorageInfo() != null && info.StorageInfo().Operation == AttachOperation.Copy;
                move.Included = info.StorageInfo() != null && info.StorageInfo().Operation == AttachOperation.Move;
                over.Included = info.StorageInfo() != null && info.StorageInfo().Override;
            }

            row["columnCopy"] = copy;
            row["columnMove"] = move;
            row["columnOverride"] = over;
            row["columnName"] = info.GetDatabaseInfo().Name;
            row["columnStatus"] = info.StatusMessage;
            row["columnInfo"] = info;
            this.dataTable.Rows.Add(row);
            // Example: if row 0 has nothing checked and row 1 was stored as Move, then Count is 2
            // after the add, so fromDatabase becomes 1. Later checked rows do not change it.
            if (this.fromDatabase < 0 && ((copy.Included.HasValue && copy.Included.Value) ||
                                          (move.Included.HasValue && move.Included.Value)))
                this.fromDatabase = this.dataTable.Rows.Count - 1;
        }

        private void EnsureVisibleRow()
        {
            // A recorded table index is mapped to the view's row handle, because sorting or
            // filtering can reorder rows. When nothing was recorded, -1 is passed through
            // unchanged.
            int rowHandle = this.fromDatabase < 0 ? this.fromDatabase : gridView.GetRowHandle(this.fromDatabase);
            gridView.FocusedRowHandle = rowHandle;
            gridView.SelectRow(rowHandle);
            gridView.TopRowIndex = rowHandle;
            fromDatabase = -1;
        }

        private void biRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Saving first writes the current checkmarks into the options that LoadDatabases
            // receives.
            SaveState();
            controller.LoadDatabases(attachWizard.GetOptions());
        }

        private void biDeselect_ItemClick(object sender, ItemClickEventArgs e)
        {
            gridView.BeginUpdate();
            try
            {
                // Walks data-table indexes and converts each one to a row handle. Column 0 of the
                // item array is the Copy column, the first one added to the table.
                for (int index = 0; index < this.dataTable.Rows.Count; index++)
                {
                    int rowHandle = this.gridView.GetRowHandle(index);
                    // Rows whose Copy box is disabled are left untouched. Override is not set
                    // directly here.
                    if (((IncludeInfo) this.dataTable.Rows[index].ItemArray[0]).Enabled)
                    {
                        SetCheckState("columnCopy", rowHandle, false);
                        SetCheckState("columnMove", rowHandle, false);
                    }
                }

                // Lets the view recompute its check state for each of the three columns after the
                // batch of cell changes.
                this.gridView.UpdateCheckStates(gridView.Columns["columnCopy"]);
                this.gridView.UpdateCheckStates(gridView.Columns["columnMove"]);
                this.gridView.UpdateCheckStates(gridView.Columns["columnOverride"]);
            }
            finally
            {
                gridView.EndUpdate();
            }
        }

        private void gridView_CheckChanged(object sender, CheckChangedEventArgs e)
        {
            // Check changes made by this handler through SetCheckState can raise CheckChanged
            // again. The flag makes those nested calls return at once.
            if (this.checkIsChanging)
                return;
            this.checkIsChanging = true;
            try
            {
                DataRow dataRow = this.gridView.GetDataRow(e.RowHandle);
                var copyChk = (IncludeInfo) dataRow["columnCopy"];
                // Rows without an enabled Copy box return here. The finally block still resets the
                // flag, but the options list below is not cleared.
                if (copyChk == null || !copyChk.Enabled)
                    return;
                var moveChk = (IncludeInfo) dataRow[colMove];
                // Copy and Move exclude each other. Unchecking one while the other is also
                // unchecked clears Override, because Override applies only to a chosen operation.
                if (e.Column.FieldName == "columnMove")
                {
                    if (e.CheckState == CheckState.Checked)
                        SetCheckState("columnCopy", e.RowHandle, false);
                    else if (!copyChk.Included.Value)
                        SetCheckState("columnOverride", e.RowHandle, false);
                }
                else if (e.Column.FieldName == "columnCopy")
                {
                    if (e.CheckState == CheckState.Checked)
                        SetCheckState("columnMove", e.RowHandle, false);
                    else if (!moveChk.Included.Value)
                        SetCheckState("columnOverride", e.RowHandle, false);
                }
                else if (e.Column.FieldName == "columnOverride" && e.CheckState == CheckState.Checked)
                {
                    if (!copyChk.Included.Value && !moveChk.Included.Value)
                        SetCheckState("columnCopy", e.RowHandle, true);
                }

                this.gridView.UpdateAllCheckStates();
            }
            finally
            {
                this.checkIsChanging = false;
            }

            // Any check change empties the saved database list, so the options no longer match the
            // grid until the next SaveState rebuilds them from the rows. The removed entries are
            // kept so that SaveState can reuse their stored settings.
            clearedDatabases.AddRange(attachWizard.GetOptions().Databases);
            attachWizard.GetOptions().Databases.Clear();
        }

        private void cbFilter_ApplyFilter(object sender, ApplyFilterEventArgs args)
        {
            FilterControlUtils.ApplyGridFilter(gridView, args, false);
        }

        private void SetCheckState(string column, int row, bool value)
        {
            this.gridView.SetCellCheckState(gridView.Columns[column], row,
                value ? CheckState.Checked : CheckState.Unchecked);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Undoes the PlaceStandardWaitControl call made in the constructor. Disposing
                // components also disposes the bar manager, its controller, the repository items
                // and the grid view registered there.
                WaitControl.RemoveStandardWaitControl(this);
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
            }

            base.Dispose(disposing);
        }

        private void CreateGridView()
        {
            // Binds the empty table so PopulateColumns creates one grid column for each data
            // column, named after its ColumnName.
            gridControl.DataSource = dataTable;
            gridView.PopulateColumns(dataTable);

            // Column widths depend on the shell culture: one set is used when the two-letter
            // language is "ru", compared without regard to case, and the other set in every other
            // case.
            if (string.Compare(ServiceManager.Shell.Culture.TwoLetterISOLanguageName, "ru",
                StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                gridView.Columns["columnCopy"].Width = 115;
                gridView.Columns["columnMove"].Width = 115;
                gridView.Columns["columnOverride"].Width = 120;
                gridView.Columns["columnName"].Width = 70;
                gridView.Columns["columnStatus"].Width = 55;
            }
            else
            {
                gridView.Columns["columnCopy"].Width = 55;
                gridView.Columns["columnMove"].Width = 55;
                gridView.Columns["columnOverride"].Width = 75;
                gridView.Columns["columnName"].Width = 90;
                gridView.Columns["columnStatus"].Width = 75;
            }
            
            // The info column carries row data only and is never shown.
            gridView.Columns["columnInfo"].Visible = false;
            
            // The checkbox columns have a fixed size, cannot be sorted or filtered, and get their
            // own checkable editors.
            gridView.Columns["columnCopy"].OptionsColumn.AllowSize = false;
            gridView.Columns["columnCopy"].OptionsColumn.AllowSort = DefaultBoolean.False;
            gridView.Columns["columnCopy"].OptionsColumn.FixedWidth = true;
            gridView.Columns["columnCopy"].OptionsFilter.AllowFilter = false;            
            gridView.Columns["columnCopy"].ColumnEdit = repositoryItemCopy;

            gridView.Columns["columnMove"].OptionsColumn.AllowSize = false;
            gridView.Columns["columnMove"].OptionsColumn.AllowSort = DefaultBoolean.False;
            gridView.Columns["columnMove"].OptionsColumn.FixedWidth = true;
            gridView.Columns["columnMove"].OptionsFilter.AllowFilter = false;
            gridView.Columns["columnMove"].ColumnEdit = repositoryItemMove;

            gridView.Columns["columnOverride"].OptionsColumn.AllowSize = false;
            gridView.Columns["columnOverride"].OptionsColumn.AllowSort = DefaultBoolean.False;
            gridView.Columns["columnOverride"].OptionsColumn.FixedWidth = true;
            gridView.Columns["columnOverride"].OptionsFilter.AllowFilter = false;
            gridView.Columns["columnOverride"].ColumnEdit = repositoryItemOverride;

            // Name and Status are read-only but focusable. Only Name takes part in column
            // filtering and in the find panel search.
            gridView.Columns["columnName"].OptionsColumn.AllowEdit = false;
            gridView.Columns["columnName"].OptionsColumn.ReadOnly = true;
            gridView.Columns["columnName"].OptionsColumn.AllowFocus = true;
            gridView.Columns["columnName"].OptionsFilter.AllowFilter = true;
            gridView.Columns["columnName"].FilterInfo = new ColumnFilterInfo();

            gridView.Columns["columnStatus"].OptionsColumn.AllowEdit = false;
            gridView.Columns["columnStatus"].OptionsColumn.AllowFocus = true;
            gridView.Columns["columnStatus"].OptionsColumn.ReadOnly = true;

            dataTable.AcceptChanges();
            
            // Copies the localized DataColumn captions onto the visible grid columns. The hidden
            // info column is skipped.
            foreach (GridColumn column in gridView.Columns)
            {
                if (column.Visible == true)
                {
                    column.Caption = dataTable.Columns[column.FieldName].Caption;
                }
            }
            
            gridView.OptionsFind.FindFilterColumns = "columnName";
        }

        public WaitControl WaitControl => waitControl;

        #region IWaitContainer members

        /// <summary>
        /// The wait container's Enabled is the page's own Enabled property.
        /// </summary>
        bool IWaitContainer.Enabled
        {
            get => Enabled;
            set => Enabled = value;
        }

        #endregion
    }
}
