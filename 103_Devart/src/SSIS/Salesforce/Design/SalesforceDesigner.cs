/*
 * Adapts the shared connection editor for Salesforce. It hides the port and database rows, adds a
 * masked security-token input tagged "Security Token", and offers two login hosts in the host box
 * once the control loads. LoadSettings copies host, user, persistence, password and token from the
 * shared builder into the inputs while IsLoading is set, then shows the built string.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using Devart.SSIS.Common.Design;
using Devart.SSIS.Common;
using System.Collections.Generic;

namespace Devart.SSIS.Salesforce.Design
{
	internal class SalesforceDesigner : DesignerProvider
	{
		/// <summary>
		/// The base constructor runs first with its own layout. This layout then repositions the
		/// shared controls and adds the token row.
		/// </summary>
		public SalesforceDesigner() : base(SalesforceConnectionManagerInfo.Instance)
		{
			this.InitializeComponent();
			this.portLabel.Visible = false;
			this.portUpDown.Visible = false;
			this.databaseLabel.Visible = false;
			this.databaseBox.Visible = false;
			// Three rows of 33 pixels, so ShrinkHeight takes 99 pixels: the height of 337 from
			// InitializeComponent becomes 238, and the base minimum height of 100 becomes 1.
			int rowHeight = 33;
			this.ShrinkHeight(rowHeight * 3);
		}
		protected void OnSecurityTokenTextChanged(object sender, EventArgs e)
		{
			this.OnParameterChanged(sender, e);
		}
		public override void LoadSettings()
		{
			this.IsLoading = true;
			try
			{
				this.hostBox.Text = ((this.GetConnectionStringBuilder()["Host"] == null) ? string.Empty : this.GetConnectionStringBuilder()["Host"].ToString());
				this.userIdBox.Text = ((this.GetConnectionStringBuilder()["User Id"] == null) ? string.Empty : this.GetConnectionStringBuilder()["User Id"].ToString());
				// A missing persistence value counts as false. A present value must parse as a
				// bool, or bool.Parse throws.
				this.persistSecurityCheck.Checked = (this.GetConnectionStringBuilder()["Persist Security Info"] != null && bool.Parse(this.GetConnectionStringBuilder()["Persist Security Info"].ToString()));
				this.passwordBox.Text = ((this.GetConnectionStringBuilder()["Password"] == null) ? string.Empty : this.GetConnectionStringBuilder()["Password"].ToString());
				this.securityTokenBox.Text = ((this.GetConnectionStringBuilder()["Security Token"] == null) ? string.Empty : this.GetConnectionStringBuilder()["Security Token"].ToString());
				this.connectionStringBox.Text = this.GetConnectionString();
			}
			finally
			{
				// Cleared in finally, so a failed read does not leave later edits ignored.
				this.IsLoading = false;
			}
		}
		/// <summary>
		/// Adds the token row to the password controls, so SetControlsEnabled treats them as one
		/// group.
		/// </summary>
		protected override List<Control> GetExtraControls()
		{
			List<Control> list = base.GetExtraControls();
			list.Add(this.securityTokenLabel);
			list.Add(this.securityTokenBox);
			return list;
		}
		/// <summary>
		/// Clears the list first, so any earlier host entries are dropped before the two fixed
		/// hosts are added.
		/// </summary>
		private void OnDesignerLoad(object sender, EventArgs e)
		{
			this.hostBox.Items.Clear();
			this.hostBox.Items.Add("login.salesforce.com");
			this.hostBox.Items.Add("login.database.com");
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.securityTokenLabel = new System.Windows.Forms.Label();
			this.securityTokenBox = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.portUpDown)).BeginInit();
			this.connectionParametersGroup.SuspendLayout();
			this.SuspendLayout();
			this.portLabel.Location = new System.Drawing.Point(10, 212);
			this.passwordLabel.Location = new System.Drawing.Point(8, 98);
			this.userLabel.Location = new System.Drawing.Point(8, 65);
			this.connectionStringBox.Location = new System.Drawing.Point(0, 301);
			this.connectionStringBox.Size = new System.Drawing.Size(356, 21);
			this.passwordBox.Location = new System.Drawing.Point(104, 95);
			this.passwordBox.Size = new System.Drawing.Size(243, 21);
			this.userIdBox.Location = new System.Drawing.Point(104, 62);
			this.userIdBox.Size = new System.Drawing.Size(243, 21);
			this.portUpDown.Location = new System.Drawing.Point(105, 210);
			this.portUpDown.Size = new System.Drawing.Size(243, 21);
			this.connectionParametersGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.connectionParametersGroup.Controls.Add(this.securityTokenBox);
			this.connectionParametersGroup.Controls.Add(this.securityTokenLabel);
			this.connectionParametersGroup.Size = new System.Drawing.Size(356, 279);
			this.connectionParametersGroup.Controls.SetChildIndex(this.webLoginButton, 0);
			this.connectionParametersGroup.Controls.SetChildIndex(this.securityTokenLabel, 0);
			this.connectionParametersGroup.Controls.SetChildIndex(this.portLabel, 0);
			this.connectionParametersGroup.Controls.SetChildIndex(this.passwordLabel, 0);
			this.connectionParametersGroup.Controls.SetChildIndex(this.userLabel, 0);
			this.connectionParametersGroup.Controls.SetChildIndex(this.userIdBox, 0);
			this.connectionParametersGroup.Controls.SetChildIndex(this.passwordBox, 0);
			this.connectionParametersGroup.Controls.SetChildIndex(this.hostLabel, 0);
			this.connectionParametersGroup.Controls.SetChildIndex(this.hostBox, 0);
			this.connectionParametersGroup.Controls.SetChildIndex(this.portUpDown, 0);
			this.connectionParametersGroup.Controls.SetChildIndex(this.persistSecurityCheck, 0);
			this.connectionParametersGroup.Controls.SetChildIndex(this.databaseLabel, 0);
			this.connectionParametersGroup.Controls.SetChildIndex(this.databaseBox, 0);
			this.connectionParametersGroup.Controls.SetChildIndex(this.securityTokenBox, 0);
			this.connectionStringLabel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.connectionStringLabel.Location = new System.Drawing.Point(0, 285);
			this.databaseBox.Location = new System.Drawing.Point(104, 244);
			this.databaseBox.Size = new System.Drawing.Size(243, 21);
			this.databaseLabel.Location = new System.Drawing.Point(10, 247);
			this.persistSecurityCheck.Location = new System.Drawing.Point(105, 159);
			this.persistSecurityCheck.TabIndex = 15;
			this.hostBox.Size = new System.Drawing.Size(243, 21);
			this.webLoginButton.Location = new System.Drawing.Point(104, 179);
			this.securityTokenLabel.AutoSize = true;
			this.securityTokenLabel.Location = new System.Drawing.Point(8, 132);
			this.securityTokenLabel.Name = "lbSecurityToken";
			this.securityTokenLabel.Size = new System.Drawing.Size(78, 13);
			this.securityTokenLabel.TabIndex = 8;
			this.securityTokenLabel.Text = "Securit&y Token";
			this.securityTokenBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.securityTokenBox.Location = new System.Drawing.Point(104, 129);
			this.securityTokenBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			this.securityTokenBox.Name = "tbSecurityToken";
			this.securityTokenBox.PasswordChar = '*';
			this.securityTokenBox.Size = new System.Drawing.Size(243, 21);
			this.securityTokenBox.TabIndex = 9;
			this.securityTokenBox.Tag = "Security Token";
			this.securityTokenBox.TextChanged += new System.EventHandler(this.OnSecurityTokenTextChanged);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Name = "SalesforceConnectionUIControl";
			base.Size = new System.Drawing.Size(362, 337);
			base.Load += new System.EventHandler(this.OnDesignerLoad);
			((System.ComponentModel.ISupportInitialize)(this.portUpDown)).EndInit();
			this.connectionParametersGroup.ResumeLayout(false);
			this.connectionParametersGroup.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label securityTokenLabel;
		protected System.Windows.Forms.TextBox securityTokenBox;
	}
}
