using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Devart.SSIS.Zoho.Design
{
	partial class ZohoConnectionUIControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;
    private System.Windows.Forms.Label lbDomain;
    protected ComboBox DomainComboBox;
    private Label lbSecurityToken;
    protected TextBox SecurityTokenBox;
    private Label lbTimeZone;
    private ComboBox cbTimeZone;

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
			this.lbDomain = new System.Windows.Forms.Label();
			this.DomainComboBox = new System.Windows.Forms.ComboBox();
			this.lbSecurityToken = new System.Windows.Forms.Label();
			this.SecurityTokenBox = new System.Windows.Forms.TextBox();
			this.cbTimeZone = new System.Windows.Forms.ComboBox();
			this.lbTimeZone = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pbChkIntegrated)).BeginInit();
			this.gbConnection.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnShowAdvanced
			// 
			this.btnShowAdvanced.Location = new System.Drawing.Point(8, 164);
			// 
			// lbIntegrated
			// 
			this.lbIntegrated.Location = new System.Drawing.Point(8, 189);
			// 
			// lbUserName
			// 
			this.lbUserName.Location = new System.Drawing.Point(7, 140);
			// 
			// cbServer
			// 
			this.cbServer.Location = new System.Drawing.Point(7, 113);
			// 
			// tbCode
			// 
			this.tbCode.Location = new System.Drawing.Point(0, 277);
			this.tbCode.Size = new System.Drawing.Size(393, 21);
			// 
			// tbPassword
			// 
			this.tbPassword.Location = new System.Drawing.Point(123, 186);
			this.tbPassword.Size = new System.Drawing.Size(261, 21);
			// 
			// cbUserName
			// 
			this.cbUserName.Location = new System.Drawing.Point(122, 110);
			this.cbUserName.Size = new System.Drawing.Size(261, 21);
			// 
			// pbChkIntegrated
			// 
			this.pbChkIntegrated.Location = new System.Drawing.Point(123, 162);
			this.pbChkIntegrated.Size = new System.Drawing.Size(261, 21);
			// 
			// gbConnection
			// 
			this.gbConnection.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | 
            System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.gbConnection.Controls.Add(this.lbTimeZone);
			this.gbConnection.Controls.Add(this.lbSecurityToken);
			this.gbConnection.Controls.Add(this.SecurityTokenBox);
			this.gbConnection.Controls.Add(this.cbTimeZone);
			this.gbConnection.Controls.Add(this.lbDomain);
			this.gbConnection.Controls.Add(this.DomainComboBox);
			this.gbConnection.Size = new System.Drawing.Size(393, 254);
			this.gbConnection.Controls.SetChildIndex(this.DomainComboBox, 0);
			this.gbConnection.Controls.SetChildIndex(this.lbDomain, 0);
			this.gbConnection.Controls.SetChildIndex(this.chkIntegrated, 0);
			this.gbConnection.Controls.SetChildIndex(this.cbTimeZone, 0);
			this.gbConnection.Controls.SetChildIndex(this.SecurityTokenBox, 0);
			this.gbConnection.Controls.SetChildIndex(this.lbSecurityToken, 0);
			this.gbConnection.Controls.SetChildIndex(this.btnShowAdvanced, 0);
			this.gbConnection.Controls.SetChildIndex(this.lbIntegrated, 0);
			this.gbConnection.Controls.SetChildIndex(this.cbServer, 0);
			this.gbConnection.Controls.SetChildIndex(this.cbUserName, 0);
			this.gbConnection.Controls.SetChildIndex(this.tbPassword, 0);
			this.gbConnection.Controls.SetChildIndex(this.lbUserName, 0);
			this.gbConnection.Controls.SetChildIndex(this.cbMode, 0);
			this.gbConnection.Controls.SetChildIndex(this.pbChkIntegrated, 0);
			this.gbConnection.Controls.SetChildIndex(this.chkPersistSecurityInfo, 0);
			this.gbConnection.Controls.SetChildIndex(this.lbServer, 0);
			this.gbConnection.Controls.SetChildIndex(this.chkShowAdvanced, 0);
			this.gbConnection.Controls.SetChildIndex(this.lbTimeZone, 0);
			// 
			// lbTest
			// 
			this.lbTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lbTest.Location = new System.Drawing.Point(0, 261);
			// 
			// chkShowAdvanced
			// 
			this.chkShowAdvanced.Location = new System.Drawing.Point(123, 214);
			this.chkShowAdvanced.Size = new System.Drawing.Size(261, 21);
			// 
			// lbServer
			// 
			this.lbServer.Location = new System.Drawing.Point(8, 217);
			// 
			// chkPersistSecurityInfo
			// 
			this.chkPersistSecurityInfo.Location = new System.Drawing.Point(123, 85);
			// 
			// cbMode
			// 
			this.cbMode.Location = new System.Drawing.Point(122, 137);
			this.cbMode.Size = new System.Drawing.Size(261, 21);
			// 
			// chkIntegrated
			// 
			this.chkIntegrated.Location = new System.Drawing.Point(122, 130);
			// 
			// lbDomain
			// 
			this.lbDomain.AutoSize = true;
			this.lbDomain.Location = new System.Drawing.Point(7, 27);
			this.lbDomain.Name = "lbDomain";
			this.lbDomain.Size = new System.Drawing.Size(42, 13);
			this.lbDomain.TabIndex = 1;
			this.lbDomain.Text = "&Domain";
			// 
			// DomainComboBox
			// 
			this.DomainComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.DomainComboBox.Location = new System.Drawing.Point(122, 24);
			this.DomainComboBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			this.DomainComboBox.Name = "cbDomain";
			this.DomainComboBox.Size = new System.Drawing.Size(261, 21);
			this.DomainComboBox.TabIndex = 2;
			this.DomainComboBox.Tag = "Domain";
			this.DomainComboBox.TextChanged += new System.EventHandler(this.OnTextChanged);
			// 
			// lbSecurityToken
			// 
			this.lbSecurityToken.AutoSize = true;
			this.lbSecurityToken.Location = new System.Drawing.Point(7, 57);
			this.lbSecurityToken.Name = "lbSecurityToken";
			this.lbSecurityToken.Size = new System.Drawing.Size(109, 13);
			this.lbSecurityToken.TabIndex = 3;
			this.lbSecurityToken.Text = "Authent&ication Token";
			// 
			// SecurityTokenBox
			// 
			this.SecurityTokenBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.SecurityTokenBox.Location = new System.Drawing.Point(122, 54);
			this.SecurityTokenBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			this.SecurityTokenBox.Name = "tbSecurityToken";
			this.SecurityTokenBox.PasswordChar = '*';
			this.SecurityTokenBox.Size = new System.Drawing.Size(261, 21);
			this.SecurityTokenBox.TabIndex = 4;
			this.SecurityTokenBox.Tag = "Security Token";
			this.SecurityTokenBox.TextChanged += new System.EventHandler(this.OnTextChanged);
			// 
			// cbTimeZone
			// 
			this.cbTimeZone.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cbTimeZone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTimeZone.FormattingEnabled = true;
			this.cbTimeZone.Location = new System.Drawing.Point(122, 84);
			this.cbTimeZone.MaxDropDownItems = 20;
			this.cbTimeZone.Name = "cbTimeZone";
			this.cbTimeZone.Size = new System.Drawing.Size(261, 21);
			this.cbTimeZone.TabIndex = 6;
			this.cbTimeZone.SelectedIndexChanged += new System.EventHandler(this.OnZohoTimeZone_SelectedIndexChanged);
			// 
			// lbTimeZone
			// 
			this.lbTimeZone.AutoSize = true;
			this.lbTimeZone.Location = new System.Drawing.Point(8, 87);
			this.lbTimeZone.Name = "lbTimeZone";
			this.lbTimeZone.Size = new System.Drawing.Size(80, 13);
			this.lbTimeZone.TabIndex = 5;
			this.lbTimeZone.Text = "&Zoho time zone";
			// 
			// ZohoConnectionUIControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "ZohoConnectionUIControl";
			this.Size = new System.Drawing.Size(399, 313);
			((System.ComponentModel.ISupportInitialize)(this.pbChkIntegrated)).EndInit();
			this.gbConnection.ResumeLayout(false);
			this.gbConnection.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
