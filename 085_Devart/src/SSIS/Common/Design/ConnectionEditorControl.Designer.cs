using System;
using System.ComponentModel;
using Devart.SSIS.Common.Design;
using Devart.SSIS.Properties;

namespace Devart.SSIS.Common.Design
{
  partial class ConnectionEditorControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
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
      this.components = new System.ComponentModel.Container();
      this.ConnectionStringBox = new System.Windows.Forms.TextBox();
      this.ConnectionStringLabel = new System.Windows.Forms.Label();
      this.ParametersGroup = new System.Windows.Forms.GroupBox();
      this.WebLoginButton = new System.Windows.Forms.Button();
      this.HostBox = new System.Windows.Forms.ComboBox();
      this.DatabaseBox = new System.Windows.Forms.ComboBox();
      this.DatabaseLabel = new System.Windows.Forms.Label();
      this.PersistSecurityCheck = new System.Windows.Forms.CheckBox();
      this.PortBox = new System.Windows.Forms.NumericUpDown();
      this.HostLabel = new System.Windows.Forms.Label();
      this.PasswordLabel = new System.Windows.Forms.Label();
      this.PasswordBox = new System.Windows.Forms.TextBox();
      this.PortLabel = new System.Windows.Forms.Label();
      this.UserLabel = new System.Windows.Forms.Label();
      this.UserIdBox = new System.Windows.Forms.TextBox();
      this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
      this.ParametersGroup.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.PortBox)).BeginInit();
      this.SuspendLayout();
      // 
      // tbConnectionString
      // 
      this.ConnectionStringBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.ConnectionStringBox.Location = new System.Drawing.Point( 0, 325);
      this.ConnectionStringBox.Name = "tbConnectionString";
      this.ConnectionStringBox.ReadOnly = true;
      this.ConnectionStringBox.Size = new System.Drawing.Size(378, 21);
      this.ConnectionStringBox.TabIndex = 21;
      this.ConnectionStringBox.TextChanged += new System.EventHandler(this.tbConnectionString_TextChanged);
      // 
      // lbConnectionString
      // 
      this.ConnectionStringLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.ConnectionStringLabel.AutoSize = true;
      this.ConnectionStringLabel.Location = new System.Drawing.Point(0, 308);
      this.ConnectionStringLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.ConnectionStringLabel.Name = "lbConnectionString";
      this.ConnectionStringLabel.Size = new System.Drawing.Size(92, 13);
      this.ConnectionStringLabel.TabIndex = 20;
      this.ConnectionStringLabel.Text = "&Connection String";
      // 
      // gbConnectionParameters
      // 
      this.ParametersGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.ParametersGroup.Controls.Add(this.WebLoginButton);
      this.ParametersGroup.Controls.Add(this.HostBox);
      this.ParametersGroup.Controls.Add(this.DatabaseBox);
      this.ParametersGroup.Controls.Add(this.DatabaseLabel);
      this.ParametersGroup.Controls.Add(this.PersistSecurityCheck);
      this.ParametersGroup.Controls.Add(this.PortBox);
      this.ParametersGroup.Controls.Add(this.HostLabel);
      this.ParametersGroup.Controls.Add(this.PasswordLabel);
      this.ParametersGroup.Controls.Add(this.PasswordBox);
      this.ParametersGroup.Controls.Add(this.PortLabel);
      this.ParametersGroup.Controls.Add(this.UserLabel);
      this.ParametersGroup.Controls.Add(this.UserIdBox);
      this.ParametersGroup.Location = new System.Drawing.Point(0, 0);
      this.ParametersGroup.Name = "gbConnectionParameters";
      this.ParametersGroup.Padding = new System.Windows.Forms.Padding(5);
      this.ParametersGroup.Size = new System.Drawing.Size(381, 302);
      this.ParametersGroup.TabIndex = 0;
      this.ParametersGroup.TabStop = false;
      this.ParametersGroup.Text = "Connection Parameters";
      // 
      // btOAuthConnect
      // 
      this.WebLoginButton.Image = Resources.WebBrowser;
      this.WebLoginButton.Location = new System.Drawing.Point(104, 222);
      this.WebLoginButton.Name = "btOAuthConnect";
      this.WebLoginButton.Size = new System.Drawing.Size( 134, 23);
      this.WebLoginButton.TabIndex = 19;
      this.WebLoginButton.Text = "&Web Login";
      this.WebLoginButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.WebLoginButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this.WebLoginButton.UseVisualStyleBackColor = true;
      this.WebLoginButton.Visible = false;
      this.WebLoginButton.Click += new System.EventHandler(this.btnOAuthConnect_Click);
      // 
      // cbHost
      // 
      this.HostBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.HostBox.FormattingEnabled = true;
      this.HostBox.Location = new System.Drawing.Point(104, 28);
      this.HostBox.Name = "cbHost";
      this.HostBox.Size = new System.Drawing.Size( 269, 21);
      this.HostBox.TabIndex = 1;
      this.HostBox.Tag = "Host";
      this.HostBox.TextChanged += OnParameterChanged;
      // 
      // cbDatabase
      // 
      this.DatabaseBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.DatabaseBox.FormattingEnabled = true;
      this.DatabaseBox.ItemHeight = 13;
      this.DatabaseBox.Location = new System.Drawing.Point(104, 186);
      this.DatabaseBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.DatabaseBox.Name = "cbDatabase";
      this.DatabaseBox.Size = new System.Drawing.Size( 269, 21);
      this.DatabaseBox.TabIndex = 18;
      this.DatabaseBox.Tag = "Database";
      this.DatabaseBox.TextChanged += OnParameterChanged;
      // 
      // lbDatabase
      // 
      this.DatabaseLabel.AutoSize = true;
      this.DatabaseLabel.Location = new System.Drawing.Point(8, 189);
      this.DatabaseLabel.Name = "lbDatabase";
      this.DatabaseLabel.Size = new System.Drawing.Size(53, 13);
      this.DatabaseLabel.TabIndex = 17;
      this.DatabaseLabel.Text = "&Database";
      // 
      // chkPersistSecurityInfo
      // 
      this.PersistSecurityCheck.AutoSize = true;
      this.PersistSecurityCheck.Location = new System.Drawing.Point(104, 156);
      this.PersistSecurityCheck.Name = "chkPersistSecurityInfo";
      this.PersistSecurityCheck.Size = new System.Drawing.Size(134, 17);
      this.PersistSecurityCheck.TabIndex = 12;
      this.PersistSecurityCheck.Tag = "Persist Security Info";
      this.PersistSecurityCheck.Text = "Allow sa&ving password";
      this.PersistSecurityCheck.UseVisualStyleBackColor = true;
      this.PersistSecurityCheck.CheckedChanged += OnParameterChanged;
      // 
      // nudPort
      // 
      this.PortBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.PortBox.Location = new System.Drawing.Point(104, 61);
      this.PortBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.PortBox.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
      this.PortBox.Name = "nudPort";
      this.PortBox.Size = new System.Drawing.Size( 269, 21);
      this.PortBox.TabIndex = 3;
      this.PortBox.Tag = "Port";
      this.PortBox.ValueChanged += OnParameterChanged;
      // 
      // lbHost
      // 
      this.HostLabel.AutoSize = true;
      this.HostLabel.Location = new System.Drawing.Point(8, 31);
      this.HostLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.HostLabel.Name = "lbHost";
      this.HostLabel.Size = new System.Drawing.Size(29, 13);
      this.HostLabel.TabIndex = 0;
      this.HostLabel.Text = "&Host";
      // 
      // lbPassword
      // 
      this.PasswordLabel.AutoSize = true;
      this.PasswordLabel.Location = new System.Drawing.Point(8, 130);
      this.PasswordLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.PasswordLabel.Name = "lbPassword";
      this.PasswordLabel.Size = new System.Drawing.Size( 53, 13);
      this.PasswordLabel.TabIndex = 6;
      this.PasswordLabel.Text = "Pass&word";
      // 
      // tbPassword
      // 
      this.PasswordBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.PasswordBox.Location = new System.Drawing.Point(104, 127);
      this.PasswordBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.PasswordBox.Name = "tbPassword";
      this.PasswordBox.PasswordChar = '*';
      this.PasswordBox.Size = new System.Drawing.Size( 269, 21);
      this.PasswordBox.TabIndex = 7;
      this.PasswordBox.Tag = "Password";
      this.PasswordBox.TextChanged += OnParameterChanged;
      // 
      // lbPort
      // 
      this.PortLabel.AutoSize = true;
      this.PortLabel.Location = new System.Drawing.Point(8, 63);
      this.PortLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.PortLabel.Name = "lbPort";
      this.PortLabel.Size = new System.Drawing.Size(27, 13);
      this.PortLabel.TabIndex = 2;
      this.PortLabel.Text = "P&ort";
      // 
      // lbUser
      // 
      this.UserLabel.AutoSize = true;
      this.UserLabel.Location = new System.Drawing.Point(8, 97);
      this.UserLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.UserLabel.Name = "lbUser";
      this.UserLabel.Size = new System.Drawing.Size(42, 13);
      this.UserLabel.TabIndex = 4;
      this.UserLabel.Text = "&User Id";
      // 
      // tbUserId
      // 
      this.UserIdBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.UserIdBox.Location = new System.Drawing.Point(104, 94);
      this.UserIdBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.UserIdBox.Name = "tbUserId";
      this.UserIdBox.Size = new System.Drawing.Size(269, 21);
      this.UserIdBox.TabIndex = 5;
      this.UserIdBox.Tag = "User Id";
      this.UserIdBox.TextChanged += OnParameterChanged;
      // 
      // ConnectionUIControl
      // 
      this.ToolTips.ShowAlways = true ;
      this.Controls.Add(this.ParametersGroup);
      this.Controls.Add(this.ConnectionStringBox);
      this.Controls.Add(this.ConnectionStringLabel);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.Margin = new System.Windows.Forms.Padding(0);
      this.MinimumSize = new System.Drawing.Size(300, 100);
      this.Name = "ConnectionUIControl";
      this.Size = new System.Drawing.Size(387, 352);
      this.ParametersGroup.ResumeLayout(false);
      this.ParametersGroup.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.PortBox)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    protected System.Windows.Forms.Label PortLabel;
    protected System.Windows.Forms.Label PasswordLabel;
    protected System.Windows.Forms.Label UserLabel;
    protected System.Windows.Forms.Label HostLabel;
    protected System.Windows.Forms.TextBox PasswordBox;
    protected System.Windows.Forms.TextBox UserIdBox;
    protected System.Windows.Forms.NumericUpDown PortBox;
    protected System.Windows.Forms.GroupBox ParametersGroup;
    protected System.Windows.Forms.TextBox ConnectionStringBox;
    protected System.Windows.Forms.Label ConnectionStringLabel;
    protected System.Windows.Forms.ComboBox DatabaseBox;
    protected System.Windows.Forms.Label DatabaseLabel;
    protected System.Windows.Forms.CheckBox PersistSecurityCheck;
    protected System.Windows.Forms.ComboBox HostBox;
    protected System.Windows.Forms.ToolTip ToolTips;
    protected System.Windows.Forms.Button WebLoginButton;
  }
}
