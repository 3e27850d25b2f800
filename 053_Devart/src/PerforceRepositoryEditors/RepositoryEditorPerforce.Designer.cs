using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace PerforceRepositoryEditors
{
	partial class RepositoryEditorPerforce
	{
        private System.ComponentModel.IContainer components = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.tlpUrl = new System.Windows.Forms.TableLayoutPanel();
            this.lbServerUrl = new DevExpress.XtraEditors.LabelControl();
            this.lbServerUrlExample = new DevExpress.XtraEditors.LabelControl();
            this.cbServerUrl = new DevExpress.XtraEditors.ComboBoxEdit();
            this.tlpUserAndPassword = new System.Windows.Forms.TableLayoutPanel();
            this.lbUserName = new DevExpress.XtraEditors.LabelControl();
            this.cbUserName = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lbPassword = new DevExpress.XtraEditors.LabelControl();
            this.edPassword = new DevExpress.XtraEditors.TextEdit();
            this.chkAllowSavingPassword = new DevExpress.XtraEditors.CheckEdit();
            this.gbWorkspace = new DevExpress.XtraEditors.GroupControl();
            this.tlpWorkspace = new System.Windows.Forms.TableLayoutPanel();
            this.edWorkspace = new Devart.Shell.Controls.ComboBoxWithActiveItem();
            this.btNewWorkspace = new DevExpress.XtraEditors.SimpleButton();
            this.lbSelectedMap = new DevExpress.XtraEditors.LabelControl();
            this.cbMapping = new DevExpress.XtraEditors.LookUpEdit();
            this.tlpDatabaseFolderAndName = new System.Windows.Forms.TableLayoutPanel();
            this.lbRepositoryName = new DevExpress.XtraEditors.LabelControl();
            this.edRepositoryName = new DevExpress.XtraEditors.TextEdit();
            this.tlpMain.SuspendLayout();
            this.tlpUrl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl.Properties)).BeginInit();
            this.tlpUserAndPassword.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbUserName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUserName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbWorkspace)).BeginInit();
            this.gbWorkspace.SuspendLayout();
            this.tlpWorkspace.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edWorkspace)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edWorkspace.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMapping)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMapping.Properties)).BeginInit();
            this.tlpDatabaseFolderAndName.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            this.tlpMain.ColumnCount = 1;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Controls.Add(this.tlpUrl, 0, 0);
            this.tlpMain.Controls.Add(this.tlpUserAndPassword, 0, 1);
            this.tlpMain.Controls.Add(this.gbWorkspace, 0, 2);
            this.tlpMain.Controls.Add(this.tlpDatabaseFolderAndName, 0, 4);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 5;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.Size = new System.Drawing.Size(400, 270);
            this.tlpMain.TabIndex = 0;
            // 
            // tlpUrl
            // 
            this.tlpUrl.AutoSize = true;
            this.tlpUrl.ColumnCount = 2;
            this.tlpUrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpUrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpUrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpUrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpUrl.Controls.Add(this.lbServerUrl, 0, 0);
            this.tlpUrl.Controls.Add(this.lbServerUrlExample, 1, 0);
            this.tlpUrl.Controls.Add(this.cbServerUrl, 0, 1);
            this.tlpUrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpUrl.Location = new System.Drawing.Point(0, 0);
            this.tlpUrl.Margin = new System.Windows.Forms.Padding(0);
            this.tlpUrl.Name = "tlpUrl";
            this.tlpUrl.RowCount = 2;
            this.tlpUrl.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpUrl.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpUrl.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpUrl.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpUrl.Size = new System.Drawing.Size(400, 37);
            this.tlpUrl.TabIndex = 0;
            // 
            // lbServerUrl
            // 
            this.lbServerUrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbServerUrl.Location = new System.Drawing.Point(0, 0);
            this.lbServerUrl.Margin = new System.Windows.Forms.Padding(0);
            this.lbServerUrl.Name = "lbServerUrl";
            this.lbServerUrl.Size = new System.Drawing.Size(43, 13);
            this.lbServerUrl.TabIndex = 0;
            this.lbServerUrl.Text = "P4POR&T:";
            // 
            // lbServerUrlExample
            // 
            this.lbServerUrlExample.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbServerUrlExample.Enabled = false;
            this.lbServerUrlExample.Location = new System.Drawing.Point(47, 0);
            this.lbServerUrlExample.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.lbServerUrlExample.Name = "lbServerUrlExample";
            this.lbServerUrlExample.Size = new System.Drawing.Size(100, 13);
            this.lbServerUrlExample.TabIndex = 1;
            this.lbServerUrlExample.Text = "(e.g. perforce:1666)";
            // 
            // cbServerUrl
            // 
            this.tlpUrl.SetColumnSpan(this.cbServerUrl, 2);
            this.cbServerUrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbServerUrl.Location = new System.Drawing.Point(0, 17);
            this.cbServerUrl.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.cbServerUrl.Name = "cbServerUrl";
            this.cbServerUrl.Properties.AutoComplete = false;
            this.cbServerUrl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbServerUrl.Size = new System.Drawing.Size(400, 20);
            this.cbServerUrl.TabIndex = 2;
            this.cbServerUrl.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cbServerUrl_QueryPopUp);
            // 
            // tlpUserAndPassword
            // 
            this.tlpUserAndPassword.AutoSize = true;
            this.tlpUserAndPassword.ColumnCount = 2;
            this.tlpUserAndPassword.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpUserAndPassword.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpUserAndPassword.Controls.Add(this.lbUserName, 0, 0);
            this.tlpUserAndPassword.Controls.Add(this.cbUserName, 0, 1);
            this.tlpUserAndPassword.Controls.Add(this.lbPassword, 1, 0);
            this.tlpUserAndPassword.Controls.Add(this.edPassword, 1, 1);
            this.tlpUserAndPassword.Controls.Add(this.chkAllowSavingPassword, 1, 2);
            this.tlpUserAndPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpUserAndPassword.Location = new System.Drawing.Point(0, 37);
            this.tlpUserAndPassword.Margin = new System.Windows.Forms.Padding(0);
            this.tlpUserAndPassword.Name = "tlpUserAndPassword";
            this.tlpUserAndPassword.RowCount = 3;
            this.tlpUserAndPassword.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpUserAndPassword.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpUserAndPassword.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpUserAndPassword.Size = new System.Drawing.Size(400, 72);
            this.tlpUserAndPassword.TabIndex = 2;
            // 
            // lbUserName
            // 
            this.lbUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbUserName.Location = new System.Drawing.Point(0, 8);
            this.lbUserName.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.lbUserName.Name = "lbUserName";
            this.lbUserName.Size = new System.Drawing.Size(52, 13);
            this.lbUserName.TabIndex = 0;
            this.lbUserName.Text = "Userna&me:";
            // 
            // cbUserName
            // 
            this.cbUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbUserName.Location = new System.Drawing.Point(0, 25);
            this.cbUserName.Margin = new System.Windows.Forms.Padding(0, 4, 4, 0);
            this.cbUserName.Name = "cbUserName";
            this.cbUserName.Properties.AutoComplete = false;
            this.cbUserName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbUserName.Size = new System.Drawing.Size(196, 20);
            this.cbUserName.TabIndex = 1;
            this.cbUserName.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cbUserName_QueryPopUp);
            // 
            // lbPassword
            // 
            this.lbPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbPassword.Location = new System.Drawing.Point(204, 8);
            this.lbPassword.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
            this.lbPassword.Name = "lbPassword";
            this.lbPassword.Size = new System.Drawing.Size(50, 13);
            this.lbPassword.TabIndex = 2;
            this.lbPassword.Text = "&Password:";
            // 
            // edPassword
            // 
            this.edPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edPassword.Location = new System.Drawing.Point(204, 25);
            this.edPassword.Margin = new System.Windows.Forms.Padding(4, 4, 0, 0);
            this.edPassword.Name = "edPassword";
            this.edPassword.Properties.UseSystemPasswordChar = true;
            this.edPassword.Size = new System.Drawing.Size(196, 20);
            this.edPassword.TabIndex = 3;
            // 
            // chkAllowSavingPassword
            // 
            this.chkAllowSavingPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkAllowSavingPassword.Location = new System.Drawing.Point(204, 53);
            this.chkAllowSavingPassword.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
            this.chkAllowSavingPassword.Name = "chkAllowSavingPassword";
            this.chkAllowSavingPassword.Properties.Caption = "&Allow saving password";
            this.chkAllowSavingPassword.Size = new System.Drawing.Size(196, 19);
            this.chkAllowSavingPassword.TabIndex = 1;
            this.chkAllowSavingPassword.Visible = false;
            // 
            // gbWorkspace
            // 
            this.gbWorkspace.AutoSize = true;
            this.gbWorkspace.Controls.Add(this.tlpWorkspace);
            this.gbWorkspace.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbWorkspace.Location = new System.Drawing.Point(0, 117);
            this.gbWorkspace.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.gbWorkspace.Name = "gbWorkspace";
            this.gbWorkspace.Size = new System.Drawing.Size(400, 90);
            this.gbWorkspace.TabIndex = 5;
            this.gbWorkspace.Text = "&Workspace";
            // 
            // tlpWorkspace
            // 
            this.tlpWorkspace.AutoSize = true;
            this.tlpWorkspace.ColumnCount = 3;
            this.tlpWorkspace.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpWorkspace.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpWorkspace.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpWorkspace.Controls.Add(this.edWorkspace, 0, 0);
            this.tlpWorkspace.Controls.Add(this.btNewWorkspace, 0, 1);
            this.tlpWorkspace.Controls.Add(this.lbSelectedMap, 1, 1);
            this.tlpWorkspace.Controls.Add(this.cbMapping, 2, 1);
            this.tlpWorkspace.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpWorkspace.Location = new System.Drawing.Point(2, 21);
            this.tlpWorkspace.Margin = new System.Windows.Forms.Padding(0);
            this.tlpWorkspace.Name = "tlpWorkspace";
            this.tlpWorkspace.RowCount = 2;
            this.tlpWorkspace.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpWorkspace.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpWorkspace.Size = new System.Drawing.Size(396, 67);
            this.tlpWorkspace.TabIndex = 0;
            // 
            // edWorkspace
            // 
            this.edWorkspace.CanBeEmpty = false;
            this.edWorkspace.ClearOnActiveItem = true;
            this.tlpWorkspace.SetColumnSpan(this.edWorkspace, 3);
            this.edWorkspace.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edWorkspace.Initialized = false;
            this.edWorkspace.Location = new System.Drawing.Point(8, 8);
            this.edWorkspace.Margin = new System.Windows.Forms.Padding(8, 8, 8, 0);
            this.edWorkspace.Name = "edWorkspace";
            this.edWorkspace.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.edWorkspace.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.edWorkspace.Size = new System.Drawing.Size(380, 20);
            this.edWorkspace.TabIndex = 0;
            // 
            // btNewWorkspace
            // 
            this.btNewWorkspace.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btNewWorkspace.Location = new System.Drawing.Point(8, 36);
            this.btNewWorkspace.Margin = new System.Windows.Forms.Padding(8, 8, 0, 8);
            this.btNewWorkspace.Name = "btNewWorkspace";
            this.btNewWorkspace.Size = new System.Drawing.Size(74, 23);
            this.btNewWorkspace.TabIndex = 1;
            this.btNewWorkspace.Text = "N&ew...";
            this.btNewWorkspace.Click += new System.EventHandler(this.btNew_Click);
            // 
            // lbSelectedMap
            // 
            this.lbSelectedMap.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbSelectedMap.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbSelectedMap.Location = new System.Drawing.Point(90, 36);
            this.lbSelectedMap.Margin = new System.Windows.Forms.Padding(8, 8, 0, 8);
            this.lbSelectedMap.Name = "lbSelectedMap";
            this.lbSelectedMap.Size = new System.Drawing.Size(44, 23);
            this.lbSelectedMap.TabIndex = 2;
            this.lbSelectedMap.Text = "Mappin&g:";
            // 
            // cbMapping
            // 
            this.cbMapping.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbMapping.Location = new System.Drawing.Point(138, 39);
            this.cbMapping.Margin = new System.Windows.Forms.Padding(4, 8, 8, 8);
            this.cbMapping.Name = "cbMapping";
            this.cbMapping.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbMapping.Size = new System.Drawing.Size(250, 20);
            this.cbMapping.TabIndex = 3;
            this.cbMapping.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cbMapping_QueryPopUp);
            // 
            // tlpDatabaseFolderAndName
            // 
            this.tlpDatabaseFolderAndName.AutoSize = true;
            this.tlpDatabaseFolderAndName.ColumnCount = 1;
            this.tlpDatabaseFolderAndName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDatabaseFolderAndName.Controls.Add(this.lbRepositoryName, 0, 0);
            this.tlpDatabaseFolderAndName.Controls.Add(this.edRepositoryName, 0, 1);
            this.tlpDatabaseFolderAndName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpDatabaseFolderAndName.Location = new System.Drawing.Point(0, 225);
            this.tlpDatabaseFolderAndName.Margin = new System.Windows.Forms.Padding(0);
            this.tlpDatabaseFolderAndName.Name = "tlpDatabaseFolderAndName";
            this.tlpDatabaseFolderAndName.RowCount = 2;
            this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpDatabaseFolderAndName.Size = new System.Drawing.Size(400, 45);
            this.tlpDatabaseFolderAndName.TabIndex = 7;
            // 
            // lbRepositoryName
            // 
            this.lbRepositoryName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbRepositoryName.Location = new System.Drawing.Point(0, 8);
            this.lbRepositoryName.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.lbRepositoryName.Name = "lbRepositoryName";
            this.lbRepositoryName.Size = new System.Drawing.Size(85, 13);
            this.lbRepositoryName.TabIndex = 3;
            this.lbRepositoryName.Text = "Repository &name:";
            // 
            // edRepositoryName
            // 
            this.edRepositoryName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edRepositoryName.Location = new System.Drawing.Point(0, 25);
            this.edRepositoryName.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.edRepositoryName.Name = "edRepositoryName";
            this.edRepositoryName.Size = new System.Drawing.Size(400, 20);
            this.edRepositoryName.TabIndex = 4;
            // 
            // RepositoryEditorPerforce
            // 
            this.Controls.Add(this.tlpMain);
            this.Name = "RepositoryEditorPerforce";
            this.Size = new System.Drawing.Size(400, 270);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.tlpUrl.ResumeLayout(false);
            this.tlpUrl.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl)).EndInit();
            this.tlpUserAndPassword.ResumeLayout(false);
            this.tlpUserAndPassword.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbUserName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUserName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbWorkspace)).EndInit();
            this.gbWorkspace.ResumeLayout(false);
            this.gbWorkspace.PerformLayout();
            this.tlpWorkspace.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.edWorkspace.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edWorkspace)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMapping.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbMapping)).EndInit();
            this.tlpDatabaseFolderAndName.ResumeLayout(false);
            this.tlpDatabaseFolderAndName.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).EndInit();
            this.ResumeLayout(false);

		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyResources()
		{
			this.gbWorkspace.Text = VersionControlRes.RepositoryEditorPerforce_gbWorkspace_Text;
			this.btNewWorkspace.Text = VersionControlRes.RepositoryEditorPerforce_btNewWorkspace_Text;
			this.lbServerUrl.Text = VersionControlRes.RepositoryEditorPerforce_lbServerUrl_Text;
			this.lbServerUrlExample.Text = VersionControlRes.RepositoryEditorPerforce_lbServerUrlExample_Text;
			this.lbRepositoryName.Text = VersionControlRes.RepositoryEditorPerforce_lbRepositoryName_Text;
			this.lbUserName.Text = VersionControlRes.RepositoryEditorPerforce_lbUserName_Text;
			this.lbPassword.Text = VersionControlRes.RepositoryEditorPerforce_lbPassword_Text;
			this.lbSelectedMap.Text = VersionControlRes.RepositoryEditorPerforce_lbSelectedMap_Text;
			this.chkAllowSavingPassword.Properties.Caption = VersionControlRes.RepositoryEditorPerforce_chkAllowSavingPassword_Properties_Caption;
		}

        private System.Windows.Forms.TableLayoutPanel tlpMain;
        private System.Windows.Forms.TableLayoutPanel tlpDatabaseFolderAndName;
        private DevExpress.XtraEditors.LabelControl lbRepositoryName;
        private DevExpress.XtraEditors.TextEdit edRepositoryName;
        private System.Windows.Forms.TableLayoutPanel tlpUrl;
        private DevExpress.XtraEditors.LabelControl lbServerUrl;
        private DevExpress.XtraEditors.LabelControl lbServerUrlExample;
        private DevExpress.XtraEditors.ComboBoxEdit cbServerUrl;
        private System.Windows.Forms.TableLayoutPanel tlpUserAndPassword;
        private DevExpress.XtraEditors.LabelControl lbUserName;
        private DevExpress.XtraEditors.ComboBoxEdit cbUserName;
        private DevExpress.XtraEditors.LabelControl lbPassword;
        private DevExpress.XtraEditors.TextEdit edPassword;
        private DevExpress.XtraEditors.CheckEdit chkAllowSavingPassword;
        private System.Windows.Forms.TableLayoutPanel tlpWorkspace;
        private DevExpress.XtraEditors.GroupControl gbWorkspace;
        private DevExpress.XtraEditors.LookUpEdit cbMapping;
        private DevExpress.XtraEditors.LabelControl lbSelectedMap;
        private Devart.Shell.Controls.ComboBoxWithActiveItem edWorkspace;
        private DevExpress.XtraEditors.SimpleButton btNewWorkspace;
    }
}
