/*
 * Lets the user choose whether server logins are copied along with the databases (none, all, or
 * only the checked ones), shows the candidate logins in a grid, and writes the choice into the
 * wizard's shared TransferDatabasesInfo. LoadStateInternal picks the starting mode and asks the
 * controller for the login list. FillGrid, SetNameCheckResult and SetCanContinue are the public
 * methods that take login data and results back into the page. Each grid row holds an IncludeInfo
 * check object, a hidden bool that remembers the user's last check, the source and destination
 * names, a status text and the LoginInfo itself. Switching modes recomputes every check from that
 * hidden bool, and edits to a destination name are passed to controller.CheckName. SaveState turns
 * the rows back into TransferLoginInfo entries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Wizards;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
    internal class CopyLoginsPage : WizardPage, IWaitContainer
    {
        #region Constants

        /// <summary>
        /// These names are the keys for both dataTable columns and gridView.Columns; the
        /// constructor assigns them to the DataColumns, and every row and column lookup in the page
        /// depends on them matching.
        /// </summary>
        public const string ColumnCheck = "columnCheck";
        public const string ColumnCheckHidden = "columnCheckHidden";
        public const string ColumnLogin = "columnLogin";
        public const string ColumnDestName = "columnDestName";
        public const string ColumnDestStatus = "columnDestStatus";
        public const string ColumnInfo = "columnInfo";

        #endregion

        #region Fields

        private bool innerCheckSet;
        private WaitControl waitControl;

        private RepositoryItemCheckableEdit repositoryItemCheck;
        private RepositoryItemTextEdit repositoryItemDestName;
        /// <summary>
        /// Backs the grid, one row per login; rows are rebuilt by FillGrid and updated in place by
        /// the other handlers.
        /// </summary>
        private System.Data.DataTable dataTable;
        private System.Data.DataColumn colCheck;
        /// <summary>
        /// Bool copy of the user's last check for the row, kept so a check that is nulled by a mode
        /// switch can be restored when the mode returns to copying selected logins.
        /// </summary>
        private System.Data.DataColumn colCheckHidden;
        private System.Data.DataColumn colLogin;
        private System.Data.DataColumn colDestName;
        private System.Data.DataColumn colDestStatus;
        private System.Data.DataColumn colInfo;

        private TransferDatabasesInfo transferInfo;
        private CopyLoginsPageController controller;
        /// <summary>
        /// True while LoadStateInternal runs, so Refresh does not issue a second UpdateLoginsList
        /// when chkShowAll's CheckedChanged fires during loading.
        /// </summary>
        private bool isLoadingState;
        /// <summary>
        /// Outer gate for CanContinue, set through SetCanContinue; it is checked before any per-row
        /// rule.
        /// </summary>
        private bool canContinue;
        private System.ComponentModel.IContainer components;

        private DevExpress.XtraEditors.CheckEdit chkShowAll;
        private DevExpress.XtraEditors.RadioGroup rgCopyChoice;
        private DevExpress.XtraEditors.SimpleButton btRefresh;
        private TableLayoutPanel tlpMainPanel;
        private Shell.Controls.CustomGridControl gridControl;
        private CheckColumnGridView gridView;

        #endregion

        #region Ctor&Dtor

        public CopyLoginsPage(IWizard wizard)
            : base(wizard)
        {
            InitializeComponent();
            InitializeStrings();
            // The wait control is placed on the page and exposed through
            // IWaitContainer.WaitControl.
            this.waitControl = WaitControl.PlaceStandardWaitControl(this, CommonServicesSR.PleaseWait);
            this.controller = new CopyLoginsPageController(this);

            // gridView is added to this container so the components.Dispose call in Dispose also
            // disposes it.
            components = new System.ComponentModel.Container();
            components.Add(this.gridView);

            // These assignments override the column names InitializeStrings took from resources,
            // and they must run before InitializeGrid, which looks columns up by the constants.
            colCheck.ColumnName = ColumnCheck;
            colCheckHidden.ColumnName = ColumnCheckHidden;
            colLogin.ColumnName = ColumnLogin;
            colDestName.ColumnName = ColumnDestName;
            colDestStatus.ColumnName = ColumnDestStatus;
            colInfo.ColumnName = ColumnInfo;

            // Radio items must exist before any code casts rgCopyChoice.EditValue to
            // CopyLoginsMode.
            CreateRadioGroupItems();
            InitializeGrid();

            IVisualStyleService service = ServiceManager.TryGetService<IVisualStyleService>();
            if (service != null)
            {
                service.StyleChanged += VisualService_StyleChanged;
                // Applies the current style at once instead of waiting for the first StyleChanged
                // event.
                OnVisualServiceStyleChanged(service);
            }
        }

        #endregion

        #region Overriden methods

        protected override bool CanContinue
        {
            get
            {
                if (!this.canContinue)
                {
                    return false;
                }

                // Index 2 is CopySelected because of the item order in CreateRadioGroupItems; the
                // other two modes need no checked row.
                if (this.rgCopyChoice.SelectedIndex != 2) //not is 'copy selected logins' mode
                {
                    return true;
                }

                // In CopySelected mode at least one row must have Included == true; rows whose
                // checks are all null or false leave Continue disabled.
                foreach (System.Data.DataRow rw in dataTable.Rows)
                {
                    var check = ((IncludeInfo)rw[ColumnCheck]).Included;
                    if (check.HasValue && check.Value)
                    {
                        return true;
                    }
                }

                return false;
            }
            set
            {
                // Storing the flag and then calling UpdateButtons makes the wizard re-read the
                // getter above.
                this.canContinue = value;
                UpdateButtons();
            }
        }

        protected override void LoadStateInternal(bool reload)
        {
            this.isLoadingState = true;

            if (reload)
            {
                transferInfo = ((TransferWizard)this.Wizard).TransferInfo;

                // Enabled and Checked come from the saved setting; setting Checked can fire
                // CheckedChanged, whose Refresh is suppressed by isLoadingState, and changing
                // rgCopyChoice below can reset Enabled through rgCopyChoice_SelectedIndexChanged.
                chkShowAll.Enabled = chkShowAll.Checked = transferInfo.ShowAllServerLogins;

                if (((TransferWizard)this.Wizard).TransferInfoLoadedFromTemplate)
                {
                    this.rgCopyChoice.EditValue = this.transferInfo.CopyLoginsMode;
                }
                else
                {
                    // Without a template the default is NotCopy when the source and target
                    // connection strings are ordinally identical, otherwise CopyAll.
                    this.rgCopyChoice.EditValue = String.Compare(transferInfo.SourceConnection.ConnectionString,
                        transferInfo.TargetConnection.ConnectionString, StringComparison.Ordinal) == 0
                                                ? CopyLoginsMode.NotCopy
                                                : CopyLoginsMode.CopyAll;
                }

                gridView.GridControl.Enabled = (CopyLoginsMode)this.rgCopyChoice.EditValue != CopyLoginsMode.NotCopy;

                // The list is requested only after the mode is set, so AddGridItem sees the final
                // mode when it decides which rows get a check.
                controller.UpdateLoginsList(transferInfo, chkShowAll.Checked);
            }

            this.isLoadingState = false;
        }

        public override void SaveState()
        {
            base.SaveState();

            // transferInfo.Logins is rebuilt from scratch on every save; in NotCopy mode it is
            // left empty.
            CopyLoginsMode copyChoice = (CopyLoginsMode)rgCopyChoice.EditValue;
            transferInfo.CopyLoginsMode = copyChoice;
            transferInfo.ShowAllServerLogins = chkShowAll.Checked;

            transferInfo.Logins.Clear();
            if (copyChoice == CopyLoginsMode.NotCopy)
            {
                return;
            }

            foreach (System.Data.DataRow rw in dataTable.Rows)
            {
                var include = (IncludeInfo)rw[colCheck];

                bool skip;
                var login = (CopyLoginsPageController.LoginInfo)rw[ColumnInfo];

                // In CopyAll mode a login with a unique SID is taken whatever its check holds;
                // every other row needs an enabled check whose Included is true. Example: CopyAll
                // with IsSidUnique false and a disabled check means the row is skipped.
                if (copyChoice == CopyLoginsMode.CopyAll && login.IsSidUnique)
                {
                    skip = false;
                }
                else
                {
                    if (!include.Enabled)
                    {
                        continue;
                    }

                    // Relies on an enabled IncludeInfo holding a non-null Included value.
                    skip = !include.Included.Value;
                }

                if (skip)
                {
                    continue;
                }

                var info = new TransferLoginInfo();
                info.SourceName = (string)rw[colLogin];
                info.DestinationName = (string)rw[colDestName];
                // Carries over the latest target-existence result, which SetNameCheckResult may
                // have updated after the row was created.
                info.IsDestNameExistsInTarget = ((CopyLoginsPageController.LoginInfo)rw[ColumnInfo]).IsExistsInTarget;

                transferInfo.Logins.Add(info);
            }
        }

        #endregion

        #region Public interface

        public void FillGrid(List<CopyLoginsPageController.LoginInfo> logins)
        {
            gridControl.Focus();
            // The grid is detached while the table is rebuilt and is bound again in the finally
            // block.
            gridControl.DataSource = null;

            // Old checks are kept by login name so a refresh does not lose the user's choices;
            // Dictionary.Add throws if two rows share a login name.
            var oldItems = new Dictionary<string, IncludeInfo>();
            foreach (System.Data.DataRow rw in dataTable.Rows)
            {
                oldItems.Add((string)rw[ColumnLogin], (IncludeInfo)rw[ColumnCheck]);
            }

            // BeginLoadData suspends notifications and constraint checks during the bulk reload.
            this.dataTable.BeginLoadData();
            try
            {
                this.dataTable.Rows.Clear();

                if (logins != null && logins.Count > 0)
                {
                    for (int i = 0; i < logins.Count; i++)
                    {
                        IncludeInfo oldValue = null;
                        // A login that was not in the old list gets a null oldValue, and
                        // AddGridItem then uses its fresh default.
                        oldItems.TryGetValue(logins[i].Name, out oldValue);

                        AddGridItem(logins[i], oldValue);
                    }
                }
            }
            finally
            {
                this.dataTable.EndLoadData();
                // Rebinding in finally keeps the grid attached to the table even if adding a row
                // throws.
                gridControl.DataSource = this.dataTable;
            }

            // Marks all loaded rows as unchanged.
            this.dataTable.AcceptChanges();

            if (gridView.Columns[ColumnCheck] != null)
            {
                // The check column is registered with CheckColumnGridView again after each rebind,
                // and only if the column exists.
                gridView.AddCheckColumn(gridView.Columns[ColumnCheck]);
            }
        }

        public void SetNameCheckResult(int rowHandle, CopyLoginsPageController.LoginInfo loginInfo)
        {
            // The LoginInfo stored in the row is updated in place, so SaveState and the edit
            // handlers see the new flags.
            System.Data.DataRow row = gridView.GetDataRow(rowHandle);

            dataTable.BeginLoadData();
            try
            {
                var info = row[ColumnInfo] as CopyLoginsPageController.LoginInfo;
                info.IsExistsInTarget = loginInfo.IsExistsInTarget;
                info.IsSidUnique = loginInfo.IsSidUnique;
                info.IsTargetSystem = loginInfo.IsTargetSystem;

                // A login whose SID is not unique and that is not a target system login becomes
                // uncheckable (Included null); otherwise the check is restored from the hidden
                // bool. Example: IsSidUnique true with a hidden value of false gives Included =
                // false.
                if (!info.IsSidUnique && !info.IsTargetSystem)
                    ((IncludeInfo)row[ColumnCheck]).Included = null;
                else
                    ((IncludeInfo) row[ColumnCheck]).Included = (bool)row[ColumnCheckHidden];
                
                row[ColumnDestStatus] = info.StatusMessage;
            }
            finally
            {
                dataTable.EndLoadData();
            }
            dataTable.AcceptChanges();
        }

        public void SetCanContinue(bool val)
        {
            // Goes through the property setter so the wizard buttons are refreshed.
            CanContinue = val;
        }

        #endregion

        #region Protected methods

        protected override void UpdateButtons()
        {
            base.UpdateButtons();
        }

        #endregion

        #region Private methods

        private void AddGridItem(CopyLoginsPageController.LoginInfo loginInfo, IncludeInfo incInfo)
        {
            var row = this.dataTable.NewRow();

            IncludeInfo info;
            // A row is checkable only in CopySelected mode for a unique-SID, non-system login; it
            // starts checked when transferInfo.Logins already names it, for example from an
            // earlier SaveState or a template.
            if (((CopyLoginsMode)rgCopyChoice.EditValue == CopyLoginsMode.CopySelected) &&
                (loginInfo.IsSidUnique) && !loginInfo.IsTargetSystem)
                info = new IncludeInfo(IsCheckedLogin(loginInfo.Name));
            else
                info = new IncludeInfo(null);
            
            // A previous check wins when both the old and new checks are enabled. Example: the
            // user unchecked login X, then Refresh runs; X stays unchecked even though
            // IsCheckedLogin would return true.
            if (incInfo != null && incInfo.Enabled && info.Enabled)
            {
                info.Included = incInfo.Included;
            }

            //Control column
            row[ColumnCheck] = info;
            // The hidden copy starts from the initial check, or false when the row has no check.
            row[ColumnCheckHidden] = info.Included ?? false;

            row[ColumnLogin] = loginInfo.Name;
            row[ColumnDestName] = loginInfo.DestinationName;
            row[ColumnDestStatus] = loginInfo.StatusMessage;
            row[ColumnInfo] = loginInfo;

            dataTable.Rows.Add(row);
        }

        private bool IsCheckedLogin(string loginName)
        {
            // Ordinal, case-sensitive match on the source login name.
            var login = transferInfo.Logins.Find(d => string.CompareOrdinal(d.SourceName, loginName) == 0);

            return login != null;
        }

        private void Refresh()
        {
            // Skipped while state is loading, because LoadStateInternal requests the list itself.
            if (isLoadingState)
                return;
            
            controller.UpdateLoginsList(this.transferInfo, chkShowAll.Checked);
        }

        #endregion

        #region Event handlers

        private void VisualService_StyleChanged(object sender, EventArgs e)
        {
            this.OnVisualServiceStyleChanged((IVisualStyleService)sender);
        }

        private void OnVisualServiceStyleChanged(IVisualStyleService visualService)
        {
            // The radio captions follow the skin's caption text color.
            this.rgCopyChoice.Properties.Appearance.Options.UseForeColor = true;
            this.rgCopyChoice.Properties.Appearance.ForeColor = visualService.GetColor(SkinColors.CaptionText);
        }

        private void gridView_CheckChanged(object sender, CheckChangedEventArgs e)
        {
            System.Data.DataRow row = gridView.GetDataRow(e.RowHandle);
            // Only an enabled check is copied to the hidden column, so the hidden value always
            // holds the last real user choice.
            IncludeInfo info = row[ColumnCheck] as IncludeInfo;

            this.dataTable.BeginLoadData();
            try 
            {
                if (info.Enabled)
                {
                    row[ColumnCheckHidden] = info.Included.Value;    
                }                
            }
            finally
            {
                dataTable.EndLoadData();
            }
            

            dataTable.AcceptChanges();

            // CanContinue depends on the checks, so the buttons are re-evaluated after every
            // change.
            UpdateButtons();
        }

        private void gridView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var view = sender as GridView;
            // Editing the destination name or the check is cancelled for logins marked as target
            // system logins; the hidden Info column is still present in gridView.Columns, so its
            // value can be read.
            if (view.FocusedColumn.FieldName == ColumnDestName || view.FocusedColumn.FieldName == ColumnCheck)
            {
                var isSystem = (view.GetRowCellValue(view.FocusedRowHandle, view.Columns[ColumnInfo]) as CopyLoginsPageController.LoginInfo).IsTargetSystem;
                if (isSystem)
                {
                    e.Cancel = true;
                }
            }
        }

        private void chkShowAll_CheckedChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        private void rgCopyChoice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Show-all can stay checked and enabled only in CopySelected mode; leaving that mode
            // unchecks it, which fires CheckedChanged and reloads the list. Entering the mode does
            // not check it.
            if (chkShowAll.Checked)
                chkShowAll.Checked = (CopyLoginsMode)this.rgCopyChoice.EditValue == CopyLoginsMode.CopySelected;
            chkShowAll.Enabled = (CopyLoginsMode)this.rgCopyChoice.EditValue == CopyLoginsMode.CopySelected;

            dataTable.BeginLoadData();
            try
            {
                // Each row's check is recomputed: the hidden bool in CopySelected mode for
                // unique-SID, non-system logins, and null for every other row. Example: switching
                // from CopySelected to CopyAll nulls all checks, and switching back restores them.
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    var info = row[ColumnInfo] as CopyLoginsPageController.LoginInfo;
                    bool modeSelectedAndSidUnique = ((CopyLoginsMode)this.rgCopyChoice.EditValue ==
                                                     CopyLoginsMode.CopySelected) &&
                                                    info.IsSidUnique && !info.IsTargetSystem;
                    
                    ((IncludeInfo)row[ColumnCheck]).Included = modeSelectedAndSidUnique
                                                             ? (bool)row[ColumnCheckHidden] : (bool?)null;
                }
            }
            finally
            {
                dataTable.EndLoadData();
            }
            
            dataTable.AcceptChanges();
            // Lets the grid redraw the recomputed check states.
            gridView.UpdateCheckStates(gridView.Columns[ColumnCheck]);

            // The whole grid is disabled in NotCopy mode, matching LoadStateInternal.
            gridView.GridControl.Enabled = (CopyLoginsMode)rgCopyChoice.EditValue != CopyLoginsMode.NotCopy;
            UpdateButtons();
        }

        private void repositoryItemDestName_EditValueChanged(object sender, EventArgs e)
        {
            // Fires after the 500 ms buffered delay set in InitializeComponent; the name, the
            // login's SID and the focused row handle (the same kind of handle SetNameCheckResult
            // takes) go to the controller.
            string destName = (sender as DevExpress.XtraEditors.TextEdit).Text;
            string sid = ((CopyLoginsPageController.LoginInfo)this.gridView.GetFocusedRowCellValue(ColumnInfo)).Sid;
            controller.CheckName(destName, sid, gridView.FocusedRowHandle, this.transferInfo.TargetConnection);
        }

        private void gridControl_EditorKeyDown(object sender, KeyEventArgs e)
        {
            // When Escape is pressed in the destination-name editor, the name stored in the row is
            // checked again so the status text matches that stored name.
            if (e.KeyData == Keys.Escape &&
                gridView.FocusedColumn.FieldName == ColumnDestName)
            {
                var destName = (string)gridView.GetFocusedRowCellValue(ColumnDestName);
                string sid = ((CopyLoginsPageController.LoginInfo)this.gridView.GetFocusedRowCellValue(ColumnInfo)).Sid;
                controller.CheckName(destName, sid, gridView.FocusedRowHandle, this.transferInfo.TargetConnection);
            }            
        }

        private void btRefresh_Click(object sender, EventArgs e)
        {
            Refresh();
        }

        #endregion

        #region IWaitContainer implementation

        public WaitControl WaitControl
        {
            get { return this.waitControl; }
        }

        #endregion

        #region Inititialization

        /// <summary>
        /// The DataColumn names set here ("Column1" to "Column6") are replaced later, first by
        /// InitializeStrings and then by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.rgCopyChoice = new DevExpress.XtraEditors.RadioGroup();
            this.chkShowAll = new DevExpress.XtraEditors.CheckEdit();
            this.btRefresh = new DevExpress.XtraEditors.SimpleButton();
            this.gridControl = new Shell.Controls.CustomGridControl();
            this.gridView = new Shell.Controls.CheckColumnGridView();
            this.repositoryItemCheck = new Shell.Controls.RepositoryItemCheckableEdit();
            this.repositoryItemDestName = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.dataTable = new System.Data.DataTable();
            this.colCheck = new System.Data.DataColumn();
            this.colCheckHidden = new System.Data.DataColumn();
            this.colLogin = new System.Data.DataColumn();
            this.colDestName = new System.Data.DataColumn();
            this.colDestStatus = new System.Data.DataColumn();
            this.colInfo = new System.Data.DataColumn();
            this.tlpMainPanel = new TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.rgCopyChoice)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgCopyChoice.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowAll)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowAll.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheck)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDestName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            this.tlpMainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // rgCopyChoice
            // 
            this.tlpMainPanel.SetColumnSpan(this.rgCopyChoice, 2);
            this.rgCopyChoice.Location = new System.Drawing.Point(0, 0);
            this.rgCopyChoice.Margin = new Padding(0);
            this.rgCopyChoice.Name = "rgCopyChoice";
            this.rgCopyChoice.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.rgCopyChoice.Properties.Appearance.Options.UseBackColor = true;
            this.rgCopyChoice.Properties.Appearance.Options.UseForeColor = true;
            this.rgCopyChoice.Properties.BorderStyle = BorderStyles.NoBorder;
            this.rgCopyChoice.Size = new System.Drawing.Size(350, 65);
            this.rgCopyChoice.TabIndex = 0;
            this.rgCopyChoice.SelectedIndexChanged += this.rgCopyChoice_SelectedIndexChanged;
            // 
            // chkShowAll
            // 
            this.chkShowAll.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.chkShowAll.Enabled = false;
            this.chkShowAll.Location = new System.Drawing.Point(0, 269);
            this.chkShowAll.Margin = new Padding(0, 8, 0, 0);
            this.chkShowAll.Name = "chkShowAll";
            this.chkShowAll.Properties.AutoWidth = true;
            this.chkShowAll.Properties.Caption = "Show all server logins";
            this.chkShowAll.Size = new System.Drawing.Size(125, 19);
            this.chkShowAll.TabIndex = 1;
            this.chkShowAll.CheckedChanged += this.chkShowAll_CheckedChanged;
            // 
            // btRefresh
            // 
            this.btRefresh.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btRefresh.Location = new System.Drawing.Point(440, 269);
            this.btRefresh.Margin = new Padding(0, 8, 0, 0);
            this.btRefresh.Name = "btRefresh";
            this.btRefresh.Size = new System.Drawing.Size(74, 25);
            this.btRefresh.TabIndex = 2;
            this.btRefresh.Text = "&Refresh";
            this.btRefresh.Click += new EventHandler(btRefresh_Click);
            // 
            // gridControl
            // 
            this.gridControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tlpMainPanel.SetColumnSpan(this.gridControl, 2);
            this.gridControl.CurrentPageOffset = 0;
            this.gridControl.EditImmediatelly = false;
            this.gridControl.Location = new System.Drawing.Point(0, 69);
            this.gridControl.MainView = this.gridView;
            this.gridControl.Margin = new Padding(0, 4, 0, 0);
            this.gridControl.Name = "gridControl";
            this.gridControl.PopupMenu = null;
            this.gridControl.Size = new System.Drawing.Size(514, 192);
            this.gridControl.TabIndex = 0;
            this.gridControl.UseDisabledStatePainter = false;
            this.gridControl.ViewCollection.AddRange(new BaseView[] { this.gridView });
            this.gridControl.EditorKeyDown += gridControl_EditorKeyDown;
            // 
            // gridView
            // 
            this.gridView.AllowEditorNullInput = false;
            this.gridView.AllowReorderingDuringCustomization = false;
            this.gridView.AlwaysShowHint = true;
            this.gridView.BestFitMaxColumnsCount = 0;
            this.gridView.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
            this.gridView.DoubleClickSupressesClick = false;
            this.gridView.GridControl = this.gridControl;
            this.gridView.KeepSelection = false;
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.AllowIncrementalSearch = true;
            this.gridView.OptionsBehavior.EditorShowMode = EditorShowMode.MouseDown;
            this.gridView.OptionsBehavior.KeepFocusedRowOnUpdate = false;
            this.gridView.OptionsCustomization.AllowColumnMoving = false;
            this.gridView.OptionsCustomization.AllowFilter = false;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsMenu.EnableColumnMenu = false;
            this.gridView.OptionsMenu.EnableFooterMenu = false;
            this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView.OptionsSelection.MultiSelect = true;
            this.gridView.OptionsView.RowAutoHeight = true;
            this.gridView.OptionsView.ShowButtonMode = ShowButtonModeEnum.ShowAlways;
            this.gridView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowIndicator = false;
            this.gridView.RowHeight = 20;
            this.gridView.SimulateMultiCheck = true;
            this.gridView.UseGdiPlusPainter = false;
            this.gridView.BorderStyle = BorderStyles.Default;
            this.gridView.CheckChanged += new EventHandler<CheckChangedEventArgs>(gridView_CheckChanged);
            this.gridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.gridView_ShowingEditor);
            // 
            // repositoryItemCheck
            // 
            this.repositoryItemCheck.Caption = "Check";
            this.repositoryItemCheck.Name = "repositoryItemCheck";
            // 
            // repositoryItemDestName
            // 
            this.repositoryItemDestName.EditValueChangedDelay = 500;
            this.repositoryItemDestName.EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;
            this.repositoryItemDestName.Name = "repositoryItemDestName";
            this.repositoryItemDestName.EditValueChanged += repositoryItemDestName_EditValueChanged;
            // 
            // dataTable
            // 
            this.dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.colCheck,
            this.colCheckHidden,
            this.colLogin,
            this.colDestName,
            this.colDestStatus,
            this.colInfo});
            this.dataTable.Locale = new System.Globalization.CultureInfo("");
            this.dataTable.TableName = "logins";
            // 
            // colCheck
            // 
            this.colCheck.ColumnName = "Column1";
            this.colCheck.DataType = typeof(IncludeInfo);
            // 
            // colCheckHidden
            // 
            this.colCheckHidden.ColumnName = "Column2";
            this.colCheckHidden.DataType = typeof (bool);
            // 
            // colLogin
            // 
            this.colLogin.Caption = "Login";
            this.colLogin.ColumnName = "Column3";
            // 
            // colDestName
            // 
            this.colDestName.Caption = "Destination Name";
            this.colDestName.ColumnName = "Column4";
            // 
            // colDestStatus
            // 
            this.colDestStatus.Caption = "Destination Status";
            this.colDestStatus.ColumnName = "Column5";
            // 
            // colInfo
            // 
            this.colInfo.ColumnName = "Column6";
            this.colInfo.DataType = typeof(object);
            // 
            // tlpMainPanel
            // 
            this.tlpMainPanel.AutoSize = true;
            this.tlpMainPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpMainPanel.ColumnCount = 2;
            this.tlpMainPanel.ColumnStyles.Add(new ColumnStyle());
            this.tlpMainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            this.tlpMainPanel.Controls.Add(this.rgCopyChoice, 0, 0);
            this.tlpMainPanel.Controls.Add(this.gridControl, 0, 1);
            this.tlpMainPanel.Controls.Add(this.chkShowAll, 0, 2);
            this.tlpMainPanel.Controls.Add(this.btRefresh, 1, 2);
            this.tlpMainPanel.Dock = DockStyle.Fill;
            this.tlpMainPanel.Location = new System.Drawing.Point(8, 8);
            this.tlpMainPanel.Name = "tlpMainPanel";
            this.tlpMainPanel.RowCount = 3;
            this.tlpMainPanel.RowStyles.Add(new RowStyle());
            this.tlpMainPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpMainPanel.RowStyles.Add(new RowStyle());
            this.tlpMainPanel.Size = new System.Drawing.Size(514, 294);
            this.tlpMainPanel.TabIndex = 0;
            // 
            // CopyLoginsPage
            // 
            this.Controls.Add(this.tlpMainPanel);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "CopyLoginsPage";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.Size = new System.Drawing.Size(530, 310);
            ((System.ComponentModel.ISupportInitialize)(this.rgCopyChoice.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgCopyChoice)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowAll.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkShowAll)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheck)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDestName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            this.tlpMainPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        /// <summary>
        /// Captions come from resources and are copied to the visible grid columns in
        /// InitializeGrid; the column names set here are overridden in the constructor.
        /// </summary>
        private void InitializeStrings()
        {
            colLogin.Caption = MsSqlRes.CopyLoginsPage_colLogin_Caption;
            colDestName.Caption = MsSqlRes.CopyLoginsPage_colDestName_Caption;
            colDestStatus.Caption = MsSqlRes.CopyLoginsPage_colDestStatus_Caption;

            btRefresh.Text = MsSqlRes.CopyLoginsPage_btRefresh_Text;
            chkShowAll.Properties.Caption = MsSqlRes.CopyLoginsPage_chkShowAll_Properties_Caption;
            repositoryItemCheck.Caption = MsSqlRes.CopyLoginsPage_repositoryItemCheck_Caption;

            colCheck.ColumnName = MsSqlRes.CopyLoginsPage_colCheck_ColumnName;
            colCheckHidden.ColumnName = MsSqlRes.CopyLoginsPage_colCheckHidden_ColumnName;
            colLogin.ColumnName = MsSqlRes.CopyLoginsPage_colLogin_ColumnName;
            colDestName.ColumnName = MsSqlRes.CopyLoginsPage_colDestName_ColumnName;
            colDestStatus.ColumnName = MsSqlRes.CopyLoginsPage_colDestStatus_ColumnName;
            colInfo.ColumnName = MsSqlRes.CopyLoginsPage_colInfo_ColumnName;
        }

        /// <summary>
        /// Unsubscribing from StyleChanged stops the service's event from keeping a reference to
        /// this page; the controller and the component container, which holds gridView, are
        /// disposed too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IVisualStyleService service = ServiceManager.TryGetService<IVisualStyleService>();
                if (service != null)
                {
                    service.StyleChanged -= VisualService_StyleChanged;
                }

                WaitControl.RemoveStandardWaitControl(this);

                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }

                if (controller != null)
                {
                    controller.Dispose();
                    controller = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Columns are generated from the table, so the DataColumn names must already equal the
        /// constants used in the lookups below.
        /// </summary>
        private void InitializeGrid()
        {
            gridControl.DataSource = dataTable;
            gridView.PopulateColumns(dataTable);

            gridView.Columns[ColumnCheck].Width = 20;
            gridView.Columns[ColumnCheckHidden].Visible = false;
            gridView.Columns[ColumnLogin].Width = 90;
            gridView.Columns[ColumnDestName].Width = 90;
            gridView.Columns[ColumnDestStatus].Width = 55;
            gridView.Columns[ColumnInfo].Visible = false;

            gridView.Columns[ColumnCheck].OptionsColumn.AllowSize = false;
            gridView.Columns[ColumnCheck].OptionsColumn.AllowSort = DefaultBoolean.False;
            gridView.Columns[ColumnCheck].OptionsColumn.FixedWidth = true;
            gridView.Columns[ColumnCheck].AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            gridView.Columns[ColumnCheck].AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            gridView.Columns[ColumnCheck].OptionsFilter.AllowFilter = false;
            gridView.Columns[ColumnCheck].ColumnEdit = this.repositoryItemCheck;

            gridView.Columns[ColumnLogin].OptionsColumn.AllowSize = false;
            gridView.Columns[ColumnLogin].OptionsColumn.AllowEdit = false;
            gridView.Columns[ColumnLogin].OptionsColumn.ReadOnly = true;
            gridView.Columns[ColumnLogin].OptionsColumn.AllowSort = DefaultBoolean.False;
            gridView.Columns[ColumnLogin].OptionsColumn.FixedWidth = false;
            gridView.Columns[ColumnLogin].OptionsFilter.AllowFilter = false;

            gridView.Columns[ColumnDestName].OptionsColumn.AllowEdit = true;
            gridView.Columns[ColumnDestName].OptionsColumn.ReadOnly = false;
            gridView.Columns[ColumnDestName].OptionsColumn.AllowFocus = true;
            gridView.Columns[ColumnDestName].OptionsFilter.AllowFilter = false;
            gridView.Columns[ColumnDestName].ColumnEdit = this.repositoryItemDestName;

            gridView.Columns[ColumnDestStatus].OptionsColumn.AllowEdit = false;
            gridView.Columns[ColumnDestStatus].OptionsColumn.AllowFocus = true;
            gridView.Columns[ColumnDestStatus].OptionsColumn.ReadOnly = true;

            // Marks the table's current state as unchanged after binding.
            dataTable.AcceptChanges();

            // Visible grid columns take their headers from the DataColumn captions set in
            // InitializeStrings.
            foreach (GridColumn column in gridView.Columns)
            {
                if (column.Visible)
                {
                    column.Caption = dataTable.Columns[column.FieldName].Caption;
                }
            }
        }

        private void CreateRadioGroupItems()
        {
            // The order of these arrays fixes the radio indexes: 0 NotCopy, 1 CopyAll, 2
            // CopySelected, which CanContinue relies on.
            CopyLoginsMode[] posValues = {
                                             CopyLoginsMode.NotCopy, 
                                             CopyLoginsMode.CopyAll,
                                             CopyLoginsMode.CopySelected
                                         };
            string[] descriptions = {
                                        MsSqlSR.CopyLoginsPage_CopyNone_Text,
                                        MsSqlSR.CopyLoginsPage_CopyAll_Text,
                                        MsSqlSR.CopyLoginsPage_CopySelected_Text
                                    };

            for (int i = 0; i < posValues.Length; i++)
            {
                rgCopyChoice.Properties.Items.Add(new RadioGroupItem(posValues[i], descriptions[i]));
            }
        }
        #endregion


        #region IWaitContainer Members

        /// <summary>
        /// The explicit IWaitContainer.Enabled reads and writes the control's own Enabled property.
        /// </summary>
        bool IWaitContainer.Enabled
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }

        #endregion
    }
}
