using System;
using System.Windows.Forms;
using Devart.Shell.Controls;
using Devart.Shell.Common;

namespace Devart.Shell.OptionPages
{
  /// <summary>
  /// Represent the Mail Options page.
  /// </summary>
  internal partial class MailOptionsControl: BaseOptionsControl
  {
    public MailOptionsControl()
    {
      InitializeComponent();
      
      InitializeStrings();
    }

    protected override void Dispose(bool disposing)
    {
      if( disposing )
      {
        if( components != null )
          components.Dispose();
      }

      base.Dispose(disposing);
    }

    public override string HelpKeyword
    {
      get { return CommonHelpKeywords.OptionsEnvironmentMail; }
    }

    /// <summary>
    /// Identifier of the <see cref="IOptionGroup"/> options group for the page.
    /// </summary>
    public override string OptionGroupId
    {
      get { return "Smtp"; }
    }

    #region Load and save control state

    /// <summary>
    /// Notifies the page to load option values into the controls.
    /// </summary>
    public override void LoadToControls()
    {
      //Returns the options group that stores all data and changes inside itself.
      optionGroup = (MailOptionGroup)ServiceManager.Options.StartEditGroup(OptionGroupId);

      bool OldLoading = loading;
      // Setting controls below raises ValueChanged and CheckedChanged; the flag keeps those
      // handlers from marking the port as changed by hand or swapping it.
      loading = true;

      try
      {
        //The page loads its data from the option group.
        edFromAddress.Text = optionGroup.FromAddress;
        edSmtpServer.Text = optionGroup.SmtpServer;
        edPort.Value = optionGroup.SmtpPort;
        edTimeout.Value = optionGroup.SmtpTimeout;

        chkEnableSsl.Checked = optionGroup.SmtpEnableSsl;
        chkAuthentication.Checked = optionGroup.SmtpRequireAuthentication;
        // CheckedChanged is suppressed by nothing here, but enabling is set directly so the login
        // fields match even if the value did not change.
        lbName.Enabled = edName.Enabled = lbPassword.Enabled = edPassword.Enabled = chkAuthentication.Checked;

        edName.Text = optionGroup.SmtpAuthenticationName;
        edPassword.Text = optionGroup.SmtpAuthenticationPassword;

        // Treat the port as user-chosen unless it equals the default for the loaded SSL setting:
        // 465 with SSL, 25 without. For example, SSL off with port 587 keeps 587 when SSL is
        // toggled.
        portChangedManually = optionGroup.SmtpEnableSsl ? optionGroup.SmtpPort != 465 : optionGroup.SmtpPort != 25 ;
      }
      finally
      {
        // Restore the previous value rather than false, so a load nested inside another load keeps
        // the outer suppression.
        loading = OldLoading;
      }

      base.LoadToControls();
    }

    /// <summary>
    /// Notifies the page to save changes in the controls.
    /// </summary>
    public override void ApplyChanges()
    {
      //The page stores its data into the option group.

      optionGroup.FromAddress = edFromAddress.Text;
      optionGroup.SmtpServer = edSmtpServer.Text;
      // The spin editor limits the port to 1..65535 and the timeout to 0..int.MaxValue, so both
      // casts fit in an int.
      optionGroup.SmtpPort = (int)edPort.Value;
      optionGroup.SmtpTimeout = (int)edTimeout.Value;
      optionGroup.SmtpEnableSsl = chkEnableSsl.Checked;
      optionGroup.SmtpRequireAuthentication = chkAuthentication.Checked;
      optionGroup.SmtpAuthenticationName = edName.Text;
      optionGroup.SmtpAuthenticationPassword = edPassword.Text;

      //Saves the data in the option group.
      ServiceManager.Options.FinishEditGroup(OptionGroupId, true);

      base.ApplyChanges();
    }

    /// <summary>
    /// Notifies the page to discard changes in the controls.
    /// </summary>
    public override void DiscardChanges()
    {
      base.DiscardChanges();
      // The base call runs first, then the edit session opened in LoadToControls is closed without
      // saving.
      ServiceManager.Options.FinishEditGroup(OptionGroupId, false);
    }

    protected override void OnParentChanged(EventArgs e)
    {
      //This code prepares environment to perform font scaling. Called only when the page appeared at the dialog.
      //Don't move this code to constructor, because it may affect the control scaling.
      base.OnParentChanged(e);

      if( Parent != null )
        PerformFontScaling();
    }

    private void InitializeStrings()
    {
      lbFromAddress.Text = ShellRes.MailOptionsControl_lbFromAddress_Text;
      lbSmtpServer.Text = ShellRes.MailOptionsControl_lbSmtpServer_Text;
      lbPort.Text = ShellRes.MailOptionsControl_lbPort_Text;
      lbTimeout.Text = ShellRes.MailOptionsControl_lbTimeout_Text;
      chkEnableSsl.Text = ShellRes.MailOptionsControl_chkEnableSsl_Text;
      lbName.Text = ShellRes.MailOptionsControl_lbName_Text;
      lbPassword.Text = ShellRes.MailOptionsControl_lbPassword_Text;
      chkAuthentication.Text = ShellRes.MailOptionsControl_chkAuthentication_Text;
    }


    #endregion

    private void chkAuthentication_CheckedChanged(object sender, EventArgs e)
    {
      lbName.Enabled = edName.Enabled = lbPassword.Enabled = edPassword.Enabled = chkAuthentication.Checked;
    }

    MailOptionGroup optionGroup;
    bool portChangedManually;

    private void edPort_ValueChanged(object sender, EventArgs e)
    {
      // Only edits made by the user stop the port from following the SSL checkbox.
      if (!loading)
        portChangedManually = true;
    }

    private void chkEnableSsl_CheckedChanged(object sender, EventArgs e)
    {
      // Swap the port only while it still holds a default, so a custom port survives toggling SSL.
      if (!loading && !portChangedManually)
      {
        // Raise the flag so setting the port here does not count as a manual change.
        loading = true;
        try
        {
          edPort.Value = chkEnableSsl.Checked ? 465 : 25;
        }
        finally
        {
          loading = false;
        }
      }
    }
  }
}
