/*
 * Edits a DB2 connection manager's connection string in a dialog. The General tab's controls and
 * the Advanced tab's property grid both work on one DB2ConnectionStringBuilder. Init loads the
 * stored string, password included, into the builder. SetUI then copies builder values into the
 * controls while m_disableFiresEvents stops the change handlers from writing back. Each control's
 * change handler writes its value into the builder, and OK stores the string and password in the
 * connection manager's properties. Servers are scanned on a worker thread that hands results to
 * the UI through Invoke. Database and schema lists are refilled on drop-down only when the
 * connection string has changed since their last fill.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.Data.DB2;
using System.Threading;
using System.Collections;
using System.Reflection;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;

namespace Devart.SSIS.DB2.Design
{
	internal class ConnectionManagerForm : Form
	{
		#region Fields

		private ConnectionManager m_ConnectionManager;
		private DB2ConnectionStringBuilder m_connString;
		/// <summary>
		/// While true, change handlers leave the builder alone. It is set only around SetUI, so
		/// loading controls from the builder does not echo back into it.
		/// </summary>
		private bool m_disableFiresEvents = false;
		/// <summary>
		/// Placeholder item shown in the server list while a scan is still running.
		/// </summary>
		private const string SCANNING_NETWORK = "Scanning the network...";
		/// <summary>
		/// Set after the first server drop-down or a finished scan. ScanFailedCallback clears it so
		/// the next drop-down retries.
		/// </summary>
		private bool m_isServerListLoaded = false;
		/// <summary>
		/// Null until a scan starts, and reset to null after a failed scan so a new one can be
		/// started.
		/// </summary>
		private Thread m_scanningThread = null;
		/// <summary>
		/// Held so the exact same delegate can be detached and reattached inside
		/// _cbDataSource_TextChanged.
		/// </summary>
		private EventHandler _cbDataSource_TextChanged_Handler;
		private Db2ComponentHelper m_componentHelper;

		private System.ComponentModel.IContainer components = null;
		private TabControl tbcMain;
		private TabPage tpGeneral;
		private TabPage tpAdvanced;
		private PropertyGrid pGridConnString;
		private Button bnOk;
		private Button btCancel;
		private Panel pnBottom;
		private Panel pnMain;
		private Button bnTestConnection;
		private Button bnHelp;
		private Label lbPassword;
		private Label lbUserName;
		private TextBox tbPassword;
		private TextBox tbUserName;
		private CheckBox cbSavePassword;
		private ComboBox cbDataSource;
		private ComboBox cbDatabase;
		private Label lbDatabase;
		private Label lbDataSource;
		private ComboBox cbSchema;
		private Label lbSchema;
		private Button btLicenseInfo;

		/// <summary>
		/// Connection string used for the last database fill. While it still matches the current
		/// one, the drop-down reuses the existing items.
		/// </summary>
		private string m_oldConnectionString = "";
		/// <summary>
		/// Same role as m_oldConnectionString, but for the schema list.
		/// </summary>
		private string m_oldSchemaConnectionString = "";
		#endregion

		#region Name delegates
		private delegate void ControlInvokeDelegate(object par);
		#endregion

		#region Constructors

		public ConnectionManagerForm(ConnectionManager connectionManager, Db2ComponentHelper componentHelper)
		{
			// Name delegate for event handler

			InitializeComponent();
			this._cbDataSource_TextChanged_Handler =  new EventHandler(this._cbDataSource_TextChanged);
			cbDataSource.TextChanged += _cbDataSource_TextChanged_Handler;

			// End of name delegate for event handler

			m_ConnectionManager = connectionManager;
			m_componentHelper = componentHelper;

			m_connString = new DB2ConnectionStringBuilder();

			// Must run after the connection manager field is set, because Init reads it.
			Init(); // Inits connection string and PropertyGrid

			this.Icon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.DB2.Images.db2connmgr.ico"));
		}

		#endregion

		#region Event handlers

		private void OnLoad(object sender, EventArgs e)
		{
			// A scan starts at load only when no server is set yet. Otherwise it waits for the
			// first server drop-down.
			if (cbDataSource.Text.Trim() == string.Empty)
			{
				m_scanningThread = new Thread(DeterminePresenceDataSource);
				m_scanningThread.Start();
			}
		}

		private void OnClosed(object sender, EventArgs e)
		{
			// Only a thread in the Running state is aborted. A thread in any other state finishes
			// on its own, and its UI callbacks check IsConnected.
			if (m_scanningThread != null && m_scanningThread.ThreadState == ThreadState.Running)
				m_scanningThread.Abort();
		}

		#endregion

		#region Initialization

		private void Init()
		{
			// Takes the string with the password so the password box and builder start out filled.
			m_connString.ConnectionString = ((DB2ConnectionManager)m_ConnectionManager.InnerObject).GetConnectionStringWithPassword();

			pGridConnString.SelectedObject = m_connString;

			SetUI();
			SetControlsState();
		}

		private void SetProperty()
		{
			m_ConnectionManager.Properties["ConnectionString"].SetValue(m_ConnectionManager, m_connString.ConnectionString);
			m_ConnectionManager.Properties["Password"].SetValue(m_ConnectionManager, m_connString.Password);
		}

		private void SetUI()
		{
			try
			{
				// The finally block restores the flag even if an assignment throws.
				m_disableFiresEvents = true;

				cbDataSource.Text = m_connString.Server;
				tbUserName.Text = m_connString.UserID;
				tbPassword.Text = m_connString.Password;
				cbDatabase.Text = m_connString.Database;
				cbSchema.Text = m_connString.CurrentSchema;
				cbSavePassword.Checked = m_connString.PersistSecurityInfo;
			}
			finally
			{
				m_disableFiresEvents = false;
			}
		}

		private void bnOk_Click(object sender, EventArgs e)
		{
			SetProperty();
			Close();
			DialogResult = DialogResult.OK;
		}

		#endregion

		#region TextChanged events

		private void tbUserName_TextChanged(object sender, EventArgs e)
		{
			if (!m_disableFiresEvents)
				m_connString.UserID = ((TextBox)sender).Text;

			// Runs even during SetUI, so the OK button follows the loaded user name too.
			SetControlsState();
		}

		private void tbPassword_TextChanged(object sender, EventArgs e)
		{
			if (!m_disableFiresEvents)
				m_connString.Password = ((TextBox)sender).Text;
		}

		private void cbSavePassword_CheckedChanged(object sender, EventArgs e)
		{
			if (!m_disableFiresEvents)
				m_connString.PersistSecurityInfo = ((CheckBox)sender).Checked;
		}

		private void cbDatabase_TextChanged(object sender, EventArgs e)
		{
			if (!m_disableFiresEvents)
				m_connString.Database = ((ComboBox)sender).Text;
		}

		private void cbDatabase_DropDown(object sender, EventArgs e)
		{
			// For example, after the server text changes the strings differ and the names are
			// fetched again.
			if (!Devart.Common.CommonHelpers.CompareNativeConnStrings(m_oldConnectionString, m_connString.ConnectionString))
				FillDatabases();
		}

		private void cbSchema_DropDown(object sender, EventArgs e)
		{
			if (!Devart.Common.CommonHelpers.CompareNativeConnStrings(m_oldSchemaConnectionString, m_connString.ConnectionString))
				FillSchema();
		}

		private void cbSchema_TextChanged(object sender, EventArgs e)
		{
			if (!m_disableFiresEvents)
				m_connString.CurrentSchema = ((ComboBox)sender).Text;
		}

		#endregion

		#region Filling data

		private void FillDatabases()
		{
			// Recorded before the fetch. A failed fetch leaves the list empty and is not retried
			// until the string changes.
			this.m_oldConnectionString = m_connString.ConnectionString;
			cbDatabase.Items.Clear();
			try
			{
				this.Cursor = Cursors.WaitCursor;
				cbDatabase.Items.AddRange(DB2Utils.GetDatabaseNames(m_connString.Server).ToArray());
			}
			catch
			{
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		private void FillSchema()
		{
			this.m_oldSchemaConnectionString = m_connString.ConnectionString;
			cbSchema.Items.Clear();
			DB2Connection conn = null;
			try
			{
				this.Cursor = Cursors.WaitCursor;
				// Schema names need an open connection with the full credentials. The finally
				// block closes it whether or not the fetch worked.
				conn = new DB2Connection(m_connString.ToString());
				conn.Open();
				cbSchema.Items.AddRange(DB2Utils.GetSchemaNames(conn).ToArray());
			}
			catch
			{
			}
			finally
			{
				this.Cursor = Cursors.Default;
				if (conn != null)
					conn.Close();
			}
		}

		#endregion

		#region Event handlers and delegates

		private void _cbDataSource_TextChanged(object sender, EventArgs e)
		{
			// Picking the placeholder clears the selection with this handler detached, so the
			// reset does not re-enter here. The return keeps the placeholder out of the builder's
			// Server.
			if (cbDataSource.Text == SCANNING_NETWORK)
			{
				cbDataSource.TextChanged -= _cbDataSource_TextChanged_Handler;
				cbDataSource.SelectedIndex = -1;
				cbDataSource.TextChanged += _cbDataSource_TextChanged_Handler;
				return;
			}

			if (!m_disableFiresEvents)
				m_connString.Server = ((ComboBox)sender).Text;
		}

		private void _cbDataSource_DropDown(object sender, EventArgs e)
		{
			if (!m_isServerListLoaded)
			{                
				cbDataSource.Items.Clear();
				if (m_scanningThread == null)
				{
					m_scanningThread = new Thread(DeterminePresenceDataSource);
					m_scanningThread.Start();
				}
				// The placeholder is added only while DB2Utils has not yet reported data sources
				// and the scan thread is running or blocked.
				if (!DB2Utils.DataSourcesObtained && (m_scanningThread.ThreadState == ThreadState.Running ||
					m_scanningThread.ThreadState == ThreadState.WaitSleepJoin))
					cbDataSource.Items.Add(SCANNING_NETWORK);

				m_isServerListLoaded = true;
			}
		}

		/// <summary>
		/// Runs on the UI thread through Invoke. It replaces the placeholder with the scan results
		/// and stops early if the combo box is disposed or hidden.
		/// </summary>
		private void FillDataSourceTreadCallback(object par)
		{
			IList lDataSource = (IList)par;

			m_isServerListLoaded = true;
			cbDataSource.Items.Clear();
			foreach (string s in lDataSource)
			{
				if (IsConnected == false) return;

				cbDataSource.Items.Add(s);
			}
		}

		private void ScanFailedCallback(object par)
		{
			// Resetting both fields lets the next drop-down start a fresh scan.
			m_isServerListLoaded = false;
			m_scanningThread = null;
			if (IsConnected == true)
				cbDataSource.Items.Clear();
		}

		private void WaitSleepingCallback(object par)
		{
			if (IsConnected == true)
				this.Cursor = (Cursor)par;
		}

		/// <summary>
		/// Worker-thread body. Every UI access goes through Invoke, and each call is wrapped
		/// because the form may be closing. The AppStarting cursor is shown during the scan, and
		/// the finally block always restores the default cursor.
		/// </summary>
		private void DeterminePresenceDataSource()
		{
			try
			{
				try
				{
					this.Invoke(new ControlInvokeDelegate(WaitSleepingCallback), new object[] { Cursors.AppStarting });
				}
				catch { }

				ArrayList lServers = DB2Utils.GetDataSources();

				if (IsConnected == true)
					cbDataSource.Invoke(new ControlInvokeDelegate(FillDataSourceTreadCallback), new object[] { lServers });
			}
			catch
			{
				try
				{
					this.Invoke(new ControlInvokeDelegate(ScanFailedCallback), new object[] { null });
				}
				catch { }
			}
			finally
			{
				try
				{
					this.Invoke(new ControlInvokeDelegate(WaitSleepingCallback), new object[] { Cursors.Default });
				}
				catch { }
			}
		}

		// If cbDataSource is not visible=NoVisibl or Disposed while fetching servers.
		private bool IsConnected
		{
			// False when the combo box is null, disposed or disposing; otherwise its visibility.
			get { return (cbDataSource == null || cbDataSource.IsDisposed || cbDataSource.Disposing) ? false : cbDataSource.Visible; }
		}

		#endregion

		#region Button events

		private void _pGridConnString_Refresh(object sender, EventArgs e)
		{
			// Redraws the grid so it shows edits made on the General tab.
			pGridConnString.Refresh();
		}

		private void _tc_Enter(object sender, EventArgs e)
		{
			// Re-syncs the General controls from the builder, picking up edits made in the
			// property grid.
			SetUI();
		}

		private void bnTestConnection_Click(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			DB2Connection conn = new DB2Connection(m_connString.ToString());
		
			try
			{
				((CommonConnectionManager)m_ConnectionManager.InnerObject).Validate();
				conn.Open();
				MessageBox.Show("Test connection succeeded.", "Devart DB2 Connection Manager Editor", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ComponentHelper.Format("Test connection failed: {0}.", ex.Message), "Devart DB2 Connection Manager Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
				conn.Close();
			}
		}

		private void SetControlsState()
		{
			// The user name is required, so OK stays disabled while it is empty.
			if (!string.IsNullOrEmpty(tbUserName.Text))    // UserName obligate field
				bnOk.Enabled = true;
			else
				bnOk.Enabled = false;
		}

		private void btLicenseInfo_Click(object sender, EventArgs e)
		{
			LicenseInfoForm licenseInfoForm = new LicenseInfoForm(m_componentHelper, m_ConnectionManager);
			licenseInfoForm.ShowDialog(this);
		}
		#endregion

		#region Designer

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.tbcMain = new TabControl();
			this.tpGeneral = new TabPage();
			this.btLicenseInfo = new Button();
			this.cbSchema = new ComboBox();
			this.lbSchema = new Label();
			this.cbSavePassword = new CheckBox();
			this.cbDataSource = new ComboBox();
			this.cbDatabase = new ComboBox();
			this.lbDatabase = new Label();
			this.lbDataSource = new Label();
			this.lbPassword = new Label();
			this.bnTestConnection = new Button();
			this.lbUserName = new Label();
			this.tbPassword = new TextBox();
			this.tbUserName = new TextBox();
			this.tpAdvanced = new TabPage();
			this.pGridConnString = new PropertyGrid();
			this.pnBottom = new Panel();
			this.bnHelp = new Button();
			this.bnOk = new Button();
			this.btCancel = new Button();
			this.pnMain = new Panel();
			this.tbcMain.SuspendLayout();
			this.tpGeneral.SuspendLayout();
			this.tpAdvanced.SuspendLayout();
			this.pnBottom.SuspendLayout();
			this.pnMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbcMain
			// 
			this.tbcMain.Controls.Add(this.tpGeneral);
			this.tbcMain.Controls.Add(this.tpAdvanced);
			this.tbcMain.Dock = DockStyle.Fill;
			this.tbcMain.Location = new Point(0, 0);
			this.tbcMain.Name = "tbcMain";
			this.tbcMain.SelectedIndex = 0;
			this.tbcMain.Size = new Size(344, 376);
			this.tbcMain.TabIndex = 0;
			// 
			// tpGeneral
			// 
			this.tpGeneral.Controls.Add(this.btLicenseInfo);
			this.tpGeneral.Controls.Add(this.cbSchema);
			this.tpGeneral.Controls.Add(this.lbSchema);
			this.tpGeneral.Controls.Add(this.cbSavePassword);
			this.tpGeneral.Controls.Add(this.cbDataSource);
			this.tpGeneral.Controls.Add(this.cbDatabase);
			this.tpGeneral.Controls.Add(this.lbDatabase);
			this.tpGeneral.Controls.Add(this.lbDataSource);
			this.tpGeneral.Controls.Add(this.lbPassword);
			this.tpGeneral.Controls.Add(this.bnTestConnection);
			this.tpGeneral.Controls.Add(this.lbUserName);
			this.tpGeneral.Controls.Add(this.tbPassword);
			this.tpGeneral.Controls.Add(this.tbUserName);
			this.tpGeneral.Location = new Point(4, 22);
			this.tpGeneral.Name = "tpGeneral";
			this.tpGeneral.Padding = new Padding(3);
			this.tpGeneral.Size = new Size(336, 350);
			this.tpGeneral.TabIndex = 0;
			this.tpGeneral.Text = "General";
			this.tpGeneral.UseVisualStyleBackColor = true;
			this.tpGeneral.Enter += new EventHandler(this._tc_Enter);
			// 
			// btLicenseInfo
			// 
			this.btLicenseInfo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btLicenseInfo.Location = new Point(16, 316);
			this.btLicenseInfo.Name = "btLicenseInfo";
			this.btLicenseInfo.Size = new Size(113, 23);
			this.btLicenseInfo.TabIndex = 16;
			this.btLicenseInfo.Text = "License Info";
			this.btLicenseInfo.UseVisualStyleBackColor = true;
			this.btLicenseInfo.Click += new EventHandler(this.btLicenseInfo_Click);
			// 
			// cbSchema
			// 
			this.cbSchema.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cbSchema.BackColor = SystemColors.Window;
			this.cbSchema.Location = new Point(16, 273);
			this.cbSchema.Name = "cbSchema";
			this.cbSchema.Size = new Size(308, 21);
			this.cbSchema.TabIndex = 11;
			this.cbSchema.DropDown += new EventHandler(this.cbSchema_DropDown);
			this.cbSchema.TextChanged += new EventHandler(this.cbSchema_TextChanged);
			// 
			// lbSchema
			// 
			this.lbSchema.Location = new Point(13, 253);
			this.lbSchema.Name = "label1";
			this.lbSchema.Size = new Size(64, 15);
			this.lbSchema.TabIndex = 10;
			this.lbSchema.Text = "Sc&hema:";
			// 
			// cbSavePassword
			// 
			this.cbSavePassword.Location = new Point(16, 169);
			this.cbSavePassword.Name = "cbSavePassword";
			this.cbSavePassword.Size = new Size(120, 22);
			this.cbSavePassword.TabIndex = 7;
			this.cbSavePassword.Text = "S&ave my password";
			this.cbSavePassword.CheckedChanged += new EventHandler(this.cbSavePassword_CheckedChanged);
			// 
			// cbDataSource
			// 
			this.cbDataSource.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cbDataSource.BackColor = SystemColors.Window;
			this.cbDataSource.Location = new Point(16, 38);
			this.cbDataSource.Name = "cbDataSource";
			this.cbDataSource.Size = new Size(308, 21);
			this.cbDataSource.TabIndex = 2;
			this.cbDataSource.DropDown += new EventHandler(this._cbDataSource_DropDown);
			// 
			// cbDatabase
			// 
			this.cbDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cbDatabase.BackColor = SystemColors.Window;
			this.cbDatabase.Location = new Point(16, 223);
			this.cbDatabase.Name = "cbDatabase";
			this.cbDatabase.Size = new Size(308, 21);
			this.cbDatabase.TabIndex = 9;
			this.cbDatabase.DropDown += new EventHandler(this.cbDatabase_DropDown);
			this.cbDatabase.TextChanged += new EventHandler(this.cbDatabase_TextChanged);
			// 
			// lbDatabase
			// 
			this.lbDatabase.Location = new Point(13, 203);
			this.lbDatabase.Name = "lbDatabase";
			this.lbDatabase.Size = new Size(64, 15);
			this.lbDatabase.TabIndex = 8;
			this.lbDatabase.Text = "&Database:";
			// 
			// lbDataSource
			// 
			this.lbDataSource.Location = new Point(13, 18);
			this.lbDataSource.Name = "lbDataSource";
			this.lbDataSource.Size = new Size(69, 15);
			this.lbDataSource.TabIndex = 1;
			this.lbDataSource.Text = "&Server:";
			// 
			// lbPassword
			// 
			this.lbPassword.AutoSize = true;
			this.lbPassword.Location = new Point(13, 120);
			this.lbPassword.Name = "lbPassword";
			this.lbPassword.Size = new Size(56, 13);
			this.lbPassword.TabIndex = 5;
			this.lbPassword.Text = "Pass&word:";
			// 
			// bnTestConnection
			// 
			this.bnTestConnection.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.bnTestConnection.Location = new Point(216, 316);
			this.bnTestConnection.Name = "bnTestConnection";
			this.bnTestConnection.Size = new Size(113, 23);
			this.bnTestConnection.TabIndex = 15;
			this.bnTestConnection.Text = "&Test Connection";
			this.bnTestConnection.UseVisualStyleBackColor = true;
			this.bnTestConnection.Click += new EventHandler(this.bnTestConnection_Click);
			// 
			// lbUserName
			// 
			this.lbUserName.AutoSize = true;
			this.lbUserName.Location = new Point(13, 70);
			this.lbUserName.Name = "lbUserName";
			this.lbUserName.Size = new Size(32, 13);
			this.lbUserName.TabIndex = 3;
			this.lbUserName.Text = "&User:";
			// 
			// tbPassword
			// 
			this.tbPassword.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tbPassword.Location = new Point(16, 138);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new Size(308, 20);
			this.tbPassword.TabIndex = 6;
			this.tbPassword.UseSystemPasswordChar = true;
			this.tbPassword.TextChanged += new EventHandler(this.tbPassword_TextChanged);
			// 
			// tbUserName
			// 
			this.tbUserName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tbUserName.Location = new Point(16, 88);
			this.tbUserName.Name = "tbUserName";
			this.tbUserName.Size = new Size(308, 20);
			this.tbUserName.TabIndex = 4;
			this.tbUserName.TextChanged += new EventHandler(this.tbUserName_TextChanged);
			// 
			// tpAdvanced
			// 
			this.tpAdvanced.Controls.Add(this.pGridConnString);
			this.tpAdvanced.Location = new Point(4, 22);
			this.tpAdvanced.Name = "tpAdvanced";
			this.tpAdvanced.Padding = new Padding(3);
			this.tpAdvanced.Size = new Size(336, 350);
			this.tpAdvanced.TabIndex = 1;
			this.tpAdvanced.Text = "Advanced";
			this.tpAdvanced.UseVisualStyleBackColor = true;
			this.tpAdvanced.Enter += new EventHandler(this._pGridConnString_Refresh);
			// 
			// pGridConnString
			// 
			this.pGridConnString.CategoryForeColor = SystemColors.InactiveCaptionText;
			this.pGridConnString.Dock = DockStyle.Fill;
			this.pGridConnString.Location = new Point(3, 3);
			this.pGridConnString.Name = "pGridConnString";
			this.pGridConnString.SelectedObject = this.pnBottom;
			this.pGridConnString.Size = new Size(330, 344);
			this.pGridConnString.TabIndex = 0;
			// 
			// pnBottom
			// 
			this.pnBottom.Controls.Add(this.bnHelp);
			this.pnBottom.Controls.Add(this.bnOk);
			this.pnBottom.Controls.Add(this.btCancel);
			this.pnBottom.Dock = DockStyle.Bottom;
			this.pnBottom.Location = new Point(0, 376);
			this.pnBottom.Name = "pnBottom";
			this.pnBottom.Size = new Size(344, 46);
			this.pnBottom.TabIndex = 7;
			// 
			// bnHelp
			// 
			this.bnHelp.Location = new Point(12, 11);
			this.bnHelp.Name = "bnHelp";
			this.bnHelp.Size = new Size(75, 23);
			this.bnHelp.TabIndex = 1;
			this.bnHelp.Text = "Help";
			this.bnHelp.UseVisualStyleBackColor = true;
			// 
			// bnOk
			// 
			this.bnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.bnOk.Location = new Point(177, 11);
			this.bnOk.Name = "btOk";
			this.bnOk.Size = new Size(75, 23);
			this.bnOk.TabIndex = 2;
			this.bnOk.Text = "OK";
			this.bnOk.UseVisualStyleBackColor = true;
			this.bnOk.Click += new EventHandler(this.bnOk_Click);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(258, 11);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(75, 23);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";
			this.btCancel.UseVisualStyleBackColor = true;
			// 
			// pnMain
			// 
			this.pnMain.Controls.Add(this.tbcMain);
			this.pnMain.Dock = DockStyle.Fill;
			this.pnMain.Location = new Point(0, 0);
			this.pnMain.Name = "pnMain";
			this.pnMain.Size = new Size(344, 376);
			this.pnMain.TabIndex = 8;
			// 
			// ConnectionManagerForm
			// 
			this.AcceptButton = this.bnOk;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.ClientSize = new Size(344, 422);
			this.Controls.Add(this.pnMain);
			this.Controls.Add(this.pnBottom);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DB2ConnectionManagerFrom";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Devart DB2 Connection Manager Editor";
			this.Closed += new EventHandler(this.OnClosed);
			this.Load += new EventHandler(this.OnLoad);
			this.tbcMain.ResumeLayout(false);
			this.tpGeneral.ResumeLayout(false);
			this.tpGeneral.PerformLayout();
			this.tpAdvanced.ResumeLayout(false);
			this.pnBottom.ResumeLayout(false);
			this.pnMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
