using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.Wizards.SqlServer
{
	internal partial class FilesRestorePage
	{
		private DataTable gridTable;
		private DataColumn clLogicalFileName;
		private DataColumn clFileType;
		private DataColumn clOrigFileName;
		private DataColumn clRestoreAs;

		private GroupControl gbRestoreFiles;
		private System.Windows.Forms.TableLayoutPanel tlpMain;
		private CheckGroupControl gbRelocateDatabase;
		private System.Windows.Forms.TableLayoutPanel tlpRelocateDatabase;
		private CustomGridControl gcFiles;
		private CustomGridView gvMainView;
		private DevExpress.XtraEditors.LabelControl lbDataFileFolder;
		private DevExpress.XtraEditors.ButtonEdit edDataFileFolder;
		private DevExpress.XtraEditors.LabelControl lbLogFileFolder;
		private DevExpress.XtraEditors.ButtonEdit edLogFileFolder;
		private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit riRestorAsEdit;
		private DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule conditionValidationRule1;
		private DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule conditionValidationRule2;
		private DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule cvrDataNotBlank;
		private DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule cvrLogNotBlank;
		private DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider vpFilesPath;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components;

		/// <summary>
		/// Component initialization
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.conditionValidationRule1 = new DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule();
			this.conditionValidationRule2 = new DevExpress.XtraEditors.DXErrorProvider.ConditionValidationRule();
			this.gbRestoreFiles = new GroupControl();
			this.gcFiles = new CustomGridControl();
			this.gridTable = new DataTable();
			this.clLogicalFileName = new DataColumn();
			this.clFileType = new DataColumn();
			this.clOrigFileName = new DataColumn();
			this.clRestoreAs = new DataColumn();
			this.gvMainView = new CustomGridView();
			this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
			this.gbRelocateDatabase = new CheckGroupControl();
			this.tlpRelocateDatabase = new System.Windows.Forms.TableLayoutPanel();
			this.lbDataFileFolder = new DevExpress.XtraEditors.LabelControl();
			this.edDataFileFolder = new DevExpress.XtraEditors.ButtonEdit();
			this.lbLogFileFolder = new DevExpress.XtraEditors.LabelControl();
			this.edLogFileFolder = new DevExpress.XtraEditors.ButtonEdit();
			this.riRestorAsEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
			this.vpFilesPath = new DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.gbRestoreFiles)).BeginInit();
			this.gbRestoreFiles.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gcFiles)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridTable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvMainView)).BeginInit();
			this.tlpMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gbRelocateDatabase)).BeginInit();
			this.gbRelocateDatabase.SuspendLayout();
			this.tlpRelocateDatabase.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edDataFileFolder)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edDataFileFolder.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edLogFileFolder)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edLogFileFolder.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.riRestorAsEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.vpFilesPath)).BeginInit();
			this.SuspendLayout();
			// 
			// gbRestoreFiles
			// 
			this.gbRestoreFiles.Controls.Add(this.gcFiles);
			this.gbRestoreFiles.Dock = DockStyle.Fill;
			this.gbRestoreFiles.Location = new Point(0, 95);
			this.gbRestoreFiles.Margin = new Padding(0);
			this.gbRestoreFiles.Name = "gbRestoreFiles";
			this.gbRestoreFiles.Size = new Size(510, 269);
			this.gbRestoreFiles.TabIndex = 1;
			this.gbRestoreFiles.Text = "Re&store database files as";
			// 
			// gcFiles
			// 
			this.gcFiles.CurrentPageOffset = 0;
			this.gcFiles.DataSource = this.gridTable;
			this.gcFiles.Dock = DockStyle.Fill;
			this.gcFiles.EditImmediatelly = false;
			this.gcFiles.Location = new Point(2, 21);
			this.gcFiles.MainView = this.gvMainView;
			this.gcFiles.Name = "gcFiles";
			this.gcFiles.PopupMenu = null;
			this.gcFiles.Size = new Size(506, 246);
			this.gcFiles.TabIndex = 6;
			this.gcFiles.UseDisabledStatePainter = false;
			this.gcFiles.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
			this.gvMainView});
			this.gridTable.Columns.AddRange(new DataColumn[] {
			this.clLogicalFileName,
			this.clFileType,
			this.clOrigFileName,
			this.clRestoreAs});
			this.gridTable.ColumnChanged += new System.Data.DataColumnChangeEventHandler(this.gridTable_ColumnChanged);
			// 
			// clLogicalFileName
			// 
			this.clLogicalFileName.Caption = "Logical File Name";
			// 
			// clFileType
			// 
			this.clFileType.Caption = "File Type";
			// 
			// clOrigFileName
			// 
			this.clOrigFileName.Caption = "Original File Name";
			// 
			// clRestoreAs
			// 
			this.clRestoreAs.Caption = "Restore As";
			// 
			// gvMainView
			// 
			this.gvMainView.AllowEditorNullInput = false;
			this.gvMainView.AllowReorderingDuringCustomization = false;
			this.gvMainView.AlwaysShowHint = true;
			this.gvMainView.BestFitMaxColumnsCount = ((ushort)(0));
			this.gvMainView.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
			this.gvMainView.DoubleClickSupressesClick = false;
			this.gvMainView.GridControl = this.gcFiles;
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
			// 
			// tlpMain
			// 
			this.tlpMain.ColumnCount = 1;
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpMain.Controls.Add(this.gbRelocateDatabase, 0, 0);
			this.tlpMain.Controls.Add(this.gbRestoreFiles, 0, 1);
			this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpMain.Location = new System.Drawing.Point(8, 8);
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.RowCount = 2;
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tlpMain.Size = new System.Drawing.Size(510, 364);
			this.tlpMain.TabIndex = 0;
			// 
			// gbRelocateDatabase
			// 
			this.gbRelocateDatabase.AutoSize = true;
			this.gbRelocateDatabase.Checked = false;
			this.gbRelocateDatabase.CheckEditEnabled = true;
			this.gbRelocateDatabase.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.gbRelocateDatabase.Controls.Add(this.tlpRelocateDatabase);
			this.gbRelocateDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbRelocateDatabase.Location = new System.Drawing.Point(0, 0);
			this.gbRelocateDatabase.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.gbRelocateDatabase.Name = "gbRelocateDatabase";
			this.gbRelocateDatabase.Padding = new System.Windows.Forms.Padding(8);
			this.gbRelocateDatabase.Size = new System.Drawing.Size(510, 87);
			this.gbRelocateDatabase.TabIndex = 0;
			this.gbRelocateDatabase.Text = "R&elocate database files to folder";
			this.gbRelocateDatabase.CheckedChanged += new System.EventHandler(this.gbRelocateDatabase_CheckedChanged);
			// 
			// tlpRelocateDatabase
			// 
			this.tlpRelocateDatabase.AutoSize = true;
			this.tlpRelocateDatabase.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpRelocateDatabase.ColumnCount = 2;
			this.tlpRelocateDatabase.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpRelocateDatabase.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpRelocateDatabase.Controls.Add(this.lbDataFileFolder, 0, 0);
			this.tlpRelocateDatabase.Controls.Add(this.edDataFileFolder, 1, 0);
			this.tlpRelocateDatabase.Controls.Add(this.lbLogFileFolder, 0, 1);
			this.tlpRelocateDatabase.Controls.Add(this.edLogFileFolder, 1, 1);
			this.tlpRelocateDatabase.Dock = System.Windows.Forms.DockStyle.Top;
			this.tlpRelocateDatabase.Location = new System.Drawing.Point(10, 29);
			this.tlpRelocateDatabase.Name = "tlpRelocateDatabase";
			this.tlpRelocateDatabase.RowCount = 2;
			this.tlpRelocateDatabase.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpRelocateDatabase.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpRelocateDatabase.Size = new System.Drawing.Size(490, 48);
			this.tlpRelocateDatabase.TabIndex = 1;
			// 
			// lbDataFileFolder
			// 
			this.lbDataFileFolder.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lbDataFileFolder.Location = new System.Drawing.Point(0, 3);
			this.lbDataFileFolder.Margin = new System.Windows.Forms.Padding(0, 0, 4, 8);
			this.lbDataFileFolder.Name = "lbDataFileFolder";
			this.lbDataFileFolder.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
			this.lbDataFileFolder.Size = new System.Drawing.Size(75, 14);
			this.lbDataFileFolder.TabIndex = 2;
			this.lbDataFileFolder.Text = "&Data file folder:";
			// 
			// edDataFileFolder
			// 
			this.edDataFileFolder.Dock = System.Windows.Forms.DockStyle.Fill;
			this.vpFilesPath.SetIconAlignment(this.edDataFileFolder, System.Windows.Forms.ErrorIconAlignment.MiddleRight);
			this.edDataFileFolder.Location = new System.Drawing.Point(79, 0);
			this.edDataFileFolder.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.edDataFileFolder.Name = "edDataFileFolder";
			this.edDataFileFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			this.edDataFileFolder.Size = new System.Drawing.Size(411, 20);
			this.edDataFileFolder.TabIndex = 3;
			this.conditionValidationRule1.ConditionOperator = DevExpress.XtraEditors.DXErrorProvider.ConditionOperator.IsNotBlank;
			this.conditionValidationRule1.ErrorText = "Data file folder is not specified.";
			this.conditionValidationRule1.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Warning;
			this.vpFilesPath.SetValidationRule(this.edDataFileFolder, this.conditionValidationRule1);
			this.edDataFileFolder.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edDataFileFolder_ButtonClick);
			this.edDataFileFolder.EditValueChanged += new System.EventHandler(this.edDataFileFolder_EditValueChanged);
			// 
			// lbLogFileFolder
			// 
			this.lbLogFileFolder.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lbLogFileFolder.Location = new System.Drawing.Point(0, 31);
			this.lbLogFileFolder.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
			this.lbLogFileFolder.Name = "lbLogFileFolder";
			this.lbLogFileFolder.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
			this.lbLogFileFolder.Size = new System.Drawing.Size(69, 14);
			this.lbLogFileFolder.TabIndex = 4;
			this.lbLogFileFolder.Text = "&Log file folder:";
			// 
			// edLogFileFolder
			// 
			this.edLogFileFolder.Dock = System.Windows.Forms.DockStyle.Fill;
			this.vpFilesPath.SetIconAlignment(this.edLogFileFolder, System.Windows.Forms.ErrorIconAlignment.MiddleRight);
			this.edLogFileFolder.Location = new System.Drawing.Point(79, 28);
			this.edLogFileFolder.Margin = new System.Windows.Forms.Padding(0);
			this.edLogFileFolder.Name = "edLogFileFolder";
			this.edLogFileFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			this.edLogFileFolder.Size = new System.Drawing.Size(411, 20);
			this.edLogFileFolder.TabIndex = 5;
			this.conditionValidationRule2.ConditionOperator = DevExpress.XtraEditors.DXErrorProvider.ConditionOperator.IsNotBlank;
			this.conditionValidationRule2.ErrorText = "Log file folder is not specified.";
			this.conditionValidationRule2.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Warning;
			this.vpFilesPath.SetValidationRule(this.edLogFileFolder, this.conditionValidationRule2);
			this.edLogFileFolder.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edLogFileFolder_ButtonClick);
			this.edLogFileFolder.EditValueChanged += new System.EventHandler(this.edLogFileFolder_EditValueChanged);
			// 
			// riRestorAsEdit
			// 
			this.riRestorAsEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton()});
			this.riRestorAsEdit.Name = "riRestorAsEdit";
			this.riRestorAsEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.riRestorAsEdit_ButtonClick);
			// 
			// FilesRestorePage
			// 
			this.Controls.Add(this.tlpMain);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "FilesRestorePage";
			this.Padding = new System.Windows.Forms.Padding(8);
			this.Size = new System.Drawing.Size(526, 380);
			((System.ComponentModel.ISupportInitialize)(this.gbRestoreFiles)).EndInit();
			this.gbRestoreFiles.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gcFiles)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridTable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvMainView)).EndInit();
			this.tlpMain.ResumeLayout(false);
			this.tlpMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gbRelocateDatabase)).EndInit();
			this.gbRelocateDatabase.ResumeLayout(false);
			this.gbRelocateDatabase.PerformLayout();
			this.tlpRelocateDatabase.ResumeLayout(false);
			this.tlpRelocateDatabase.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.edDataFileFolder.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edDataFileFolder)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edLogFileFolder.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edLogFileFolder)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.riRestorAsEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.vpFilesPath)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Initialize all strings in component.
		/// </summary>
		private void InitializeStrings()
		{
			this.gbRestoreFiles.Text = MsSqlRes.FilesRestorePage_gbRestoreFiles_Text;
			this.gbRelocateDatabase.Text = MsSqlRes.FilesRestorePage_gbRelocateDatabase_Text;
			this.lbDataFileFolder.Text = MsSqlRes.FilesRestorePage_lbDataFileFolder_Text;
			this.lbLogFileFolder.Text = MsSqlRes.FilesRestorePage_lbLogFileFolder_Text;
			this.clLogicalFileName.Caption = MsSqlRes.FilesRestorePage_clLogicalFileName_Caption;
			this.clFileType.Caption = MsSqlRes.FilesRestorePage_clFileType_Caption;
			this.clOrigFileName.Caption = MsSqlRes.FilesRestorePage_clOrigFileName_Caption;
			this.clRestoreAs.Caption = MsSqlRes.FilesRestorePage_clRestoreAs_Caption;
			this.conditionValidationRule1.ErrorText = MsSqlRes.FilesRestorePage_conditionValidationRule1_ErrorText;
			this.conditionValidationRule2.ErrorText = MsSqlRes.FilesRestorePage_conditionValidationRule2_ErrorText;
		}
	}
}
