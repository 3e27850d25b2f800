/*
 * Shows a restore wizard's database files in an editable grid and records each chosen target path
 * in the wizard's FileInfo.NewPath. The grid is backed by _dataTable: UpdateFileList rebuilds its
 * rows from GetWizard().Files, and every change to a Restore As cell is written back through the
 * table's ColumnChanged event and UpdateRestoreAsValue. Turning on the relocate group moves
 * non-log files into the data folder and log files into the log folder. Turning it off puts each
 * file back under the folder that GetFileType gives for its type. CanContinue checks the two
 * folder editors only while relocation is on.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using Devart.SytaTor.SqlServer;
using Devart.Shell;
using Devart.Shell.Controls;
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Devart.SytaTor.SqlServer.UI
{
	class FilesRestorePage : BasePage
    {
        private DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule _condValidationRuleDataFolderIsNotSpecified;
        private DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule _condValidationRuleLogFolderIsNotSpecified;
        private DevExpress.XtraEditors.GroupControl _gbRestoreFiles;
        private System.Windows.Forms.TableLayoutPanel _tlpMain;
        /// <summary>
        /// Check box group that switches between relocating files into the two folders and the
        /// per-type default paths.
        /// </summary>
        private Devart.Shell.Controls.CheckGroupControl _gbRelocateDatabase;
        private System.Windows.Forms.TableLayoutPanel _tlpRelocateDatabase;
        private Devart.Shell.Controls.CustomGridControl _gcFiles;
        private Devart.Shell.Controls.CustomGridView _gvFiles;
        private DevExpress.XtraEditors.LabelControl _lbDataFileFolder;
        private DevExpress.XtraEditors.ButtonEdit _edDataFileFolder;
        private DevExpress.XtraEditors.LabelControl _lbLogFileFolder;
        private DevExpress.XtraEditors.ButtonEdit _edLogFileFolder;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit _riRestorAsEdit;
        private DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule _conditionValidationRule1;
        private DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule _conditionValidationRule2;
        /// <summary>
        /// Both folder editors carry IsNotBlank rules with Warning type; these are checked only
        /// through CanContinue while relocation is on.
        /// </summary>
        private DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider _validationProvider;
        /// <summary>
        /// Grid data source; its ColumnChanged event keeps the wizard's FileInfo.NewPath values in
        /// step with the Restore As cells.
        /// </summary>
        private System.Data.DataTable _dataTable;
        private System.Data.DataColumn _logicalFileNameColumn;
        private System.Data.DataColumn _fileTypeColumn;
        private System.Data.DataColumn _origFileNameColumn;
        private System.Data.DataColumn _restoreAsColumn;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// InitGridControl must run after InitializeComponent, which creates the columns and table
        /// it configures.
        /// </summary>
        public FilesRestorePage(IWizard wizard) : base(wizard)
        {
            InitializeComponent();
            ApplyResources();
            InitGridControl();
        }
        protected override bool CanContinue
        {
            // With relocation off, the folder editors are not validated, so blank folders do not
            // block the wizard.
            get => base.CanContinue && (!_gbRelocateDatabase.Checked || _validationProvider.Validate());

            set => base.CanContinue = value;
        }
        #region Initialize
        /// <summary>
        /// Sets the column names first, because PopulateColumns builds grid columns from them and
        /// the later lookups index grid columns by the same names.
        /// </summary>
        private void InitGridControl()
        {
            _logicalFileNameColumn.ColumnName = "LogicalFileColumn";
            _fileTypeColumn.ColumnName = "FileTypeColumn";
            _origFileNameColumn.ColumnName = "OrigFileNameColumn";
            _restoreAsColumn.ColumnName = "RestoreAsColumn";
            
            // All columns start read-only and unsortable; only Restore As is made editable below,
            // with a browse button that is always shown.
            _gvFiles.PopulateColumns(_dataTable);
            foreach (GridColumn column in _gvFiles.Columns)
            {
                column.OptionsColumn.AllowEdit = false;
                column.OptionsColumn.AllowMove = false;
                column.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
                column.OptionsColumn.AllowSize = true;
                column.OptionsColumn.AllowFocus = true;
            }

            _gcFiles.RepositoryItems.Add(_riRestorAsEdit); 
            _gvFiles.Columns[_restoreAsColumn.ColumnName].OptionsColumn.AllowEdit = true;
            _gvFiles.Columns[_restoreAsColumn.ColumnName].ColumnEdit = _riRestorAsEdit;
            _gvFiles.Columns[_restoreAsColumn.ColumnName].ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
        }

        /// <summary>
        /// Rebuilds the grid, one row per wizard file, in list order; a null Files list leaves the
        /// grid empty. A stored NewPath wins over the default path.
        /// </summary>
        private void UpdateFileList()
        {
            _dataTable.Rows.Clear();
            if (GetWizard().Files != null)
            {
                foreach (FileInfo info in GetWizard().Files)
                {
                    var row = _dataTable.NewRow();
                    row[_logicalFileNameColumn.ColumnName] = info.LogicalName;
                    row[_fileTypeColumn.ColumnName] = MapFileType(info.FileType);
                    row[_origFileNameColumn.ColumnName] = info.FileName;
                    row[_restoreAsColumn.ColumnName] = info.NewPath ?? GetFullRestorePath(info);

                    _dataTable.Rows.Add(row);
                }
            }
            // Best-fit runs only when there is at least one row.
            if (_dataTable.Rows.Count > 0)
                _gvFiles.BestFitColumns();
        }

        /// <summary>
        /// Keeps only the file name of the original path, so C:\Old\db.mdf becomes db.mdf under the
        /// string GetFileType returns for its type.
        /// </summary>
        private string GetFullRestorePath(FileInfo info) => Path.Combine(GetFileType(info.FileType), Path.GetFileName(info.FileName));
        
        /// <summary>
        /// Turns a grid type text back into a FileType, then into the folder string GetFileType
        /// gives, as used by the non-relocated reset.
        /// </summary>
        private string GetFileTypeFolder(string fileType) => GetFileType(MapDbFileType(fileType));

        private void LoadModel()
        {
            // The discarded cast throws InvalidCastException when Wizard is not an MsSqlWizard.
            _ = (MsSqlWizard)Wizard;
            // Setting EditValue raises EditValueChanged, which rewrites the paths when relocation
            // is on, so the rows must already exist.
            _edDataFileFolder.EditValue = GetPrimaryDataFileFolder();
            _edLogFileFolder.EditValue = GetDefaultLogFileFolder();
        }

        #endregion Initialize

        #region Events
        /// <summary>
        /// Grid cells hold the display text from MapFileType, so file types are compared through
        /// that text.
        /// </summary>
        private bool IsFileType(object value, FileType type) => IsFileType((string)value, type);

        private bool IsFileType(string value, FileType type) => value == MapFileType(type);
        /// <summary>
        /// Returns the first row in table order for which predicate is true, or null when none is.
        /// </summary>
        private DataRow FindDataRow(Func<DataRow, bool> predicate)
        {
            foreach (DataRow row in _dataTable.Rows)
            {
                if (predicate(row))
                    return row;
            }
            return null;
        }
        /// <summary>
        /// Gives the localized display text for a file type; Unknown and any unlisted value get
        /// GlossaryRes.Unknown.
        /// </summary>
        private object MapFileType(FileType fileType)
        {
            switch (fileType)
            {
                case FileType.DataFile: return MsSqlSR.FilesRestorePage_DatabaseFileType_Data;
                case FileType.LogFile: return MsSqlSR.FilesRestorePage_DatabaseFileType_Log;
                case FileType.FullTextCatalog: return MsSqlSR.FilesRestorePage_DatabaseFileType_FullText;
                case FileType.FileStream: return MsSqlSR.FilesRestorePage_DatabaseFileType_FileStream;
                case FileType.Unknown:
                default: return GlossaryRes.Unknown;
            }
        }
        /// <summary>
        /// Tries each FileType value in enum order and returns the first whose display text
        /// matches; text that matches none gives Unknown.
        /// </summary>
        private FileType MapDbFileType(string fileType)
        {
            foreach (FileType type in Enum.GetValues(typeof(FileType)))
            {
                if (IsFileType(fileType, type))
                    return type;
            }
            return FileType.Unknown;
        }

        /// <summary>
        /// The browser lists the file system through the current data connection. The caption is a
        /// format string whose {0} receives the connection's display text.
        /// </summary>
        private FolderBrowserForm CreateFolderBrowserForm(string initialFolder, string caption, string headerCaption)
        {
            IDataConnectionSupport support = ConnectionSupport;
            return new FolderBrowserForm(new DataConnectionFileSytemBrowserProvider(support), initialFolder)
            {
                MaximizeBox = true,
                Multiselect = false,
                Filter = GlossaryRes.AnyFileFilter,
                Text = string.Format(caption, ((INode)support.DataConnection).DisplayText),
                HeaderText = headerCaption
            };
        }
        /// <summary>
        /// A null action leaves the rows untouched.
        /// </summary>
        private void ChangeEachDataRowSafe(Action<DataRow> action)
        {
            if (action != null)
            {
                foreach (DataRow row in _dataTable.Rows)
                {
                    action(row);
                }
            }
        }
        /// <summary>
        /// Runs for every cell change in the table, including those made by the recalculation
        /// methods, but only Restore As edits reach the wizard model.
        /// </summary>
        private void RestoreAsColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (e.Column.ColumnName == _restoreAsColumn.ColumnName)
                UpdateRestoreAsValue(e.Row);
        }
        private void _gbRelocateDatabase_CheckedChanged(object sender, EventArgs e)
        {
            UpdateFilePathList(_gbRelocateDatabase.Checked);
        }

        /// <summary>
        /// On: data folder first for non-log rows, then log folder for log rows. Off: folder
        /// warnings are cleared and every row is reset to its type folder.
        /// </summary>
        private void UpdateFilePathList(bool isRelocateSet)
        {
            if (isRelocateSet)
            {
                RecalcRestoreAsColumnRelocateSetTrue();
                UpdateLogFileColumn();
            }
            else
            {
                _validationProvider.RemoveControlError(_edDataFileFolder);
                _validationProvider.RemoveControlError(_edLogFileFolder);

                ChangeEachDataRowSafe(RecalcRestoreAsColumnRelocateSetFalse);
            }
            UpdateButtons();
        }

        private void UpdateLogFileColumn()
        {
            ChangeEachDataRowSafe(ChangeLogFileRestoreAsShowedText);
        }

        /// <summary>
        /// Matches the row to a wizard file by original file name. Only the first match is updated,
        /// and a row with no match changes nothing.
        /// </summary>
        private void UpdateRestoreAsValue(DataRow row)
        {
            var info = GetWizard().Files.Find(p => p.FileName == (string)row[_origFileNameColumn.ColumnName]);
            if (info != null)
            {
                var restoreAs =  (string)row[_restoreAsColumn.ColumnName];
                // An empty cell is stored as null, so the next UpdateFileList falls back to the
                // default path for that file.
                info.NewPath = string.IsNullOrEmpty(restoreAs) ? null : restoreAs;
            }
        }


        private void _edDataFileFolder_EditValueChanged(object sender, EventArgs e)
        {
            if (_gbRelocateDatabase.Checked)
            {
                RecalcRestoreAsColumnRelocateSetTrue();
            }
            UpdateButtons();
        }

        private void _edLogFileFolder_EditValueChanged(object sender, EventArgs e)
        {
            if (_gbRelocateDatabase.Checked)
            {
                UpdateLogFileColumn();
            }
            UpdateButtons();
        }

        /// <summary>
        /// Opens the browser at the directory of the cell's current path with its file name
        /// preselected. Files are shown and new names can be entered.
        /// </summary>
        private void riRestorAsEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            ButtonEdit textEditor = (ButtonEdit)sender;
            var name = textEditor.Text;
            var dir = Path.GetDirectoryName(name);
            var form = CreateFolderBrowserForm(dir, MsSqlSR.FilesRestorePage_BrowseFile_Caption, MsSqlSR.FilesRestorePage_BrowseFiles_Header);
            form.ShowFiles = true;
            form.AllowCreate = true;
            form.SelectedFile = Path.GetFileName(name);

            if (form.ShowDialog() == DialogResult.OK)
            {
                var path = form.SelectedFile;
                // A relative pick is joined to the browsed folder, for example db.mdf chosen in
                // D:\Data becomes D:\Data\db.mdf.
                if (!Path.IsPathRooted(path))
                    path = Path.Combine(form.SelectedPath, path);
                textEditor.EditValue = path;
            }
            form.Dispose();
        }

        private void _edFilePath_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            OpenFolderBrowseForm((ButtonEdit)sender);
        }

        private void _edLogFolder_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            OpenFolderBrowseForm((ButtonEdit)sender);
        }

        /// <summary>
        /// Cancelling leaves the editor value as it was; OK replaces it and raises
        /// EditValueChanged.
        /// </summary>
        private void OpenFolderBrowseForm(ButtonEdit edFilePath)
        {
            string initialFolder = edFilePath.EditValue as string;
            var form = CreateFolderBrowserForm(initialFolder, MsSqlSR.FilesRestorePage_BrowseFolder_Caption, MsSqlSR.FilesRestorePage_BrowseFolder_Header);
            if (form.ShowDialog() == DialogResult.OK)
            {
                edFilePath.EditValue = form.SelectedPath;
            }
            form.Dispose();
        }
        #endregion Events

        #region Wizard page overrides
        /// <summary>
        /// Rows are rebuilt first so the folder changes below have rows to rewrite. When state is
        /// not loaded but relocation is still checked, the rebuilt default paths are moved back
        /// into the folders.
        /// </summary>
        protected override void LoadStateInternal(bool stateLoaded)
        {
            UpdateFileList();
            if (stateLoaded)
                LoadModel();
            else if (_gbRelocateDatabase.Checked)
            {
                UpdateFilePathList(true);
            }
        }
        #endregion Wizard page overrides

        #region Private methods
        /// <summary>
        /// Builds the controls and wires the table's ColumnChanged, the group's CheckedChanged and
        /// the folder and cell button events. The literal texts set here are replaced by
        /// ApplyResources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._condValidationRuleDataFolderIsNotSpecified = new DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule();
            this._condValidationRuleLogFolderIsNotSpecified = new DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule();
            this._gbRestoreFiles = new DevExpress.XtraEditors.GroupControl();
            this._gcFiles = new Devart.Shell.Controls.CustomGridControl();
            this._dataTable = new System.Data.DataTable();
            this._logicalFileNameColumn = new System.Data.DataColumn();
            this._fileTypeColumn = new System.Data.DataColumn();
            this._origFileNameColumn = new System.Data.DataColumn();
            this._restoreAsColumn = new System.Data.DataColumn();
            this._gvFiles = new Devart.Shell.Controls.CustomGridView();
            this._tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this._gbRelocateDatabase = new Devart.Shell.Controls.CheckGroupControl();
            this._tlpRelocateDatabase = new System.Windows.Forms.TableLayoutPanel();
            this._lbDataFileFolder = new DevExpress.XtraEditors.LabelControl();
            this._edDataFileFolder = new DevExpress.XtraEditors.ButtonEdit();
            this._lbLogFileFolder = new DevExpress.XtraEditors.LabelControl();
            this._edLogFileFolder = new DevExpress.XtraEditors.ButtonEdit();
            this._riRestorAsEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this._validationProvider = new DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._gbRestoreFiles)).BeginInit();
            this._gbRestoreFiles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._gcFiles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._dataTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._gvFiles)).BeginInit();
            this._tlpMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._gbRelocateDatabase)).BeginInit();
            this._gbRelocateDatabase.SuspendLayout();
            this._tlpRelocateDatabase.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._edDataFileFolder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._edDataFileFolder.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._edLogFileFolder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._edLogFileFolder.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._riRestorAsEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._validationProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _gbRestoreFiles
            // 
            this._gbRestoreFiles.Controls.Add(this._gcFiles);
            this._gbRestoreFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this._gbRestoreFiles.Location = new System.Drawing.Point(0, 95);
            this._gbRestoreFiles.Margin = new System.Windows.Forms.Padding(0);
            this._gbRestoreFiles.Name = "gbRestoreFiles";
            this._gbRestoreFiles.Size = new System.Drawing.Size(510, 269);
            this._gbRestoreFiles.TabIndex = 1;
            this._gbRestoreFiles.Text = "Re&store database files as";
            // 
            // _gcFiles
            // 
            this._gcFiles.CurrentPageOffset = 0;
            this._gcFiles.DataSource = this._dataTable;
            this._gcFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this._gcFiles.EditImmediatelly = false;
            this._gcFiles.Location = new System.Drawing.Point(2, 21);
            this._gcFiles.MainView = this._gvFiles;
            this._gcFiles.Name = "gcFiles";
            this._gcFiles.PopupMenu = null;
            this._gcFiles.Size = new System.Drawing.Size(506, 246);
            this._gcFiles.TabIndex = 6;
            this._gcFiles.UseDisabledStatePainter = false;
            this._gcFiles.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this._gvFiles});
            // 
            // _dataTable
            // 
            this._dataTable.Columns.AddRange(new System.Data.DataColumn[] {
            this._logicalFileNameColumn,
            this._fileTypeColumn,
            this._origFileNameColumn,
            this._restoreAsColumn});
            this._dataTable.ColumnChanged += new System.Data.DataColumnChangeEventHandler(this.RestoreAsColumnChanged);
            // 
            // _logicalFileNameColumn
            // 
            this._logicalFileNameColumn.Caption = "Logical File Name";
            // 
            // _fileTypeColumn
            // 
            this._fileTypeColumn.Caption = "File Type";
            // 
            // _origFileNameColumn
            // 
            this._origFileNameColumn.Caption = "Original File Name";
            // 
            // _restoreAsColumn
            // 
            this._restoreAsColumn.Caption = "Restore As";
            // 
            // _gvFiles
            // 
            this._gvFiles.AllowEditorNullInput = false;
            this._gvFiles.AllowReorderingDuringCustomization = false;
            this._gvFiles.AlwaysShowHint = true;
            this._gvFiles.BestFitMaxColumnsCount = ((ushort)(0));
            this._gvFiles.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
            this._gvFiles.DoubleClickSupressesClick = false;
            this._gvFiles.GridControl = this._gcFiles;
            this._gvFiles.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;
            this._gvFiles.KeepSelection = false;
            this._gvFiles.Name = "gvMainView";
            this._gvFiles.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDown;
            this._gvFiles.OptionsCustomization.AllowFilter = false;
            this._gvFiles.OptionsCustomization.AllowGroup = false;
            this._gvFiles.OptionsCustomization.AllowSort = false;
            this._gvFiles.OptionsMenu.EnableColumnMenu = false;
            this._gvFiles.OptionsMenu.EnableFooterMenu = false;
            this._gvFiles.OptionsMenu.EnableGroupPanelMenu = false;
            this._gvFiles.OptionsView.ColumnAutoWidth = false;
            this._gvFiles.OptionsView.RowAutoHeight = true;
            this._gvFiles.OptionsView.ShowGroupPanel = false;
            this._gvFiles.OptionsView.ShowIndicator = false;
            this._gvFiles.UseGdiPlusPainter = false;
            // 
            // _tlpMain
            // 
            this._tlpMain.ColumnCount = 1;
            this._tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tlpMain.Controls.Add(this._gbRelocateDatabase, 0, 0);
            this._tlpMain.Controls.Add(this._gbRestoreFiles, 0, 1);
            this._tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tlpMain.Location = new System.Drawing.Point(8, 8);
            this._tlpMain.Name = "tlpMain";
            this._tlpMain.RowCount = 2;
            this._tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._tlpMain.Size = new System.Drawing.Size(510, 364);
            this._tlpMain.TabIndex = 0;
            // 
            // _gbRelocateDatabase
            // 
            this._gbRelocateDatabase.AutoSize = true;
            this._gbRelocateDatabase.Checked = false;
            this._gbRelocateDatabase.CheckEditEnabled = true;
            this._gbRelocateDatabase.CheckStyle = ((DevExpress.XtraEditors.Controls.CheckStyles)(-2));
            this._gbRelocateDatabase.Controls.Add(this._tlpRelocateDatabase);
            this._gbRelocateDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this._gbRelocateDatabase.Location = new System.Drawing.Point(0, 0);
            this._gbRelocateDatabase.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this._gbRelocateDatabase.Name = "gbRelocateDatabase";
            this._gbRelocateDatabase.Padding = new System.Windows.Forms.Padding(8);
            this._gbRelocateDatabase.Size = new System.Drawing.Size(510, 87);
            this._gbRelocateDatabase.TabIndex = 0;
            this._gbRelocateDatabase.Text = "R&elocate database files to folder";
            this._gbRelocateDatabase.CheckedChanged += new System.EventHandler(this._gbRelocateDatabase_CheckedChanged);
            // 
            // _tlpRelocateDatabase
            // 
            this._tlpRelocateDatabase.AutoSize = true;
            this._tlpRelocateDatabase.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._tlpRelocateDatabase.ColumnCount = 2;
            this._tlpRelocateDatabase.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this._tlpRelocateDatabase.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tlpRelocateDatabase.Controls.Add(this._lbDataFileFolder, 0, 0);
            this._tlpRelocateDatabase.Controls.Add(this._edDataFileFolder, 1, 0);
            this._tlpRelocateDatabase.Controls.Add(this._lbLogFileFolder, 0, 1);
            this._tlpRelocateDatabase.Controls.Add(this._edLogFileFolder, 1, 1);
            this._tlpRelocateDatabase.Dock = System.Windows.Forms.DockStyle.Top;
            this._tlpRelocateDatabase.Location = new System.Drawing.Point(10, 29);
            this._tlpRelocateDatabase.Name = "tlpRelocateDatabase";
            this._tlpRelocateDatabase.RowCount = 2;
            this._tlpRelocateDatabase.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._tlpRelocateDatabase.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._tlpRelocateDatabase.Size = new System.Drawing.Size(490, 48);
            this._tlpRelocateDatabase.TabIndex = 1;
            // 
            // _lbDataFileFolder
            // 
            this._lbDataFileFolder.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._lbDataFileFolder.Location = new System.Drawing.Point(0, 3);
            this._lbDataFileFolder.Margin = new System.Windows.Forms.Padding(0, 0, 4, 8);
            this._lbDataFileFolder.Name = "lbDataFileFolder";
            this._lbDataFileFolder.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this._lbDataFileFolder.Size = new System.Drawing.Size(75, 14);
            this._lbDataFileFolder.TabIndex = 2;
            this._lbDataFileFolder.Text = "&Data file folder:";
            // 
            // _edDataFileFolder
            // 
            this._edDataFileFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this._validationProvider.SetIconAlignment(this._edDataFileFolder, System.Windows.Forms.ErrorIconAlignment.MiddleRight);
            this._edDataFileFolder.Location = new System.Drawing.Point(79, 0);
            this._edDataFileFolder.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this._edDataFileFolder.Name = "edDataFileFolder";
            this._edDataFileFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this._edDataFileFolder.Size = new System.Drawing.Size(411, 20);
            this._edDataFileFolder.TabIndex = 3;
            this._condValidationRuleDataFolderIsNotSpecified.ConditionOperator = DevExpress.XtraEditors.DXErrorProvider.ConditionOperator.IsNotBlank;
            this._condValidationRuleDataFolderIsNotSpecified.ErrorText = "Data file folder is not specified.";
            this._condValidationRuleDataFolderIsNotSpecified.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Warning;
            this._validationProvider.SetValidationRule(this._edDataFileFolder, this._condValidationRuleDataFolderIsNotSpecified);
            this._edDataFileFolder.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this._edFilePath_ButtonClick);
            this._edDataFileFolder.EditValueChanged += new System.EventHandler(this._edDataFileFolder_EditValueChanged);
            // 
            // _lbLogFileFolder
            // 
            this._lbLogFileFolder.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this._lbLogFileFolder.Location = new System.Drawing.Point(0, 31);
            this._lbLogFileFolder.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this._lbLogFileFolder.Name = "lbLogFileFolder";
            this._lbLogFileFolder.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this._lbLogFileFolder.Size = new System.Drawing.Size(69, 14);
            this._lbLogFileFolder.TabIndex = 4;
            this._lbLogFileFolder.Text = "&Log file folder:";
            // 
            // _edLogFileFolder
            // 
            this._edLogFileFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this._validationProvider.SetIconAlignment(this._edLogFileFolder, System.Windows.Forms.ErrorIconAlignment.MiddleRight);
            this._edLogFileFolder.Location = new System.Drawing.Point(79, 28);
            this._edLogFileFolder.Margin = new System.Windows.Forms.Padding(0);
            this._edLogFileFolder.Name = "edLogFileFolder";
            this._edLogFileFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this._edLogFileFolder.Size = new System.Drawing.Size(411, 20);
            this._edLogFileFolder.TabIndex = 5;
            this._condValidationRuleLogFolderIsNotSpecified.ConditionOperator = DevExpress.XtraEditors.DXErrorProvider.ConditionOperator.IsNotBlank;
            this._condValidationRuleLogFolderIsNotSpecified.ErrorText = "Log file folder is not specified.";
            this._condValidationRuleLogFolderIsNotSpecified.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Warning;
            this._validationProvider.SetValidationRule(this._edLogFileFolder, this._condValidationRuleLogFolderIsNotSpecified);
            this._edLogFileFolder.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this._edLogFolder_ButtonClick);
            this._edLogFileFolder.EditValueChanged += new System.EventHandler(this._edLogFileFolder_EditValueChanged);
            // 
            // _riRestorAsEdit
            // 
            this._riRestorAsEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this._riRestorAsEdit.Name = "riRestorAsEdit";
            this._riRestorAsEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.riRestorAsEdit_ButtonClick);
            // 
            // FilesRestorePage
            // 
            this.Controls.Add(this._tlpMain);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "FilesRestorePage";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.Size = new System.Drawing.Size(526, 380);
            ((System.ComponentModel.ISupportInitialize)(this._gbRestoreFiles)).EndInit();
            this._gbRestoreFiles.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._gcFiles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._dataTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._gvFiles)).EndInit();
            this._tlpMain.ResumeLayout(false);
            this._tlpMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._gbRelocateDatabase)).EndInit();
            this._gbRelocateDatabase.ResumeLayout(false);
            this._gbRelocateDatabase.PerformLayout();
            this._tlpRelocateDatabase.ResumeLayout(false);
            this._tlpRelocateDatabase.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._edDataFileFolder.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._edDataFileFolder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._edLogFileFolder.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._edLogFileFolder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._riRestorAsEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._validationProvider)).EndInit();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Replaces designer captions, labels and validation messages with localized resource
        /// strings; runs after InitializeComponent so these values win.
        /// </summary>
        private void ApplyResources()
        {
            this._gbRestoreFiles.Text = MsSqlRes.FilesRestorePage_gbRestoreFiles_Text;
            this._gbRelocateDatabase.Text = MsSqlRes.FilesRestorePage_gbRelocateDatabase_Text;
            this._lbDataFileFolder.Text = MsSqlRes.FilesRestorePage_lbDataFileFolder_Text;
            this._lbLogFileFolder.Text = MsSqlRes.FilesRestorePage_lbLogFileFolder_Text;
            this._logicalFileNameColumn.Caption = MsSqlRes.FilesRestorePage_clLogicalFileName_Caption;
            this._fileTypeColumn.Caption = MsSqlRes.FilesRestorePage_clFileType_Caption;
            this._origFileNameColumn.Caption = MsSqlRes.FilesRestorePage_clOrigFileName_Caption;
            this._restoreAsColumn.Caption = MsSqlRes.FilesRestorePage_clRestoreAs_Caption;
            this._condValidationRuleDataFolderIsNotSpecified.ErrorText = MsSqlRes.FilesRestorePage_conditionValidationRule1_ErrorText;
            this._condValidationRuleLogFolderIsNotSpecified.ErrorText = MsSqlRes.FilesRestorePage_conditionValidationRule2_ErrorText;
        }
        /// <summary>
        /// Keeps the current file name but swaps its directory for the type folder, for example
        /// D:\Data\db.mdf returns under the data type folder as db.mdf.
        /// </summary>
        private void RecalcRestoreAsColumnRelocateSetFalse(DataRow restoreAsRow)
        {
            restoreAsRow[_restoreAsColumn.ColumnName] = Path.Combine(GetFileTypeFolder((string)restoreAsRow[_fileTypeColumn.ColumnName]), Path.GetFileName((string)restoreAsRow[_restoreAsColumn.ColumnName]));
            UpdateRestoreAsValue(restoreAsRow);
        }
        /// <summary>
        /// Log rows are skipped here; UpdateLogFileColumn places them separately.
        /// </summary>
        private void RecalcRestoreAsColumnRelocateSetTrue()
        {
            ChangeEachDataRowSafe(RecalcRestoreAsColumnIfNotLogFileTypeRelocateSetTrue);
        }
        /// <summary>
        /// Only log rows change. For example, log folder E:\Logs and cell C:\Old\db_log.ldf give
        /// E:\Logs\db_log.ldf.
        /// </summary>
        private void ChangeLogFileRestoreAsShowedText(DataRow row)
        {
            if (IsFileType(row[_fileTypeColumn.ColumnName], FileType.LogFile))
            {
                row[_restoreAsColumn.ColumnName] = Path.Combine((string)_edLogFileFolder.EditValue, Path.GetFileName((string)row[_restoreAsColumn.ColumnName] ?? (string)row[_origFileNameColumn.ColumnName]));
                UpdateRestoreAsValue(row);
            }
        }
        /// <summary>
        /// Every non-log type, including full-text and file stream rows, goes to the data folder.
        /// For example, D:\Data and C:\Old\db.mdf give D:\Data\db.mdf.
        /// </summary>
        private void RecalcRestoreAsColumnIfNotLogFileTypeRelocateSetTrue(DataRow row)
        {
            if (!IsFileType(row[_fileTypeColumn.ColumnName], FileType.LogFile))
            {
                row[_restoreAsColumn.ColumnName] = Path.Combine((string)_edDataFileFolder.EditValue, Path.GetFileName((string)row[_restoreAsColumn.ColumnName] ?? (string)row[_origFileNameColumn.ColumnName]));
                UpdateRestoreAsValue(row);
            }
        }

        #endregion Private methods

    }
}
