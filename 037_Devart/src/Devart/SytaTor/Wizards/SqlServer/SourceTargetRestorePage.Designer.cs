namespace Devart.SytaTor.Wizards.SqlServer
{
    partial class SourceTargetRestorePage
    {
        private System.Windows.Forms.TableLayoutPanel tlpMain;
        private Devart.SytaTor.Controls.DestinationControl cbConnection;
        private DevExpress.XtraEditors.GroupControl gbRestoreSource;
        private System.Windows.Forms.TableLayoutPanel tlpSource;
        private DevExpress.XtraEditors.CheckEdit rbDatabase;
        private DevExpress.XtraEditors.ComboBox cbSourceDatabase;
        private DevExpress.XtraEditors.CheckEdit rbFiles;
        private DevExpress.XtraEditors.ButtonEdit tbFiles;
        private DevExpress.XtraEditors.LabelControl lbFileDatabase;
        private DevExpress.XtraEditors.ComboBox cbFileDatabase;
        private DevExpress.XtraEditors.GroupControl gbRestoreTarget;
        private System.Windows.Forms.TableLayoutPanel tlpTarget;
        private DevExpress.XtraEditors.LabelControl lbTargetDatabase;
        private Devart.SytaTor.Controls.DatabaseComboBox cbTargetDatabase;
        private DevExpress.XtraEditors.LabelControl lbRestoreTo;
        private Devart.Shell.Controls.DateTimeEdit edRestoreTo;
        private DevExpress.XtraEditors.GroupControl gbBackupSet;
        private Devart.Shell.Controls.CustomGridControl gcBackupSet;
        private Devart.Shell.Controls.CustomGridView gvMainView;
        private System.Data.DataTable gridTable;
        private System.Data.DataColumn clRestore;
        private System.Data.DataColumn clName;
        private System.Data.DataColumn clType;
        private System.Data.DataColumn clStartDate;
        private System.Data.DataColumn clFinishDate;
        private System.Data.DataColumn clSize;
        private System.Data.DataColumn clDatabase;
        private System.Data.DataColumn clServer;
        private System.Data.DataColumn clUserName;
        private System.Data.DataColumn clPosition;
        private System.Data.DataColumn clBackupSet;
        private Devart.Shell.Controls.WaitControl waitControl;

        private void InitializeComponent()
        {
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.cbConnection = new Devart.SytaTor.Controls.DestinationControl();
            this.gbRestoreSource = new DevExpress.XtraEditors.GroupControl();
            this.tlpSource = new System.Windows.Forms.TableLayoutPanel();
            this.rbDatabase = new DevExpress.XtraEditors.CheckEdit();
            this.cbSourceDatabase = new DevExpress.XtraEditors.ComboBox();
            this.rbFiles = new DevExpress.XtraEditors.CheckEdit();
            this.tbFiles = new DevExpress.XtraEditors.ButtonEdit();
            this.lbFileDatabase = new DevExpress.XtraEditors.LabelControl();
            this.cbFileDatabase = new DevExpress.XtraEditors.ComboBox();
            this.gbRestoreTarget = new DevExpress.XtraEditors.GroupControl();
            this.tlpTarget = new System.Windows.Forms.TableLayoutPanel();
            this.lbTargetDatabase = new DevExpress.XtraEditors.LabelControl();
            this.cbTargetDatabase = new Devart.SytaTor.Controls.DatabaseComboBox();
            this.lbRestoreTo = new DevExpress.XtraEditors.LabelControl();
            this.edRestoreTo = new Devart.Shell.Controls.DateTimeEdit();
            this.gbBackupSet = new DevExpress.XtraEditors.GroupControl();
            this.gcBackupSet = new Devart.Shell.Controls.CustomGridControl();
            this.gridTable = new System.Data.DataTable();
            this.clRestore = new System.Data.DataColumn();
            this.clName = new System.Data.DataColumn();
            this.clType = new System.Data.DataColumn();
            this.clStartDate = new System.Data.DataColumn();
            this.clFinishDate = new System.Data.DataColumn();
            this.clSize = new System.Data.DataColumn();
            this.clDatabase = new System.Data.DataColumn();
            this.clServer = new System.Data.DataColumn();
            this.clUserName = new System.Data.DataColumn();
            this.clPosition = new System.Data.DataColumn();
            this.clBackupSet = new System.Data.DataColumn();
            this.gvMainView = new Devart.Shell.Controls.CustomGridView();
            this.waitControl = new Devart.Shell.Controls.WaitControl();
            this.tlpMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gbRestoreSource)).BeginInit();
            this.gbRestoreSource.SuspendLayout();
            this.tlpSource.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rbDatabase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbDatabase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSourceDatabase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSourceDatabase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbFiles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbFiles.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbFiles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbFiles.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbFileDatabase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbFileDatabase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbRestoreTarget)).BeginInit();
            this.gbRestoreTarget.SuspendLayout();
            this.tlpTarget.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbTargetDatabase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbTargetDatabase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRestoreTo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRestoreTo.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRestoreTo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbBackupSet)).BeginInit();
            this.gbBackupSet.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcBackupSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvMainView)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            this.tlpMain.ColumnCount = 1;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Controls.Add(this.cbConnection, 0, 0);
            this.tlpMain.Controls.Add(this.gbRestoreSource, 0, 1);
            this.tlpMain.Controls.Add(this.gbRestoreTarget, 0, 2);
            this.tlpMain.Controls.Add(this.gbBackupSet, 0, 3);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(8, 8);
            this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 4;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Size = new System.Drawing.Size(603, 478);
            this.tlpMain.TabIndex = 0;
            // 
            // cbConnection
            // 
            this.cbConnection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbConnection.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.cbConnection.Location = new System.Drawing.Point(8, 0);
            this.cbConnection.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.cbConnection.Name = "cbConnection";
            this.cbConnection.ScaleControls = true;
            this.cbConnection.ShowServerVersion = false;
            this.cbConnection.Size = new System.Drawing.Size(587, 76);
            this.cbConnection.TabIndex = 1;
            this.cbConnection.UseCustomActiveControlTracking = false;
            this.cbConnection.PropertyChanged += new System.EventHandler<Devart.Shell.PropertyChangedEventArgs<Devart.SytaTor.DestinationProperty>>(this.cbConnection_PropertyChanged);
            // 
            // gbRestoreSource
            // 
            this.gbRestoreSource.AutoSize = true;
            this.gbRestoreSource.Controls.Add(this.tlpSource);
            this.gbRestoreSource.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbRestoreSource.Location = new System.Drawing.Point(0, 76);
            this.gbRestoreSource.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.gbRestoreSource.Name = "gbRestoreSource";
            this.gbRestoreSource.Padding = new System.Windows.Forms.Padding(8);
            this.gbRestoreSource.Size = new System.Drawing.Size(603, 115);
            this.gbRestoreSource.TabIndex = 2;
            this.gbRestoreSource.Text = "Source for restore";
            // 
            // tlpSource
            // 
            this.tlpSource.AutoSize = true;
            this.tlpSource.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpSource.ColumnCount = 2;
            this.tlpSource.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            this.tlpSource.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpSource.Controls.Add(this.rbDatabase, 0, 0);
            this.tlpSource.Controls.Add(this.cbSourceDatabase, 1, 0);
            this.tlpSource.Controls.Add(this.rbFiles, 0, 1);
            this.tlpSource.Controls.Add(this.tbFiles, 1, 1);
            this.tlpSource.Controls.Add(this.lbFileDatabase, 0, 2);
            this.tlpSource.Controls.Add(this.cbFileDatabase, 1, 2);
            this.tlpSource.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpSource.Location = new System.Drawing.Point(10, 29);
            this.tlpSource.Margin = new System.Windows.Forms.Padding(0);
            this.tlpSource.Name = "tlpSource";
            this.tlpSource.RowCount = 3;
            this.tlpSource.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpSource.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpSource.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpSource.Size = new System.Drawing.Size(583, 76);
            this.tlpSource.TabIndex = 2;
            // 
            // rbDatabase
            // 
            this.rbDatabase.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rbDatabase.EditValue = true;
            this.rbDatabase.Location = new System.Drawing.Point(0, 0);
            this.rbDatabase.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.rbDatabase.Name = "rbDatabase";
            this.rbDatabase.Properties.AutoWidth = true;
            this.rbDatabase.Properties.Caption = "Databa&se:";
            this.rbDatabase.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.rbDatabase.Properties.RadioGroupIndex = 0;
            this.rbDatabase.Size = new System.Drawing.Size(72, 19);
            this.rbDatabase.TabIndex = 3;
            this.rbDatabase.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            // 
            // cbSourceDatabase
            // 
            this.cbSourceDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbSourceDatabase.Location = new System.Drawing.Point(150, 0);
            this.cbSourceDatabase.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.cbSourceDatabase.Name = "cbSourceDatabase";
            this.cbSourceDatabase.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbSourceDatabase.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbSourceDatabase.Size = new System.Drawing.Size(433, 20);
            this.cbSourceDatabase.TabIndex = 4;
            this.cbSourceDatabase.EditValueChanged += new System.EventHandler(this.cbSourceDatabase_EditValueChanged);
            // 
            // rbFiles
            // 
            this.rbFiles.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rbFiles.Location = new System.Drawing.Point(0, 28);
            this.rbFiles.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.rbFiles.Name = "rbFiles";
            this.rbFiles.Properties.AutoWidth = true;
            this.rbFiles.Properties.Caption = "&Files:";
            this.rbFiles.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.rbFiles.Properties.RadioGroupIndex = 0;
            this.rbFiles.Size = new System.Drawing.Size(47, 19);
            this.rbFiles.TabIndex = 5;
            this.rbFiles.TabStop = false;
            this.rbFiles.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            // 
            // tbFiles
            // 
            this.tbFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbFiles.Location = new System.Drawing.Point(150, 28);
            this.tbFiles.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.tbFiles.Name = "tbFiles";
            this.tbFiles.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.tbFiles.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            this.tbFiles.Size = new System.Drawing.Size(433, 20);
            this.tbFiles.TabIndex = 6;
            this.tbFiles.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.tbFiles_ButtonClick);
            this.tbFiles.Validating += new System.ComponentModel.CancelEventHandler(this.tbFiles_Validating);
            // 
            // lbFileDatabase
            // 
            this.lbFileDatabase.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbFileDatabase.Location = new System.Drawing.Point(16, 59);
            this.lbFileDatabase.Margin = new System.Windows.Forms.Padding(16, 0, 0, 0);
            this.lbFileDatabase.Name = "lbFileDatabase";
            this.lbFileDatabase.Size = new System.Drawing.Size(50, 13);
            this.lbFileDatabase.TabIndex = 7;
            this.lbFileDatabase.Text = "D&atabase:";
            // 
            // cbFileDatabase
            // 
            this.cbFileDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbFileDatabase.Location = new System.Drawing.Point(150, 56);
            this.cbFileDatabase.Margin = new System.Windows.Forms.Padding(0);
            this.cbFileDatabase.Name = "cbFileDatabase";
            this.cbFileDatabase.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbFileDatabase.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbFileDatabase.Size = new System.Drawing.Size(433, 20);
            this.cbFileDatabase.TabIndex = 8;
            this.cbFileDatabase.EditValueChanged += new System.EventHandler(this.cbFileDatabase_EditValueChanged);
            // 
            // gbRestoreTarget
            // 
            this.gbRestoreTarget.AutoSize = true;
            this.gbRestoreTarget.Controls.Add(this.tlpTarget);
            this.gbRestoreTarget.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbRestoreTarget.Location = new System.Drawing.Point(0, 199);
            this.gbRestoreTarget.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.gbRestoreTarget.Name = "gbRestoreTarget";
            this.gbRestoreTarget.Padding = new System.Windows.Forms.Padding(8);
            this.gbRestoreTarget.Size = new System.Drawing.Size(603, 87);
            this.gbRestoreTarget.TabIndex = 3;
            this.gbRestoreTarget.Text = "Destination to restore";
            // 
            // tlpTarget
            // 
            this.tlpTarget.AutoSize = true;
            this.tlpTarget.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpTarget.ColumnCount = 2;
            this.tlpTarget.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            this.tlpTarget.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTarget.Controls.Add(this.lbTargetDatabase, 0, 0);
            this.tlpTarget.Controls.Add(this.cbTargetDatabase, 1, 0);
            this.tlpTarget.Controls.Add(this.lbRestoreTo, 0, 1);
            this.tlpTarget.Controls.Add(this.edRestoreTo, 1, 1);
            this.tlpTarget.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpTarget.Location = new System.Drawing.Point(10, 29);
            this.tlpTarget.Name = "tlpTarget";
            this.tlpTarget.RowCount = 2;
            this.tlpTarget.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTarget.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTarget.Size = new System.Drawing.Size(583, 48);
            this.tlpTarget.TabIndex = 9;
            // 
            // lbTargetDatabase
            // 
            this.lbTargetDatabase.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbTargetDatabase.Location = new System.Drawing.Point(0, 3);
            this.lbTargetDatabase.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.lbTargetDatabase.Name = "lbTargetDatabase";
            this.lbTargetDatabase.Size = new System.Drawing.Size(50, 13);
            this.lbTargetDatabase.TabIndex = 10;
            this.lbTargetDatabase.Text = "&Database:";
            // 
            // cbTargetDatabase
            // 
            this.cbTargetDatabase.CanBeEmpty = true;
            this.cbTargetDatabase.ClearOnActiveItem = true;
            this.cbTargetDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbTargetDatabase.Initialized = false;
            this.cbTargetDatabase.Location = new System.Drawing.Point(150, 0);
            this.cbTargetDatabase.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.cbTargetDatabase.Name = "cbTargetDatabase";
            this.cbTargetDatabase.Properties.AutoComplete = false;
            this.cbTargetDatabase.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbTargetDatabase.Size = new System.Drawing.Size(433, 20);
            this.cbTargetDatabase.TabIndex = 11;
            this.cbTargetDatabase.EditValueChanged += new System.EventHandler(this.cbTargetDatabase_EditValueChanged);
            // 
            // lbRestoreTo
            // 
            this.lbRestoreTo.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbRestoreTo.Location = new System.Drawing.Point(0, 31);
            this.lbRestoreTo.Margin = new System.Windows.Forms.Padding(0);
            this.lbRestoreTo.Name = "lbRestoreTo";
            this.lbRestoreTo.Size = new System.Drawing.Size(55, 13);
            this.lbRestoreTo.TabIndex = 12;
            this.lbRestoreTo.Text = "Rest&ore to:";
            // 
            // edRestoreTo
            // 
            this.edRestoreTo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edRestoreTo.EditValue = new System.DateTime(2014, 9, 30, 0, 0, 0, 0);
            this.edRestoreTo.Location = new System.Drawing.Point(150, 28);
            this.edRestoreTo.Margin = new System.Windows.Forms.Padding(0);
            this.edRestoreTo.Name = "edRestoreTo";
            this.edRestoreTo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.edRestoreTo.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.edRestoreTo.Size = new System.Drawing.Size(433, 20);
            this.edRestoreTo.TabIndex = 13;
            this.edRestoreTo.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.edRestoreTo_CloseUp);
            // 
            // gbBackupSet
            // 
            this.gbBackupSet.Controls.Add(this.gcBackupSet);
            this.gbBackupSet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbBackupSet.Location = new System.Drawing.Point(0, 294);
            this.gbBackupSet.Margin = new System.Windows.Forms.Padding(0);
            this.gbBackupSet.Name = "gbBackupSet";
            this.gbBackupSet.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.gbBackupSet.Size = new System.Drawing.Size(603, 184);
            this.gbBackupSet.TabIndex = 4;
            this.gbBackupSet.Text = "Back&up set to restore";
            // 
            // gcBackupSet
            // 
            this.gcBackupSet.CurrentPageOffset = 0;
            this.gcBackupSet.DataSource = this.gridTable;
            this.gcBackupSet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcBackupSet.EditImmediatelly = false;
            this.gcBackupSet.Location = new System.Drawing.Point(2, 24);
            this.gcBackupSet.MainView = this.gvMainView;
            this.gcBackupSet.Name = "gcBackupSet";
            this.gcBackupSet.PopupMenu = null;
            this.gcBackupSet.Size = new System.Drawing.Size(599, 158);
            this.gcBackupSet.TabIndex = 11;
            this.gcBackupSet.UseDisabledStatePainter = false;
            this.gcBackupSet.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvMainView});
            // 
            // gridTable
            // 
            this.gridTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.clRestore,
            this.clName,
            this.clType,
            this.clStartDate,
            this.clFinishDate,
            this.clSize,
            this.clDatabase,
            this.clServer,
            this.clUserName,
            this.clPosition,
            this.clBackupSet});
            // 
            // clRestore
            // 
            this.clRestore.Caption = "Restore";
            this.clRestore.DataType = typeof(bool);
            // 
            // clName
            // 
            this.clName.Caption = "Name";
            // 
            // clType
            // 
            this.clType.Caption = "Type";
            // 
            // clStartDate
            // 
            this.clStartDate.Caption = "Start Date";
            this.clStartDate.DataType = typeof(System.DateTime);
            // 
            // clFinishDate
            // 
            this.clFinishDate.Caption = "Finish Date";
            this.clFinishDate.DataType = typeof(System.DateTime);
            // 
            // clSize
            // 
            this.clSize.Caption = "Size";
            this.clSize.DataType = typeof(decimal);
            // 
            // clDatabase
            // 
            this.clDatabase.Caption = "Database";
            // 
            // clServer
            // 
            this.clServer.Caption = "Server";
            // 
            // clUserName
            // 
            this.clUserName.Caption = "User Name";
            // 
            // clPosition
            // 
            this.clPosition.Caption = "Position";
            this.clPosition.DataType = typeof(int);
            // 
            // clBackupSet
            // 
            this.clBackupSet.DataType = typeof(BackupSetInfo);
            // 
            // gvMainView
            // 
            this.gvMainView.AllowEditorNullInput = false;
            this.gvMainView.AllowReorderingDuringCustomization = false;
            this.gvMainView.AlwaysShowHint = true;
            this.gvMainView.BestFitMaxColumnsCount = ((ushort)(0));
            this.gvMainView.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
            this.gvMainView.DoubleClickSupressesClick = false;
            this.gvMainView.GridControl = this.gcBackupSet;
            this.gvMainView.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;
            this.gvMainView.KeepSelection = false;
            this.gvMainView.Name = "gvMainView";
            this.gvMainView.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDown;
            this.gvMainView.OptionsCustomization.AllowFilter = false;
            this.gvMainView.OptionsCustomization.AllowGroup = false;
            this.gvMainView.OptionsCustomization.AllowSort = false;
            this.gvMainView.OptionsMenu.EnableColumnMenu = false;
            this.gvMainView.OptionsMenu.EnableFooterMenu = false;
            this.gvMainView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gvMainView.OptionsView.ColumnAutoWidth = false;
            this.gvMainView.OptionsView.RowAutoHeight = true;
            this.gvMainView.OptionsView.ShowGroupPanel = false;
            this.gvMainView.OptionsView.ShowIndicator = false;
            this.gvMainView.UseGdiPlusPainter = false;
            this.gvMainView.ShownEditor += new System.EventHandler(this.gvMainView_ShownEditor);
            this.gvMainView.HiddenEditor += new System.EventHandler(this.gvMainView_HiddenEditor);
            this.gvMainView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvMainView_CellValueChanged);
            this.gvMainView.CustomRowFilter += new DevExpress.XtraGrid.Views.Base.RowFilterEventHandler(this.gvMainView_CustomRowFilter);
            // 
            // waitControl
            // 
            this.waitControl.Active = false;
            this.waitControl.AutoSize = true;
            this.waitControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.waitControl.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.waitControl.Description = "";
            this.waitControl.DrawBorder = true;
            this.waitControl.Location = new System.Drawing.Point(0, 0);
            this.waitControl.Margin = new System.Windows.Forms.Padding(0);
            this.waitControl.Name = "waitControl";
            this.waitControl.Padding = new System.Windows.Forms.Padding(1);
            this.waitControl.Size = new System.Drawing.Size(148, 40);
            this.waitControl.TabIndex = 5;
            this.waitControl.Visible = false;
            this.waitControl.SizeChanged += new System.EventHandler(this.waitControl_SizeChanged);
            // 
            // SourceTargetRestorePage
            // 
            this.Controls.Add(this.waitControl);
            this.Controls.Add(this.tlpMain);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "SourceTargetRestorePage";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.Size = new System.Drawing.Size(619, 494);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gbRestoreSource)).EndInit();
            this.gbRestoreSource.ResumeLayout(false);
            this.gbRestoreSource.PerformLayout();
            this.tlpSource.ResumeLayout(false);
            this.tlpSource.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rbDatabase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbDatabase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSourceDatabase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSourceDatabase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbFiles.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbFiles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbFiles.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbFiles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbFileDatabase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbFileDatabase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbRestoreTarget)).EndInit();
            this.gbRestoreTarget.ResumeLayout(false);
            this.gbRestoreTarget.PerformLayout();
            this.tlpTarget.ResumeLayout(false);
            this.tlpTarget.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbTargetDatabase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbTargetDatabase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRestoreTo.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRestoreTo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRestoreTo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbBackupSet)).EndInit();
            this.gbBackupSet.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gcBackupSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvMainView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
