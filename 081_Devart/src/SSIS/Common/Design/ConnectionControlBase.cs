/*
 * Provides the shared connection-settings panel that provider panels derive from. The constructor
 * creates a connection-string builder from the provider's factory. Each editable control carries a
 * connection-string key in its Tag, and OnFieldChanged writes that control's value under the key,
 * rebuilds the normalized string into ConnectionStringBox and updates its tooltip. The box's
 * TextChanged then raises the connection-string-changed handlers, so listeners hear of every edit.
 * An optional background thread fills the host list from a data-source enumerator, passing each
 * item to the UI thread through Invoke.
 */
namespace Devart.SSIS.Common.Design
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.Common;
  using System.Drawing;
  using System.Linq;
  using System.Runtime.InteropServices;
  using System.Threading;
  using System.Windows.Forms;

  #region ConnectionControlBase
  internal class ConnectionControlBase : UserControl
  {
    /// <summary>
    /// Signature used to pass a single host name to the UI thread through Control.Invoke.
    /// </summary>
    protected delegate void ComboItemAction(string host);

    /// <summary>
    /// Windows combo-box message; sent with a zero wParam, it hides the drop-down list.
    /// </summary>
    private const int CB_SHOWDROPDOWN = 0x14F;
    /// <summary>
    /// Placeholder item shown in the host list during a scan. OnFieldChanged never stores it as
    /// Host, and the scan removes it when it finishes.
    /// </summary>
    private const string ScanCategory = "Scanning the network...";

    private Thread hostListThread;
    private DbConnectionStringBuilder ConnectionStringBuilder;
    protected ComponentProviderBase Provider;
    /// <summary>
    /// Subclasses set this while filling controls from the builder, so OnFieldChanged ignores the
    /// change events that filling raises.
    /// </summary>
    protected bool IsLoading;

    /// <summary>
    /// Multicast delegates that the Add and Remove methods below change without locks.
    /// </summary>
    private ConnectionStringChangedHandler fConnectionUpdateHanlders;
    private EventHandler fHostEnumerationCompleteHandlers;

    [DllImport("user32.dll", EntryPoint = "SendMessage")]
    private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

    #region Construction
    /// <summary>
    /// Builds the controls only: Provider and ConnectionStringBuilder stay null in an instance made
    /// this way.
    /// </summary>
    private ConnectionControlBase()
    {
      InitializeComponent();
    }

    public ConnectionControlBase(ComponentProviderBase vendor)
    {
      Check.NotNull(vendor, "vendor");

      Provider = vendor;
      InitializeComponent();

      // SupportsHostScan is virtual and called during construction, so an override runs before the
      // derived constructor body. When it returns true, disposing the combo box stops a running
      // scan.
      if (SupportsHostScan())
      {
        HostComboBox.Disposed += new EventHandler(HostComboBox_Disposed);
        HostComboBox.Items.Add(ScanCategory);
      }

      ConnectionStringBuilder = vendor.GetProviderFactory().CreateConnectionStringBuilder();
      // Deferred Login is set to false only when the provider's builder knows that key.
      if (ConnectionStringBuilder.ContainsKey("Deferred Login"))
        ConnectionStringBuilder["Deferred Login"] = false;
      // Hidden for every derived panel unless the panel shows it again.
      this.PersistSecurityCheck.Visible = false;
    }

    #endregion 

    #region Designer inserted code

    /// <summary>
    /// Moves each currently visible control in ParametersGroup up by delta pixels; for example,
    /// delta 33 takes a control at Top 94 to 61. Hidden controls stay where they are.
    /// </summary>
    protected void ShiftVisibleControlsUp(int delta)
    {
      IEnumerable<Control> components = ParametersGroup.Controls.OfType<Control>().Where(Component_Visible);
      ShiftControlsUp(delta, components);
    }

    protected void ShiftControlsUp(int delta, IEnumerable<Control> components)
    {
      foreach (Control component in components)
        component.Top -= delta;
    }

    protected void ShiftVisibleControlsDown(int delta)
    {
      IEnumerable<Control> components = ParametersGroup.Controls.OfType<Control>().Where(Component_Visible);
      ShiftControlsDown(delta, components);
    }

    protected void ShiftControlsDown(int delta, IEnumerable<Control> components)
    {
      foreach (Control component in components)
        component.Top += delta;
    }

    protected void ReduceHeight(int delta)
    {
      // MinimumSize is lowered first, because otherwise the old minimum would clamp the new
      // Height. With the default minimum height of 100 and a delta of 33, the minimum becomes 67.
      MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height - delta);
      Height -= delta;
    }

    /// <summary>
    /// Empty here. Overrides copy builder values into their fields, and WebLoginButton_Click calls
    /// this after the editor dialog returns OK.
    /// </summary>
    public virtual void LoadSettings()
    {
    }
    #endregion

    #region Helper routines

    protected virtual bool SupportsHostScan() { return false; }

    private void HostComboBox_Disposed(object sender, EventArgs e)
    {
      StopHostScan();
    }

    public void StopHostScan()
    {
      // ThreadState is compared for equality, so a thread in any other state, such as waiting, is
      // not aborted.
      if (hostListThread != null && hostListThread.ThreadState == ThreadState.Running)
        hostListThread.Abort();
    }

    /// <summary>
    /// The field keeps only the newest thread, so StopHostScan can reach only that one.
    /// </summary>
    protected void StartHostScan(DbDataSourceEnumerator enumerator)
    {
      hostListThread = new Thread(new ParameterizedThreadStart(AddHostList));
      hostListThread.Name = "HostList";
      hostListThread.Start(enumerator);
    }

    /// <summary>
    /// Runs on the scan thread. It reads the enumerator's table and adds each ServerName through
    /// Invoke, because only the UI thread may touch the combo box. Enumeration errors are
    /// swallowed, and the finally block still tries to remove the placeholder, ignoring failures
    /// such as a disposed control.
    /// </summary>
    private void AddHostList(object parameter)
    {
      try
      {
        if (parameter != null)
        {
          DataTable dt = ((DbDataSourceEnumerator)parameter).GetDataSources();
          foreach (DataRow dr in dt.Rows)
          {
            // Checked again for each row, because the panel can be disposed during the scan.
            if (HostComboBox != null && !HostComboBox.IsDisposed && !HostComboBox.Disposing)
              HostComboBox.Invoke(new ComboItemAction(AddHostItem), new object[] { dr["ServerName"].ToString() });
          }
        }
      }
      catch { }
      finally
      {
        try
        {
          HostComboBox.Invoke(new ComboItemAction(RemoveHost), new object[] { ScanCategory });
        }
        catch { }
      }
    }

    protected virtual void AddHostItem(string host)
    {
      HostComboBox.Items.Add(host);
    }

    private void RemoveHost(string host)
    {
      // A count of one means only the placeholder is left, so the list is closed before that item
      // is removed.
      if (HostComboBox.Items.Count == 1)
        CloseDropDown(HostComboBox);
      HostComboBox.Items.Remove(host);
    }

    protected void CloseDropDown(ComboBox comboBox)
    {
      SendMessage(comboBox.Handle, CB_SHOWDROPDOWN, IntPtr.Zero, IntPtr.Zero);
    }

    #endregion

    /// <summary>
    /// The base version stores the value, then refreshes the displayed string and its tooltip. That
    /// refresh raises TextChanged, which notifies listeners.
    /// </summary>
    protected virtual void SetConnectionValue(string key, string value)
    {
      ConnectionStringBuilder[key] = value;

      ConnectionStringBox.Text = BuildConnectionString();
      HintToolTip.SetToolTip(ConnectionStringBox, ConnectionStringBox.Text);
    }

    protected string BuildConnectionString()
    {
      return Provider.NormalizeConnectionString(ConnectionStringBuilder.ToString(), true);
    }

    /// <summary>
    /// Shared handler for every tagged control. The Tag supplies the key, and the control type
    /// decides how the value is read: a NumericUpDown at 3306 writes "3306", and a checked CheckBox
    /// writes "True". Untagged controls, empty Tags, other control types and events during
    /// IsLoading write nothing.
    /// </summary>
    protected void OnFieldChanged(object sender, EventArgs e)
    {
      if (IsLoading)
        return;

      Control control = sender as Control;
      if (control == null || control.Tag == null)
        return;

      string keyword = control.Tag as string;
      if (string.IsNullOrEmpty(keyword))
        return;

      string value = null;
      if (control is TextBox)
        value = ((TextBox)control).Text;
      else if (control is ComboBox)
        value = ((ComboBox)control).Text;
      else if (control is NumericUpDown)
        value = ((NumericUpDown)control).Value.ToString();
      else if (control is CheckBox)
        value = ((CheckBox)control).Checked.ToString();

      // Keeps the scan placeholder from being stored as the Host value.
      if (keyword == "Host" && value == ScanCategory)
        return;
      if (value != null)
        SetConnectionValue(keyword, value);
    }

    private void ConnectionStringBox_TextChanged(object sender, EventArgs e)
    {
      // Listeners get true when a non-empty string is shown and false when it is empty.
      OnConnectionUpdate(!string.IsNullOrEmpty(ConnectionStringBox.Text));
    }

    /// <summary>
    /// Compare-and-swap loop: Delegate.Combine builds a new list from a snapshot, and the loop
    /// retries if another thread replaced the field in between, so a concurrent add or remove is
    /// not lost.
    /// </summary>
    internal void AddConnectionStringChanged(ConnectionStringChangedHandler value)
    {
      ConnectionStringChangedHandler oldHandler;
      ConnectionStringChangedHandler assumedHandler = this.fConnectionUpdateHanlders;
      do
      {
        oldHandler = assumedHandler;
        ConnectionStringChangedHandler newHandler = (ConnectionStringChangedHandler)Delegate.Combine(oldHandler, value);
        assumedHandler = System.Threading.Interlocked.CompareExchange<ConnectionStringChangedHandler>(ref this.fConnectionUpdateHanlders, newHandler, oldHandler);
      } while ((object)assumedHandler != (object)oldHandler);
    }

    /// <summary>
    /// Same loop using Delegate.Remove; removing a handler that is not in the list leaves the list
    /// unchanged.
    /// </summary>
    internal void RemoveConnectionStringChanged(ConnectionStringChangedHandler value)
    {
      ConnectionStringChangedHandler oldHandler;
      ConnectionStringChangedHandler assumedHandler = this.fConnectionUpdateHanlders;
      do
      {
        oldHandler = assumedHandler;
        ConnectionStringChangedHandler newHandler = (ConnectionStringChangedHandler)Delegate.Remove(oldHandler, value);
        assumedHandler = System.Threading.Interlocked.CompareExchange<ConnectionStringChangedHandler>(ref this.fConnectionUpdateHanlders, newHandler, oldHandler);
      } while ((object)assumedHandler != (object)oldHandler);
    }

    private void OnConnectionUpdate(bool showOptions)
    {
      if ((object)this.fConnectionUpdateHanlders != null)
        this.fConnectionUpdateHanlders(this, new ConnectionValidityEventArgs(showOptions));
    }

    /// <summary>
    /// Adds to the handlers that OnHostEnumerationComplete raises, using the same retry loop.
    /// </summary>
    internal void AddConnectionChanged(EventHandler value)
    {
      EventHandler oldHandler;
      EventHandler assumedHandler = this.fHostEnumerationCompleteHandlers;
      do
      {
        oldHandler = assumedHandler;
        EventHandler newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
        assumedHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.fHostEnumerationCompleteHandlers, newHandler, oldHandler);
      } while ((object)assumedHandler != (object)oldHandler);
    }

    internal void RemoveConnectionChanged(EventHandler value)
    {
      EventHandler oldHandler;
      EventHandler assumedHandler = this.fHostEnumerationCompleteHandlers;
      do
      {
        oldHandler = assumedHandler;
        EventHandler newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
        assumedHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.fHostEnumerationCompleteHandlers, newHandler, oldHandler);
      } while ((object)assumedHandler != (object)oldHandler);
    }

    private void OnHostEnumerationComplete()
    {
      if ((object)this.fHostEnumerationCompleteHandlers != null)
        this.fHostEnumerationCompleteHandlers(this, EventArgs.Empty);
    }

    private void btClose_Click(object sender, EventArgs e)
    {
      OnHostEnumerationComplete();
    }

    /// <summary>
    /// Disables every control in ParametersGroup except PersistSecurityCheck. The secret controls
    /// are also spared when saved passwords are supported, showOptions is true and the box is
    /// unchecked. Spared controls keep their current state and are not re-enabled.
    /// </summary>
    public void SetAuthControlsEnabled(bool showOptions)
    {
      var controlsToLeave = new List<Control>{PersistSecurityCheck};
      if (SupportsSavedPassword())
      {
        if ((showOptions) && (!PersistSecurityCheck.Checked))
          controlsToLeave.AddRange(GetSecretControls());
      }
      
      foreach (Control ct in ParametersGroup.Controls)
        if (!controlsToLeave.Contains(ct))
          ct.Enabled = false;
    }

    protected virtual bool SupportsSavedPassword() { return true; }

    /// <summary>
    /// PasswordLabel and PasswordBox by default; overrides may return another set.
    /// </summary>
    protected virtual List<Control> GetSecretControls()
    {
      List<Control> result = new List<Control>();
      result.Add(PasswordLabel);
      result.Add(PasswordBox);
      return result;
    }

    public DbConnectionStringBuilder GetConnectionBuilder()
    {
      return ConnectionStringBuilder;
    }
    public bool GetPersistSecurityInfo()
    {
      return PersistSecurityCheck.Checked;
    }

    public void SetPersistSecurityInfo(bool value)
    {
      // Assigning only on a real change means CheckedChanged, and so OnFieldChanged, fires only
      // when the value differs.
      if (PersistSecurityCheck.Checked != value)
        PersistSecurityCheck.Checked = value;
    }

    /// <summary>
    /// On OK, the dialog's string replaces every builder key. If the box was checked, it stays
    /// checked and Persist Security Info is set to true. Otherwise, checking it writes Persist
    /// Security Info as True through OnFieldChanged before LoadSettings reads the builder. The
    /// finally block unchecks it again, which writes False back.
    /// </summary>
    private void WebLoginButton_Click(object sender, EventArgs e)
    {
      using (ConnectionEditorDialog ConnectionEditor = new ConnectionEditorDialog(Provider, GetConnectionBuilder()))
      {
        if (ConnectionEditor.ShowDialog(ParentForm) == DialogResult.OK)
        {
          bool check = PersistSecurityCheck.Checked;
          ConnectionStringBuilder.ConnectionString = ConnectionEditor.ConnectionString;
          if (check)
          {
            PersistSecurityCheck.Checked = true;
            ConnectionStringBuilder["persist security info"] = true;
          }
          else
            check = PersistSecurityCheck.Checked;
          if (!check)
            PersistSecurityCheck.Checked = true;
          try
          {
            LoadSettings();
          }
          finally
          {
            if (!check)
              PersistSecurityCheck.Checked = false;
          }
        }
      }
    }

    #region Component Designer generated code
    /// <summary>
    /// Owns HintToolTip, so disposing this container releases the tooltip.
    /// </summary>
    private System.ComponentModel.IContainer components;
    protected System.Windows.Forms.Label PortLabel;
    protected System.Windows.Forms.Label PasswordLabel;
    protected System.Windows.Forms.Label HostLabel;
    protected System.Windows.Forms.Label UserLabel;
    protected System.Windows.Forms.TextBox ConnectionStringBox;
    protected System.Windows.Forms.TextBox PasswordBox;
    protected System.Windows.Forms.TextBox UserIdBox;
    protected System.Windows.Forms.NumericUpDown PortUpDown;
    protected System.Windows.Forms.GroupBox ParametersGroup;
    protected System.Windows.Forms.Label ConnectionStringLabel;
    protected System.Windows.Forms.ComboBox DatabaseComboBox;
    protected System.Windows.Forms.Label DatabaseLabel;
    protected System.Windows.Forms.CheckBox PersistSecurityCheck;
    protected System.Windows.Forms.ComboBox HostComboBox;
    protected System.Windows.Forms.ToolTip HintToolTip;
    protected System.Windows.Forms.Button WebLoginButton;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the shared controls. Each editable control gets its connection-string key in Tag and
    /// OnFieldChanged as its change handler. ConnectionStringBox is read-only, and its TextChanged
    /// raises the connection update.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.ConnectionStringBox = new System.Windows.Forms.TextBox();
      this.ConnectionStringLabel = new System.Windows.Forms.Label();
      this.ParametersGroup = new System.Windows.Forms.GroupBox();
      this.WebLoginButton = new System.Windows.Forms.Button();
      this.HostComboBox = new System.Windows.Forms.ComboBox();
      this.DatabaseComboBox = new System.Windows.Forms.ComboBox();
      this.DatabaseLabel = new System.Windows.Forms.Label();
      this.PersistSecurityCheck = new System.Windows.Forms.CheckBox();
      this.PortUpDown = new System.Windows.Forms.NumericUpDown();
      this.HostLabel = new System.Windows.Forms.Label();
      this.PasswordLabel = new System.Windows.Forms.Label();
      this.PasswordBox = new System.Windows.Forms.TextBox();
      this.PortLabel = new System.Windows.Forms.Label();
      this.UserLabel = new System.Windows.Forms.Label();
      this.UserIdBox = new System.Windows.Forms.TextBox();
      this.HintToolTip = new System.Windows.Forms.ToolTip(this.components);
      this.ParametersGroup.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.PortUpDown)).BeginInit();
      this.SuspendLayout();
      // 
      // ConnectionStringBox
      // 
      this.ConnectionStringBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
      | System.Windows.Forms.AnchorStyles.Right)));
      this.ConnectionStringBox.Location = new System.Drawing.Point(0, 325);
      this.ConnectionStringBox.Name = "tbConnectionString";
      this.ConnectionStringBox.ReadOnly = true;
      this.ConnectionStringBox.Size = new System.Drawing.Size(378, 21);
      this.ConnectionStringBox.TabIndex = 21;
      this.ConnectionStringBox.TextChanged += new System.EventHandler(this.ConnectionStringBox_TextChanged);
      // 
      // ConnectionStringLabel
      // 
      this.ConnectionStringLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
      | System.Windows.Forms.AnchorStyles.Right)));
      this.ConnectionStringLabel.AutoSize = true;
      this.ConnectionStringLabel.Location = new System.Drawing.Point(0, 308);
      this.ConnectionStringLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.ConnectionStringLabel.Name = "lbConnectionString";
      this.ConnectionStringLabel.Size = new System.Drawing.Size(92, 13);
      this.ConnectionStringLabel.TabIndex = 20;
      this.ConnectionStringLabel.Text = "&Connection String";
      // 
      // ParametersGroup
      // 
      this.ParametersGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
      | System.Windows.Forms.AnchorStyles.Right)));
      this.ParametersGroup.Controls.Add(this.WebLoginButton);
      this.ParametersGroup.Controls.Add(this.HostComboBox);
      this.ParametersGroup.Controls.Add(this.DatabaseComboBox);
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
      // WebLoginButton
      // 
      this.WebLoginButton.Image = Properties.Resources.WebBrowser;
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
      // HostComboBox
      // 
      this.HostComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
      | System.Windows.Forms.AnchorStyles.Right)));
      this.HostComboBox.FormattingEnabled = true;
      this.HostComboBox.Location = new System.Drawing.Point(104, 28);
      this.HostComboBox.Name = "cbHost";
      this.HostComboBox.Size = new System.Drawing.Size(269, 21);
      this.HostComboBox.TabIndex = 1;
      this.HostComboBox.Tag = "Host";
      this.HostComboBox.TextChanged += new System.EventHandler(this.OnFieldChanged);
      // 
      // DatabaseComboBox
      // 
      this.DatabaseComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
      | System.Windows.Forms.AnchorStyles.Right)));
      this.DatabaseComboBox.FormattingEnabled = true;
      this.DatabaseComboBox.ItemHeight = 13;
      this.DatabaseComboBox.Location = new System.Drawing.Point(104, 186);
      this.DatabaseComboBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.DatabaseComboBox.Name = "cbDatabase";
      this.DatabaseComboBox.Size = new System.Drawing.Size(269, 21);
      this.DatabaseComboBox.TabIndex = 18;
      this.DatabaseComboBox.Tag = "Database";
      this.DatabaseComboBox.TextChanged += new System.EventHandler(this.OnFieldChanged);
      // 
      // DatabaseLabel
      // 
      this.DatabaseLabel.AutoSize = true;
      this.DatabaseLabel.Location = new System.Drawing.Point(8, 189);
      this.DatabaseLabel.Name = "lbDatabase";
      this.DatabaseLabel.Size = new System.Drawing.Size(53, 13);
      this.DatabaseLabel.TabIndex = 17;
      this.DatabaseLabel.Text = "&Database";
      // 
      // PersistSecurityCheck
      // 
      this.PersistSecurityCheck.AutoSize = true;
      this.PersistSecurityCheck.Location = new System.Drawing.Point(104, 156);
      this.PersistSecurityCheck.Name = "chkPersistSecurityInfo";
      this.PersistSecurityCheck.Size = new System.Drawing.Size(134, 17);
      this.PersistSecurityCheck.TabIndex = 12;
      this.PersistSecurityCheck.Tag = "Persist Security Info";
      this.PersistSecurityCheck.Text = "Allow sa&ving password";
      this.PersistSecurityCheck.UseVisualStyleBackColor = true;
      this.PersistSecurityCheck.CheckedChanged += new System.EventHandler(this.OnFieldChanged);
      // 
      // PortUpDown
      // 
      this.PortUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
      | System.Windows.Forms.AnchorStyles.Right)));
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
      this.PortUpDown.ValueChanged += new System.EventHandler(this.OnFieldChanged);
      // 
      // HostLabel
      // 
      this.HostLabel.AutoSize = true;
      this.HostLabel.Location = new System.Drawing.Point(8, 31);
      this.HostLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.HostLabel.Name = "lbHost";
      this.HostLabel.Size = new System.Drawing.Size(29, 13);
      this.HostLabel.TabIndex = 0;
      this.HostLabel.Text = "&Host";
      // 
      // PasswordLabel
      // 
      this.PasswordLabel.AutoSize = true;
      this.PasswordLabel.Location = new System.Drawing.Point(8, 130);
      this.PasswordLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.PasswordLabel.Name = "lbPassword";
      this.PasswordLabel.Size = new System.Drawing.Size(53, 13);
      this.PasswordLabel.TabIndex = 6;
      this.PasswordLabel.Text = "Pass&word";
      // 
      // PasswordBox
      // 
      this.PasswordBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
      | System.Windows.Forms.AnchorStyles.Right)));
      this.PasswordBox.Location = new System.Drawing.Point(104, 127);
      this.PasswordBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.PasswordBox.Name = "tbPassword";
      this.PasswordBox.PasswordChar = '*';
      this.PasswordBox.Size = new System.Drawing.Size(269, 21);
      this.PasswordBox.TabIndex = 7;
      this.PasswordBox.Tag = "Password";
      this.PasswordBox.TextChanged += new System.EventHandler(this.OnFieldChanged);
      // 
      // PortLabel
      // 
      this.PortLabel.AutoSize = true;
      this.PortLabel.Location = new System.Drawing.Point(8, 63);
      this.PortLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.PortLabel.Name = "lbPort";
      this.PortLabel.Size = new System.Drawing.Size(27, 13);
      this.PortLabel.TabIndex = 2;
      this.PortLabel.Text = "P&ort";
      // 
      // UserLabel
      // 
      this.UserLabel.AutoSize = true;
      this.UserLabel.Location = new System.Drawing.Point(8, 97);
      this.UserLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
      this.UserLabel.Name = "lbUser";
      this.UserLabel.Size = new System.Drawing.Size(42, 13);
      this.UserLabel.TabIndex = 4;
      this.UserLabel.Text = "&User Id";
      // 
      // UserIdBox
      // 
      this.UserIdBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
      | System.Windows.Forms.AnchorStyles.Right)));
      this.UserIdBox.Location = new System.Drawing.Point(104, 94);
      this.UserIdBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
      this.UserIdBox.Name = "tbUserId";
      this.UserIdBox.Size = new System.Drawing.Size(269, 21);
      this.UserIdBox.TabIndex = 5;
      this.UserIdBox.Tag = "User Id";
      this.UserIdBox.TextChanged += new System.EventHandler(this.OnFieldChanged);
      // 
      // HintToolTip
      // 
      this.HintToolTip.ShowAlways = true;
      // 
      // ConnectionControlBase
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

    #endregion Component Designer generated code

    /// <summary>
    /// Predicate for the visible-control shifts. Visible also reads false when a control's parent
    /// is hidden.
    /// </summary>
    private static bool Component_Visible(Control cc) { return cc.Visible; }
  }
  #endregion ConnectionControlBase
}
