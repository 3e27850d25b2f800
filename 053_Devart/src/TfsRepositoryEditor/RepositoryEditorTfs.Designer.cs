namespace TfsRepositoryEditor
{
  partial class RepositoryEditorTfs
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
      this.tlpServer = new System.Windows.Forms.TableLayoutPanel();
      this.lbServerUrl = new DevExpress.XtraEditors.LabelControl();
      this.cbServerUrl = new DevExpress.XtraEditors.ComboBoxEdit();
      this.lbServerUrlExample = new DevExpress.XtraEditors.LabelControl();
      this.tlpAuthentication = new System.Windows.Forms.TableLayoutPanel();
      this.lbUsername = new DevExpress.XtraEditors.LabelControl();
      this.cbUserName = new DevExpress.XtraEditors.ComboBoxEdit();
      this.lbPassword = new DevExpress.XtraEditors.LabelControl();
      this.edPassword = new DevExpress.XtraEditors.TextEdit();
      this.chkUseWindowsAuthentication = new DevExpress.XtraEditors.CheckEdit();
      this.chkAllowSavingPassword = new DevExpress.XtraEditors.CheckEdit();
      this.lbTfsNotInstalled = new DevExpress.XtraEditors.LabelControl();
      this.tlpFolderAndName = new System.Windows.Forms.TableLayoutPanel();
      this.lbDatabaseFolder = new DevExpress.XtraEditors.LabelControl();
      this.lbDatabaseFolderExample = new DevExpress.XtraEditors.LabelControl();
      this.edRepositoryName = new DevExpress.XtraEditors.TextEdit();
      this.lbRepositoryName = new DevExpress.XtraEditors.LabelControl();
      this.edDatabaseFolder = new DevExpress.XtraEditors.ButtonEdit();
      this.tlpMain.SuspendLayout();
      this.tlpServer.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl.Properties)).BeginInit();
      this.tlpAuthentication.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.cbUserName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbUserName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edPassword)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edPassword.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseWindowsAuthentication)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseWindowsAuthentication.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword.Properties)).BeginInit();
      this.tlpFolderAndName.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // tlpMain
      // 
      this.tlpMain.ColumnCount = 1;
      this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpMain.Controls.Add(this.tlpServer, 0, 0);
      this.tlpMain.Controls.Add(this.tlpAuthentication, 0, 1);
      this.tlpMain.Controls.Add(this.lbTfsNotInstalled, 0, 2);
      this.tlpMain.Controls.Add(this.tlpFolderAndName, 0, 3);
      this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tlpMain.Location = new System.Drawing.Point(0, 0);
      this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
      this.tlpMain.Name = "tlpMain";
      this.tlpMain.RowCount = 4;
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
      this.tlpServer.ColumnCount = 2;
      this.tlpServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpServer.Controls.Add(this.lbServerUrl, 0, 0);
      this.tlpServer.Controls.Add(this.cbServerUrl, 0, 1);
      this.tlpServer.Controls.Add(this.lbServerUrlExample, 1, 0);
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
      this.lbServerUrl.Location = new System.Drawing.Point(0, 0);
      this.lbServerUrl.Margin = new System.Windows.Forms.Padding(0);
      this.lbServerUrl.Name = "lbServerUrl";
      this.lbServerUrl.Size = new System.Drawing.Size(58, 13);
      this.lbServerUrl.TabIndex = 0;
      this.lbServerUrl.Text = "Server &URL:";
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
      this.cbServerUrl.Size = new System.Drawing.Size(400, 20);
      this.cbServerUrl.TabIndex = 1;
      this.cbServerUrl.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.OnServersQueryPopup);
      // 
      // lbServerUrlExample
      // 
      this.lbServerUrlExample.Enabled = false;
      this.lbServerUrlExample.Location = new System.Drawing.Point(62, 0);
      this.lbServerUrlExample.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
      this.lbServerUrlExample.Name = "lbServerUrlExample";
      this.lbServerUrlExample.Size = new System.Drawing.Size(226, 13);
      this.lbServerUrlExample.TabIndex = 2;
      this.lbServerUrlExample.Text = "(e.g. http://tfs.server.com:8080/MyCollection)";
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
      this.tlpAuthentication.Controls.Add(this.chkUseWindowsAuthentication, 0, 2);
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
      this.lbUsername.Text = "User&name:";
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
      this.cbUserName.CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.OnCustomDisplayText);
      this.cbUserName.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.OnUserNameQueryPopup);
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
      // chkUseWindowsAuthentication
      // 
      this.chkUseWindowsAuthentication.Dock = System.Windows.Forms.DockStyle.Fill;
      this.chkUseWindowsAuthentication.Location = new System.Drawing.Point(0, 53);
      this.chkUseWindowsAuthentication.Margin = new System.Windows.Forms.Padding(0, 8, 4, 0);
      this.chkUseWindowsAuthentication.Name = "chkUseWindowsAuthentication";
      this.chkUseWindowsAuthentication.Properties.Caption = "Use &Windows authentication";
      this.chkUseWindowsAuthentication.Size = new System.Drawing.Size(196, 19);
      this.chkUseWindowsAuthentication.TabIndex = 4;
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
      // lbTfsNotInstalled
      // 
      this.lbTfsNotInstalled.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      this.lbTfsNotInstalled.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      this.lbTfsNotInstalled.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
      this.lbTfsNotInstalled.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbTfsNotInstalled.Location = new System.Drawing.Point(0, 109);
      this.lbTfsNotInstalled.Margin = new System.Windows.Forms.Padding(0);
      this.lbTfsNotInstalled.Name = "lbTfsNotInstalled";
      this.lbTfsNotInstalled.Size = new System.Drawing.Size(400, 71);
      this.lbTfsNotInstalled.TabIndex = 0;
      this.lbTfsNotInstalled.Text = "To connect to TFS you must have Team Explorer installed.";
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
      this.tlpFolderAndName.TabIndex = 2;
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
      this.lbRepositoryName.Text = "&Repository name:";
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
      this.edDatabaseFolder.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.OnDatabaseFolderButtonClick);
      // 
      // RepositoryEditorTfs
      // 
      this.Controls.Add(this.tlpMain);
      this.Name = "RepositoryEditorTfs";
      this.Size = new System.Drawing.Size(400, 270);
      this.tlpMain.ResumeLayout(false);
      this.tlpMain.PerformLayout();
      this.tlpServer.ResumeLayout(false);
      this.tlpServer.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbServerUrl)).EndInit();
      this.tlpAuthentication.ResumeLayout(false);
      this.tlpAuthentication.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.cbUserName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbUserName)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edPassword.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edPassword)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseWindowsAuthentication.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseWindowsAuthentication)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAllowSavingPassword)).EndInit();
      this.tlpFolderAndName.ResumeLayout(false);
      this.tlpFolderAndName.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.TableLayoutPanel tlpMain;
    private System.Windows.Forms.TableLayoutPanel tlpServer;
    private DevExpress.XtraEditors.LabelControl lbServerUrl;
    private DevExpress.XtraEditors.ComboBoxEdit cbServerUrl;
    private DevExpress.XtraEditors.LabelControl lbServerUrlExample;
    private System.Windows.Forms.TableLayoutPanel tlpAuthentication;
    private DevExpress.XtraEditors.LabelControl lbUsername;
    private DevExpress.XtraEditors.ComboBoxEdit cbUserName;
    private DevExpress.XtraEditors.LabelControl lbPassword;
    private DevExpress.XtraEditors.TextEdit edPassword;
    private DevExpress.XtraEditors.CheckEdit chkUseWindowsAuthentication;
    private DevExpress.XtraEditors.CheckEdit chkAllowSavingPassword;
    private System.Windows.Forms.TableLayoutPanel tlpFolderAndName;
    private DevExpress.XtraEditors.LabelControl lbDatabaseFolder;
    private DevExpress.XtraEditors.LabelControl lbDatabaseFolderExample;
    private DevExpress.XtraEditors.TextEdit edRepositoryName;
    private DevExpress.XtraEditors.LabelControl lbRepositoryName;
    private DevExpress.XtraEditors.ButtonEdit edDatabaseFolder;
    private DevExpress.XtraEditors.LabelControl lbTfsNotInstalled;
  }
}
