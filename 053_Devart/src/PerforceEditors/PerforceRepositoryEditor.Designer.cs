namespace PerforceEditors
{
	internal partial class PerforceRepositoryEditor
	{
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.TableLayoutPanel tlpUrl;
		private DevExpress.XtraEditors.LabelControl lbServerUrl;
		private DevExpress.XtraEditors.LabelControl lbServerUrlExample;
		private DevExpress.XtraEditors.ComboBoxEdit cbServerUrl;

		private System.Windows.Forms.TableLayoutPanel tlpDatabaseFolderAndName;
		private DevExpress.XtraEditors.LabelControl lbRepositoryName;
		private DevExpress.XtraEditors.TextEdit edRepositoryName;

		private DevExpress.XtraEditors.GroupControl gbWorkspace;
		private System.Windows.Forms.TableLayoutPanel tlpWorkspace;
		private Devart.Shell.Controls.ComboBoxWithActiveItem edWorkspace;
		private DevExpress.XtraEditors.SimpleButton btNewWorkspace;
		private DevExpress.XtraEditors.LabelControl lbSelectedMap;
		private DevExpress.XtraEditors.LookUpEdit cbMapping;

		private System.Windows.Forms.TableLayoutPanel tlpMain;
		private System.Windows.Forms.TableLayoutPanel tlpUserAndPassword;
		private DevExpress.XtraEditors.LabelControl lbUserName;
		private DevExpress.XtraEditors.ComboBoxEdit cbUserName;
		private DevExpress.XtraEditors.LabelControl lbPassword;
		private DevExpress.XtraEditors.TextEdit edPassword;
		private DevExpress.XtraEditors.CheckEdit chkAllowSavingPassword;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			tlpMain = new System.Windows.Forms.TableLayoutPanel();
			tlpUrl = new System.Windows.Forms.TableLayoutPanel();
			lbServerUrl = new DevExpress.XtraEditors.LabelControl();
			lbServerUrlExample = new DevExpress.XtraEditors.LabelControl();
			cbServerUrl = new DevExpress.XtraEditors.ComboBoxEdit();
			tlpUserAndPassword = new System.Windows.Forms.TableLayoutPanel();
			lbUserName = new DevExpress.XtraEditors.LabelControl();
			cbUserName = new DevExpress.XtraEditors.ComboBoxEdit();
			lbPassword = new DevExpress.XtraEditors.LabelControl();
			edPassword = new DevExpress.XtraEditors.TextEdit();
			chkAllowSavingPassword = new DevExpress.XtraEditors.CheckEdit();
			gbWorkspace = new DevExpress.XtraEditors.GroupControl();
			tlpWorkspace = new System.Windows.Forms.TableLayoutPanel();
			edWorkspace = new Devart.Shell.Controls.ComboBoxWithActiveItem();
			btNewWorkspace = new DevExpress.XtraEditors.SimpleButton();
			lbSelectedMap = new DevExpress.XtraEditors.LabelControl();
			cbMapping = new DevExpress.XtraEditors.LookUpEdit();
			tlpDatabaseFolderAndName = new System.Windows.Forms.TableLayoutPanel();
			lbRepositoryName = new DevExpress.XtraEditors.LabelControl();
			edRepositoryName = new DevExpress.XtraEditors.TextEdit();
			tlpMain.SuspendLayout();
			tlpUrl.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)cbServerUrl.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)cbServerUrl).BeginInit();
			tlpUserAndPassword.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)cbUserName.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)cbUserName).BeginInit();
			((System.ComponentModel.ISupportInitialize)edPassword.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)edPassword).BeginInit();
			((System.ComponentModel.ISupportInitialize)chkAllowSavingPassword.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)chkAllowSavingPassword).BeginInit();
			((System.ComponentModel.ISupportInitialize)gbWorkspace).BeginInit();
			gbWorkspace.SuspendLayout();
			tlpWorkspace.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)edWorkspace.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)edWorkspace).BeginInit();
			((System.ComponentModel.ISupportInitialize)cbMapping.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)cbMapping).BeginInit();
			tlpDatabaseFolderAndName.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)edRepositoryName.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)edRepositoryName).BeginInit();
			SuspendLayout();
			// 
			// tlpMain
			// 
			tlpMain.ColumnCount = 1;
			tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpMain.Controls.Add(tlpUrl, 0, 0);
			tlpMain.Controls.Add(tlpUserAndPassword, 0, 1);
			tlpMain.Controls.Add(gbWorkspace, 0, 2);
			tlpMain.Controls.Add(tlpDatabaseFolderAndName, 0, 4);
			tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpMain.Location = new System.Drawing.Point(0, 0);
			tlpMain.Margin = new System.Windows.Forms.Padding(0);
			tlpMain.Name = "tlpMain";
			tlpMain.RowCount = 5;
			tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpMain.Size = new System.Drawing.Size(400, 270);
			tlpMain.TabIndex = 0;
			// 
			// tlpUrl
			// 
			tlpUrl.AutoSize = true;
			tlpUrl.ColumnCount = 2;
			tlpUrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpUrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpUrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpUrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpUrl.Controls.Add(lbServerUrl, 0, 0);
			tlpUrl.Controls.Add(lbServerUrlExample, 1, 0);
			tlpUrl.Controls.Add(cbServerUrl, 0, 1);
			tlpUrl.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpUrl.Location = new System.Drawing.Point(0, 0);
			tlpUrl.Margin = new System.Windows.Forms.Padding(0);
			tlpUrl.Name = "tlpUrl";
			tlpUrl.RowCount = 2;
			tlpUrl.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpUrl.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpUrl.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpUrl.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpUrl.Size = new System.Drawing.Size(400, 37);
			tlpUrl.TabIndex = 0;
			// 
			// lbServerUrl
			// 
			lbServerUrl.Dock = System.Windows.Forms.DockStyle.Fill;
			lbServerUrl.Location = new System.Drawing.Point(0, 0);
			lbServerUrl.Margin = new System.Windows.Forms.Padding(0);
			lbServerUrl.Name = "lbServerUrl";
			lbServerUrl.Size = new System.Drawing.Size(43, 13);
			lbServerUrl.TabIndex = 0;
			lbServerUrl.Text = "P4POR&T:";
			// 
			// lbServerUrlExample
			// 
			lbServerUrlExample.Dock = System.Windows.Forms.DockStyle.Fill;
			lbServerUrlExample.Enabled = false;
			lbServerUrlExample.Location = new System.Drawing.Point(47, 0);
			lbServerUrlExample.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
			lbServerUrlExample.Name = "lbServerUrlExample";
			lbServerUrlExample.Size = new System.Drawing.Size(100, 13);
			lbServerUrlExample.TabIndex = 1;
			lbServerUrlExample.Text = "(e.g. perforce:1666)";
			// 
			// cbServerUrl
			// 
			tlpUrl.SetColumnSpan(cbServerUrl, 2);
			cbServerUrl.Dock = System.Windows.Forms.DockStyle.Fill;
			cbServerUrl.Location = new System.Drawing.Point(0, 17);
			cbServerUrl.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			cbServerUrl.Name = "cbServerUrl";
			cbServerUrl.Properties.AutoComplete = false;
			cbServerUrl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
			cbServerUrl.Size = new System.Drawing.Size(400, 20);
			cbServerUrl.TabIndex = 2;
			cbServerUrl.QueryPopUp += cbServerUrl_QueryPopUp;
			// 
			// tlpUserAndPassword
			// 
			tlpUserAndPassword.AutoSize = true;
			tlpUserAndPassword.ColumnCount = 2;
			tlpUserAndPassword.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tlpUserAndPassword.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tlpUserAndPassword.Controls.Add(lbUserName, 0, 0);
			tlpUserAndPassword.Controls.Add(cbUserName, 0, 1);
			tlpUserAndPassword.Controls.Add(lbPassword, 1, 0);
			tlpUserAndPassword.Controls.Add(edPassword, 1, 1);
			tlpUserAndPassword.Controls.Add(chkAllowSavingPassword, 1, 2);
			tlpUserAndPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpUserAndPassword.Location = new System.Drawing.Point(0, 37);
			tlpUserAndPassword.Margin = new System.Windows.Forms.Padding(0);
			tlpUserAndPassword.Name = "tlpUserAndPassword";
			tlpUserAndPassword.RowCount = 3;
			tlpUserAndPassword.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpUserAndPassword.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpUserAndPassword.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpUserAndPassword.Size = new System.Drawing.Size(400, 72);
			tlpUserAndPassword.TabIndex = 2;
			// 
			// lbUserName
			// 
			lbUserName.Dock = System.Windows.Forms.DockStyle.Fill;
			lbUserName.Location = new System.Drawing.Point(0, 8);
			lbUserName.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			lbUserName.Name = "lbUserName";
			lbUserName.Size = new System.Drawing.Size(52, 13);
			lbUserName.TabIndex = 0;
			lbUserName.Text = "Userna&me:";
			// 
			// cbUserName
			// 
			cbUserName.Dock = System.Windows.Forms.DockStyle.Fill;
			cbUserName.Location = new System.Drawing.Point(0, 25);
			cbUserName.Margin = new System.Windows.Forms.Padding(0, 4, 4, 0);
			cbUserName.Name = "cbUserName";
			cbUserName.Properties.AutoComplete = false;
			cbUserName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
			cbUserName.Size = new System.Drawing.Size(196, 20);
			cbUserName.TabIndex = 1;
			cbUserName.QueryPopUp += cbUserName_QueryPopUp;
			// 
			// lbPassword
			// 
			lbPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			lbPassword.Location = new System.Drawing.Point(204, 8);
			lbPassword.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
			lbPassword.Name = "lbPassword";
			lbPassword.Size = new System.Drawing.Size(50, 13);
			lbPassword.TabIndex = 2;
			lbPassword.Text = "&Password:";
			// 
			// edPassword
			// 
			edPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			edPassword.Location = new System.Drawing.Point(204, 25);
			edPassword.Margin = new System.Windows.Forms.Padding(4, 4, 0, 0);
			edPassword.Name = "edPassword";
			edPassword.Properties.UseSystemPasswordChar = true;
			edPassword.Size = new System.Drawing.Size(196, 20);
			edPassword.TabIndex = 3;
			// 
			// chkAllowSavingPassword
			// 
			chkAllowSavingPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			chkAllowSavingPassword.Location = new System.Drawing.Point(204, 53);
			chkAllowSavingPassword.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
			chkAllowSavingPassword.Name = "chkAllowSavingPassword";
			chkAllowSavingPassword.Properties.Caption = "&Allow saving password";
			chkAllowSavingPassword.Size = new System.Drawing.Size(196, 19);
			chkAllowSavingPassword.TabIndex = 1;
			chkAllowSavingPassword.Visible = false;
			// 
			// gbWorkspace
			// 
			gbWorkspace.AutoSize = true;
			gbWorkspace.Controls.Add(tlpWorkspace);
			gbWorkspace.Dock = System.Windows.Forms.DockStyle.Fill;
			gbWorkspace.Location = new System.Drawing.Point(0, 117);
			gbWorkspace.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			gbWorkspace.Name = "gbWorkspace";
			gbWorkspace.Size = new System.Drawing.Size(400, 90);
			gbWorkspace.TabIndex = 5;
			gbWorkspace.Text = "&Workspace";
			// 
			// tlpWorkspace
			// 
			tlpWorkspace.AutoSize = true;
			tlpWorkspace.ColumnCount = 3;
			tlpWorkspace.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpWorkspace.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpWorkspace.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpWorkspace.Controls.Add(edWorkspace, 0, 0);
			tlpWorkspace.Controls.Add(btNewWorkspace, 0, 1);
			tlpWorkspace.Controls.Add(lbSelectedMap, 1, 1);
			tlpWorkspace.Controls.Add(cbMapping, 2, 1);
			tlpWorkspace.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpWorkspace.Location = new System.Drawing.Point(2, 21);
			tlpWorkspace.Margin = new System.Windows.Forms.Padding(0);
			tlpWorkspace.Name = "tlpWorkspace";
			tlpWorkspace.RowCount = 2;
			tlpWorkspace.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpWorkspace.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpWorkspace.Size = new System.Drawing.Size(396, 67);
			tlpWorkspace.TabIndex = 0;
			// 
			// edWorkspace
			// 
			edWorkspace.CanBeEmpty = false;
			edWorkspace.ClearOnActiveItem = true;
			tlpWorkspace.SetColumnSpan(edWorkspace, 3);
			edWorkspace.Dock = System.Windows.Forms.DockStyle.Fill;
			edWorkspace.Initialized = false;
			edWorkspace.Location = new System.Drawing.Point(8, 8);
			edWorkspace.Margin = new System.Windows.Forms.Padding(8, 8, 8, 0);
			edWorkspace.Name = "edWorkspace";
			edWorkspace.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
			edWorkspace.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			edWorkspace.Size = new System.Drawing.Size(380, 20);
			edWorkspace.TabIndex = 0;
			// 
			// btNewWorkspace
			// 
			btNewWorkspace.Dock = System.Windows.Forms.DockStyle.Fill;
			btNewWorkspace.Location = new System.Drawing.Point(8, 36);
			btNewWorkspace.Margin = new System.Windows.Forms.Padding(8, 8, 0, 8);
			btNewWorkspace.Name = "btNewWorkspace";
			btNewWorkspace.Size = new System.Drawing.Size(74, 23);
			btNewWorkspace.TabIndex = 1;
			btNewWorkspace.Text = "N&ew...";
			btNewWorkspace.Click += btNewWorkspace_Click;
			// 
			// lbSelectedMap
			// 
			lbSelectedMap.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			lbSelectedMap.Dock = System.Windows.Forms.DockStyle.Fill;
			lbSelectedMap.Location = new System.Drawing.Point(90, 36);
			lbSelectedMap.Margin = new System.Windows.Forms.Padding(8, 8, 0, 8);
			lbSelectedMap.Name = "lbSelectedMap";
			lbSelectedMap.Size = new System.Drawing.Size(44, 23);
			lbSelectedMap.TabIndex = 2;
			lbSelectedMap.Text = "Mappin&g:";
			// 
			// cbMapping
			// 
			cbMapping.Dock = System.Windows.Forms.DockStyle.Fill;
			cbMapping.Location = new System.Drawing.Point(138, 39);
			cbMapping.Margin = new System.Windows.Forms.Padding(4, 8, 8, 8);
			cbMapping.Name = "cbMapping";
			cbMapping.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
			cbMapping.Size = new System.Drawing.Size(250, 20);
			cbMapping.TabIndex = 3;
			cbMapping.QueryPopUp += cbMapping_QueryPopUp;
			// 
			// tlpDatabaseFolderAndName
			// 
			tlpDatabaseFolderAndName.AutoSize = true;
			tlpDatabaseFolderAndName.ColumnCount = 1;
			tlpDatabaseFolderAndName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpDatabaseFolderAndName.Controls.Add(lbRepositoryName, 0, 0);
			tlpDatabaseFolderAndName.Controls.Add(edRepositoryName, 0, 1);
			tlpDatabaseFolderAndName.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpDatabaseFolderAndName.Location = new System.Drawing.Point(0, 225);
			tlpDatabaseFolderAndName.Margin = new System.Windows.Forms.Padding(0);
			tlpDatabaseFolderAndName.Name = "tlpDatabaseFolderAndName";
			tlpDatabaseFolderAndName.RowCount = 2;
			tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tlpDatabaseFolderAndName.Size = new System.Drawing.Size(400, 45);
			tlpDatabaseFolderAndName.TabIndex = 7;
			// 
			// lbRepositoryName
			// 
			lbRepositoryName.Dock = System.Windows.Forms.DockStyle.Fill;
			lbRepositoryName.Location = new System.Drawing.Point(0, 8);
			lbRepositoryName.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			lbRepositoryName.Name = "lbRepositoryName";
			lbRepositoryName.Size = new System.Drawing.Size(85, 13);
			lbRepositoryName.TabIndex = 3;
			lbRepositoryName.Text = "Repository &name:";
			// 
			// edRepositoryName
			// 
			edRepositoryName.Dock = System.Windows.Forms.DockStyle.Fill;
			edRepositoryName.Location = new System.Drawing.Point(0, 25);
			edRepositoryName.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			edRepositoryName.Name = "edRepositoryName";
			edRepositoryName.Size = new System.Drawing.Size(400, 20);
			edRepositoryName.TabIndex = 4;
			// 
			// RepositoryEditorPerforce
			// 
			Controls.Add(tlpMain);
			Name = "RepositoryEditorPerforce";
			Size = new System.Drawing.Size(400, 270);
			tlpMain.ResumeLayout(false);
			tlpMain.PerformLayout();
			tlpUrl.ResumeLayout(false);
			tlpUrl.PerformLayout();
			((System.ComponentModel.ISupportInitialize)cbServerUrl.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)cbServerUrl).EndInit();
			tlpUserAndPassword.ResumeLayout(false);
			tlpUserAndPassword.PerformLayout();
			((System.ComponentModel.ISupportInitialize)cbUserName.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)cbUserName).EndInit();
			((System.ComponentModel.ISupportInitialize)edPassword.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)edPassword).EndInit();
			((System.ComponentModel.ISupportInitialize)chkAllowSavingPassword.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)chkAllowSavingPassword).EndInit();
			((System.ComponentModel.ISupportInitialize)gbWorkspace).EndInit();
			gbWorkspace.ResumeLayout(false);
			gbWorkspace.PerformLayout();
			tlpWorkspace.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)edWorkspace.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)edWorkspace).EndInit();
			((System.ComponentModel.ISupportInitialize)cbMapping.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)cbMapping).EndInit();
			tlpDatabaseFolderAndName.ResumeLayout(false);
			tlpDatabaseFolderAndName.PerformLayout();
			((System.ComponentModel.ISupportInitialize)edRepositoryName.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)edRepositoryName).EndInit();
			ResumeLayout(false);
		}

		private void ApplyLocalizedResources()
		{
			gbWorkspace.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_gbWorkspace_Text;
			btNewWorkspace.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_btNewWorkspace_Text;
			lbServerUrl.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_lbServerUrl_Text;
			lbServerUrlExample.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_lbServerUrlExample_Text;
			lbRepositoryName.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_lbRepositoryName_Text;
			lbUserName.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_lbUserName_Text;
			lbPassword.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_lbPassword_Text;
			lbSelectedMap.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_lbSelectedMap_Text;
			chkAllowSavingPassword.Properties.Caption = Devart.SytaTor.VersionControlRes.RepositoryEditorPerforce_chkAllowSavingPassword_Properties_Caption;
		}
	}
}
