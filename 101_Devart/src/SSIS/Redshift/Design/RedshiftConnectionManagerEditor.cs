/*
 * Edits a Redshift connection manager in a modal dialog. The constructor loads the manager's
 * persistable connection string into a PgSqlConnectionStringBuilder and copies its AWS keys,
 * security token, S3 bucket and region into private fields. The controls then edit these working
 * copies, and the Advanced tab's property grid shows the same builder. Entering a tab refills its
 * controls from the working copies, and the _controlFill flag stops the change handlers from
 * writing those fills back. Nothing reaches the connection manager until OK commits the builder's
 * string, its password and the AWS fields. Database and schema lists are fetched from the server
 * on drop-down, but only when the connection string differs from the one used for the last fetch.
 */
using System;
using System.Linq;
using Microsoft.SqlServer.Dts.Design;
using Microsoft.SqlServer.Dts.Runtime;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data.PostgreSql;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;

namespace Devart.SSIS.Redshift.Design
{

	/// <summary>
	/// Editor for the Redshift connection manager.
	/// </summary>
	internal partial class RedshiftConnectionManagerEditor : Form
	{
		// Connection manager being configured. 
		private ConnectionManager _connectionManager;
		private PgSqlConnectionStringBuilder _connectionStringBuilder;
		/// <summary>
		/// Set only while code fills controls; every change handler tests it, so programmatic fills
		/// do not write back into the builder or the AWS fields.
		/// </summary>
		private bool _controlFill;

		private string _accessKeyID;
		private string _secretKey;
		private string _securityToken;
		private string _s3Bucket;
		private AmazonS3BucketRegion _s3BucketRegion;

		/// <summary>
		/// Each stamp holds the connection string used for the last list fetch, and each drop-down
		/// compares it with the current string to decide whether to fetch again.
		/// </summary>
		private string _dataChangeStamp = "";
		private string _schemaChangeStamp = "";
		private RedshiftComponent _component;

		public RedshiftConnectionManagerEditor(ConnectionManager connectionManager, RedshiftComponent component)
		{
			InitializeComponent();
			// Adds every AmazonS3BucketRegion value as a boxed enum item and selects the first, so
			// the drop-down list has a selection before the stored region is shown.
			cbS3BucketRegion.Items.AddRange(Enum.GetValues(typeof(AmazonS3BucketRegion)).OfType<object>().ToArray());
			cbS3BucketRegion.SelectedIndex = 0;

			// Keep a reference to the dts connection manager.
			_connectionManager = connectionManager;

			// Keep a reference to the component.
			_component = component;

			_connectionStringBuilder = new PgSqlConnectionStringBuilder();

			InitForm();
			Icon = component.GetConnectionManagerIcon();
		}

		private void InitForm() // Initialize the form with the properties from the connection manager.
		{
			_connectionStringBuilder.ConnectionString = ((RedshiftConnectionManager)_connectionManager.InnerObject).GetPersistableConnectionString();
			// Replaces the grid object set in the designer, so the grid and the General controls
			// edit one builder; tpAdvanced_Enter refreshes the grid and tpGeneral_Enter refills
			// the controls, which carries edits from either side to the other.
			pGridConnString.SelectedObject = _connectionStringBuilder;

			UpdateControlStateFromConnectionString();

			_accessKeyID = ((RedshiftConnectionManager)_connectionManager.InnerObject).AWSAccessKeyID;
			_secretKey = ((RedshiftConnectionManager)_connectionManager.InnerObject).AWSSecretKey;
			_securityToken = ((RedshiftConnectionManager)_connectionManager.InnerObject).AWSSecurityToken;
			_s3Bucket = ((RedshiftConnectionManager)_connectionManager.InnerObject).S3Bucket;
			_s3BucketRegion = ((RedshiftConnectionManager)_connectionManager.InnerObject).S3BucketRegion;
			// With no user name in the loaded string, OK starts disabled.
			ChangeTestConnectionCommandState();
		}

