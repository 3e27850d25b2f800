using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{
  internal class ConnectionControlBase : System.Windows.Forms.UserControl
  {
    private System.Threading.Thread listServersThread;

    private System.Data.Common.DbConnectionStringBuilder dbConnectionStringBuilder;

    protected ConnectionManagerInfoBase Vendor;

    protected bool IsUpdating = false;

    private const int CB_SHOWDROPDOWN = 0x14F;

    private StateChangedHandler stateChangedEvent;

    private System.EventHandler connectionChangedEvent;

    private const string SEARCHING_NETWORK_MESSAGE = "Scanning the network...";

    private System.ComponentModel.IContainer components;

    protected System.Windows.Forms.Label HostLabel;
    protected System.Windows.Forms.Label PortLabel;
    protected System.Windows.Forms.Label PasswordLabel;
    protected System.Windows.Forms.Label UserLabel;
    protected System.Windows.Forms.TextBox ConnectionStringBox;
    protected System.Windows.Forms.TextBox PasswordBox;
    protected System.Windows.Forms.TextBox UserIdBox;
    protected System.Windows.Forms.NumericUpDown PortUpDown;
    protected System.Windows.Forms.GroupBox ParametersGroup;
    protected System.Windows.Forms.Label ConnectionStringLabel;
    protected System.Windows.Forms.ComboBox DatabaseBox;
    protected System.Windows.Forms.Label DatabaseLabel;
    protected System.Windows.Forms.CheckBox PersistSecurityCheck;
    protected System.Windows.Forms.ComboBox HostBox;
    protected System.Windows.Forms.ToolTip ConnectionTips;
    protected System.Windows.Forms.Button WebLoginButton;

    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
    private static extern IntPtr SendMessage(
      IntPtr hWnd, // handle to destination window
      uint Msg, // message
      IntPtr wParam, // first message parameter
      IntPtr lParam // second message parameter
      );

    private ConnectionControlBase()
    {
      InitializeComponent();
    }

    public ConnectionControlBase(ConnectionManagerInfoBase vendor)
    {
      Check.NotNull(vendor, "vendor");
      this.Vendor = vendor;

      InitializeComponent();
      if (CanScanHosts())
      {
        HostBox.Disposed += new EventHandler(listServersThread_Dispose);
        HostBox.Items.Add(SEARCHING_NETWORK_MESSAGE);
      }

      this.dbConnectionStringBuilder = vendor.ProviderFactory().CreateConnectionStringBuilder();
      if (dbConnectionStringBuilder.ContainsKey("Deferred Login"))
        dbConnectionStringBuilder["Deferred Login"] = false;

      PersistSecurityCheck.Visible = false;
    }

    protected void MoveParameterControlsUp(int changeHeight)
    {
      IEnumerable<Control> ctrls =
        ParametersGroup.Controls.OfType<Control>().Where(c => c.Visible);

      MoveControlsUp(changeHeight, ctrls);
    }

    protected void MoveControlsUp(int changeHeight, IEnumerable<Control> controlList)
    {
      foreach (Control ctrl in controlList)
        ctrl.Top -= changeHeight;
    }

    protected void MoveParameterControlsDown(int changeHeight)
    {
      IEnumerable<Control> ctrls =
        ParametersGroup.Controls.OfType<Control>().Where(c => c.Visible);
      
      MoveControlsDown(changeHeight, ctrls);
    }

    protected void MoveControlsDown(int changeHeight, IEnumerable<Control> controlList)
    {
      foreach (Control ctrl in controlList)
        ctrl.Top += changeHeight;
    }

    protected void ShrinkHeight(int changeHeight)
    {
      this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width, this.MinimumSize.Height - changeHeight);
      this.Height -= changeHeight;
    }

    public virtual void RefreshSettings()
    {
    }

    protected virtual bool CanScanHosts()
    {
      return false;
    }

    private void listServersThread_Dispose(object sender, EventArgs e)
    {
      StopHostScan();
    }

    public void StopHostScan()
    {
      if (listServersThread != null && listServersThread.ThreadState == System.Threading.ThreadState.Running)
        listServersThread.Abort();
    }

    protected void StartHostScan(System.Data.Common.DbDataSourceEnumerator enumerator)
    {
      listServersThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(FillHostListAsync));
      listServersThread.Name = "HostList";
      listServersThread.Start(enumerator);
    }

    private void FillHostListAsync(object enumerator)
    {
      try
      {
        if (enumerator != null)
        {
          foreach (DataRow row in ((System.Data.Common.DbDataSourceEnumerator)enumerator).GetDataSources().Rows)
          {
            if (HostBox != null && !HostBox.IsDisposed && !HostBox.Disposing)
              HostBox.Invoke(new StringInvoker(AddHost),
                new object[] { row["ServerName"].ToString() });

          }
        }
      }
      catch
      {
      }
      finally
      {
        try
        {
          HostBox.Invoke(new StringInvoker(DeleteHostListDelegate), new object[] { SEARCHING_NETWORK_MESSAGE });
        }
        catch
        {
        }
      }
    }

    protected virtual void AddHost(string host)
    {
      this.HostBox.Items.Add(host);
    }

    private void DeleteHostListDelegate(string serv)
    {
      if (this.HostBox.Items.Count == 1)
        RedrawComboBox(this.HostBox);
      this.HostBox.Items.Remove(serv);
    }

    protected void RedrawComboBox(ComboBox cbHosts)
    {
      SendMessage(cbHosts.Handle, CB_SHOWDROPDOWN, (IntPtr)0, IntPtr.Zero);
    }

    protected virtual void SetParameter(string key, string value)
    {
      this.dbConnectionStringBuilder[key] = value;

      this.ConnectionStringBox.Text = BuildConnectionString();
      ConnectionTips.SetToolTip(this.ConnectionStringBox, this.ConnectionStringBox.Text);
    }

    protected string BuildConnectionString()
    {
      return Vendor.BuildConnectionString(dbConnectionStringBuilder.ToString(), true);
    }

    protected void OnParameterChanged(object sender, EventArgs e)
    {
      if (IsUpdating)
        return;

      System.Windows.Forms.Control ctrl = sender as System.Windows.Forms.Control;
      if (ctrl == null || ctrl.Tag == null) return;

      string key = ctrl.Tag as string;
      if (string.IsNullOrEmpty(key)) return;

      string text = null;
      if (ctrl is System.Windows.Forms.TextBox)
        text = ((System.Windows.Forms.TextBox)ctrl).Text;
      else if (ctrl is System.Windows.Forms.ComboBox)
        text = ((System.Windows.Forms.ComboBox)ctrl).Text;
      else if (ctrl is System.Windows.Forms.NumericUpDown)
        text = ((System.Windows.Forms.NumericUpDown)ctrl).Value.ToString();
      else if (ctrl is System.Windows.Forms.CheckBox)
        text = ((System.Windows.Forms.CheckBox)ctrl).Checked.ToString();

      if (key == "Host" && text == "Scanning the network...")
        return;

      if (text != null)
        SetParameter(key, text);
    }

    private void ConnectionStringBox_TextChanged(object sender, EventArgs e)
    {
      OnStateChanged(!string.IsNullOrEmpty(ConnectionStringBox.Text));
    }

    internal void AddStateChanged(StateChangedHandler value)
    {
      StateChangedHandler originalValue;
      StateChangedHandler afterCombineValue;
      do
      {
        originalValue = stateChangedEvent;
        afterCombineValue =
          (StateChangedHandler)System.Delegate.Combine(originalValue, value);

      } while (System.Threading.Interlocked.CompareExchange(
        ref stateChangedEvent, afterCombineValue, originalValue) != originalValue);
    }

    internal void RemoveStateChanged(StateChangedHandler value)
    {
      StateChangedHandler originalValue;
      StateChangedHandler afterRemoveValue;
      do
      {
        originalValue = stateChangedEvent;
        afterRemoveValue =
          (StateChangedHandler)System.Delegate.Remove(originalValue, value);

      } while (System.Threading.Interlocked.CompareExchange(
        ref stateChangedEvent, afterRemoveValue, originalValue) != originalValue);
    }

    private void OnStateChanged(bool state)
    {
      if (stateChangedEvent != null)
        stateChangedEvent(this, new StateChangedEventArgs(state));
    }

    internal void AddConnectionChanged(System.EventHandler value)
    {
      EventHandler originalValue;
      EventHandler afterCombineValue;
      do
      {
        originalValue = connectionChangedEvent;
        afterCombineValue =
          (EventHandler)System.Delegate.Combine(originalValue, value);

      } while (System.Threading.Interlocked.CompareExchange(
        ref connectionChangedEvent, afterCombineValue, originalValue) != originalValue);
    }

    internal void RemoveConnectionChanged(System.EventHandler value)
    {
      EventHandler originalValue;
      EventHandler afterRemoveValue;
      do
      {
        originalValue = connectionChangedEvent;
        afterRemoveValue =
          (EventHandler)System.Delegate.Remove(originalValue, value);

      } while (System.Threading.Interlocked.CompareExchange(
        ref connectionChangedEvent, afterRemoveValue, originalValue) != originalValue);
    }

    private void DoOnChangeConnectionStringEvent()
    {
      if (connectionChangedEvent != null)
        connectionChangedEvent(this, EventArgs.Empty);
    }

    private void RaiseChangeConnectionStringEvent(object sender, EventArgs e)
    {
      this.DoOnChangeConnectionStringEvent();
    }

    public void SetControlsEnabled(bool isConnectDeferredLogin)
    {
      List<Control> deferredLoginControls = new List<Control>();
      deferredLoginControls.Add(this.PersistSecurityCheck);
      if (this.AllowsWebLogin() && isConnectDeferredLogin && !this.PersistSecurityCheck.Checked)
        deferredLoginControls.AddRange(this.GetAlwaysEnabledControls());

      foreach (Control c in this.ParametersGroup.Controls)
        if (!deferredLoginControls.Contains(c))
          c.Enabled = false;
    }

    protected virtual bool AllowsWebLogin()
    {
      return true;
    }

    protected virtual List<Control> GetAlwaysEnabledControls()
    {
      return new List<Control>() { this.PasswordLabel, this.PasswordBox };
    }

    public System.Data.Common.DbConnectionStringBuilder GetConnectionBuilder()
    {
      return dbConnectionStringBuilder;
    }

    public bool GetPersistSecurityInfo()
    {
      return this.PersistSecurityCheck.Checked;
    }

    public void SetPersistSecurityInfo(bool value)
    {
      if (this.PersistSecurityCheck.Checked != value)
        this.PersistSecurityCheck.Checked = value;
    }

    private void WebLoginButton_Click(object sender, EventArgs e)
    {
      using (ConnectionDialog dlg = new ConnectionDialog(Vendor, this.GetConnectionBuilder()))
      {
        if (dlg.ShowDialog(this.ParentForm) == System.Windows.Forms.DialogResult.OK)
        {
          bool persistValue = this.PersistSecurityCheck.Checked;
          
          dbConnectionStringBuilder.ConnectionString = dlg.GetConnectionString();
          
          if (persistValue)
          {
            this.PersistSecurityCheck.Checked = true;
            dbConnectionStringBuilder["persist security info"] = true;
          }
          else
            persistValue = this.PersistSecurityCheck.Checked;

          if (!persistValue)
            this.PersistSecurityCheck.Checked = true;
          try
          {
            this.RefreshSettings();
          }
          finally
          {
            if (!persistValue)
              this.PersistSecurityCheck.Checked = false;
          }
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    protected delegate void StringInvoker(string value);

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.ConnectionStringBox = new System.Windows.Forms.TextBox();
      this.ConnectionStringLabel = new System.Windows.Forms.Label();
      this.ParametersGroup = new System.Windows.Forms.GroupBox();
      this.WebLoginButton = new System.Windows.Forms.Button();
      this.HostBox = new System.Windows.Forms.ComboBox();
      this.DatabaseBox = new System.Windows.Forms.ComboBox();
      this.DatabaseLabel = new System.Windows.Forms.Label();
      this.PersistSecurityCheck = new System.Windows.Forms.CheckBox();
      this.PortUpDown = new System.Windows.Forms.NumericUpDown();
      this.HostLabel = new System.Windows.Forms.Label();
      this.PasswordLabel = new System.Windows.Forms.Label();
      this.PasswordBox = new System.Windows.Forms.TextBox();
      this.PortLabel = new System.Windows.Forms.Label();
      this.UserLabel = new System.Windows.Forms.Label();
      this.UserIdBox = new System.Windows.Forms.TextBox();
      this.ConnectionTips = new System.Windows.Forms.ToolTip(this.components);
      this.ParametersGroup.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.PortUpDown)).BeginInit();
      this.SuspendLayout();
      // 
      // tbConnectionString
      // 
      this.ConnectionStringBox.Anchor = (((AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right));
      this.ConnectionStringBox.Location = new System.Drawing.Point(0, 325);
      this.ConnectionStringBox.Name = "tbConnectionString";
      this.ConnectionStringBox.ReadOnly = true;
      this.ConnectionStringBox.Size = new System.Drawing.Size(378, 21);
      this.ConnectionStringBox.TabIndex = 21;
      this.ConnectionStringBox.TextChanged += new System.EventHandler(ConnectionStringBox_TextChanged);
      // 
      // lbConnectionString
      // 
      this.ConnectionStringLabel.Anchor = (((AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right));
      this.ConnectionStringLabel.AutoSize = true;
      this.ConnectionStringLabel.Location = new System.Drawing.Point(0, 308);
      this.ConnectionStringLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.ConnectionStringLabel.Name = "lbConnectionString";
      this.ConnectionStringLabel.Size = new System.Drawing.Size(92, 13);
      this.ConnectionStringLabel.TabIndex = 20;
      this.ConnectionStringLabel.Text = "&Connection String";
      // 
      // gbConnectionParameters
      // 
      this.ParametersGroup.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right));
      this.ParametersGroup.Controls.Add(this.WebLoginButton);
      this.ParametersGroup.Controls.Add(this.HostBox);
      this.ParametersGroup.Controls.Add(this.DatabaseBox);
      this.ParametersGroup.Controls.Add(this.DatabaseLabel);
      this.ParametersGroup.Controls.Add(this.PersistSecurityCheck);
      this.ParametersGroup.Controls.Add(this.PortUpDown);
      this.ParametersGroup.Controls.Add(this.HostLabel);
      this.ParametersGroup.Controls.Add(this.PasswordLabel);
      this.ParametersGroup.Controls.Add(this.PasswordBox);
      this.ParametersGroup.Controls.Add(this.PortLabel);
      this.ParametersGroup.Controls.Add(this.UserLabel);
      this.ParametersGroup.Controls.Add(this.UserIdBox);
      this.ParametersGroup.Location = new System.Drawing.Point(0, 0);
      this.ParametersGroup.Name = "gbConnectionParameters";
      this.ParametersGroup.Padding = new System.Windows.Forms.Padding(5);
      this.ParametersGroup.Size = new System.Drawing.Size(381, 302);
      this.ParametersGroup.TabIndex = 0;
      this.ParametersGroup.TabStop = false;
      this.ParametersGroup.Text = "Connection Parameters";
      // 
      // btOAuthConnect
      // 
      this.WebLoginButton.Image = Devart.SSIS.Properties.Resources.WebBrowser;
      this.WebLoginButton.Location = new System.Drawing.Point(104, 222);
      this.WebLoginButton.Name = "btOAuthConnect";
      this.WebLoginButton.Size = new System.Drawing.Size(134, 23);
      this.WebLoginButton.TabIndex = 19;
      this.WebLoginButton.Text = "&Web Login";
      this.WebLoginButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.WebLoginButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this.WebLoginButton.UseVisualStyleBackColor = true;
      this.WebLoginButton.Visible = false;
      this.WebLoginButton.Click += new System.EventHandler(this.WebLoginButton_Click);
      // 
      // cbHost
      // 
      this.HostBox.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right));
      this.HostBox.FormattingEnabled = true;
      this.HostBox.Location = new System.Drawing.Point(104, 28);
      this.HostBox.Name = "cbHost";
      this.HostBox.Size = new System.Drawing.Size(269, 21);
      this.HostBox.TabIndex = 1;
      this.HostBox.Tag = "Host";
      this.HostBox.TextChanged += new System.EventHandler(this.OnParameterChanged);
      // 
      // cbDatabase
      // 
      this.DatabaseBox.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right));
      this.DatabaseBox.FormattingEnabled = true;
      this.DatabaseBox.ItemHeight = 13;
      this.DatabaseBox.Location = new System.Drawing.Point(104, 186);
      this.DatabaseBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.DatabaseBox.Name = "cbDatabase";
      this.DatabaseBox.Size = new System.Drawing.Size(269, 21);
      this.DatabaseBox.TabIndex = 18;
      this.DatabaseBox.Tag = "Database";
      this.DatabaseBox.TextChanged += new System.EventHandler(this.OnParameterChanged);
      // 
      // lbDatabase
      // 
      this.DatabaseLabel.AutoSize = true;
      this.DatabaseLabel.Location = new System.Drawing.Point(8, 189);
      this.DatabaseLabel.Name = "lbDatabase";
      this.DatabaseLabel.Size = new System.Drawing.Size(53, 13);
      this.DatabaseLabel.TabIndex = 17;
      this.DatabaseLabel.Text = "&Database";
      // 
      // chkPersistSecurityInfo
      // 
      this.PersistSecurityCheck.AutoSize = true;
      this.PersistSecurityCheck.Location = new System.Drawing.Point(104, 156);
      this.PersistSecurityCheck.Name = "chkPersistSecurityInfo";
      this.PersistSecurityCheck.Size = new System.Drawing.Size(134, 17);
      this.PersistSecurityCheck.TabIndex = 12;
      this.PersistSecurityCheck.Tag = "Persist Security Info";
      this.PersistSecurityCheck.Text = "Allow sa&ving password";
      this.PersistSecurityCheck.UseVisualStyleBackColor = true;
      this.PersistSecurityCheck.CheckedChanged += new System.EventHandler(this.OnParameterChanged);
      // 
      // nudPort
      // 
      this.PortUpDown.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right));
      this.PortUpDown.Location = new System.Drawing.Point(104, 61);
      this.PortUpDown.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.PortUpDown.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
      this.PortUpDown.Name = "nudPort";
      this.PortUpDown.Size = new System.Drawing.Size(269, 21);
      this.PortUpDown.TabIndex = 3;
      this.PortUpDown.Tag = "Port";
      this.PortUpDown.ValueChanged += new System.EventHandler(this.OnParameterChanged);
      // 
      // lbUser
      // 
      this.UserLabel.AutoSize = true;
      this.UserLabel.Location = new System.Drawing.Point(8, 97);
      this.UserLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.UserLabel.Name = "lbUser";
      this.UserLabel.Size = new System.Drawing.Size(42, 13);
      this.UserLabel.TabIndex = 4;
      this.UserLabel.Text = "&User Id";
      // 
      // lbPassword
      // 
      this.PasswordLabel.AutoSize = true;
      this.PasswordLabel.Location = new System.Drawing.Point(8, 130);
      this.PasswordLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.PasswordLabel.Name = "lbPassword";
      this.PasswordLabel.Size = new System.Drawing.Size(53, 13);
      this.PasswordLabel.TabIndex = 6;
      this.PasswordLabel.Text = "Pass&word";
      // 
      // tbPassword
      // 
      this.PasswordBox.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right));
      this.PasswordBox.Location = new System.Drawing.Point(104, 127);
      this.PasswordBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.PasswordBox.Name = "tbPassword";
      this.PasswordBox.PasswordChar = '*';
      this.PasswordBox.Size = new System.Drawing.Size(269, 21);
      this.PasswordBox.TabIndex = 7;
      this.PasswordBox.Tag = "Password";
      this.PasswordBox.TextChanged += new System.EventHandler(this.OnParameterChanged);
      // 
      // lbPort
      // 
      this.PortLabel.AutoSize = true;
      this.PortLabel.Location = new System.Drawing.Point(8, 63);
      this.PortLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.PortLabel.Name = "lbPort";
      this.PortLabel.Size = new System.Drawing.Size(27, 13);
      this.PortLabel.TabIndex = 2;
      this.PortLabel.Text = "P&ort";
      // 
      // lbHost
      // 
      this.HostLabel.AutoSize = true;
      this.HostLabel.Location = new System.Drawing.Point(8, 31);
      this.HostLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.HostLabel.Name = "lbHost";
      this.HostLabel.Size = new System.Drawing.Size(29, 13);
      this.HostLabel.TabIndex = 0;
      this.HostLabel.Text = "&Host";
      // 
      // tbUserId
      // 
      this.UserIdBox.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right));
      this.UserIdBox.Location = new System.Drawing.Point(104, 94);
      this.UserIdBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.UserIdBox.Name = "tbUserId";
      this.UserIdBox.Size = new System.Drawing.Size(269, 21);
      this.UserIdBox.TabIndex = 5;
      this.UserIdBox.Tag = "User Id";
      this.UserIdBox.TextChanged += new System.EventHandler(this.OnParameterChanged);
      // 
      // ttHelp
      // 
      this.ConnectionTips.ShowAlways = true;
      // 
      // ConnectionUIControl
      // 
      this.Controls.Add(this.ParametersGroup);
      this.Controls.Add(this.ConnectionStringBox);
      this.Controls.Add(this.ConnectionStringLabel);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.Margin = new System.Windows.Forms.Padding(0);
      this.MinimumSize = new System.Drawing.Size(300, 100);
      this.Name = "ConnectionUIControl";
      this.Size = new System.Drawing.Size(387, 352);
      this.ParametersGroup.ResumeLayout(false);
      this.ParametersGroup.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.PortUpDown)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
