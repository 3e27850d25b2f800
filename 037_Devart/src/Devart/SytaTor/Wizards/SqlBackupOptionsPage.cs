/*
 * Wizard page that collects backup-set options (name, description, expiry, compression,
 * encryption) and stores them in the owning backup wizard's settings. LoadStateInternal reads
 * those settings and enables compression and encryption based on the backup mode and the server
 * version. It fills the certificate combo from a query whose results are cached for the page's
 * lifetime, and SaveState copies the controls back. Event handlers keep the expiry date from
 * falling before today, switch between the day and date editors, tie the encryption combos to the
 * group checkbox, and lay out two columns on resize.
 */
#region Using directives

using Devart.SytaTor.DbObjects;
using Devart.SytaTor.SqlServer;
using Devart.Shell;
using Devart.SytaTor.SqlServer.Backup;
using Devart.SytaTor.Utils;
using Devart.Shell.Wizards;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor.Wizards.SqlServer;
using DevExpress.XtraEditors.Calendar;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

#endregion

namespace Devart.SytaTor.Wizards
{
	public partial class SqlBackupOptionsPage : WizardPage
	{
		/// <summary>
		/// Lists asymmetric keys and unexpired certificates, excluding the listed private-key
		/// encryption types; objectType tags each row, and ordering by name then type fixes the
		/// combo order.
		/// </summary>
		const string queryValidEncryptionKeys = @"SELECT
ak.name, N'AsymmetricKey' as objectType
FROM
sys.asymmetric_keys AS ak WITH(NOLOCK)
LEFT JOIN sys.database_principals AS p WITH(NOLOCK) ON p.principal_id = ak.principal_id
WHERE (ak.pvt_key_encryption_type not in ('NA', 'PW', 'MK'))
UNION
SELECT
c.name, N'Certificate' as objectType
FROM
sys.certificates AS c WITH(NOLOCK)
LEFT JOIN sys.database_principals AS p WITH(NOLOCK) ON p.principal_id = c.principal_id
WHERE (c.pvt_key_encryption_type not in ('NA')) 
AND (c.expiry_date > GetDate())
ORDER BY name, objectType";
		/// <summary>
		/// now is read once at construction, and currentDay is its midnight, so a page left open
		/// past midnight still accepts the earlier day.
		/// </summary>
		readonly DateTime now = DateTime.Now, currentDay;
		SqlBackupWizard owner;
		/// <summary>
		/// Stays null until the first load with encryption enabled; later loads reuse it without
		/// querying again.
		/// </summary>
		List<KeyValuePair<string, string>> encryptionKeysMap;

		public SqlBackupOptionsPage(IWizard wizard)
			: base(wizard)
		{
			currentDay = new DateTime(now.Year, now.Month, now.Day);
			// Throws InvalidCastException unless the wizard is a SqlBackupWizard, whose settings
			// every other method reads.
			owner = (SqlBackupWizard)wizard;
			InitializeComponent();
			InitializeStrings();
			this.cbCertificate.Properties.SmallImages = Devart.Shell.ServiceManager.Images.ImageList;
		}

		public override void SaveState()
		{
			owner.BackupSettings.BackupSetName = tbName.Text;
			owner.BackupSettings.BackupSetDescription = tbDescription.Text;
			owner.BackupSettings.BackupSetExpireType = (rbAfter.Checked) ? BackupSetExpireType.ByDay : BackupSetExpireType.ByDate;
			owner.BackupSettings.BackupSetExpireDay = (int)tbAfter.Value;
			owner.BackupSettings.BackupSetExpireDate = this.dtEdit.DateTime;
			owner.BackupSettings.CompressBackup = this.chkCompressBackup.Checked;
			owner.BackupSettings.EncryptBackup = this.gbEncryptBackup.Checked;
			// Combo index 0 ("AES 128") is stored as enum value 1, and index 3 ("Triple DES") as
			// 4.
			owner.BackupSettings.EncryptAlgorithm = (EncryptAlgorithm)(this.cbAlgorithm.SelectedIndex + 1);
			// With nothing selected, the previously stored certificate name and type are left
			// unchanged.
			if (this.cbCertificate.SelectedItem != null)
			{
				ImageComboBoxItem selectedItem = (ImageComboBoxItem)this.cbCertificate.SelectedItem;
				owner.BackupSettings.CertificateName = selectedItem.Description;
				owner.BackupSettings.CertificateType = ((KeyValuePair<string, string>)selectedItem.Value).Value;
			}
			base.SaveState();
		}

		protected override bool CanContinue
		{
			// Encryption checked with an empty certificate list gives false; unchecked always
			// gives true.
			get { return cbCertificate.SelectedItem != null || !gbEncryptBackup.Checked; }
		}
		
