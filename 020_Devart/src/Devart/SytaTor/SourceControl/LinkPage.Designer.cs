namespace Devart.SytaTor.SourceControl
{
	partial class LinkPage
	{
		private System.Windows.Forms.TableLayoutPanel tlpLayout;
		private DevExpress.XtraEditors.GroupControl gbModel;
		private System.Windows.Forms.TableLayoutPanel tlpModel;
		private System.Windows.Forms.PictureBox pbDedicated;
		private System.Windows.Forms.PictureBox pbShared;
		private DevExpress.XtraEditors.CheckEdit rbDedicated;
		private DevExpress.XtraEditors.CheckEdit rbShared;
		private DevExpress.XtraEditors.LabelControl lbDedicatedDescription;
		private DevExpress.XtraEditors.LabelControl lbSharedDescription;
		private Devart.Shell.Controls.ImageComboBoxWithActiveItem versionControlSelectorControl;
		private System.Windows.Forms.TableLayoutPanel tlpLinkPanel;
		private DevExpress.XtraEditors.LabelControl lbConnection;
		private Devart.SytaTor.Controls.ConnectionComboBox cbConnection;
		private DevExpress.XtraEditors.LabelControl lbDatabase;
		private Devart.SytaTor.Controls.DatabaseComboBox cbDatabase;
		private DevExpress.XtraEditors.LabelControl lbSourceControlRepository;
		private DevExpress.XtraEditors.LabelControl lbVersionControlType;
		private DevExpress.XtraEditors.TextEdit edVersionControlType;
		private System.Windows.Forms.PictureBox pbSource;
		private System.Windows.Forms.PictureBox pbLink;
		private System.Windows.Forms.PictureBox pbTarget;

		private void InitializeComponent()
		{
			this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
			this.tlpLinkPanel = new System.Windows.Forms.TableLayoutPanel();
			this.lbConnection = new DevExpress.XtraEditors.LabelControl();
			this.cbConnection = new Devart.SytaTor.Controls.ConnectionComboBox();
			this.lbDatabase = new DevExpress.XtraEditors.LabelControl();
			this.cbDatabase = new Devart.SytaTor.Controls.DatabaseComboBox();
			this.lbSourceControlRepository = new DevExpress.XtraEditors.LabelControl();
			this.versionControlSelectorControl = new Devart.Shell.Controls.ImageComboBoxWithActiveItem();
			this.lbVersionControlType = new DevExpress.XtraEditors.LabelControl();
			this.edVersionControlType = new DevExpress.XtraEditors.TextEdit();
			this.pbSource = new System.Windows.Forms.PictureBox();
			this.pbLink = new System.Windows.Forms.PictureBox();
			this.pbTarget = new System.Windows.Forms.PictureBox();
			this.gbModel = new DevExpress.XtraEditors.GroupControl();
			this.tlpModel = new System.Windows.Forms.TableLayoutPanel();
			this.pbDedicated = new System.Windows.Forms.PictureBox();
			this.pbShared = new System.Windows.Forms.PictureBox();
			this.rbDedicated = new DevExpress.XtraEditors.CheckEdit();
			this.rbShared = new DevExpress.XtraEditors.CheckEdit();
			this.lbDedicatedDescription = new DevExpress.XtraEditors.LabelControl();
			this.lbSharedDescription = new DevExpress.XtraEditors.LabelControl();
			this.tlpLayout.SuspendLayout();
			this.tlpLinkPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbConnection)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbConnection.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbDatabase)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbDatabase.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.versionControlSelectorControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.versionControlSelectorControl.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLink)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbTarget)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gbModel)).BeginInit();
			this.gbModel.SuspendLayout();
			this.tlpModel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbDedicated)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbShared)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbDedicated)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbDedicated.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbShared)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbShared.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// tlpLayout
			// 
			this.tlpLayout.ColumnCount = 1;
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpLayout.Controls.Add(this.tlpLinkPanel, 0, 0);
			this.tlpLayout.Controls.Add(this.gbModel, 0, 1);
			this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpLayout.Location = new System.Drawing.Point(8, 8);
			this.tlpLayout.Name = "tlpLayout";
			this.tlpLayout.RowCount = 3;
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.Size = new System.Drawing.Size(488, 379);
			this.tlpLayout.TabIndex = 8;
			// 
			// tlpLinkPanel
			// 
			this.tlpLinkPanel.AutoSize = true;
			this.tlpLinkPanel.ColumnCount = 5;
			this.tlpLinkPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpLinkPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpLinkPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpLinkPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpLinkPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpLinkPanel.Controls.Add(this.lbConnection, 0, 0);
			this.tlpLinkPanel.Controls.Add(this.cbConnection, 0, 1);
			this.tlpLinkPanel.Controls.Add(this.lbDatabase, 0, 2);
			this.tlpLinkPanel.Controls.Add(this.cbDatabase, 0, 3);
			this.tlpLinkPanel.Controls.Add(this.lbSourceControlRepository, 4, 0);
			this.tlpLinkPanel.Controls.Add(this.versionControlSelectorControl, 4, 1);
			this.tlpLinkPanel.Controls.Add(this.lbVersionControlType, 4, 2);
			this.tlpLinkPanel.Controls.Add(this.edVersionControlType, 4, 3);
			this.tlpLinkPanel.Controls.Add(this.pbSource, 1, 0);
			this.tlpLinkPanel.Controls.Add(this.pbLink, 2, 0);
			this.tlpLinkPanel.Controls.Add(this.pbTarget, 3, 0);
			this.tlpLinkPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpLinkPanel.Location = new System.Drawing.Point(3, 3);
			this.tlpLinkPanel.Name = "tlpLinkPanel";
			this.tlpLinkPanel.RowCount = 4;
			this.tlpLinkPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLinkPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLinkPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLinkPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLinkPanel.Size = new System.Drawing.Size(482, 88);
			this.tlpLinkPanel.TabIndex = 0;
			// 
			// lbConnection
			// 
			this.lbConnection.Location = new System.Drawing.Point(0, 0);
			this.lbConnection.Margin = new System.Windows.Forms.Padding(0);
			this.lbConnection.Name = "lbConnection";
			this.lbConnection.Size = new System.Drawing.Size(58, 13);
			this.lbConnection.TabIndex = 0;
			this.lbConnection.Text = "&Connection:";
			// 
			// cbConnection
			// 
			this.cbConnection.CanBeEmpty = false;
			this.cbConnection.ClearOnActiveItem = true;
			this.cbConnection.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cbConnection.Initialized = false;
			this.cbConnection.Location = new System.Drawing.Point(0, 17);
			this.cbConnection.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.cbConnection.Name = "cbConnection";
			this.cbConnection.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbConnection.Provider = new System.Guid("00000000-0000-0000-0000-000000000000");
			this.cbConnection.Size = new System.Drawing.Size(177, 20);
			this.cbConnection.TabIndex = 1;
			this.cbConnection.UseBinding = true;
			// 
			// lbDatabase
			// 
			this.lbDatabase.Location = new System.Drawing.Point(0, 45);
			this.lbDatabase.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.lbDatabase.Name = "lbDatabase";
			this.lbDatabase.Size = new System.Drawing.Size(50, 13);
			this.lbDatabase.TabIndex = 2;
			this.lbDatabase.Text = "D&atabase:";
			// 
			// cbDatabase
			// 
			this.cbDatabase.CanBeEmpty = true;
			this.cbDatabase.ClearOnActiveItem = true;
			this.cbDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cbDatabase.Initialized = false;
			this.cbDatabase.Location = new System.Drawing.Point(0, 62);
			this.cbDatabase.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.cbDatabase.Name = "cbDatabase";
			this.cbDatabase.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbDatabase.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.cbDatabase.Size = new System.Drawing.Size(177, 20);
			this.cbDatabase.TabIndex = 3;
			this.cbDatabase.UseBinding = true;
			// 
			// lbSourceControlRepository
			// 
			this.lbSourceControlRepository.Location = new System.Drawing.Point(305, 0);
			this.lbSourceControlRepository.Margin = new System.Windows.Forms.Padding(0);
			this.lbSourceControlRepository.Name = "lbSourceControlRepository";
			this.lbSourceControlRepository.Size = new System.Drawing.Size(125, 13);
			this.lbSourceControlRepository.TabIndex = 4;
			this.lbSourceControlRepository.Text = "Source control &repository:";
			// 
			// versionControlSelectorControl
			// 
			this.versionControlSelectorControl.CanBeEmpty = false;
			this.versionControlSelectorControl.ClearOnActiveItem = true;
			this.versionControlSelectorControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.versionControlSelectorControl.Initialized = false;
			this.versionControlSelectorControl.Location = new System.Drawing.Point(305, 17);
			this.versionControlSelectorControl.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.versionControlSelectorControl.Name = "versionControlSelectorControl";
			this.versionControlSelectorControl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown),
				new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus),
				new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});
			this.versionControlSelectorControl.Properties.ShowToolTipForTrimmedText = DevExpress.Utils.DefaultBoolean.True;
			this.versionControlSelectorControl.Size = new System.Drawing.Size(177, 20);
			this.versionControlSelectorControl.TabIndex = 5;
			this.versionControlSelectorControl.UseBinding = true;
			this.versionControlSelectorControl.ActiveItemPressed += new System.EventHandler<Devart.Shell.Controls.ActiveItemPressedEventArgs>(this.OnRepository_ActiveItemPressed);
			this.versionControlSelectorControl.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.OnRepository_ButtonPressed);
			// 
			// lbVersionControlType
			// 
			this.lbVersionControlType.Name = "lbVersionControlType";
			this.lbVersionControlType.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.lbVersionControlType.Size = new System.Drawing.Size(125, 13);
			this.lbVersionControlType.TabIndex = 6;
			// 
			// edVersionControlType
			// 
			this.edVersionControlType.Name = "edVersionControlType";
			this.edVersionControlType.Dock = System.Windows.Forms.DockStyle.Fill;
			this.edVersionControlType.Enabled = false;
			this.edVersionControlType.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.edVersionControlType.TabIndex = 7;
			// 
			// pbSource
			// 
			this.pbSource.Dock = System.Windows.Forms.DockStyle.Left;
			this.pbSource.Location = new System.Drawing.Point(177, 0);
			this.pbSource.Margin = new System.Windows.Forms.Padding(0);
			this.pbSource.Name = "pbSource";
			this.tlpLinkPanel.SetRowSpan(this.pbSource, 4);
			this.pbSource.Size = new System.Drawing.Size(40, 88);
			this.pbSource.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbSource.TabIndex = 5;
			this.pbSource.TabStop = false;
			// 
			// pbLink
			// 
			this.pbLink.Dock = System.Windows.Forms.DockStyle.Left;
			this.pbLink.Location = new System.Drawing.Point(217, 0);
			this.pbLink.Margin = new System.Windows.Forms.Padding(0);
			this.pbLink.Name = "pbLink";
			this.tlpLinkPanel.SetRowSpan(this.pbLink, 4);
			this.pbLink.Size = new System.Drawing.Size(40, 88);
			this.pbLink.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbLink.TabIndex = 6;
			this.pbLink.TabStop = false;
			// 
			// pbTarget
			// 
			this.pbTarget.Dock = System.Windows.Forms.DockStyle.Left;
			this.pbTarget.Location = new System.Drawing.Point(257, 0);
			this.pbTarget.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.pbTarget.Name = "pbTarget";
			this.tlpLinkPanel.SetRowSpan(this.pbTarget, 4);
			this.pbTarget.Size = new System.Drawing.Size(40, 88);
			this.pbTarget.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbTarget.TabIndex = 7;
			this.pbTarget.TabStop = false;
			// 
			// gbModel
			// 
			this.gbModel.AutoSize = true;
			this.gbModel.Controls.Add(this.tlpModel);
			this.gbModel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbModel.Location = new System.Drawing.Point(0, 102);
			this.gbModel.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.gbModel.Name = "gbModel";
			this.gbModel.Padding = new System.Windows.Forms.Padding(8);
			this.gbModel.Size = new System.Drawing.Size(488, 167);
			this.gbModel.TabIndex = 6;
			this.gbModel.Text = "Database development &model";
			// 
			// tlpModel
			// 
			this.tlpModel.AutoSize = true;
			this.tlpModel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpModel.ColumnCount = 2;
			this.tlpModel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpModel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpModel.Controls.Add(this.pbDedicated, 0, 0);
			this.tlpModel.Controls.Add(this.pbShared, 0, 2);
			this.tlpModel.Controls.Add(this.rbDedicated, 1, 0);
			this.tlpModel.Controls.Add(this.rbShared, 1, 2);
			this.tlpModel.Controls.Add(this.lbDedicatedDescription, 1, 1);
			this.tlpModel.Controls.Add(this.lbSharedDescription, 1, 3);
			this.tlpModel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpModel.Location = new System.Drawing.Point(10, 29);
			this.tlpModel.Name = "tlpModel";
			this.tlpModel.RowCount = 4;
			this.tlpModel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpModel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpModel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpModel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpModel.Size = new System.Drawing.Size(468, 128);
			this.tlpModel.TabIndex = 0;
			// 
			// pbDedicated
			// 
			this.pbDedicated.Location = new System.Drawing.Point(0, 0);
			this.pbDedicated.Margin = new System.Windows.Forms.Padding(0);
			this.pbDedicated.Name = "pbDedicated";
			this.tlpModel.SetRowSpan(this.pbDedicated, 2);
			this.pbDedicated.Size = new System.Drawing.Size(64, 64);
			this.pbDedicated.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbDedicated.TabIndex = 0;
			this.pbDedicated.TabStop = false;
			// 
			// pbShared
			// 
			this.pbShared.Location = new System.Drawing.Point(0, 64);
			this.pbShared.Margin = new System.Windows.Forms.Padding(0);
			this.pbShared.Name = "pbShared";
			this.tlpModel.SetRowSpan(this.pbShared, 2);
			this.pbShared.Size = new System.Drawing.Size(64, 64);
			this.pbShared.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbShared.TabIndex = 1;
			this.pbShared.TabStop = false;
			// 
			// rbDedicated
			// 
			this.rbDedicated.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.rbDedicated.EditValue = true;
			this.rbDedicated.Location = new System.Drawing.Point(68, 8);
			this.rbDedicated.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
			this.rbDedicated.Name = "rbDedicated";
			this.rbDedicated.Properties.AutoWidth = true;
			this.rbDedicated.Properties.Caption = "&Dedicated";
			this.rbDedicated.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbDedicated.Properties.RadioGroupIndex = 1;
			this.rbDedicated.Size = new System.Drawing.Size(70, 19);
			this.rbDedicated.TabIndex = 2;
			this.rbDedicated.CheckedChanged += new System.EventHandler(this.OnWorkflowSelected);
			// 
			// rbShared
			// 
			this.rbShared.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.rbShared.Location = new System.Drawing.Point(68, 72);
			this.rbShared.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
			this.rbShared.Name = "rbShared";
			this.rbShared.Properties.AutoWidth = true;
			this.rbShared.Properties.Caption = "&Shared";
			this.rbShared.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbShared.Properties.RadioGroupIndex = 1;
			this.rbShared.Size = new System.Drawing.Size(56, 19);
			this.rbShared.TabIndex = 3;
			this.rbShared.TabStop = false;
			this.rbShared.CheckedChanged += new System.EventHandler(this.OnWorkflowSelected);
			// 
			// lbDedicatedDescription
			// 
			this.lbDedicatedDescription.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
			this.lbDedicatedDescription.Location = new System.Drawing.Point(72, 35);
			this.lbDedicatedDescription.Margin = new System.Windows.Forms.Padding(8);
			this.lbDedicatedDescription.Name = "lbDedicatedDescription";
			this.lbDedicatedDescription.Size = new System.Drawing.Size(286, 13);
			this.lbDedicatedDescription.TabIndex = 4;
			this.lbDedicatedDescription.Text = "Each developer will work on his own copy of the database";
			// 
			// lbSharedDescription
			// 
			this.lbSharedDescription.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
			this.lbSharedDescription.Location = new System.Drawing.Point(72, 99);
			this.lbSharedDescription.Margin = new System.Windows.Forms.Padding(8);
			this.lbSharedDescription.Name = "lbSharedDescription";
			this.lbSharedDescription.Size = new System.Drawing.Size(248, 13);
			this.lbSharedDescription.TabIndex = 5;
			this.lbSharedDescription.Text = "All developers will work on a single shared database";
			// 
			// LinkPage
			// 
			this.Controls.Add(this.tlpLayout);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "LinkPage";
			this.Padding = new System.Windows.Forms.Padding(8);
			this.Size = new System.Drawing.Size(504, 395);
			this.tlpLayout.ResumeLayout(false);
			this.tlpLayout.PerformLayout();
			this.tlpLinkPanel.ResumeLayout(false);
			this.tlpLinkPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbConnection.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbConnection)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbDatabase.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbDatabase)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.versionControlSelectorControl.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.versionControlSelectorControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLink)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbTarget)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gbModel)).EndInit();
			this.gbModel.ResumeLayout(false);
			this.gbModel.PerformLayout();
			this.tlpModel.ResumeLayout(false);
			this.tlpModel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbDedicated)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbShared)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbDedicated.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbDedicated)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbShared.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbShared)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