		private void CommitConnectionStringChanges() // Update the connection manager of changes in connection string builder.
		{
			_connectionManager.Properties["ConnectionString"].SetValue(_connectionManager, _connectionStringBuilder.ConnectionString);
			_connectionManager.Properties["Password"].SetValue(_connectionManager, _connectionStringBuilder.Password);

			((RedshiftConnectionManager)_connectionManager.InnerObject).AWSAccessKeyID = _accessKeyID;
			((RedshiftConnectionManager)_connectionManager.InnerObject).AWSSecretKey = _secretKey;
			((RedshiftConnectionManager)_connectionManager.InnerObject).AWSSecurityToken = _securityToken;
			((RedshiftConnectionManager)_connectionManager.InnerObject).S3Bucket = _s3Bucket;
			((RedshiftConnectionManager)_connectionManager.InnerObject).S3BucketRegion = _s3BucketRegion;
		}

		private void UpdateControlStateFromConnectionString()  // Fill connection string controls from ConnectionString.             
		{
			try
			{
				_controlFill = true;

				tbServer.Text = _connectionStringBuilder.Host;
				// The control accepts 0 to 65535, so a builder port outside that range makes this
				// assignment throw; the finally block still clears the flag.
				numUpDnPort.Value = _connectionStringBuilder.Port;
				tbUserName.Text = _connectionStringBuilder.UserId;
				tbPassword.Text = _connectionStringBuilder.Password;
				cbDatabase.Text = _connectionStringBuilder.Database;
				cbSchema.Text = _connectionStringBuilder.Schema;
				cbSavePassword.Checked = _connectionStringBuilder.PersistSecurityInfo;
			}
			finally
			{
				_controlFill = false;
			}
		}

		private void btOk_Click(object sender, EventArgs e)
		{
			CommitConnectionStringChanges();

			Close();
			DialogResult = DialogResult.OK;
		}

		private void tbServer_TextChanged(object sender, EventArgs e)
		{
			if (!_controlFill)
				_connectionStringBuilder.Host = ((TextBox)sender).Text;
		}

		private void tbUserName_TextChanged(object sender, EventArgs e)
		{
			if (!_controlFill)
				_connectionStringBuilder.UserId = ((TextBox)sender).Text;

			// Called even while _controlFill is set, so refilling the General tab also updates the
			// OK button.
			ChangeTestConnectionCommandState();
		}

		private void numUpDnPort_ValueChanged(object sender, EventArgs e)
		{
			if (!_controlFill)
				_connectionStringBuilder.Port = (int)((NumericUpDown)sender).Value;
		}

		private void tbPassword_TextChanged(object sender, EventArgs e)
		{
			if (!_controlFill)
				_connectionStringBuilder.Password = ((TextBox)sender).Text;
		}

		private void cbSavePassword_CheckedChanged(object sender, EventArgs e)
		{
			if (!_controlFill)
				_connectionStringBuilder.PersistSecurityInfo = cbSavePassword.Checked;
		}

		private void cbDatabase_TextChanged(object sender, EventArgs e)
		{
			if (!_controlFill)
				_connectionStringBuilder.Database = ((ComboBox)sender).Text;
		}

		private void cbDatabase_DropDown(object sender, EventArgs e)
		{
			if (!ConnectionStringHelper.AreEqual(_dataChangeStamp, _connectionStringBuilder.ConnectionString))
				InitDatabaseCombo();
		}

		private void cbSchema_DropDown(object sender, EventArgs e)
		{
			if (!ConnectionStringHelper.AreEqual(_schemaChangeStamp, _connectionStringBuilder.ConnectionString))
				InitSchemaCombo();
		}

		private void cbSchema_TextChanged(object sender, EventArgs e)
		{
			if (!_controlFill)
				_connectionStringBuilder.Schema = ((ComboBox)sender).Text;
		}

		private void tbAWSAccessKeyID_TextChanged(object sender, EventArgs e)
		{
			if (!_controlFill)
				_accessKeyID = ((TextBox)sender).Text;
		}

