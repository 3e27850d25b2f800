/*
 * Adapts the shared connection editor to ExactTarget. The Database combo becomes the
 * authentication type selector, the Host box edits the Url key, the port row is hidden and the
 * control shrinks by two rows. There are two layouts: user name and password with the Url row
 * shown, and app client id and secret without it. isUserNamePasswordLayout records which layout is
 * on screen, so rows move only when the layout really changes. RefreshFromSettings loads the
 * controls from the builder under IsLoading. The selection handler retags the user and password
 * boxes so later edits go to the keys of the chosen type.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SSIS.Common.Design;
using Devart.Data.ExactTarget;

namespace Devart.SSIS.ExactTarget.Design
{
  internal partial class ExactTargetConnectionControl : ConnectionEditorControl
  {
    #region Private constants

    /// <summary>
    /// Vertical step in pixels for one row. The constructor removes two steps from the height, and
    /// each layout switch moves rows by one step.
    /// </summary>
    private const int ConnectionParametersIncrement = 33;

    #endregion

    #region Private fields

    /// <summary>
    /// Starts true to match the designer layout, where the Url row is visible.
    /// </summary>
    private bool isUserNamePasswordLayout;

    #endregion

    #region Constructor

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

    public ExactTargetConnectionControl()
      : base(ExactTargetConnectionManagerInfo.Instance)
    {
      InitializeComponent();

      isUserNamePasswordLayout = true;

      DatabaseLabel.Text = "Auth&entication Type";
      DatabaseBox.Tag = "AuthenticationType";
      HostBox.Tag = "Url";
      // Simple style makes the host list a plain edit box. DropDownList on the authentication
      // combo allows only the two values added below.
      HostBox.DropDownStyle = ComboBoxStyle.Simple;
      UserIdBox.Tag = "User";
      DatabaseBox.Items.Clear();
      DatabaseBox.Items.Add(AuthenticationType.UserNamePassword);
      DatabaseBox.Items.Add(AuthenticationType.AppCenterClient);
      DatabaseBox.DropDownStyle = ComboBoxStyle.DropDownList;
      DatabaseBox.SelectedItem = AuthenticationType.UserNamePassword;
      DatabaseBox.SelectedValue = AuthenticationType.UserNamePassword;
      // Subscribed after the initial selection is set, so that selection does not run the handler.
      DatabaseBox.SelectedValueChanged += new EventHandler(cbAuthenticationType_SelectedValueChanged);

      PortLabel.Visible = false;
      PortBox.Visible = false;

      // Removes 66 pixels from both the height and the minimum height.
      ShrinkHeight(ConnectionParametersIncrement * 2);
    }

    #endregion Constructor

    #region Methods
    public override void RefreshFromSettings()
    {
      base.RefreshFromSettings();

      IsLoading = true;
      try
      {
        // A missing key means false. Text that is not a boolean makes bool.Parse throw.
        this.SetPersistingPassword(
         (ConnectionStringBuilder["Persist Security Info"] != null &&
         bool.Parse(ConnectionStringBuilder["Persist Security Info"].ToString())));

        // Unboxing needs the stored value to be an AuthenticationType; null or any other type
        // throws.
        AuthenticationType authenticationType = (AuthenticationType)ConnectionStringBuilder["AuthenticationType"];

        // If this changes the selection, the SelectedValueChanged handler runs at once and may
        // already switch the layout and the flag. The checks below then skip a second move.
        DatabaseBox.SelectedItem = authenticationType;
        DatabaseBox.SelectedValue = authenticationType;

        if (authenticationType == AuthenticationType.UserNamePassword)
        {
          if (!isUserNamePasswordLayout)
          {
            // The authentication row is hidden during the move so it stays at the top while the
            // visible rows below it shift down one step.
            DatabaseLabel.Visible = false;
            DatabaseBox.Visible = false;
            MoveVisibleControlsDown(ConnectionParametersIncrement);
            DatabaseLabel.Visible = true;
            DatabaseBox.Visible = true;
            HostLabel.Visible = true;
            HostBox.Visible = true;
          }

          HostBox.Text = ConnectionStringBuilder["Url"] == null ? string.Empty : ConnectionStringBuilder["Url"].ToString();
          UserIdBox.Text = ConnectionStringBuilder["User"] == null ? string.Empty : ConnectionStringBuilder["User"].ToString();
          // The password is loaded only when saving it is allowed.
          if (PersistSecurityCheck.Checked)
             PasswordBox.Text = ConnectionStringBuilder["Password"] == null ? string.Empty : ConnectionStringBuilder["Password"].ToString();
          isUserNamePasswordLayout = true;
        }
        else if (authenticationType == AuthenticationType.AppCenterClient)
        {
          if (isUserNamePasswordLayout)
          {
            HostLabel.Visible = false;
            HostBox.Visible = false;
            DatabaseLabel.Visible = false;
            DatabaseBox.Visible = false;

            // The Url and authentication rows are hidden, so only the user and password rows move
            // up into the space the Url row leaves.
            MoveVisibleControlsUp(ConnectionParametersIncrement);
            DatabaseLabel.Visible = true;
            DatabaseBox.Visible = true;
          }

          UserIdBox.Text =  ConnectionStringBuilder["AppClientId"] == null ? string.Empty : ConnectionStringBuilder["AppClientId"].ToString();
          if (PersistSecurityCheck.Checked)
            PasswordBox.Text = ConnectionStringBuilder["AppClientSecret"] == null ? string.Empty : ConnectionStringBuilder["AppClientSecret"].ToString();
          isUserNamePasswordLayout = false;
        }
        else
          throw new InvalidOperationException();

        // Set directly, because IsLoading blocks the per-control updates that would otherwise
        // rebuild it.
        ConnectionStringBox.Text = BuildConnectionString();
      }
      finally
      {
        IsLoading = false;
      }
    }
    #endregion Methods

    private void cbAuthenticationType_SelectedValueChanged(object sender, EventArgs e)
    {
      Devart.Data.ExactTarget.AuthenticationType authenticationType = (Devart.Data.ExactTarget.AuthenticationType)DatabaseBox.SelectedItem;
      // Only these rows move on a switch. The authentication row stays where it is, and the Url
      // row is shown or hidden instead.
      Control[] secondGroup = new Control[] { UserLabel, UserIdBox, PasswordLabel, PasswordBox, PersistSecurityCheck };

      if (authenticationType == AuthenticationType.UserNamePassword)
      {
        if (!isUserNamePasswordLayout)
        {
          MoveControlsDown(ConnectionParametersIncrement, secondGroup);
          HostLabel.Visible = true;
          HostBox.Visible = true;
        }

        HostBox.Text = ConnectionStringBuilder["Url"] == null ? string.Empty : ConnectionStringBuilder["Url"].ToString();

        UserLabel.Text = "&User Id";
        // Changing Tag redirects OnParameterChanged, so later edits write User and Password
        // instead of AppClientId and AppClientSecret.
        UserIdBox.Tag = "User";
        UserIdBox.Text = ConnectionStringBuilder["User"] == null ? string.Empty : ConnectionStringBuilder["User"].ToString();

        PasswordLabel.Text = "Pass&word";
        PasswordBox.Tag = "Password";
        // Unlike RefreshFromSettings, this fills the password without checking the persist box.
        PasswordBox.Text = ConnectionStringBuilder["Password"] == null ? string.Empty : ConnectionStringBuilder["Password"].ToString();
        isUserNamePasswordLayout = true;
      }
      else if (authenticationType == Devart.Data.ExactTarget.AuthenticationType.AppCenterClient)
      {
        if (isUserNamePasswordLayout)
        {
          HostLabel.Visible = false;
          HostBox.Visible = false;
          MoveControlsUp(ConnectionParametersIncrement, secondGroup);
        }

        UserLabel.Text = "Client &Id";
        UserIdBox.Tag = "AppClientId";
        UserIdBox.Text = ConnectionStringBuilder["AppClientId"] == null ? string.Empty : ConnectionStringBuilder["AppClientId"].ToString();

        PasswordLabel.Text = "C&lient Secret";
        PasswordBox.Tag = "AppClientSecret";
        PasswordBox.Text = ConnectionStringBuilder["AppClientSecret"] == null ? string.Empty : ConnectionStringBuilder["AppClientSecret"].ToString();
        isUserNamePasswordLayout = false;
      }
      else
        throw new InvalidOperationException();
    }
    #region Dispose

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      // Disposes this class's own components container, when set, before the base class disposes
      // its own.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      ((System.ComponentModel.ISupportInitialize)(this.PortBox)).BeginInit();
      this.ParametersGroup.SuspendLayout();
      this.SuspendLayout();
      // 
      // lbPort
      // 
      this.PortLabel.Location = new System.Drawing.Point(9, 205);
      // 
      // lbPassword
      // 
      this.PasswordLabel.Location = new System.Drawing.Point(8, 128);
      this.PasswordLabel.TabIndex = 7;
      // 
      // lbHost
      // 
      this.HostLabel.Location = new System.Drawing.Point(9, 64);
      this.HostLabel.TabIndex = 3;
      // 
      // lbUser
      // 
      this.UserLabel.Location = new System.Drawing.Point(9, 95);
      this.UserLabel.TabIndex = 5;
      // 
      // tbConnectionString
      // 
      this.ConnectionStringBox.Location = new System.Drawing.Point(0, 265);
      this.ConnectionStringBox.Size = new System.Drawing.Size(370, 21);
      // 
      // tbPassword
      // 
      this.PasswordBox.Location = new System.Drawing.Point(125, 125);
      this.PasswordBox.Size = new System.Drawing.Size(236, 21);
      this.PasswordBox.TabIndex = 8;
      // 
      // tbUserId
      // 
      this.UserIdBox.Location = new System.Drawing.Point(125, 92);
      this.UserIdBox.Size = new System.Drawing.Size(236, 21);
      this.UserIdBox.TabIndex = 6;
      // 
      // nudPort
      // 
      this.PortBox.Location = new System.Drawing.Point(124, 203);
      this.PortBox.Size = new System.Drawing.Size(236, 21);
      // 
      // gbConnectionParameters
      // 
      this.ParametersGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.ParametersGroup.Size = new System.Drawing.Size(370, 242);
      // 
      // lbConnectionString
      // 
      this.ConnectionStringLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.ConnectionStringLabel.Location = new System.Drawing.Point(0, 249);
      // 
      // cbDatabase
      // 
      this.DatabaseBox.Location = new System.Drawing.Point(126, 29);
      this.DatabaseBox.Size = new System.Drawing.Size(236, 21);
      this.DatabaseBox.TabIndex = 2;
      // 
      // lbDatabase
      // 
      this.DatabaseLabel.Location = new System.Drawing.Point(9, 33);
      this.DatabaseLabel.TabIndex = 1;
      // 
      // chkPersistSecurityInfo
      // 
      this.PersistSecurityCheck.Location = new System.Drawing.Point(125, 152);
      // 
      // cbHost
      // 
      this.HostBox.Location = new System.Drawing.Point(126, 61);
      this.HostBox.Size = new System.Drawing.Size(236, 21);
      this.HostBox.TabIndex = 4;
      // 
      // btOAuthConnect
      // 
      this.WebLoginButton.Location = new System.Drawing.Point(124, 177);
      // 
      // ExactTargetConnectionUIControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "ExactTargetConnectionUIControl";
      this.Size = new System.Drawing.Size(376, 301);
      ((System.ComponentModel.ISupportInitialize)(this.PortBox)).EndInit();
      this.ParametersGroup.ResumeLayout(false);
      this.ParametersGroup.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
