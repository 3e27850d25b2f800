/*
 * A Windows Forms base control for editing a provider connection. Each editable control in
 * parametersGroup carries an option key in its Tag. OnFieldChanged writes each edit into a
 * DbConnectionStringBuilder and rebuilds the read-only connection string box, and a change to that
 * box raises ConnectionChanged. Subclasses override RefreshFields to copy the builder back into
 * the controls, setting isRefreshing so those writes don't echo back. Hosts can be listed by a
 * background thread that fills hostBox through Invoke, with a placeholder item shown until it
 * ends.
 */
namespace Devart.SSIS.Common.Design
{
  using Devart.SSIS.Common;
  using Devart.SSIS.Properties;

  using System;
  using System.Linq;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Data;
  using System.Data.Common;
  using System.Drawing;
  using System.Runtime.InteropServices;
  using System.Threading;
  using System.Windows.Forms;

  internal class DesignerBase : UserControl
  {
    /// <summary>
    /// This is a Win32 combo box message. Sent with wParam 0, it closes the drop-down list.
    /// </summary>
    private const int CB_SHOWDROPDOWN = 0x014F;
    /// <summary>
    /// This placeholder stays in hostBox while a scan runs. OnFieldChanged never stores it as a
    /// Host value, and the scan removes it when it finishes.
    /// </summary>
    private const string STRING_SCANNING_NETWORK = "Scanning the network...";

    // Thread which is used to enumerate visible servers
    private Thread hostListThread;
    /// <summary>
    /// The builder holds every edited option. It comes from the vendor's provider factory and is
    /// handed out by GetConnectionBuilder.
    /// </summary>
    private DbConnectionStringBuilder csb;
    protected ConnectionManagerBase2 connectionProvider;
    /// <summary>
    /// RefreshFields overrides set this while they fill controls, so OnFieldChanged ignores the
    /// change events that filling raises.
    /// </summary>
    protected bool isRefreshing;

    private event ConnectionChangedHandler ConnectionChanged;

    private event EventHandler SettingsChanged;

    private IContainer components;
    protected Label portLabel;
    protected Label passwordLabel;
    protected Label hostLabel;
    protected Label userLabel;
    protected TextBox connectionStringBox;
    protected TextBox passwordBox;
    protected TextBox userIdBox;
    protected NumericUpDown portBox;
    protected GroupBox parametersGroup;
    protected Label connectionStringLabel;
    protected ComboBox databaseBox;
    protected Label databaseLabel;
    protected CheckBox persistSecurityCheck;
    protected ComboBox hostBox;
    protected ToolTip toolTip;
    protected Button webLoginButton;

    [DllImport("user32.dll", EntryPoint = "SendMessage")]
    private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    private DesignerBase()
    {
      InitializeComponent();
    }

    /// <summary>
    /// InitializeComponent has to run before hostBox and persistSecurityCheck are touched. The
    /// placeholder is added here, but the scan starts only when a subclass calls StartHostScan.
    /// </summary>
    public DesignerBase(ConnectionManagerBase2 vendor)
    {
      Check.Assert(vendor, "vendor");

      this.connectionProvider = vendor;

      InitializeComponent();

      if (CanScanHosts())
      {
        hostBox.Disposed += new EventHandler(OnHostBoxDisposed);
        hostBox.Items.Add(STRING_SCANNING_NETWORK);
      }
      this.csb = vendor.GetProviderFactory().CreateConnectionStringBuilder();
      // Deferred Login is turned off only when the provider's builder already contains that key.
      if (this.csb.ContainsKey("Deferred Login"))
        this.csb["Deferred Login"] = false;
      persistSecurityCheck.Visible = false;
    }


    /// <summary>
    /// Only visible controls in parametersGroup move, by p pixels, so hidden rows keep their
    /// coordinates.
    /// </summary>
    protected void ShiftRowsUp(int p)
    {
      var items = from a in parametersGroup.Controls.OfType<Control>() where a.Visible == true select a;
      MoveControlsUp(p, items);
    }

