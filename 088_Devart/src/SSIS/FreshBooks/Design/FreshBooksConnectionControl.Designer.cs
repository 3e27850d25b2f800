using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.SSIS.Common.Design;

namespace Devart.SSIS.FreshBooks.Design
{
  internal class FreshBooksConnectionControl : ConnectionControlBase
  {
    private System.ComponentModel.IContainer components = null;

    #region Constructors

    public FreshBooksConnectionControl() : base(FreshBooksConnectionManagerInfo.Instance)
    {
      InitializeLocalComponents();
      
      this.HostLabel.Text = "API Version";
      this.HostBox.Tag = "API Version";
      this.HostBox.DropDownStyle = ComboBoxStyle.DropDownList;
      this.HostBox.Items.Add(Devart.Data.FreshBooks.APIVersion.Classic.ToString());
      this.HostBox.Items.Add(Devart.Data.FreshBooks.APIVersion.Alpha.ToString());
      this.HostBox.SelectedIndexChanged += new System.EventHandler(this.InitializeLocalComponents);

      this.UserLabel.Text = "Se&rver";
      this.UserIdBox.Tag = "Server";
      this.PasswordLabel.Text = "Authentication To&ken";
      this.PasswordBox.Tag = "Authentication Token";

      this.PortLabel.Visible = false;
      this.PortUpDown.Visible = false;
      this.DatabaseLabel.Visible = false;
      this.DatabaseBox.Visible = false;
      int changeHeight = 33;
      this.ShrinkHeight(changeHeight * 3);                             
    }

    private void InitializeLocalComponents(object sender, EventArgs e)
    {
      if (HostBox.Text == Devart.Data.FreshBooks.APIVersion.Classic.ToString())
      {
        this.UserLabel.Text = "Se&rver";
        this.UserIdBox.Tag = "Server";
        this.PasswordLabel.Text = "Authentication To&ken";
        this.PasswordBox.Tag = "Authentication Token";
        PasswordBox.ReadOnly = false;
        WebLoginButton.Enabled = false;
      }
      else
      {
        this.UserLabel.Text = "Company &Name";
        this.UserIdBox.Tag = "Company Name";
        this.PasswordLabel.Text = "Access To&ken";
        this.PasswordBox.Tag = "Access Token";
        PasswordBox.ReadOnly = true;
        WebLoginButton.Enabled = true;
      }

      if (!IsUpdating)
        RefreshSettings();
    }

    #endregion Constructors

    #region Methods

    protected void OnVendorParameterChanged(object sender, EventArgs e)
    {
      this.OnParameterChanged(sender, e);
    }

    public override void RefreshSettings()
    {
      IsUpdating = true;
      try
      {
        this.PersistSecurityCheck.Checked = this.GetConnectionBuilder()["Persist Security Info"] != null &&
          bool.Parse(this.GetConnectionBuilder()["Persist Security Info"].ToString());
        this.HostBox.Text = this.GetConnectionBuilder()["API version"] == null ?
          Devart.Data.FreshBooks.APIVersion.Classic.ToString() :
          this.GetConnectionBuilder()["API version"].ToString();

        if (HostBox.SelectedItem.ToString() == Devart.Data.FreshBooks.APIVersion.Classic.ToString())
        {
          this.UserIdBox.Text = this.GetConnectionBuilder()["Server"] == null ? String.Empty
            : this.GetConnectionBuilder()["Server"].ToString();
          this.PasswordBox.Text = this.GetConnectionBuilder()["Authentication Token"] == null ? String.Empty
            : this.GetConnectionBuilder()["Authentication Token"].ToString();
        }
        else
        {
          this.UserIdBox.Text = this.GetConnectionBuilder()["Company Name"] == null ? String.Empty
            : this.GetConnectionBuilder()["Company Name"].ToString();
          this.PasswordBox.Text = this.GetConnectionBuilder()["Access Token"] == null ? String.Empty
            : this.GetConnectionBuilder()["Access Token"].ToString();
        }

        this.ConnectionStringBox.Text = this.BuildConnectionString();
      }
      finally
      {
        IsUpdating = false;
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeLocalComponents()
    {
      ((System.ComponentModel.ISupportInitialize)(this.PortUpDown)).BeginInit();
      this.ParametersGroup.SuspendLayout();
      this.SuspendLayout();
      // 
      // lbPort
      // 
      this.PortLabel.Location = new System.Drawing.Point(10, 182);
      // 
      // lbPassword
      // 
      this.PasswordLabel.Location = new System.Drawing.Point(10, 93);
      this.PasswordLabel.TabIndex = 5;
      // 
      // lbHost
      // 
      this.HostLabel.Location = new System.Drawing.Point(10, 25);
      // 
      // lbUser
      // 
      this.UserLabel.Location = new System.Drawing.Point(10, 59);
      this.UserLabel.TabIndex = 1;
      // 
      // tbConnectionString
      // 
      this.ConnectionStringBox.Location = new System.Drawing.Point(0, 275);
      this.ConnectionStringBox.Size = new System.Drawing.Size(396, 21);
      // 
      // tbPassword
      // 
      this.PasswordBox.Location = new System.Drawing.Point(120, 90);
      this.PasswordBox.Size = new System.Drawing.Size(267, 21);
      this.PasswordBox.TabIndex = 6;
      this.PasswordBox.Tag = "";
      // 
      // tbUserId
      // 
      this.UserIdBox.Location = new System.Drawing.Point(120, 56);
      this.UserIdBox.Size = new System.Drawing.Size(267, 21);
      this.UserIdBox.TabIndex = 2;
      // 
      // nudPort
      // 
      this.PortUpDown.Location = new System.Drawing.Point(120, 182);
      this.PortUpDown.Size = new System.Drawing.Size(268, 21);
      // 
      // gbConnectionParameters
      // 
      this.ParametersGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.ParametersGroup.Size = new System.Drawing.Size(396, 250);
      // 
      // lbConnectionString
      // 
      this.ConnectionStringLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.ConnectionStringLabel.Location = new System.Drawing.Point(0, 259);
      // 
      // cbDatabase
      // 
      this.DatabaseBox.Location = new System.Drawing.Point(120, 219);
      this.DatabaseBox.Size = new System.Drawing.Size(267, 21);
      // 
      // lbDatabase
      // 
      this.DatabaseLabel.Location = new System.Drawing.Point(10, 219);
      // 
      // chkPersistSecurityInfo
      // 
      this.PersistSecurityCheck.Location = new System.Drawing.Point(120, 160);
      this.PersistSecurityCheck.TabIndex = 15;
      // 
      // cbHost
      // 
      this.HostBox.Location = new System.Drawing.Point(120, 22);
      this.HostBox.Size = new System.Drawing.Size(267, 21);
      // 
      // btOAuthConnect
      // 
      this.WebLoginButton.Location = new System.Drawing.Point(120, 124);
      this.WebLoginButton.TabIndex = 0;
      this.WebLoginButton.Visible = true;
      // 
      // FreshBooksConnectionUIControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "FreshBooksConnectionUIControl";
      this.Size = new System.Drawing.Size(402, 311);
      ((System.ComponentModel.ISupportInitialize)(this.PortUpDown)).EndInit();
      this.ParametersGroup.ResumeLayout(false);
      this.ParametersGroup.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion Component Designer generated code

    #endregion Methods
  }
}
