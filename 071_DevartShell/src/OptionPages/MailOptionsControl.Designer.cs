namespace Devart.Shell.OptionPages
{
  partial class MailOptionsControl: Devart.Shell.Controls.BaseOptionsControl
  {
    private System.ComponentModel.Container components;

    #region Component Designer generated code

    private DevExpress.XtraEditors.LabelControl lbFromAddress;
    private DevExpress.XtraEditors.TextEdit edFromAddress;
    private DevExpress.XtraEditors.TextEdit edSmtpServer;
    private DevExpress.XtraEditors.LabelControl lbSmtpServer;
    private DevExpress.XtraEditors.SpinEdit edPort;
    private DevExpress.XtraEditors.LabelControl lbPort;
    private DevExpress.XtraEditors.SpinEdit edTimeout;
    private DevExpress.XtraEditors.LabelControl lbTimeout;
    private DevExpress.XtraEditors.CheckEdit chkEnableSsl;
    private DevExpress.XtraEditors.CheckEdit chkAuthentication;
    private DevExpress.XtraEditors.TextEdit edName;
    private DevExpress.XtraEditors.LabelControl lbName;
    private DevExpress.XtraEditors.LabelControl lbPassword;
    private DevExpress.XtraEditors.TextEdit edPassword;

    private void InitializeComponent()
    {
      this.lbFromAddress = new DevExpress.XtraEditors.LabelControl();
      this.edFromAddress = new DevExpress.XtraEditors.TextEdit();
      this.edSmtpServer = new DevExpress.XtraEditors.TextEdit();
      this.lbSmtpServer = new DevExpress.XtraEditors.LabelControl();
      this.edPort = new DevExpress.XtraEditors.SpinEdit();
      this.lbPort = new DevExpress.XtraEditors.LabelControl();
      this.edTimeout = new DevExpress.XtraEditors.SpinEdit();
      this.lbTimeout = new DevExpress.XtraEditors.LabelControl();
      this.edName = new DevExpress.XtraEditors.TextEdit();
      this.lbName = new DevExpress.XtraEditors.LabelControl();
      this.lbPassword = new DevExpress.XtraEditors.LabelControl();
      this.edPassword = new DevExpress.XtraEditors.TextEdit();
      this.chkEnableSsl = new DevExpress.XtraEditors.CheckEdit();
      this.chkAuthentication = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.edTimeout.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edPort.Properties)).BeginInit();
      this.tableLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // lbFromAddress
      // 
      this.lbFromAddress.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbFromAddress.Name = "lbFromAddress";
      this.lbFromAddress.Margin = new System.Windows.Forms.Padding(0, 2, 2, 2);
      this.lbFromAddress.TabIndex = 0;
      this.lbFromAddress.Text = "&From address:";
      // 
      // edFromAddress
      // 
      this.edFromAddress.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.edFromAddress.Name = "edFromAddress";
      this.edFromAddress.Margin = new System.Windows.Forms.Padding(0, 2, 2, 4);
      this.edFromAddress.TabIndex = 1;
      // 
      // lbSmtpServer
      // 
      this.lbSmtpServer.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbSmtpServer.Name = "lbSmtpServer";
      this.lbSmtpServer.Margin = new System.Windows.Forms.Padding(0, 8, 2, 2);
      this.lbSmtpServer.TabIndex = 2;
      this.lbSmtpServer.Text = "&SMTP server:";
      // 
      // edSmtpServer
      // 
      this.edSmtpServer.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.edSmtpServer.Name = "edSmtpServer";
      this.edSmtpServer.Margin = new System.Windows.Forms.Padding(0, 2, 2, 4);
      this.edSmtpServer.TabIndex = 3;
      // 
      // lbPort
      // 
      this.lbPort.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.lbPort.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbPort.Name = "lbPort";
      this.lbPort.Margin = new System.Windows.Forms.Padding(2, 8, 2, 2);
      this.lbPort.TabIndex = 4;
      this.lbPort.Text = "&Port:";
      // 
      // edPort
      // 
      this.edPort.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.edPort.EditValue = new decimal(new int[] {
            25,
            0,
            0,
            0});
      this.edPort.Name = "edPort";
      this.edPort.Margin = new System.Windows.Forms.Padding(2, 2, 2, 4);
      this.edPort.Size = new System.Drawing.Size(82, 20);
      this.edPort.TabIndex = 5;
      this.edPort.ValueChanged += new System.EventHandler(this.edPort_ValueChanged);
      this.edPort.Properties.Appearance.Options.UseTextOptions = true;
      this.edPort.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
      this.edPort.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
      new DevExpress.XtraEditors.Controls.EditorButton()});
      this.edPort.Properties.IsFloatValue = false;
      this.edPort.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
      this.edPort.Properties.Mask.EditMask = "\\d{1,5}";
      this.edPort.Properties.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            0});
      this.edPort.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
      // 
      // lbTimeout
      // 
      this.lbTimeout.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbTimeout.Name = "lbTimeout";
      this.lbTimeout.Margin = new System.Windows.Forms.Padding(0, 8, 2, 2);
      this.lbTimeout.TabIndex = 6;
      this.lbTimeout.Text = "&Timeout (seconds):";
      // 
      // edTimeout
      // 
      this.edTimeout.Name = "edTimeout";
      this.edTimeout.Margin = new System.Windows.Forms.Padding(0, 2, 2, 4);
      this.edTimeout.Size = new System.Drawing.Size(139, 20);
      this.edTimeout.EditValue = 100;
      this.edTimeout.TabIndex = 7;
      this.edTimeout.Properties.Appearance.Options.UseTextOptions = true;
      this.edTimeout.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
      this.edTimeout.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
      new DevExpress.XtraEditors.Controls.EditorButton()});
      this.edTimeout.Properties.IsFloatValue = false;
      this.edTimeout.Properties.Mask.EditMask = "d";
      this.edTimeout.Properties.MaxValue = new decimal(new int[] {
      int.MaxValue,
      0,
      0,
      0});
      this.edTimeout.Properties.MinValue = new decimal(new int[] {
      0,
      0,
      0,
      0});
      // 
      // chkEnableSsl
      // 
      this.chkEnableSsl.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.chkEnableSsl.Properties.AutoWidth = true;
      this.chkEnableSsl.Name = "chkEnableSsl";
      this.chkEnableSsl.Margin = new System.Windows.Forms.Padding(0, 2, 2, 2);
      this.chkEnableSsl.TabIndex = 8;
      this.chkEnableSsl.Text = "&Enable SSL";
      this.chkEnableSsl.CheckedChanged += new System.EventHandler(this.chkEnableSsl_CheckedChanged);
      // 
      // chkAuthentication
      // 
      this.chkAuthentication.Name = "chkAuthentication";
      this.chkAuthentication.Margin = new System.Windows.Forms.Padding(0, 8, 2, 2);
      this.chkAuthentication.Properties.AutoWidth = true;
      this.chkAuthentication.TabIndex = 9;
      this.chkAuthentication.Text = "Requires &authentication";
      this.chkAuthentication.CheckedChanged += new System.EventHandler(this.chkAuthentication_CheckedChanged);
      // 
      // lbName
      // 
      this.lbName.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbName.Name = "lbName";
      this.lbName.Margin = new System.Windows.Forms.Padding(16, 2, 2, 2);
      this.lbName.TabIndex = 1;
      this.lbName.Text = "&Name:";
      // 
      // edName
      // 
      this.edName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.edName.Name = "edName";
      this.edName.Margin = new System.Windows.Forms.Padding(16, 2, 2, 2);
      this.edName.TabIndex = 2;
      // 
      // lbPassword
      // 
      this.lbPassword.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbPassword.Name = "lbPassword";
      this.lbPassword.Margin = new System.Windows.Forms.Padding(16, 2, 2, 2);
      this.lbPassword.TabIndex = 3;
      this.lbPassword.Text = "Pass&word:";
      // 
      // edPassword
      // 
      this.edPassword.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      this.edPassword.Name = "edPassword";
      this.edPassword.Margin = new System.Windows.Forms.Padding(16, 2, 2, 2);
      this.edPassword.Properties.PasswordChar = '*';
      this.edPassword.TabIndex = 4;
      // 
      // tableLayoutPanel
      // 
      this.tableLayoutPanel.ColumnCount = 2;
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel.Controls.Add(this.lbFromAddress, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.edFromAddress, 0, 1);
      this.tableLayoutPanel.SetColumnSpan(this.edFromAddress, 2);
      this.tableLayoutPanel.Controls.Add(this.lbSmtpServer, 0, 2);
      this.tableLayoutPanel.Controls.Add(this.lbPort, 1, 2);
      this.tableLayoutPanel.Controls.Add(this.edSmtpServer, 0, 3);
      this.tableLayoutPanel.Controls.Add(this.edPort, 1, 3);
      this.tableLayoutPanel.Controls.Add(this.lbTimeout, 0, 4);
      this.tableLayoutPanel.Controls.Add(this.edTimeout, 0, 5);
      this.tableLayoutPanel.Controls.Add(this.chkEnableSsl, 1, 5);
      this.tableLayoutPanel.Controls.Add(this.chkAuthentication, 0, 6);
      this.tableLayoutPanel.Controls.Add(this.lbName, 0, 7);
      this.tableLayoutPanel.Controls.Add(this.edName, 0, 8);
      this.tableLayoutPanel.SetColumnSpan(this.edName, 2);
      this.tableLayoutPanel.Controls.Add(this.lbPassword, 0, 9);
      this.tableLayoutPanel.Controls.Add(this.edPassword, 0, 10);
      this.tableLayoutPanel.SetColumnSpan(this.edPassword, 2);
      this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
      this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(8, 0, 0, 8);
      this.tableLayoutPanel.RowCount = 11;
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      // 
      // MailOptionsControl
      // 
      this.ClientSize = new System.Drawing.Size(300, 286);
      this.Controls.Add(this.tableLayoutPanel);
      this.Name = "MailOptionsControl";
      ((System.ComponentModel.ISupportInitialize)(this.edTimeout.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edPort.Properties)).EndInit();
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