    protected void MoveControlsUp(int p, IEnumerable<Control> controls)
    {
      foreach (var ctrl in controls)
        ctrl.Top -= p;
    }

    protected void ShiftRowsDown(int p)
    {
      var items = from a in parametersGroup.Controls.OfType<Control>() where a.Visible == true select a;
      MoveControlsDown(p, items);
    }

    protected void MoveControlsDown(int p, IEnumerable<Control> controls)
    {
      foreach (var ctrl in controls)
        ctrl.Top += p;
    }


    /// <summary>
    /// Both MinimumSize height and Height drop by the same amount. For example, 352 shrunk by 165
    /// gives 187.
    /// </summary>
    protected void ShrinkHeight(int height)
    {
      this.MinimumSize = new Size(this.MinimumSize.Width, this.MinimumSize.Height - height);
      this.Height = this.Height - height;
    }

    /// <summary>
    /// Loads connection parameters from stored connection string
    /// </summary>
    public virtual void RefreshFields()
    {
    }

    protected virtual bool CanScanHosts()
    {
      return false;
    }

    void OnHostBoxDisposed(object sender, EventArgs e)
    {
      StopHostScan();
    }

    /// <summary>
    /// Forces termination of host list retrieval thread
    /// </summary>
    public void StopHostScan()
    {
      // Only a thread in the Running state is aborted. A thread that never started or has already
      // ended is left alone.
      if ((hostListThread != null) && (hostListThread.ThreadState == ThreadState.Running))
        hostListThread.Abort();
    }

    protected void StartHostScan(DbDataSourceEnumerator enumerator)
    {
      hostListThread = new Thread(new ParameterizedThreadStart(ScanNetwork));
      hostListThread.Name = "HostList";
      // The enumerator is passed as the start parameter, which is why ScanNetwork takes an object.
      hostListThread.Start(enumerator);
    }

    /// <summary>
    /// Fetches list of available hosts
    /// </summary>
    /// <param name="enumerator">Reference to DbDataSourceEnumerator class</param>
    private void ScanNetwork(object enumerator)
    {
      try
      {
        if (enumerator != null)
        {
          // This runs on the scan thread. Each ServerName is added through Invoke because hostBox
          // belongs to the UI thread.
          DataTable instanceNames = (enumerator as DbDataSourceEnumerator).GetDataSources();

          foreach (DataRow instanceName in instanceNames.Rows)
            if (hostBox != null && !hostBox.IsDisposed && !hostBox.Disposing)
              hostBox.Invoke(new StringInvokeDelegate(AddHost), new object[] { instanceName["ServerName"].ToString() });
        }
      }
      catch { }
      finally
      {
        // This runs whether or not the scan failed, and its own catch swallows a failure of the
        // final Invoke.
        try
        {
          // This removes the 'Scanning...' string from list when enumeration is finished
          hostBox.Invoke(new StringInvokeDelegate(RemoveInstanceFromList), new object[] { STRING_SCANNING_NETWORK });
        }
        catch { }
      }
    }

    protected virtual void AddHost(string newValue)
    {
      hostBox.Items.Add(newValue);
    }

    private void RemoveInstanceFromList(string newItem)
    {
      // When the list holds a single item, which is the placeholder if no hosts were found, the
      // drop-down is closed before that item is removed.
      if (hostBox.Items.Count == 1)
        HideDropDown(hostBox);
      hostBox.Items.Remove(newItem);
    }

    /// <summary>
    /// Explicitly collapses the drop-down of a specifed combobox
    /// </summary>
    /// <param name="proposedItems">combobox that should be affected</param>
    protected void HideDropDown(ComboBox proposedItems)
    {
      SendMessage(proposedItems.Handle, CB_SHOWDROPDOWN, (IntPtr)0, IntPtr.Zero);
    }

