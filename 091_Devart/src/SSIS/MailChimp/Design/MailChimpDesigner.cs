/*
 * Adapts DesignerBase to a MailChimp connection that uses an API key instead of host, port,
 * database, user and password. It adds an API key box tagged "API Key" whose edits go through
 * OnFieldChanged, shows the web login button, and hides the five unused rows.
 */
using Devart.SSIS.Common.Design;
using Devart.SSIS.MailChimp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Devart.SSIS.MailChimp.Design
{
  internal class MailChimpDesigner : DesignerBase
  {
    private IContainer components;
    private Label apiKeyLabel;
    protected TextBox apiKeyBox;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// This runs after the base constructor has built the shared controls, so it only moves them
    /// and adds the API key pair.
    /// </summary>
    private void InitializeComponent()
    {
      this.apiKeyLabel = new System.Windows.Forms.Label();
      this.apiKeyBox = new System.Windows.Forms.TextBox();
      ((System.ComponentModel.ISupportInitialize)(this.portBox)).BeginInit();
      this.parametersGroup.SuspendLayout();
      this.SuspendLayout();
      // 
      // lbPort
      // 
      this.portLabel.Location = new System.Drawing.Point(8, 159);
      // 
      // lbPassword
      // 
      this.passwordLabel.Location = new System.Drawing.Point(8, 184);
      // 
      // lbHost
      // 
      this.hostLabel.Location = new System.Drawing.Point(7, 135);
      // 
      // lbUser
      // 
      this.userLabel.Location = new System.Drawing.Point(7, 108);
      // 
      // tbConnectionString
      // 
      this.connectionStringBox.Location = new System.Drawing.Point(0, 273);
      this.connectionStringBox.Size = new System.Drawing.Size(393, 21);
      // 
      // tbPassword
      // 
      this.passwordBox.Location = new System.Drawing.Point(123, 181);
      this.passwordBox.Size = new System.Drawing.Size(261, 21);
      // 
      // tbUserId
      // 
      this.userIdBox.Location = new System.Drawing.Point(122, 105);
      this.userIdBox.Size = new System.Drawing.Size(261, 21);
      // 
      // nudPort
      // 
      this.portBox.Location = new System.Drawing.Point(123, 157);
      this.portBox.Size = new System.Drawing.Size(261, 21);
      // 
      // gbConnectionParameters
      // 
      this.parametersGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.parametersGroup.Controls.Add(this.apiKeyLabel);
      this.parametersGroup.Controls.Add(this.apiKeyBox);
      this.parametersGroup.Size = new System.Drawing.Size(393, 250);
      this.parametersGroup.Controls.SetChildIndex(this.webLoginButton, 0);
      this.parametersGroup.Controls.SetChildIndex(this.apiKeyBox, 0);
      this.parametersGroup.Controls.SetChildIndex(this.apiKeyLabel, 0);
      this.parametersGroup.Controls.SetChildIndex(this.portLabel, 0);
      this.parametersGroup.Controls.SetChildIndex(this.passwordLabel, 0);
      this.parametersGroup.Controls.SetChildIndex(this.userLabel, 0);
      this.parametersGroup.Controls.SetChildIndex(this.userIdBox, 0);
      this.parametersGroup.Controls.SetChildIndex(this.passwordBox, 0);
      this.parametersGroup.Controls.SetChildIndex(this.hostLabel, 0);
      this.parametersGroup.Controls.SetChildIndex(this.hostBox, 0);
      this.parametersGroup.Controls.SetChildIndex(this.portBox, 0);
      this.parametersGroup.Controls.SetChildIndex(this.persistSecurityCheck, 0);
      this.parametersGroup.Controls.SetChildIndex(this.databaseLabel, 0);
      this.parametersGroup.Controls.SetChildIndex(this.databaseBox, 0);
      // 
      // lbConnectionString
      // 
      this.connectionStringLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.connectionStringLabel.Location = new System.Drawing.Point(0, 257);
      // 
      // cbDatabase
      // 
      this.databaseBox.Location = new System.Drawing.Point(123, 209);
      this.databaseBox.Size = new System.Drawing.Size(261, 21);
      // 
      // lbDatabase
      // 
      this.databaseLabel.Location = new System.Drawing.Point(8, 212);
      // 
      // chkPersistSecurityInfo
      // 
      this.persistSecurityCheck.Location = new System.Drawing.Point(123, 83);
      // 
      // cbHost
      // 
      this.hostBox.Location = new System.Drawing.Point(122, 132);
      this.hostBox.Size = new System.Drawing.Size(261, 21);
      // 
      // btOAuthConnect
      // 
      this.webLoginButton.Location = new System.Drawing.Point(122, 22);
      this.webLoginButton.TabIndex = 0;
      this.webLoginButton.Visible = true;
      // 
      // lbApiKey
      // 
      this.apiKeyLabel.AutoSize = true;
      this.apiKeyLabel.Location = new System.Drawing.Point(7, 56);
      this.apiKeyLabel.Name = "lbApiKey";
      this.apiKeyLabel.Size = new System.Drawing.Size(45, 13);
      this.apiKeyLabel.TabIndex = 1;
      this.apiKeyLabel.Text = "AP&I Key";
      // 
      // tbApiKey
      // 
      this.apiKeyBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.apiKeyBox.Location = new System.Drawing.Point(122, 53);
      this.apiKeyBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.apiKeyBox.Name = "tbApiKey";
      this.apiKeyBox.PasswordChar = '*';
      this.apiKeyBox.Size = new System.Drawing.Size(261, 21);
      this.apiKeyBox.TabIndex = 2;
      this.apiKeyBox.Tag = "API Key";
      this.apiKeyBox.TextChanged += new System.EventHandler(this.OnApiKeyTextChanged);
      // 
      // MailChimpConnectionUIControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "MailChimpConnectionUIControl";
      this.Size = new System.Drawing.Size(399, 309);
      ((System.ComponentModel.ISupportInitialize)(this.portBox)).EndInit();
      this.parametersGroup.ResumeLayout(false);
      this.parametersGroup.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    public MailChimpDesigner()
      : base(MailChimpConnectionManager2.Instance)
    {
      InitializeComponent();
      persistSecurityCheck.Text = "Allow sa&ving API Key";
      hostLabel.Visible = false;
      hostBox.Visible = false;
      portLabel.Visible = false;
      portBox.Visible = false;
      databaseLabel.Visible = false;
      databaseBox.Visible = false;
      userLabel.Visible = false;
      userIdBox.Visible = false;
      passwordLabel.Visible = false;
      passwordBox.Visible = false;
      int height = 33;
      // The five hidden rows of 33 pixels remove 165 pixels of height.
      this.ShrinkHeight(height * 5);
    }

    protected void OnApiKeyTextChanged(object sender, EventArgs e)
    {
      base.OnFieldChanged(sender, e);
    }

    public override void RefreshFields()
    {
      base.isRefreshing = true;
      try
      {
        // A missing flag reads as false. A value bool.Parse can't read throws, but finally still
        // clears isRefreshing.
        persistSecurityCheck.Checked = ((this.GetConnectionBuilder()["Persist Security Info"] != null) &&
          bool.Parse(this.GetConnectionBuilder()["Persist Security Info"].ToString()));
        this.apiKeyBox.Text = (this.GetConnectionBuilder()["API Key"] == null) ?
          string.Empty : this.GetConnectionBuilder()["API Key"].ToString();

        this.connectionStringBox.Text = BuildConnectionString();
      }
      finally
      {
        base.isRefreshing = false;
      }
    }

    /// <summary>
    /// Keeps the API key pair enabled after a successful connection without persist.
    /// </summary>
    protected override List<Control> GetPasswordControls()
    {
      List<Control> result = new List<Control>();
      result.Add(this.apiKeyLabel);
      result.Add(this.apiKeyBox);
      return result;
    }
  }
}