		protected override void LoadStateInternal(bool reload)
		{
			tbName.Text = owner.BackupSettings.BackupSetName;
			this.chkCompressBackup.Enabled = !owner.BackupSettings.CopyOnlyBackup && !owner.BackupSettings.BackupToExisting && owner.ConnectionSupport.ServerInformation.ServerVersionNumber >= 10000000;
			// Also reads a "ServerEngineNumber" property that must be boxed as an int, since a
			// null or another type makes the cast throw.
			this.gbEncryptBackup.Enabled = !owner.BackupSettings.BackupToExisting && owner.BackupSettings.ConnectionSupport.ServerInformation.ServerVersionNumber >= 12000000 && (int)owner.BackupSettings.ConnectionSupport.ServerInformation.GetProperty("ServerEngineNumber") != 4;
			if (gbEncryptBackup.Enabled)
			{
				if (encryptionKeysMap == null)
					encryptionKeysMap = GetEncryptionKeys();

				this.cbCertificate.Properties.BeginUpdate();
				this.cbCertificate.Properties.Items.Clear();

				int imageSertificateIndex = Devart.Shell.ServiceManager.Images.GetImageIndex(2407, SkinColors.Blue);
				int imageAsymmetricKeyIndex = Devart.Shell.ServiceManager.Images.GetImageIndex(2406, SkinColors.Blue);
				foreach (KeyValuePair<string, string> pair in encryptionKeysMap)
				{
					this.cbCertificate.Properties.Items.Add(new ImageComboBoxItem(pair.Key, pair, (pair.Value == "Certificate") ? imageSertificateIndex : imageAsymmetricKeyIndex));
					// Both type and name must match, because a certificate and a key may share a
					// name.
					if (owner.BackupSettings.CertificateType == pair.Value && owner.BackupSettings.CertificateName == pair.Key)
						this.cbCertificate.SelectedIndex = this.cbCertificate.Properties.Items.Count - 1;
				}

				// When no saved selection matched, the first item is chosen so CanContinue can
				// pass.
				if (this.cbCertificate.Properties.Items.Count > 0 && this.cbCertificate.SelectedIndex == -1)
					this.cbCertificate.SelectedIndex = 0;
				
				this.cbCertificate.Properties.EndUpdate();
			}
			base.LoadStateInternal(reload);
		}

		private List<KeyValuePair<string, string>> GetEncryptionKeys()
		{
			List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
			try
			{
				QueryHelper.ExecuteReader(owner.BackupSettings.ConnectionSupport, queryValidEncryptionKeys, delegate(IDataReader reader)
				{
					if (reader != null)
						while (reader.Read())
						{
							String	name = reader.GetString(reader.GetOrdinal("name"));
							String	objectType = reader.GetString(reader.GetOrdinal("objectType"));
							
							// A certificate and an asymmetric key sharing one name are both
							// listed.
							result.Add(new KeyValuePair<string, string>(name, objectType));
						}
				});

				return result;

			}
			catch (DbException exception)
			{
				// Only the message is kept, and the original exception is not attached.
				throw new MessageException(exception.Message);
			}
		}

		private void updateButtons(object sender, EventArgs e)
		{
			// Runs for name, certificate and group changes, so both combos always follow the group
			// checkbox before the wizard buttons are refreshed.
			this.cbAlgorithm.Enabled = this.cbCertificate.Enabled = this.gbEncryptBackup.Checked;
			this.UpdateButtons();
		}

		private void dtEdit_DrawItem(object sender, CustomDrawDayNumberCellEventArgs e)
		{
			if (e.Date < currentDay)
				e.Style.ForeColor = System.Drawing.Color.Gray;
		}

		private void dtEdit_EditValueChanging(object sender, ChangingEventArgs e)
		{
			// Today is allowed, and only dates strictly before currentDay are rejected.
			if (Convert.ToDateTime(e.NewValue, CultureInfo.InvariantCulture) < currentDay)
				e.Cancel = true;
		}

		private void rbAfter_CheckedChanged(object sender, EventArgs e)
		{
			this.tbAfter.Enabled = rbAfter.Checked;
			this.dtEdit.Enabled = !rbAfter.Checked;
		}

		private void SqlBackupPage_Resize(object sender, System.EventArgs e)
		{
			SuspendLayout();
			int firstColumnCoef = 9;
			// The first column takes list[0].Y as its width; the second column starts at list[1].X
			// and is list[1].Y wide.
			List<System.Drawing.PointF> list = SqlBackupWizard.GetLinePoints(this.gbBackupSet.Width, firstColumnCoef);
			this.cbAlgorithm.Width = this.tbName.Width = (int)list[0].Y;
			this.lbDescription.Left = this.lbCertificate.Left = this.tbDescription.Left = this.cbCertificate.Left = (int)list[1].X;
			this.tbDescription.Width = this.cbCertificate.Width = (int)list[1].Y;
			ResumeLayout(); PerformLayout();
		}
	}
}