    /// <summary>
    /// Stores a connection parameter and refreshes the shown connection string
    /// </summary>
    protected virtual void SetConnectionOption(string key, string value)
    {
      this.csb[key] = value;
      // Setting the text raises TextChanged, and that raises ConnectionChanged. The tooltip shows
      // the full string, which may be longer than the box.
      this.connectionStringBox.Text = BuildConnectionString();
      toolTip.SetToolTip(connectionStringBox, connectionStringBox.Text);
    }

    protected string BuildConnectionString()
    {
      return this.connectionProvider.BuildConnectionString(this.csb.ToString(), true);
    }

    /// <summary>
    /// The value is the text of a text or combo box, the number as a string for NumericUpDown (3306
    /// gives "3306"), or "True"/"False" for a check box. Any other control type yields null, so
    /// nothing is written.
    /// </summary>
    protected void OnFieldChanged(object sender, EventArgs e)
    {
      if (isRefreshing) return;
      Control ctrl = sender as Control;
      if (ctrl == null || ctrl.Tag == null) return;
      string key = ctrl.Tag as string;
      if (string.IsNullOrEmpty(key)) return;
      string value = null;

      if (ctrl is TextBox)
        value = (ctrl as TextBox).Text;
      else if (ctrl is ComboBox)
        value = (ctrl as ComboBox).Text;
      else if (ctrl is NumericUpDown)
        value = (ctrl as NumericUpDown).Value.ToString();
      else if (ctrl is CheckBox)
        value = (ctrl as CheckBox).Checked.ToString();

      // When the scanning placeholder appears as the host text, it is not stored.
      if (key == "Host" && value == STRING_SCANNING_NETWORK)
        return;

      if (value != null)
        SetConnectionOption(key, value);
    }

    void connectionStringBox_TextChanged(object sender, EventArgs e)
    {
      OnConnectionChanged(!String.IsNullOrEmpty(connectionStringBox.Text));
    }

    internal void AddConnectionChanged(ConnectionChangedHandler value)
    {
      ConnectionChanged += value;
    }

    internal void RemoveConnectionChanged(ConnectionChangedHandler value)
    {
      ConnectionChanged -= value;
    }

    /// <summary>
    /// The argument is true when the connection string box has text.
    /// </summary>
    private void OnConnectionChanged(bool isVisible)
    {
      if (ConnectionChanged != null)
        ConnectionChanged(this, new ConnectionChangedEventArgs(isVisible));
    }

    internal void AddSettingsChanged(EventHandler value)
    {
      SettingsChanged += value;
    }

    internal void RemoveSettingsChanged(EventHandler value)
    {
      SettingsChanged -= value;
    }

    // Disables controls according to connection state
    public void SetCredentialsEnabled(bool connectionSucceeded)
    {
      // persistSecurityCheck is never disabled here. If persist security is supported, the
      // connection succeeded and the box is unchecked, the password controls stay enabled too.
      // Every other control in the group is disabled, and nothing in this method re-enables any
      // control.
      List<Control> skippedControls = new List<Control>() { persistSecurityCheck };

      if (SupportsPersistSecurity())
      {
        if (connectionSucceeded && !persistSecurityCheck.Checked )
        {
          skippedControls.AddRange(GetPasswordControls());
        }
      }

      foreach (Control ctrl in parametersGroup.Controls)
        if (!skippedControls.Contains(ctrl))
          ctrl.Enabled = false;
    }

    protected virtual bool SupportsPersistSecurity()
    {
      return true;
    }

    /// <summary>
    /// SetCredentialsEnabled leaves these controls enabled, and subclasses return their own secret
    /// field instead.
    /// </summary>
    protected virtual List<Control> GetPasswordControls()
    {
      List<Control> result = new List<Control>();
      result.Add(passwordLabel);
      result.Add(passwordBox);
      return result;
    }


