/*
 * Shows a modal WinForms editor for a PostgreSQL ConnectionManager, with one
 * PgSqlConnectionStringBuilder as the working copy of every setting. The constructor loads the
 * manager's persistable connection string into the builder. The General tab's fields and the
 * Advanced tab's property grid both edit that builder, and entering either tab re-syncs it from
 * the other. The server, database and schema drop-downs fill their lists on demand; the server
 * list comes from a background thread that posts its results through Invoke. OK copies the
 * builder's connection string and password back onto the manager's properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using System.Collections;
using System.Threading;
using Microsoft.SqlServer.Dts.Runtime.Design;
using Microsoft.SqlServer.Dts.Runtime;
using System.Data.Common;
using Devart.Common;
using Devart.Data.PostgreSql;
using Devart.SSIS.PostgreSql;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;

namespace Devart.SSIS.PostgreSql.Design
{
  internal class ConnectionManagerEditor : Form
  {
    #region Private Fields

    private Container components;
    private TabControl tbcMain;
    private TabPage tpGeneral;
    private TabPage tpAdvanced;
    private PropertyGrid pGridConnString;
    private Button btOk;
    private Button btCancel;
    private Panel pnBottom;
    private Panel pnMain;
    private Button bnHelp;
    private Button bnTestConnection;
    private Label lbDataSource;
    private Label lbPassword;
    private Label lbUserName;
    private TextBox tbPassword;
    private TextBox tbUserName;
    private CheckBox cbSavePassword;
    private ComboBox cbDataSource;
    private ComboBox cbDatabase;
    private Label lbDatabase;
    private Label lbPort;
    private NumericUpDown numUpDnPort;
    private Label lbSchema;
    private Label label1;
    private ComboBox cbSchema;
    private Button btLicenseInfo;

    ConnectionManager cm;
    PgSqlConnectionStringBuilder pgSqlConnStrBuilder;

    /// <summary>
    /// True only while SetControls pushes builder values into the fields, so the change handlers
    /// this fires do not write the same values back into the builder.
    /// </summary>
    bool careStoppedOn = false;
    const string SearchMessage = "Scanning the network...";
    /// <summary>
    /// Once set, later drop-downs keep the server list instead of clearing it.
    /// </summary>
    bool cbDataSourceDropedDown = false;
    Thread scanNetworkThread = null;
    /// <summary>
    /// Kept as a field so cbDataSource_TextChanged can detach and reattach the same delegate
    /// instance.
    /// </summary>
    EventHandler cbDataSourceTextChanged = null;
    PostgreSqlHelper postgreSqlHelper = null;
    /// <summary>
    /// Connection string used for the last database fetch; the schema list tracks its own in the
    /// next field.
    /// </summary>
    string oldConnectionString = "";
    string oldSchemaConnectionString = "";

    #endregion

    #region Constructors

    public ConnectionManagerEditor(ConnectionManager cm, PostgreSqlHelper helper)
    {
      InitializeComponent();
      
      cbDataSourceTextChanged =
        new EventHandler(cbDataSource_TextChanged);
      this.cbDataSource.TextChanged +=
        cbDataSourceTextChanged;

      this.cm = cm;
      this.postgreSqlHelper = helper;

      pgSqlConnStrBuilder = new PgSqlConnectionStringBuilder();

      Initialize();

      this.Icon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.PostgreSql.Images.pgsqlconnmgr.ico"));
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Scans for servers at load only when no host came from the saved string; otherwise the scan
    /// waits for the first drop-down.
    /// </summary>
    private void PgSqlConnectionManagerFrom_Load(object sender, EventArgs e)
    {
      if (this.cbDataSource.Text.Trim() == string.Empty)
      {
        this.scanNetworkThread =
          new Thread(new ThreadStart(this.ScanNetworkThreadMethod));
        this.scanNetworkThread.Start();
      }
    }

    private void PgSqlConnectionManagerFrom_Closed(object sender, EventArgs e)
    {
      if ((this.scanNetworkThread != null) &&
        (this.scanNetworkThread.ThreadState == ThreadState.Running))
      {
        this.scanNetworkThread.Abort();
      }
    }


    /// <summary>
    /// The builder must hold the saved string before SetControls copies from it and
    /// CheckButtonState reads the filled fields.
    /// </summary>
    private void Initialize()
    {
      pgSqlConnStrBuilder.ConnectionString =
        ((PgSqlConnectionManager)cm.InnerObject).GetPersistableConnectionString();
      pGridConnString.SelectedObject = pgSqlConnStrBuilder;

      this.SetControls();
      this.CheckButtonState();
    }

    /// <summary>
    /// The password is set as its own property as well as being part of the connection string.
    /// </summary>
    private void Write()
    {
      cm.Properties["ConnectionString"].SetValue(
                cm, pgSqlConnStrBuilder.ConnectionString);
      cm.Properties["Password"].SetValue(
        cm, pgSqlConnStrBuilder.Password);
    }

    private void SetControls()
    {
      try
      {
        careStoppedOn = true;

        cbDataSource.Text = pgSqlConnStrBuilder.Host;
        // A port outside the control's 1 to 65535 range makes this setter throw, and the finally
        // block still clears the flag.
        numUpDnPort.Value =
          (Decimal)pgSqlConnStrBuilder.Port;
        tbUserName.Text = pgSqlConnStrBuilder.UserId;
        tbPassword.Text = pgSqlConnStrBuilder.Password;
        cbDatabase.Text = pgSqlConnStrBuilder.Database;
        cbSchema.Text = pgSqlConnStrBuilder.Schema;
        cbSavePassword.Checked =
              pgSqlConnStrBuilder.PersistSecurityInfo;

      }
      finally
      {
        careStoppedOn = false;
      }
    }

    private void btOk_Click(object sender, EventArgs e)
    {
      Write();
      this.Close();
      this.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Besides updating the builder, this re-checks the OK button, which needs both a server and a
    /// user.
    /// </summary>
    private void tbUserName_TextChanged(object sender, EventArgs e)
    {
      if (!careStoppedOn)
        this.pgSqlConnStrBuilder.UserId = ((TextBox)sender).Text;
      this.CheckButtonState();
    }

    private void tbPassword_TextChanged(object sender, EventArgs e)
    {
      if (!careStoppedOn)
        this.pgSqlConnStrBuilder.Password = ((TextBox)sender).Text;
    }

    private void cbSavePassword_CheckedChanged(object sender, EventArgs e)
    {
      if (!careStoppedOn)
        this.pgSqlConnStrBuilder.PersistSecurityInfo = cbSavePassword.Checked;
    }

    private void cbDatabase_TextChanged(object sender, EventArgs e)
    {
      if (!careStoppedOn)
        this.pgSqlConnStrBuilder.Database = ((ComboBox)sender).Text;
    }

    /// <summary>
    /// Refetches only when settings changed since the last fetch; for example, after the host is
    /// edited the strings differ and the list reloads, but reopening without edits reuses the
    /// items.
    /// </summary>
    private void cbDatabase_DropDown(object sender, EventArgs e)
    {
      if (!ConnectionStringUtils.EQ(this.oldConnectionString,
                      this.pgSqlConnStrBuilder.ConnectionString))
        this.AddDatabasesToCombo();
    }

    private void cbSchema_DropDown(object sender, EventArgs e)
    {
      if (!ConnectionStringUtils.EQ(this.oldSchemaConnectionString,
                      this.pgSqlConnStrBuilder.ConnectionString))
        this.AddSchemasToCombo();
    }

    private void cbSchema_TextChanged(object sender, EventArgs e)
    {
      if (!careStoppedOn)
        this.pgSqlConnStrBuilder.Schema = ((ComboBox)sender).Text;
    }

    private void numUpDnPort_ValueChanged(object sender, EventArgs e)
    {
      if (!careStoppedOn)
        this.pgSqlConnStrBuilder.Port =
          (int)numUpDnPort.Value;
    }

    private void AddDatabasesToCombo()
    {
      // Recorded before the fetch, so a failed fetch is not retried until the connection string
      // changes; errors are swallowed and leave the list empty.
      this.oldConnectionString = this.pgSqlConnStrBuilder.ConnectionString;
      this.cbDatabase.Items.Clear();
      try
      {
        this.Cursor =
          System.Windows.Forms.Cursors.WaitCursor;
        this.cbDatabase.Items.AddRange(
          PgSqlUtils.GetDatabases(
                      this.pgSqlConnStrBuilder.ConnectionString).ToArray());
      }
      catch
      {
      }
      finally
      {
        this.Cursor =
          System.Windows.Forms.Cursors.Default;
      }
    }

    private void AddSchemasToCombo()
    {
      // The schemas list keeps its own record of the last connection string used.
      this.oldSchemaConnectionString = this.pgSqlConnStrBuilder.ConnectionString;
      this.cbSchema.Items.Clear();
      // As with databases, a failure leaves the list empty until the settings change.
      try
      {
        this.Cursor =
          System.Windows.Forms.Cursors.WaitCursor;
        this.cbSchema.Items.AddRange(
          PgSqlUtils.GetSchemas(
                      this.pgSqlConnStrBuilder.ConnectionString).ToArray());
      }
      catch
      {
      }
      finally
      {
        this.Cursor =
          System.Windows.Forms.Cursors.Default;
      }
    }

    private void cbDataSource_TextChanged(object sender, EventArgs e)
    {
      // Picking the placeholder item would make it the host; clearing the selection blanks the
      // text instead, so the placeholder never reaches the builder.
      if (cbDataSource.Text == SearchMessage)
      {
        // remove event handler to prevent recursion
        this.cbDataSource.TextChanged -=
          cbDataSourceTextChanged;
        this.cbDataSource.SelectedIndex = -1;
        this.cbDataSource.TextChanged +=
          cbDataSourceTextChanged;
      }
      else if (!careStoppedOn)
        this.pgSqlConnStrBuilder.Host = ((ComboBox)sender).Text;
      // Runs in every branch so OK is disabled while the server text is blank.
      CheckButtonState();
    }

    private void cbDataSource_DropDown(object sender, EventArgs e)
    {
      // Only the first drop-down clears the list, starts a scan if Load did not, and shows the
      // placeholder while the scan thread is running or waiting and no servers have been obtained.
      if (!this.cbDataSourceDropedDown)
      {
        this.cbDataSource.Items.Clear();
        if (this.scanNetworkThread == null)
        {
          this.scanNetworkThread =
            new Thread(new ThreadStart(this.ScanNetworkThreadMethod));
          this.scanNetworkThread.Start();
        }
        if (!PgSqlUtils.DataSourcesObtained)
        {
          if ((this.scanNetworkThread.ThreadState == ThreadState.Running) ||
            (this.scanNetworkThread.ThreadState == ThreadState.WaitSleepJoin))
          {
            cbDataSource.Items.Add(SearchMessage);
          }
        }
        this.cbDataSourceDropedDown = true;
      }
    }

    private void UpdateDataSourcesCombobox(object obj)
    {
      // Runs on the UI thread through Invoke; it sets the dropped-down flag so a later drop-down
      // does not wipe the filled list.
      IList serverList = (System.Collections.IList)obj;
      cbDataSourceDropedDown = true;
      this.cbDataSource.Items.Clear();
      foreach (string s in serverList)
      {
        // Stops adding once the combo is disposed or hidden, which means the dialog has gone away.
        if (!CanInvoke())
          return;
        this.cbDataSource.Items.Add(s);
      }
    }

    /// <summary>
    /// Signature used to pass cursor changes and the server list from the scan thread to the UI
    /// thread.
    /// </summary>
    private delegate void UiAction(object obj);

    private void SetFormCursorProc(object obj)
    {
      if (CanInvoke())
      {
        this.Cursor = ((Cursor)obj);
      }
    }

    /// <summary>
    /// Runs on the worker thread, so every control access goes through Invoke. Each Invoke has its
    /// own catch because the form may already be closed, and a failed scan leaves the list
    /// unchanged.
    /// </summary>
    private void ScanNetworkThreadMethod()
    {
      try
      {
        try
        {
          this.Invoke(new UiAction(this.SetFormCursorProc),
            new object[] { Cursors.AppStarting });
        }
        catch { }

        ArrayList serverList = PgSqlUtils.GetServers();

        if (CanInvoke())
          this.cbDataSource.Invoke(new UiAction(this.UpdateDataSourcesCombobox),
            new object[] { serverList });
      }
      catch
      {
      }
      finally
      {
        try
        {
          this.Invoke(new UiAction(this.SetFormCursorProc),
            new object[] { Cursors.Default });
        }
        catch { }
      }
    }

    /// <summary>
    /// The scan thread checks this before touching the server combo.
    /// </summary>
    private bool CanInvoke()
    {
      return ((this.cbDataSource != null) && (!this.cbDataSource.IsDisposed) &&
        (!this.cbDataSource.Disposing) && (this.cbDataSource.Visible));
    }

    /// <summary>
    /// Entering the Advanced tab redraws the grid so it shows edits made on the General tab.
    /// </summary>
    private void pGridConnString_Enter(object sender, EventArgs e)
    {
      this.pGridConnString.Refresh();
    }

    /// <summary>
    /// Entering the General tab reloads the fields from the builder so edits made in the grid
    /// appear there.
    /// </summary>
    private void tbcMain_Enter(object sender, EventArgs e)
    {
      this.SetControls();
    }

    private void bnTestConnection_Click(object sender, EventArgs e)
    {
      System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
      // Tests the builder's current string, including edits not yet saved with OK.
      PgSqlConnection conn = new PgSqlConnection(this.pgSqlConnStrBuilder.ToString());
      try
      {
        ((CommonConnectionManager)cm.InnerObject).EnsureLicensed();
        conn.Open();
        MessageBox.Show("Test connection succeeded.",
          "Devart PostgreSql Connection Manager Editor", MessageBoxButtons.OK,
          MessageBoxIcon.Information);
      }
      catch (Exception ex)
      {
        MessageBox.Show(string.Format("Test connection failed: {0}.", ex.Message),
          "Devart PostgreSql Connection Manager Editor", MessageBoxButtons.OK,
          MessageBoxIcon.Error);
      }
      finally
      {
        Cursor.Current = Cursors.Default;
        // Runs whether the open succeeded or failed.
        conn.Close();
      }
    }

    /// <summary>
    /// OK is enabled only when both the server and the user text are non-empty.
    /// </summary>
    private void CheckButtonState()
    {
      if (!string.IsNullOrEmpty(cbDataSource.Text) && !string.IsNullOrEmpty(tbUserName.Text))
        this.btOk.Enabled = true;
      else this.btOk.Enabled = false;
    }

    private void btLicenseInfo_Click(object sender, EventArgs e)
    {
      // Shown modally with this form as its owner.
      LicenseInfoDialog licenseInfoDialog = new LicenseInfoDialog(postgreSqlHelper, this.cm);

      licenseInfoDialog.ShowDialog(this);
    }
    #endregion

    #region Dispose

    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose( disposing );
    }

    #endregion

    #region private void InitializeComponent()

    /// <summary>
    /// Builds the layout. The port control is limited to 1 through 65535. Cancel closes with
    /// DialogResult.Cancel, and the tab Enter handlers keep the fields and the grid in step. The
    /// grid's SelectedObject set here is replaced by the builder in Initialize.
    /// </summary>
    private void InitializeComponent()
    {
      this.tbcMain = new System.Windows.Forms.TabControl();
      this.tpGeneral = new System.Windows.Forms.TabPage();
      this.numUpDnPort = new System.Windows.Forms.NumericUpDown();
      this.lbPort = new System.Windows.Forms.Label();
      this.cbSavePassword = new System.Windows.Forms.CheckBox();
      this.cbDataSource = new System.Windows.Forms.ComboBox();
      this.cbSchema = new System.Windows.Forms.ComboBox();
      this.lbSchema = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.cbDatabase = new System.Windows.Forms.ComboBox();
      this.lbDatabase = new System.Windows.Forms.Label();
      this.lbDataSource = new System.Windows.Forms.Label();
      this.lbPassword = new System.Windows.Forms.Label();
      this.bnTestConnection = new System.Windows.Forms.Button();
      this.lbUserName = new System.Windows.Forms.Label();
      this.tbUserName = new System.Windows.Forms.TextBox();
      this.tbPassword = new System.Windows.Forms.TextBox();
      this.tpAdvanced = new System.Windows.Forms.TabPage();
      this.btLicenseInfo = new System.Windows.Forms.Button(); 
      this.pGridConnString = new System.Windows.Forms.PropertyGrid();
      this.pnBottom = new System.Windows.Forms.Panel();
      this.bnHelp = new System.Windows.Forms.Button();
      this.btOk = new System.Windows.Forms.Button();
      this.btCancel = new System.Windows.Forms.Button();
      this.pnMain = new System.Windows.Forms.Panel();
      this.tbcMain.SuspendLayout();
      this.tpGeneral.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numUpDnPort)).BeginInit();
      this.tpAdvanced.SuspendLayout();
      this.pnBottom.SuspendLayout();
      this.pnMain.SuspendLayout();
      this.SuspendLayout();
      // 
      // tbcMain
      // 
      this.tbcMain.Controls.Add(this.tpGeneral);
      this.tbcMain.Controls.Add(this.tpAdvanced);
      this.tbcMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tbcMain.Location = new System.Drawing.Point(0, 0);
      this.tbcMain.Name = "tbcMain";
      this.tbcMain.SelectedIndex = 0;
      this.tbcMain.Size = new System.Drawing.Size(344, 416);
      this.tbcMain.TabIndex = 0;
      // 
      // tpGeneral
      // 
      this.tpGeneral.Controls.Add(this.btLicenseInfo); 
      this.tpGeneral.Controls.Add(this.numUpDnPort);
      this.tpGeneral.Controls.Add(this.lbPort);
      this.tpGeneral.Controls.Add(this.cbSavePassword);
      this.tpGeneral.Controls.Add(this.cbDataSource);
      this.tpGeneral.Controls.Add(this.cbSchema);
      this.tpGeneral.Controls.Add(this.lbSchema);
      this.tpGeneral.Controls.Add(this.label1);
      this.tpGeneral.Controls.Add(this.cbDatabase);
      this.tpGeneral.Controls.Add(this.lbDatabase);
      this.tpGeneral.Controls.Add(this.lbDataSource);
      this.tpGeneral.Controls.Add(this.lbPassword);
      this.tpGeneral.Controls.Add(this.bnTestConnection);
      this.tpGeneral.Controls.Add(this.lbUserName);
      this.tpGeneral.Controls.Add(this.tbPassword);
      this.tpGeneral.Controls.Add(this.tbUserName);
      this.tpGeneral.Location = new System.Drawing.Point(4, 22);
      this.tpGeneral.Name = "tpGeneral";
      this.tpGeneral.Padding = new System.Windows.Forms.Padding(3);
      this.tpGeneral.Size = new System.Drawing.Size(336, 390);
      this.tpGeneral.TabIndex = 0;
      this.tpGeneral.Text = "General";
      this.tpGeneral.UseVisualStyleBackColor = true;
      this.tpGeneral.Enter += new System.EventHandler(this.tbcMain_Enter);
      // 
      // numUpDnPort
      // 
      this.numUpDnPort.Location = new System.Drawing.Point(17, 80);
      this.numUpDnPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
      this.numUpDnPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numUpDnPort.Name = "numUpDnPort";
      this.numUpDnPort.Size = new System.Drawing.Size(307, 20);
      this.numUpDnPort.TabIndex = 4;
      this.numUpDnPort.Value = new decimal(new int[] {
            3306,
            0,
            0,
            0});
      this.numUpDnPort.ValueChanged += new EventHandler(this.numUpDnPort_ValueChanged);
      // 
      // lbPort
      // 
      this.lbPort.Location = new System.Drawing.Point(14, 62);
      this.lbPort.Name = "lbPort";
      this.lbPort.Size = new System.Drawing.Size(69, 15);
      this.lbPort.TabIndex = 3;
      this.lbPort.Text = "&Port:";
      // 
      // cbSavePassword
      // 
      this.cbSavePassword.Location = new System.Drawing.Point(16, 209);
      this.cbSavePassword.Name = "cbSavePassword";
      this.cbSavePassword.Size = new System.Drawing.Size(120, 24);
      this.cbSavePassword.TabIndex = 9;
      this.cbSavePassword.Text = "S&ave my password";
      this.cbSavePassword.CheckedChanged += new System.EventHandler(this.cbSavePassword_CheckedChanged);
      // 
      // cbDataSource
      // 
      this.cbDataSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.cbDataSource.BackColor = System.Drawing.SystemColors.Window;
      this.cbDataSource.Location = new System.Drawing.Point(16, 29);
      this.cbDataSource.Name = "cbDataSource";
      this.cbDataSource.Size = new System.Drawing.Size(308, 21);
      this.cbDataSource.TabIndex = 2;
      this.cbDataSource.DropDown += new System.EventHandler(this.cbDataSource_DropDown);
      // 
      // cbSchema
      // 
      this.cbSchema.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.cbSchema.BackColor = System.Drawing.SystemColors.Window;
      this.cbSchema.Location = new System.Drawing.Point(16, 319);
      this.cbSchema.Name = "cbSchema";
      this.cbSchema.Size = new System.Drawing.Size(308, 21);
      this.cbSchema.TabIndex = 13;
      this.cbSchema.DropDown += new System.EventHandler(this.cbSchema_DropDown);
      this.cbSchema.TextChanged += new System.EventHandler(this.cbSchema_TextChanged);
      // 
      // lbSchema
      // 
      this.lbSchema.Location = new System.Drawing.Point(14, 299);
      this.lbSchema.Name = "lbSchema";
      this.lbSchema.Size = new System.Drawing.Size(64, 17);
      this.lbSchema.TabIndex = 12;
      this.lbSchema.Text = "S&chema:";
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(13, 243);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(64, 17);
      this.label1.TabIndex = 10;
      this.label1.Text = "&Database:";
      // 
      // cbDatabase
      // 
      this.cbDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.cbDatabase.BackColor = System.Drawing.SystemColors.Window;
      this.cbDatabase.Location = new System.Drawing.Point(16, 263);
      this.cbDatabase.Name = "cbDatabase";
      this.cbDatabase.Size = new System.Drawing.Size(308, 21);
      this.cbDatabase.TabIndex = 11;
      this.cbDatabase.DropDown += new System.EventHandler(this.cbDatabase_DropDown);
      this.cbDatabase.TextChanged += new System.EventHandler(this.cbDatabase_TextChanged);
      // 
      // lbDatabase
      // 
      this.lbDatabase.Location = new System.Drawing.Point(13, 243);
      this.lbDatabase.Name = "lbDatabase";
      this.lbDatabase.Size = new System.Drawing.Size(64, 17);
      this.lbDatabase.TabIndex = 10;
      this.lbDatabase.Text = "&Database:";
      // 
      // lbDataSource
      // 
      this.lbDataSource.Location = new System.Drawing.Point(13, 9);
      this.lbDataSource.Name = "lbDataSource";
      this.lbDataSource.Size = new System.Drawing.Size(69, 15);
      this.lbDataSource.TabIndex = 1;
      this.lbDataSource.Text = "&Server:";
      // 
      // lbPassword
      // 
      this.lbPassword.AutoSize = true;
      this.lbPassword.Location = new System.Drawing.Point(13, 160);
      this.lbPassword.Name = "lbPassword";
      this.lbPassword.Size = new System.Drawing.Size(56, 13);
      this.lbPassword.TabIndex = 7;
      this.lbPassword.Text = "Pass&word:";
      // 
      // bnTestConnection
      // 
      this.bnTestConnection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.bnTestConnection.Location = new System.Drawing.Point(216, 356);
      this.bnTestConnection.Name = "bnTestConnection";
      this.bnTestConnection.Size = new System.Drawing.Size(113, 23);
      this.bnTestConnection.TabIndex = 15;
      this.bnTestConnection.Text = "&Test Connection";
      this.bnTestConnection.UseVisualStyleBackColor = true;
      this.bnTestConnection.Click += new System.EventHandler(this.bnTestConnection_Click);
      // 
      // lbUserName
      // 
      this.lbUserName.AutoSize = true;
      this.lbUserName.Location = new System.Drawing.Point(13, 110);
      this.lbUserName.Name = "lbUserName";
      this.lbUserName.Size = new System.Drawing.Size(32, 13);
      this.lbUserName.TabIndex = 5;
      this.lbUserName.Text = "&User:";
      // 
      // tbUserName
      // 
      this.tbUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tbUserName.Location = new System.Drawing.Point(16, 128);
      this.tbUserName.Name = "tbUserName";
      this.tbUserName.Size = new System.Drawing.Size(308, 20);
      this.tbUserName.TabIndex = 6;
      this.tbUserName.TextChanged += new System.EventHandler(this.tbUserName_TextChanged);
      // 
      // tbPassword
      // 
      this.tbPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tbPassword.Location = new System.Drawing.Point(16, 178);
      this.tbPassword.Name = "tbPassword";
      this.tbPassword.PasswordChar = '*';
      this.tbPassword.Size = new System.Drawing.Size(308, 20);
      this.tbPassword.TabIndex = 8;
      this.tbPassword.UseSystemPasswordChar = true;
      this.tbPassword.TextChanged += new System.EventHandler(this.tbPassword_TextChanged);
      // 
      // tpAdvanced
      // 
      this.tpAdvanced.Controls.Add(this.pGridConnString);
      this.tpAdvanced.Location = new System.Drawing.Point(4, 22);
      this.tpAdvanced.Name = "tpAdvanced";
      this.tpAdvanced.Padding = new System.Windows.Forms.Padding(3);
      this.tpAdvanced.Size = new System.Drawing.Size(336, 390);
      this.tpAdvanced.TabIndex = 1;
      this.tpAdvanced.Text = "Advanced";
      this.tpAdvanced.UseVisualStyleBackColor = true;
      this.tpAdvanced.Enter += new System.EventHandler(this.pGridConnString_Enter);
      // 
      // pGridConnString
      // 
      this.pGridConnString.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
      this.pGridConnString.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pGridConnString.Location = new System.Drawing.Point(3, 3);
      this.pGridConnString.Name = "pGridConnString";
      this.pGridConnString.SelectedObject = this.pnBottom;
      this.pGridConnString.Size = new System.Drawing.Size(330, 384);
      this.pGridConnString.TabIndex = 0;
      // 
      // pnBottom
      // 
      this.pnBottom.Controls.Add(this.bnHelp);
      this.pnBottom.Controls.Add(this.btOk);
      this.pnBottom.Controls.Add(this.btCancel);
      this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.pnBottom.Location = new System.Drawing.Point(0, 416);
      this.pnBottom.Name = "pnBottom";
      this.pnBottom.Size = new System.Drawing.Size(344, 46);
      this.pnBottom.TabIndex = 7;
      // 
      // bnHelp
      // 
      this.bnHelp.Location = new System.Drawing.Point(12, 11);
      this.bnHelp.Name = "bnHelp";
      this.bnHelp.Size = new System.Drawing.Size(75, 23);
      this.bnHelp.TabIndex = 1;
      this.bnHelp.Text = "Help";
      this.bnHelp.UseVisualStyleBackColor = true;
      // 
      // btOk
      // 
      this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btOk.Location = new System.Drawing.Point(177, 11);
      this.btOk.Name = "btOk";
      this.btOk.Size = new System.Drawing.Size(75, 23);
      this.btOk.TabIndex = 2;
      this.btOk.Text = "OK";
      this.btOk.UseVisualStyleBackColor = true;
      this.btOk.Click += new System.EventHandler(this.btOk_Click);
      // 
      // btCancel
      // 
      this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(258, 11);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 3;
      this.btCancel.Text = "Cancel";
      this.btCancel.UseVisualStyleBackColor = true;
      // 
      // pnMain
      // 
      this.pnMain.Controls.Add(this.tbcMain);
      this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnMain.Location = new System.Drawing.Point(0, 0);
      this.pnMain.Name = "pnMain";
      this.pnMain.Size = new System.Drawing.Size(344, 416);
      this.pnMain.TabIndex = 8;
      // 
      // btLicenseInfo
      // 
      this.btLicenseInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
      this.btLicenseInfo.Location = new System.Drawing.Point(17, 356);
      this.btLicenseInfo.Name = "btLicenseInfo";
      this.btLicenseInfo.Size = new System.Drawing.Size(75, 23);
      this.btLicenseInfo.TabIndex = 16;
      this.btLicenseInfo.Text = "License Info";
      this.btLicenseInfo.UseVisualStyleBackColor = true;
      this.btLicenseInfo.Click += new System.EventHandler(this.btLicenseInfo_Click);
      // 
      // PgSqlConnectionManagerFrom
      // 
      this.AcceptButton = this.btOk;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(344, 462);
      this.Controls.Add(this.pnMain);
      this.Controls.Add(this.pnBottom); 
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "PgSqlConnectionManagerFrom";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Devart PostgreSql Connection Manager Editor";
      this.Closed += new System.EventHandler(this.PgSqlConnectionManagerFrom_Closed);
      this.Load += new System.EventHandler(this.PgSqlConnectionManagerFrom_Load);
      this.tbcMain.ResumeLayout(false);
      this.tpGeneral.ResumeLayout(false);
      this.tpGeneral.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numUpDnPort)).EndInit();
      this.tpAdvanced.ResumeLayout(false);
      this.pnBottom.ResumeLayout(false);
      this.pnMain.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
