/*
 * Lets the user edit the media, reliability and transaction-log options of the backup settings
 * object owned by the wizard. LoadStateInternal copies those settings into the controls, setting
 * each pair of radio buttons from a single boolean, and SaveState writes the controls back into
 * the same object. Checked changes re-run the enable rules, and resizing recomputes where the
 * media set name and description editors sit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.SqlServer.Backup;
using Devart.SytaTor.Wizards.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.Wizards
{
  public partial class SqlBackupMediaPage : Devart.Shell.Wizards.WizardPage
  {
    /// <summary>
    /// The same object as the wizard's BackupSettings, so SaveState changes what other pages read.
    /// </summary>
    readonly SqlBackupSettings settings;
    readonly SqlBackupWizard owner;
    /// <summary>
    /// Append, overwrite and the name check apply only to an existing media set, and the
    /// description only to a new one. The name box stays enabled for a new set, or for an existing
    /// set when its name is checked.
    /// </summary>
    private void UpdateOverwriteMediaState()
    {
      rbAppendToExisting.Enabled = rbBackupToExisting.Checked;
      rbOwerrideExisting.Enabled = rbBackupToExisting.Checked;
      cbCheckMediaSetName.Enabled = rbBackupToExisting.Checked;
      edMediaSetDescription.Enabled = lbMediaSetDescription.Enabled = !rbBackupToExisting.Checked;
      edMediaSetName.Enabled = lbMediaSetName.Enabled = !rbBackupToExisting.Checked || cbCheckMediaSetName.Checked;
      // The log options only apply to transaction backups.
      gbTransactionLog.Enabled = settings.BackupType == SqlBackupReader.BackupType.Transaction;
    }

    public SqlBackupMediaPage(IWizard wizard)
      : base(wizard)
    {
      // Throws InvalidCastException for any other wizard type.
      owner = (SqlBackupWizard)wizard;
      // Assigned before InitializeComponent because CheckedChanged handlers read settings.
      settings = owner.BackupSettings;

      InitializeComponent();
      InitializeStrings();
      ApplyLocalization();
    }

    public override void SaveState()
    {
      settings.BackupToExisting = rbBackupToExisting.Checked;
      settings.AppendToExisting = rbAppendToExisting.Checked;
      settings.CheckMediaSetName = cbCheckMediaSetName.Checked;
      settings.MediaSetName = edMediaSetName.Text;
      settings.MediaSetDescription = edMediaSetDescription.Text;

      settings.VerifyBackup = cbVerifyBackup.Checked;
      settings.PerformChecksum = cbPerformChecksum.Checked;
      settings.ContinueOnError = cbContinueOnError.Checked;
      // The tail-of-log radio is never read. Its state is taken as the opposite of the truncate
      // radio, which feeds both properties.
      settings.RecoverTransactionLog = settings.TruncateTransactionLog = rbTruncateTransactionLog.Checked;

      base.SaveState();
    }

    protected override void LoadStateInternal(bool reload)
    {
      rbBackupToExisting.Checked = settings.BackupToExisting;
      rbBackupToNew.Checked = !settings.BackupToExisting;

      rbAppendToExisting.Checked = settings.AppendToExisting;
      rbOwerrideExisting.Checked = !settings.AppendToExisting;

      cbCheckMediaSetName.Checked = settings.CheckMediaSetName;
      edMediaSetName.Text = settings.MediaSetName;
      edMediaSetDescription.Text = settings.MediaSetDescription;

      cbVerifyBackup.Checked = settings.VerifyBackup;
      cbPerformChecksum.Checked = settings.PerformChecksum;
      cbContinueOnError.Checked = settings.ContinueOnError;

      rbTruncateTransactionLog.Checked = settings.TruncateTransactionLog;
      rbTailTransactionLog.Checked = !settings.TruncateTransactionLog;

      // Setting Checked above may already fire the handler, but this call makes sure the enabled
      // state is applied.
      UpdateOverwriteMediaState();

      base.LoadStateInternal(reload);
    }

    private void ApplyLocalization()
    {
      if (!ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName.Equals("ru", 
          StringComparison.InvariantCultureIgnoreCase))
      {
        return;
      }
      // Shifts these controls up by 1, 2 and 4 pixels, only when the shell locale is Russian.
      rbBackupToNew.Top -= 1;
      rbTruncateTransactionLog.Top -= 2;
      rbTailTransactionLog.Top -= 4;
    }

    private void SqlBackupPage_Resize(object sender, EventArgs e)
    {
      SuspendLayout();
      List<PointF> sizes = SqlBackupWizard.GetLinePoints(gbOverwriteMedia.Width, 9);

      // Lines up the name and description labels and editors at a shared left edge, 50 pixels
      // right of the second point's X.
      edMediaSetName.Left = edMediaSetDescription.Left = lbMediaSetName.Left = lbMediaSetDescription.Left = (int) sizes[1].X + 50;
      edMediaSetName.Width = edMediaSetDescription.Width = (int) sizes[0].Y - 50;

      ResumeLayout();
      PerformLayout();
    }

    private void OverwriteMedia_CheckedChanged(object sender, EventArgs e)
    {
      UpdateOverwriteMediaState();
    }
  }
}