    /// <summary>
    /// Provides access to properties of ConnectionManager which use to generate connection string
    /// </summary>
    public DbConnectionStringBuilder GetConnectionBuilder()
    {
      return this.csb;
    }


    public bool IsPersistSecurityChecked()
    {
      return persistSecurityCheck.Checked;
    }

    public void SetPersistSecurityChecked(bool value)
    {
      if (persistSecurityCheck.Checked != value)
        persistSecurityCheck.Checked = value;
    }


    private void btnWebLogin_Click(object sender, EventArgs e)
    {
      // On OK, the dialog's connection string replaces the builder's contents. If Persist Security
      // Info was checked, it is written back as true. Otherwise the box is checked only while
      // RefreshFields runs. Checking it fires OnFieldChanged, which stores Persist Security
      // Info=True so RefreshFields reads it as set. Unchecking it in finally stores False again
      // and rebuilds the shown string.
      using (ConnectionEditorDialog dialog = new ConnectionEditorDialog(connectionProvider, this.GetConnectionBuilder()))
      {
        if (dialog.ShowDialog(this.ParentForm) == DialogResult.OK)
        {
          bool isPSI = this.persistSecurityCheck.Checked;
          this.csb.ConnectionString = dialog.ConnectionString;
          if (isPSI)
          {
            this.persistSecurityCheck.Checked = true;
            this.csb["persist security info"] = true;
          }
          else
            isPSI = this.persistSecurityCheck.Checked;
          if (!isPSI)
            this.persistSecurityCheck.Checked = true;
          try
          {
            RefreshFields();
          }
          finally
          {
            if (!isPSI)
              this.persistSecurityCheck.Checked = false;
          }
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      // components owns the tooltip.
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Each editable control's Tag names the option it writes: Host, Port, User Id, Password,
    /// Database or Persist Security Info. The port is capped at 65535, and the web login button
    /// starts hidden.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.connectionStringBox = new System.Windows.Forms.TextBox();
      this.connectionStringLabel = new System.Windows.Forms.Label();
      this.parametersGroup = new System.Windows.Forms.GroupBox();
      this.webLoginButton = new System.Windows.Forms.Button();
      this.hostBox = new System.Windows.Forms.ComboBox();
      this.databaseBox = new System.Windows.Forms.ComboBox();
      this.databaseLabel = new System.Windows.Forms.Label();
      this.persistSecurityCheck = new System.Windows.Forms.CheckBox();
      this.portBox = new System.Windows.Forms.NumericUpDown();
      this.hostLabel = new System.Windows.Forms.Label();
      this.passwordLabel = new System.Windows.Forms.Label();
      this.passwordBox = new System.Windows.Forms.TextBox();
      this.portLabel = new System.Windows.Forms.Label();
      this.userLabel = new System.Windows.Forms.Label();
      this.userIdBox = new System.Windows.Forms.TextBox();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.parametersGroup.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.portBox)).BeginInit();
      this.SuspendLayout();
      // 
      // tbConnectionString
      // 
      this.connectionStringBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.connectionStringBox.Location = new System.Drawing.Point(0, 325);
      this.connectionStringBox.Name = "tbConnectionString";
      this.connectionStringBox.ReadOnly = true;
      this.connectionStringBox.Size = new System.Drawing.Size(378, 21);
      this.connectionStringBox.TabIndex = 21;
      this.connectionStringBox.TextChanged += new System.EventHandler(this.connectionStringBox_TextChanged);
      // 
      // lbConnectionString
      // 
      this.connectionStringLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.connectionStringLabel.AutoSize = true;
      this.connectionStringLabel.Location = new System.Drawing.Point(0, 308);
      this.connectionStringLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.connectionStringLabel.Name = "lbConnectionString";
      this.connectionStringLabel.Size = new System.Drawing.Size(92, 13);
      this.connectionStringLabel.TabIndex = 20;
      this.connectionStringLabel.Text = "&Connection String";
      // 
      // gbConnectionParameters
      // 
      this.parametersGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.parametersGroup.Controls.Add(this.webLoginButton);
      this.parametersGroup.Controls.Add(this.hostBox);
      this.parametersGroup.Controls.Add(this.databaseBox);
      this.parametersGroup.Controls.Add(this.databaseLabel);
      this.parametersGroup.Controls.Add(this.persistSecurityCheck);
      this.parametersGroup.Controls.Add(this.portBox);
      this.parametersGroup.Controls.Add(this.hostLabel);
      this.parametersGroup.Controls.Add(this.passwordLabel);
      this.parametersGroup.Controls.Add(this.passwordBox);
      this.parametersGroup.Controls.Add(this.portLabel);
      this.parametersGroup.Controls.Add(this.userLabel);
      this.parametersGroup.Controls.Add(this.userIdBox);
      this.parametersGroup.Location = new System.Drawing.Point(0, 0);
      this.parametersGroup.Name = "gbConnectionParameters";
      this.parametersGroup.Padding = new System.Windows.Forms.Padding(5);
      this.parametersGroup.Size = new System.Drawing.Size(381, 302);
      this.parametersGroup.TabIndex = 0;
      this.parametersGroup.TabStop = false;
      this.parametersGroup.Text = "Connection Parameters";
      // 
      // btOAuthConnect
      // 
      this.webLoginButton.Image = Resources.WebBrowser;
      this.webLoginButton.Location = new System.Drawing.Point(104, 222);
      this.webLoginButton.Name = "btOAuthConnect";
      this.webLoginButton.Size = new System.Drawing.Size(134, 23);
      this.webLoginButton.TabIndex = 19;
      this.webLoginButton.Text = "&Web Login";
      this.webLoginButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.webLoginButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this.webLoginButton.UseVisualStyleBackColor = true;
      this.webLoginButton.Visible = false;
      this.webLoginButton.Click += new System.EventHandler(this.btnWebLogin_Click);
      // 
      // cbHost
      // 
      this.hostBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.hostBox.FormattingEnabled = true;
      this.hostBox.Location = new System.Drawing.Point(104, 28);
      this.hostBox.Name = "cbHost";
      this.hostBox.Size = new System.Drawing.Size(269, 21);
      this.hostBox.TabIndex = 1;
      this.hostBox.Tag = "Host";
      this.hostBox.TextChanged += new System.EventHandler(this.OnFieldChanged);
      // 
      // cbDatabase
      // 
      this.databaseBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.databaseBox.FormattingEnabled = true;
      this.databaseBox.ItemHeight = 13;
      this.databaseBox.Location = new System.Drawing.Point(104, 186);
      this.databaseBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.databaseBox.Name = "cbDatabase";
      this.databaseBox.Size = new System.Drawing.Size(269, 21);
      this.databaseBox.TabIndex = 18;
      this.databaseBox.Tag = "Database";
      this.databaseBox.TextChanged += new System.EventHandler(this.OnFieldChanged);
      // 
      // lbDatabase
      // 
      this.databaseLabel.AutoSize = true;
      this.databaseLabel.Location = new System.Drawing.Point(8, 189);
      this.databaseLabel.Name = "lbDatabase";
      this.databaseLabel.Size = new System.Drawing.Size(53, 13);
      this.databaseLabel.TabIndex = 17;
      this.databaseLabel.Text = "&Database";
      // 
      // chkPersistSecurityInfo
      // 
      this.persistSecurityCheck.AutoSize = true;
      this.persistSecurityCheck.Location = new System.Drawing.Point(104, 156);
      this.persistSecurityCheck.Name = "chkPersistSecurityInfo";
      this.persistSecurityCheck.Size = new System.Drawing.Size(134, 17);
      this.persistSecurityCheck.TabIndex = 12;
      this.persistSecurityCheck.Tag = "Persist Security Info";
      this.persistSecurityCheck.Text = "Allow sa&ving password";
      this.persistSecurityCheck.UseVisualStyleBackColor = true;
      this.persistSecurityCheck.CheckedChanged += new System.EventHandler(this.OnFieldChanged);
      // 
      // nudPort
      // 
      this.portBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.portBox.Location = new System.Drawing.Point(104, 61);
      this.portBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.portBox.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
      this.portBox.Name = "nudPort";
      this.portBox.Size = new System.Drawing.Size(269, 21);
      this.portBox.TabIndex = 3;
      this.portBox.Tag = "Port";
      this.portBox.ValueChanged += new System.EventHandler(this.OnFieldChanged);
      // 
      // lbHost
      // 
      this.hostLabel.AutoSize = true;
      this.hostLabel.Location = new System.Drawing.Point(8, 31);
      this.hostLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.hostLabel.Name = "lbHost";
      this.hostLabel.Size = new System.Drawing.Size(29, 13);
      this.hostLabel.TabIndex = 0;
      this.hostLabel.Text = "&Host";
      // 
      // lbPassword
      // 
      this.passwordLabel.AutoSize = true;
      this.passwordLabel.Location = new System.Drawing.Point(8, 130);
      this.passwordLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.passwordLabel.Name = "lbPassword";
      this.passwordLabel.Size = new System.Drawing.Size(53, 13);
      this.passwordLabel.TabIndex = 6;
      this.passwordLabel.Text = "Pass&word";
      // 
      // tbPassword
      // 
      this.passwordBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.passwordBox.Location = new System.Drawing.Point(104, 127);
      this.passwordBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.passwordBox.Name = "tbPassword";
      this.passwordBox.PasswordChar = '*';
      this.passwordBox.Size = new System.Drawing.Size(269, 21);
      this.passwordBox.TabIndex = 7;
      this.passwordBox.Tag = "Password";
      this.passwordBox.TextChanged += new System.EventHandler(this.OnFieldChanged);
      // 
      // lbPort
      // 
      this.portLabel.AutoSize = true;
      this.portLabel.Location = new System.Drawing.Point(8, 63);
      this.portLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.portLabel.Name = "lbPort";
      this.portLabel.Size = new System.Drawing.Size(27, 13);
      this.portLabel.TabIndex = 2;
      this.portLabel.Text = "P&ort";
      // 
      // lbUser
      // 
      this.userLabel.AutoSize = true;
      this.userLabel.Location = new System.Drawing.Point(8, 97);
      this.userLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.userLabel.Name = "lbUser";
      this.userLabel.Size = new System.Drawing.Size(42, 13);
      this.userLabel.TabIndex = 4;
      this.userLabel.Text = "&User Id";
      // 
      // tbUserId
      // 
      this.userIdBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.userIdBox.Location = new System.Drawing.Point(104, 94);
      this.userIdBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.userIdBox.Name = "tbUserId";
      this.userIdBox.Size = new System.Drawing.Size(269, 21);
      this.userIdBox.TabIndex = 5;
      this.userIdBox.Tag = "User Id";
      this.userIdBox.TextChanged += new System.EventHandler(this.OnFieldChanged);
      // 
      // toolTip
      // 
      this.toolTip.ShowAlways = true;
      // 
      // ConnectionUIControl
      // 
      this.Controls.Add(this.parametersGroup);
      this.Controls.Add(this.connectionStringBox);
      this.Controls.Add(this.connectionStringLabel);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.Margin = new System.Windows.Forms.Padding(0);
      this.MinimumSize = new System.Drawing.Size(300, 100);
      this.Name = "ConnectionUIControl";
      this.Size = new System.Drawing.Size(387, 352);
      this.parametersGroup.ResumeLayout(false);
      this.parametersGroup.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.portBox)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    // Represents method which is used as an invoke callback for the host list
    protected delegate void StringInvokeDelegate(string newValue);

  }

}