		private void tbAWSSecretKey_TextChanged(object sender, EventArgs e)
		{
			if (!_controlFill)
				_secretKey = ((TextBox)sender).Text;
		}

		private void tbAWSSecurityToken_TextChanged(object sender, EventArgs e)
		{
			if (!_controlFill)
				_securityToken = ((TextBox)sender).Text;
		}

		private void cbS3BucketRegion_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!_controlFill)
				_s3BucketRegion = (AmazonS3BucketRegion)(sender as ComboBox).SelectedItem;
		}

		private void tbS3Bucket_TextChanged(object sender, EventArgs e)
		{
			if (!_controlFill)
				_s3Bucket = ((TextBox)sender).Text;
		}
		
		private void InitDatabaseCombo() // Have the specified combo box list all the databases known to the specified server.
		{
			// The stamp is recorded before the fetch, and any exception is swallowed after the
			// list was cleared. A failed fetch therefore leaves an empty list that is not retried
			// until the connection string changes. For example, a wrong host gives an empty list;
			// a second drop-down with that host fetches nothing, and editing the port fetches
			// again.
			_dataChangeStamp = _connectionStringBuilder.ConnectionString;

			cbDatabase.Items.Clear();
			try
			{
				Cursor = Cursors.WaitCursor;
				cbDatabase.Items.AddRange(PgSqlUtils.GetDatabases(_connectionStringBuilder.ConnectionString).ToArray());
			}
			catch
			{
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void InitSchemaCombo()  // Have the specified combo box list all the schmas known to the specified server.
		{
			_schemaChangeStamp = _connectionStringBuilder.ConnectionString;

			cbSchema.Items.Clear();
			try
			{
				Cursor = Cursors.WaitCursor;

				cbSchema.Items.AddRange(PgSqlUtils.GetSchemas(_connectionStringBuilder.ConnectionString).ToArray());
			}
			catch
			{
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void tpAdvanced_Enter(object sender, EventArgs e)
		{
			pGridConnString.Refresh();
		}

		private void tpGeneral_Enter(object sender, EventArgs e)
		{
			UpdateControlStateFromConnectionString();
		}

		private void tpAmazonWebServices_Enter(object sender, EventArgs e)
		{
			try
			{
				_controlFill = true;

				tbAWSAccessKeyID.Text = _accessKeyID;
				tbAWSSecretKey.Text = _secretKey;
				tbAWSSecurityToken.Text = _securityToken;
				// The boxed enum value is matched against the boxed items added in the
				// constructor.
				cbS3BucketRegion.SelectedItem = _s3BucketRegion;
				tbS3Bucket.Text = _s3Bucket;
			}
			finally
			{
				_controlFill = false;
			}
		}

		private void bnTestConnection_Click(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			// The connection is built from the builder's current string, so unsaved edits are
			// tested. The license check comes before Open, so a failure of either one is reported
			// in the same failure message; the finally block restores the cursor and closes the
			// connection.
			var cn = new PgSqlConnection(_connectionStringBuilder.ToString());
			try
			{
				((CommonConnectionManager)_connectionManager.InnerObject).CheckLicense();
				cn.Open();
				MessageBox.Show(@"Test connection succeeded.", @"Devart Redshift Connection Manager Editor", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format("Test connection failed: {0}.", ex.Message), @"Devart Redshift Connection Manager Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
				cn.Close();
			}
		}

		private void ChangeTestConnectionCommandState()
		{
			// Only the OK button depends on the user name: it is enabled when the text is
			// non-empty and disabled otherwise.
			if (!string.IsNullOrEmpty(tbUserName.Text))
			{
				btOk.Enabled = true;
			}
			else
			{
				btOk.Enabled = false;
			}
		}

		private void btLicenseInfo_Click(object sender, EventArgs e)
		{
			LicenseInfoDialog licenceInfoForm = new LicenseInfoDialog(_component, _connectionManager);
			licenceInfoForm.ShowDialog(this);
		}
	}
}
