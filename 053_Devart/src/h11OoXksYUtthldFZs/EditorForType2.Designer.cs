namespace h11OoXksYUtthldFZs {
    using Devart.Shell.Common;
    using Devart.Shell.Controls;
    using DevExpress.XtraEditors;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal partial class EditorForType2 : ScalableControl {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        private VaultConnection.VaultConnectionViewModel GetVaultViewModel() {
            return vaultViewModel;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        private void SetVaultViewModel(VaultConnection.VaultConnectionViewModel value) {
            vaultViewModel = value;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing) {
            // Nothing in InitializeComponent assigns components, so it can still be null here; the
            // check avoids a null dereference.
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Row 3 of tlpMain has no control and takes the remaining 100 percent of height. This
        /// keeps the folder and name panel in row 4 at the bottom. chkAllowSavingPassword is hidden
        /// but stays bound to SavePassword. The caption texts set here are replaced afterwards by
        /// LocalizeComponent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent() {
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.tlpServer = new System.Windows.Forms.TableLayoutPanel();
            this.lbServerUrl = new DevExpress.XtraEditors.LabelControl();
            this.chkUseSsl = new DevExpress.XtraEditors.CheckEdit();
            this.lbServerUrlExample = new DevExpress.XtraEditors.LabelControl();
            this.cbServerUrl = new DevExpress.XtraEditors.ComboBoxEdit();
            this.tlpAuthentication = new System.Windows.Forms.TableLayoutPanel();
            this.lbUsername = new DevExpress.XtraEditors.LabelControl();
            this.cbUserName = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lbPassword = new DevExpress.XtraEditors.LabelControl();
            this.edPassword = new DevExpress.XtraEditors.TextEdit();
            this.chkAllowSavingPassword = new DevExpress.XtraEditors.CheckEdit();
            this.tlpRepo = new System.Windows.Forms.TableLayoutPanel();
            this.lbRepo = new DevExpress.XtraEditors.LabelControl();
            this.edRepository = new DevExpress.XtraEditors.TextEdit();
            this.tlpFolderAndName = new System.Windows.Forms.TableLayoutPanel();
            this.lbDatabaseFolder = new DevExpress.XtraEditors.LabelControl();
            this.lbDatabaseFolderExample = new DevExpress.XtraEditors.LabelControl();
            this.edRepositoryName = new DevExpress.XtraEditors.TextEdit();
            this.lbRepositoryName = new DevExpress.XtraEditors.LabelControl();
            this.edDatabaseFolder = new DevExpress.XtraEditors.ButtonEdit();
            this.tlpMain.SuspendLayout();
            this.tlpServer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseSsl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseSsl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl)).BeginInit();
            this.tlpAuthentication.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbUserName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUserName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword)).BeginInit();
            this.tlpRepo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edRepository.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRepository)).BeginInit();
            this.tlpFolderAndName.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            this.tlpMain.ColumnCount = 1;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Controls.Add(this.tlpServer, 0, 0);
            this.tlpMain.Controls.Add(this.tlpAuthentication, 0, 1);
            this.tlpMain.Controls.Add(this.tlpRepo, 0, 2);
            this.tlpMain.Controls.Add(this.tlpFolderAndName, 0, 4);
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
            // tlpServer
            // 
            this.tlpServer.AutoSize = true;
            this.tlpServer.ColumnCount = 3;
            this.tlpServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpServer.Controls.Add(this.lbServerUrl, 0, 0);
            this.tlpServer.Controls.Add(this.chkUseSsl, 2, 1);
            this.tlpServer.Controls.Add(this.lbServerUrlExample, 1, 0);
            this.tlpServer.Controls.Add(this.cbServerUrl, 0, 1);
            this.tlpServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpServer.Location = new System.Drawing.Point(0, 0);
            this.tlpServer.Margin = new System.Windows.Forms.Padding(0);
            this.tlpServer.Name = "tlpServer";
            this.tlpServer.RowCount = 2;
            this.tlpServer.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpServer.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpServer.Size = new System.Drawing.Size(400, 37);
            this.tlpServer.TabIndex = 0;
            // 
            // lbServerUrl
            // 
            this.lbServerUrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbServerUrl.Location = new System.Drawing.Point(0, 0);
            this.lbServerUrl.Margin = new System.Windows.Forms.Padding(0);
            this.lbServerUrl.Name = "lbServerUrl";
            this.lbServerUrl.Size = new System.Drawing.Size(36, 13);
            this.lbServerUrl.TabIndex = 0;
            this.lbServerUrl.Text = "&Server:";
            // 
            // chkUseSsl
            // 
            this.chkUseSsl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkUseSsl.Location = new System.Drawing.Point(340, 17);
            this.chkUseSsl.Margin = new System.Windows.Forms.Padding(4, 4, 0, 0);
            this.chkUseSsl.Name = "chkUseSsl";
            this.chkUseSsl.Properties.AutoWidth = true;
            this.chkUseSsl.Properties.Caption = "Use SS&L";
            this.chkUseSsl.Size = new System.Drawing.Size(60, 19);
            this.chkUseSsl.TabIndex = 7;
            // 
            // lbServerUrlExample
            // 
            this.lbServerUrlExample.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbServerUrlExample.Enabled = false;
            this.lbServerUrlExample.Location = new System.Drawing.Point(40, 0);
            this.lbServerUrlExample.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.lbServerUrlExample.Name = "lbServerUrlExample";
            this.lbServerUrlExample.Size = new System.Drawing.Size(178, 13);
            this.lbServerUrlExample.TabIndex = 2;
            this.lbServerUrlExample.Text = "(e.g. vaultprodemo.sourcegear.com)";
            // 
            // cbServerUrl
            // 
            this.tlpServer.SetColumnSpan(this.cbServerUrl, 2);
            this.cbServerUrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbServerUrl.Location = new System.Drawing.Point(0, 17);
            this.cbServerUrl.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.cbServerUrl.Name = "cbServerUrl";
            this.cbServerUrl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbServerUrl.Size = new System.Drawing.Size(336, 20);
            this.cbServerUrl.TabIndex = 6;
            this.cbServerUrl.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cbServerUrl_QueryPopUp);
            // 
            // tlpAuthentication
            // 
            this.tlpAuthentication.AutoSize = true;
            this.tlpAuthentication.ColumnCount = 2;
            this.tlpAuthentication.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpAuthentication.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpAuthentication.Controls.Add(this.lbUsername, 0, 0);
            this.tlpAuthentication.Controls.Add(this.cbUserName, 0, 1);
            this.tlpAuthentication.Controls.Add(this.lbPassword, 1, 0);
            this.tlpAuthentication.Controls.Add(this.edPassword, 1, 1);
            this.tlpAuthentication.Controls.Add(this.chkAllowSavingPassword, 1, 2);
            this.tlpAuthentication.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpAuthentication.Location = new System.Drawing.Point(0, 37);
            this.tlpAuthentication.Margin = new System.Windows.Forms.Padding(0);
            this.tlpAuthentication.Name = "tlpAuthentication";
            this.tlpAuthentication.RowCount = 3;
            this.tlpAuthentication.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpAuthentication.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpAuthentication.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpAuthentication.Size = new System.Drawing.Size(400, 72);
            this.tlpAuthentication.TabIndex = 1;
            // 
            // lbUsername
            // 
            this.lbUsername.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbUsername.Location = new System.Drawing.Point(0, 8);
            this.lbUsername.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.lbUsername.Name = "lbUsername";
            this.lbUsername.Size = new System.Drawing.Size(52, 13);
            this.lbUsername.TabIndex = 0;
            this.lbUsername.Text = "&Username:";
            // 
            // cbUserName
            // 
            this.cbUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbUserName.Location = new System.Drawing.Point(0, 25);
            this.cbUserName.Margin = new System.Windows.Forms.Padding(0, 4, 4, 0);
            this.cbUserName.Name = "cbUserName";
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
            this.chkAllowSavingPassword.TabIndex = 5;
            this.chkAllowSavingPassword.Visible = false;
            // 
            // tlpRepo
            // 
            this.tlpRepo.AutoSize = true;
            this.tlpRepo.ColumnCount = 2;
            this.tlpRepo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpRepo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpRepo.Controls.Add(this.lbRepo, 0, 0);
            this.tlpRepo.Controls.Add(this.edRepository, 1, 0);
            this.tlpRepo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpRepo.Location = new System.Drawing.Point(0, 109);
            this.tlpRepo.Margin = new System.Windows.Forms.Padding(0);
            this.tlpRepo.Name = "tlpRepo";
            this.tlpRepo.RowCount = 1;
            this.tlpRepo.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpRepo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tlpRepo.Size = new System.Drawing.Size(400, 28);
            this.tlpRepo.TabIndex = 3;
            // 
            // lbRepo
            // 
            this.lbRepo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbRepo.Location = new System.Drawing.Point(0, 12);
            this.lbRepo.Margin = new System.Windows.Forms.Padding(0, 12, 0, 0);
            this.lbRepo.Name = "lbRepo";
            this.lbRepo.Size = new System.Drawing.Size(56, 13);
            this.lbRepo.TabIndex = 1;
            this.lbRepo.Text = "&Repository:";
            // 
            // edRepository
            // 
            this.edRepository.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edRepository.Location = new System.Drawing.Point(60, 8);
            this.edRepository.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
            this.edRepository.Name = "edRepository";
            this.edRepository.Size = new System.Drawing.Size(340, 20);
            this.edRepository.TabIndex = 2;
            // 
            // tlpFolderAndName
            // 
            this.tlpFolderAndName.AutoSize = true;
            this.tlpFolderAndName.ColumnCount = 2;
            this.tlpFolderAndName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpFolderAndName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpFolderAndName.Controls.Add(this.lbDatabaseFolder, 0, 0);
            this.tlpFolderAndName.Controls.Add(this.lbDatabaseFolderExample, 1, 0);
            this.tlpFolderAndName.Controls.Add(this.edRepositoryName, 0, 3);
            this.tlpFolderAndName.Controls.Add(this.lbRepositoryName, 0, 2);
            this.tlpFolderAndName.Controls.Add(this.edDatabaseFolder, 0, 1);
            this.tlpFolderAndName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpFolderAndName.Location = new System.Drawing.Point(0, 180);
            this.tlpFolderAndName.Margin = new System.Windows.Forms.Padding(0);
            this.tlpFolderAndName.Name = "tlpFolderAndName";
            this.tlpFolderAndName.RowCount = 4;
            this.tlpFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpFolderAndName.Size = new System.Drawing.Size(400, 90);
            this.tlpFolderAndName.TabIndex = 30;
            // 
            // lbDatabaseFolder
            // 
            this.lbDatabaseFolder.Location = new System.Drawing.Point(0, 8);
            this.lbDatabaseFolder.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.lbDatabaseFolder.Name = "lbDatabaseFolder";
            this.lbDatabaseFolder.Size = new System.Drawing.Size(81, 13);
            this.lbDatabaseFolder.TabIndex = 0;
            this.lbDatabaseFolder.Text = "&Database folder:";
            // 
            // lbDatabaseFolderExample
            // 
            this.lbDatabaseFolderExample.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbDatabaseFolderExample.Enabled = false;
            this.lbDatabaseFolderExample.Location = new System.Drawing.Point(85, 8);
            this.lbDatabaseFolderExample.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
            this.lbDatabaseFolderExample.Name = "lbDatabaseFolderExample";
            this.lbDatabaseFolderExample.Size = new System.Drawing.Size(153, 13);
            this.lbDatabaseFolderExample.TabIndex = 2;
            this.lbDatabaseFolderExample.Text = "(e.g. $/MyProject/MyDatabase)";
            // 
            // edRepositoryName
            // 
            this.tlpFolderAndName.SetColumnSpan(this.edRepositoryName, 2);
            this.edRepositoryName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edRepositoryName.Location = new System.Drawing.Point(0, 70);
            this.edRepositoryName.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.edRepositoryName.Name = "edRepositoryName";
            this.edRepositoryName.Size = new System.Drawing.Size(400, 20);
            this.edRepositoryName.TabIndex = 4;
            // 
            // lbRepositoryName
            // 
            this.tlpFolderAndName.SetColumnSpan(this.lbRepositoryName, 2);
            this.lbRepositoryName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbRepositoryName.Location = new System.Drawing.Point(0, 53);
            this.lbRepositoryName.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.lbRepositoryName.Name = "lbRepositoryName";
            this.lbRepositoryName.Size = new System.Drawing.Size(85, 13);
            this.lbRepositoryName.TabIndex = 3;
            this.lbRepositoryName.Text = "Repository &name:";
            // 
            // edDatabaseFolder
            // 
            this.tlpFolderAndName.SetColumnSpan(this.edDatabaseFolder, 2);
            this.edDatabaseFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edDatabaseFolder.Location = new System.Drawing.Point(0, 25);
            this.edDatabaseFolder.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.edDatabaseFolder.Name = "edDatabaseFolder";
            this.edDatabaseFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.edDatabaseFolder.Size = new System.Drawing.Size(400, 20);
            this.edDatabaseFolder.TabIndex = 1;
            this.edDatabaseFolder.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edDatabaseFolder_ButtonClick);
            // 
            // RepositoryEditorVault
            // 
            this.Controls.Add(this.tlpMain);
            this.Name = "RepositoryEditorVault";
            this.Size = new System.Drawing.Size(400, 270);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.tlpServer.ResumeLayout(false);
            this.tlpServer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseSsl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkUseSsl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl)).EndInit();
            this.tlpAuthentication.ResumeLayout(false);
            this.tlpAuthentication.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbUserName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUserName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword)).EndInit();
            this.tlpRepo.ResumeLayout(false);
            this.tlpRepo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edRepository.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRepository)).EndInit();
            this.tlpFolderAndName.ResumeLayout(false);
            this.tlpFolderAndName.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder)).EndInit();
            this.ResumeLayout(false);

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LocalizeComponent() {
            // This depends on InitializeComponent having created every label and check box.
            // Calling it earlier would throw on the null fields.
            this.lbServerUrl.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorVault_lbServerUrl_Text;
            this.lbServerUrlExample.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorVault_lbServerUrlExample_Text;
            this.chkUseSsl.Properties.Caption = Devart.SytaTor.VersionControlRes.RepositoryEditorVault_chkUseSsl_Properties_Caption;
            this.lbUsername.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorVault_lbUsername_Text;
            this.lbPassword.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorVault_lbPassword_Text;
            this.chkAllowSavingPassword.Properties.Caption = Devart.SytaTor.VersionControlRes.RepositoryEditorVault_chkAllowSavingPassword_Properties_Caption;
            this.lbRepo.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorVault_lbRepo_Text;
            this.lbDatabaseFolder.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorVault_lbDatabaseFolder_Text;
            this.lbDatabaseFolderExample.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorVault_lbDatabaseFolderExample_Text;
            this.lbRepositoryName.Text = Devart.SytaTor.VersionControlRes.RepositoryEditorVault_lbRepositoryName_Text;
        }

        #region Fields

        /// <summary>
        /// This is assigned only through SetVaultViewModel, which is called once from
        /// InitializeBindings.
        /// </summary>
        private VaultConnection.VaultConnectionViewModel vaultViewModel;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tlpMain;
        private System.Windows.Forms.TableLayoutPanel tlpAuthentication;
        private LabelControl lbUsername;
        private ComboBoxEdit cbUserName;
        private LabelControl lbPassword;
        private TextEdit edPassword;
        private CheckEdit chkAllowSavingPassword;
        private System.Windows.Forms.TableLayoutPanel tlpServer;
        private LabelControl lbServerUrl;
        private LabelControl lbServerUrlExample;
        private System.Windows.Forms.TableLayoutPanel tlpFolderAndName;
        private LabelControl lbDatabaseFolder;
        private LabelControl lbDatabaseFolderExample;
        private TextEdit edRepositoryName;
        private LabelControl lbRepositoryName;
        private ButtonEdit edDatabaseFolder;
        private System.Windows.Forms.TableLayoutPanel tlpRepo;
        private LabelControl lbRepo;
        private TextEdit edRepository;
        private CheckEdit chkUseSsl;
        private ComboBoxEdit cbServerUrl;

        #endregion
    }
}
