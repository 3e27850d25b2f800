/*
 * Base WinForms editor for provider connection settings. Each parameter control's Tag names the
 * connection string key it edits, and OnParameterChanged writes the control's value into a shared
 * DbConnectionStringBuilder. SetConnectionValue then rebuilds the read-only connection string box,
 * and each change of that box's text reports to status subscribers whether the string is
 * non-empty. Subclasses load values back into the controls by overriding RefreshFromSettings while
 * IsLoading is set, and they rearrange rows with the move and shrink helpers. When a subclass
 * enables host scanning, a worker thread fills the Host list from a DbDataSourceEnumerator and
 * passes each name to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Devart.SSIS;
using Devart.SSIS.Util;

namespace Devart.SSIS.Common.Design
{
  internal partial class ConnectionEditorControl : UserControl
  {
    #region Private fields

    private const int ShowDropDownMessage = 335;
    /// <summary>
    /// Placeholder added to the Host list while a scan runs. OnParameterChanged never stores it as
    /// a Host value, and FillHostList removes it when the scan ends.
    /// </summary>
    private const string scanstr = "Scanning the network...";

    /// <summary>
    /// Worker started by the most recent StartHostScan. AbortHostScan acts on it only while it is
    /// Running.
    /// </summary>
    private Thread myThread;

    /// <summary>
    /// The same instance is exposed through ConnectionStringBuilder, edited by OnParameterChanged
    /// and read back by RefreshFromSettings overrides.
    /// </summary>
    private DbConnectionStringBuilder connectionStringBuilder;

    protected SsisComponentBase Vendor;

    /// <summary>
    /// Set by subclasses while they fill controls from settings, so the change events this causes
    /// are not written back into the builder.
    /// </summary>
    protected bool IsLoading;

    /// <summary>
    /// Invocation list changed only through AddStatusChanged and RemoveStatusChanged, which swap it
    /// with compare-and-exchange.
    /// </summary>
    private StatusChangedHandler statusChanged;

    private EventHandler eventHandler;

    #endregion

    #region Support Win API calls (used to close the ComboBox's DropDown list)

    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
    static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

    #endregion

    #region Constructors

    private ConnectionEditorControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// IsHostScanSupported is virtual and is read here, so a subclass override runs before the
    /// subclass constructor body and cannot rely on state set there.
    /// </summary>
    public ConnectionEditorControl(SsisComponentBase vendor)
    {
      Check.NotNull(vendor, "vendor");
      this.Vendor = vendor;
      InitializeComponent();
      if (IsHostScanSupported)
      {
        this.HostBox.Disposed += cbHost_Disposed;
        this.HostBox.Items.Add(scanstr);
      }
      // The builder comes from the vendor's provider factory. If it knows the Deferred Login key,
      // that key is set to false at construction.
      connectionStringBuilder = vendor.GetProviderFactory().CreateConnectionStringBuilder();
      if (connectionStringBuilder.ContainsKey("Deferred Login"))
        connectionStringBuilder["Deferred Login"] = false;
      PersistSecurityCheck.Visible = false;
    }

    #endregion

    #region Methods

    #region Protected methods

    /// <summary>
    /// Moves up all visible groupbox controls by the specified value in pixels.
    /// </summary>
    /// <param name="height">Number of pixels to move.</param>
    protected void MoveVisibleControlsUp(int height)
    {
      // Where is evaluated lazily while MoveControlsUp enumerates. A control hidden before the
      // call therefore keeps its place, which lets subclasses leave chosen rows where they are.
      IEnumerable<Control> controlTypeEnum = ParametersGroup.Controls.OfType<Control>()
        .Where(control => control.Visible);

      MoveControlsUp(height, controlTypeEnum);
    }

    /// <summary>
    /// Moves up the specified controls by the specified value in pixels.
    /// </summary>
    /// <param name="height">Number of pixels to move.</param>
    /// <param name="controls">A collection of the contols whose position must be moved.</param>
    protected void MoveControlsUp(int height, IEnumerable<Control> controls)
    {
      // Top drops by height for each control; moving up 33 takes a control at Top 61 to Top 28.
      foreach (Control ctr in controls)
        ctr.Top -= height;
    }

    /// <summary>
    /// Moves down all visible groupbox controls by the specified value in pixels.
    /// </summary>
    /// <param name="height">Number of pixels to move.</param>
    protected void MoveVisibleControlsDown(int height)
    {
      IEnumerable<Control> controlTypeEnum = ParametersGroup.Controls.OfType<Control>()
        .Where(control => control.Visible);

      MoveControlsDown(height, controlTypeEnum);
    }

    /// <summary>
    /// Moves down the specified controls by the specified value in pixels.
    /// </summary>
    /// <param name="height">Number of pixels to move.</param>
    /// <param name="controls">A collection of the contols whose position must be moved.</param>
    protected void MoveControlsDown(int height, IEnumerable<Control> controls)
    {
      foreach (Control ctr in controls)
        ctr.Top += height;
    }

    /// <summary>
    /// newHeight is an amount to subtract, not a target. With a 100-pixel minimum and a 301-pixel
    /// height, ShrinkHeight(66) leaves 34 and 235.
    /// </summary>
    protected void ShrinkHeight(int newHeight)
    {
      MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height - newHeight);
      Height -= newHeight;
    }

    /// <summary>
    /// Overridden to do some initialization before showing the control.
    /// </summary>
    public virtual void RefreshFromSettings()
    {
      //do nothing
    }

    #endregion

    #region Hosts

    protected virtual bool IsHostScanSupported
    {
      get { return false; }
    }

    void cbHost_Disposed(object sender, EventArgs e)
    {
      AbortHostScan();
    }

    /// <summary>
    /// Stops the thread that scans for available servers in the network.
    /// </summary>
    public void AbortHostScan()
    {
      // A missing thread, or one in any state other than Running, is left alone.
      if (myThread != null && myThread.ThreadState == ThreadState.Running)
        myThread.Abort();
    }

    protected void StartHostScan(DbDataSourceEnumerator enumerator)
    {
      // Each call creates a fresh named thread and overwrites myThread. The enumerator is passed
      // as the thread's start argument.
      myThread = new Thread(new ParameterizedThreadStart(FillHostList));
      myThread.Name = "HostList";
      myThread.Start(enumerator);
    }

    /// <summary>
    /// Runs on the worker thread: GetDataSources blocks there, and each list change goes through
    /// HostBox.Invoke so it happens on the control's thread. Errors are swallowed. The finally
    /// block always tries to remove the placeholder, even when enumerator is null.
    /// </summary>
    private void FillHostList(object enumerator)
    {
      try
      {
        if (enumerator != null)
        {
          // stop adding the hosts if such action is initiated by UI
          // thread
          DataTable dt = ((DbDataSourceEnumerator)enumerator).GetDataSources();
          foreach (DataRow row in dt.Rows)
          {
            // Checked before each row, so a control closed during the scan stops further Invoke
            // calls. Each row's ServerName column is turned into text with ToString.
            if (HostBox == null || HostBox.IsDisposed || HostBox.Disposing)
              break;

            if (HostBox != null)
              HostBox.Invoke(
                new ServerNameHandler(AddHost),
                new object[] { row["ServerName"].ToString() });
          }
        }
      }
      catch
      {
        // do nothing
      }
      finally
      {
        try
        {
          // Invoke throws if the control is disposed or has no handle. The inner catch drops that
          // error so the worker ends quietly.
          if (HostBox != null)
            HostBox.Invoke(new ServerNameHandler(RemoveHost), new object[] { scanstr });
        }
        catch
        {
          // do nothing
        }
      }
    }

    /// <summary>
    /// Adds the specified host to the Host dropdown list.
    /// </summary>
    /// <param name="host"></param>
    protected virtual void AddHost(string host)
    {
      HostBox.Items.Add(host);
    }

    /// <summary>
    /// Removes the specified host from the Host dropdown list.
    /// </summary>
    /// <param name="host"></param>
    private void RemoveHost(string host)
    {
      // When the placeholder is the only item, the drop-down is closed first so it is not left
      // open on an empty list.
      if (HostBox.Items.Count == 1)
        CollapseDropDown(HostBox);

      HostBox.Items.Remove(host);
    }

    /// <summary>
    /// Closes the drop-down list of the specified service scan ComboBox.
    /// </summary>
    /// <param name="serviceComboBox"></param>
    protected void CollapseDropDown(ComboBox serviceComboBox)
    {
      // Reading Handle creates the window handle if none exists yet. A zero wParam with this
      // message asks the combo box to hide its list.
      SendMessage(serviceComboBox.Handle, ShowDropDownMessage, (IntPtr)0, IntPtr.Zero);
    }

    #endregion

    protected virtual void SetConnectionValue(string key, string value)
    {
      // The indexer adds or replaces the key. Setting the box's text then raises TextChanged,
      // which reports whether the rebuilt string is valid.
      connectionStringBuilder[key] = value;

      ConnectionStringBox.Text = BuildConnectionString();
      ToolTips.SetToolTip(ConnectionStringBox, ConnectionStringBox.Text);
    }

    protected string BuildConnectionString()
    {
      return Vendor.BuildConnectionString(connectionStringBuilder.ToString(), true);
    }

    /// <summary>
    /// Shared handler for all parameter controls. The value is read by control type: a
    /// NumericUpDown at 443 gives "443", and a CheckBox gives "True" or "False". Any other control
    /// type gives null and is ignored.
    /// </summary>
    protected void OnParameterChanged(object sender, EventArgs e)
    {
      if (IsLoading)
        return;

      Control control = sender as Control;

      if (control == null || control.Tag == null)
        return;

      string name = control.Tag as string;

      if (string.IsNullOrEmpty(name))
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

      // Selecting the scan placeholder must not become the host value.
      if (name == "Host" && value == scanstr)
        return;

      if (value != null)
        SetConnectionValue(name, value);
    }

    private void tbConnectionString_TextChanged(object sender, EventArgs e)
    {
      // Status is valid exactly when the built string is non-empty.
      OnStatusChanged(!string.IsNullOrEmpty(ConnectionStringBox.Text));
    }

    #region Delegates

    protected delegate void ServerNameHandler(string host);

    /// <summary>
    /// Retries until the field still holds the delegate read at the start of the pass, so an add or
    /// remove on another thread is not lost. Combining with a null list yields just value.
    /// </summary>
    internal void AddStatusChanged(StatusChangedHandler value)
    {
      StatusChangedHandler deleg = statusChanged;
      StatusChangedHandler d;
      do
      {
        d = deleg;
        deleg = Interlocked.CompareExchange(ref statusChanged, d + value, d);
      }
      while (deleg != d);
    }

    internal void RemoveStatusChanged(StatusChangedHandler value)
    {
      StatusChangedHandler deleg = statusChanged;
      StatusChangedHandler d;
      do
      {
        d = deleg;
        deleg = Interlocked.CompareExchange(ref statusChanged, d - value, d);
      }
      while (deleg != d);
    }

    private void OnStatusChanged(bool valid)
    {
      if (statusChanged != null)
        statusChanged(this, new StatusChangedEventArgs(valid));
    }

    internal void AddConnectionChanged(EventHandler value)
    {
      EventHandler handler = eventHandler;
      EventHandler h;
      do
      {
        h = handler;
        handler = Interlocked.CompareExchange(ref eventHandler, h + value, h);
      }
      while (handler != h);
    }

    internal void RemoveConnectionChanged(EventHandler value)
    {
      EventHandler handler = eventHandler;
      EventHandler h;
      do
      {
        h = handler;
        handler = Interlocked.CompareExchange(ref eventHandler, h - value, h);
      }
      while (handler != h);
    }

    private void onEventHandler()
    {
      if (eventHandler != null)
        eventHandler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Forwards any event with an EventHandler signature to the connection-changed subscribers.
    /// </summary>
    private void Ch_EventHandler(object sender, EventArgs e)
    {
      onEventHandler();
    }

    /// <summary>
    /// Disables the connection parameter controls.
    /// </summary>
    /// <param name="value"></param>
    public void UpdateControlEnablement(bool value)
    {
      // The persist-password check box is always excluded. The password controls are excluded only
      // when SupportsSavedPassword is true, value is true and the box is unchecked. Every other
      // control in the group gets Enabled = false, and none is set to true here.
      List<Control> exceptControls = new List<Control>();
      exceptControls.Add(PersistSecurityCheck);

      bool btnOAuthConnectVisible = this.SupportsSavedPassword;

      if (btnOAuthConnectVisible)
      {
        if (value && !PersistSecurityCheck.Checked)
          exceptControls.AddRange(this.GetPasswordControls());
      }

      foreach (Control ctr in ParametersGroup.Controls)
        if (!exceptControls.Contains(ctr))
          ctr.Enabled = false;
    }

#endregion

    protected virtual bool SupportsSavedPassword
    {
      get { return true; }
    }

    /// <summary>
    /// Overrides can name other controls that UpdateControlEnablement treats as password fields.
    /// </summary>
    protected virtual List<Control> GetPasswordControls()
    {
      List<Control> result = new List<Control>();

      result.Add(this.PasswordLabel);
      result.Add(this.PasswordBox);

      return result;
    }

    /// <summary>
    /// Returns the live builder, not a copy, so edits made by callers appear in the next
    /// BuildConnectionString.
    /// </summary>
    public DbConnectionStringBuilder ConnectionStringBuilder
    {
      get { return connectionStringBuilder; }
    }

    public bool IsPersistingPassword
    { 
      get{ return PersistSecurityCheck.Checked;} 
    }
   public void SetPersistingPassword(bool value)
    {
      // Assigning only on a real change keeps CheckedChanged, and through it OnParameterChanged,
      // from firing when the state is already right.
      if (PersistSecurityCheck.Checked != value)
        PersistSecurityCheck.Checked = value;
    }
  
    #endregion

    #region Events

    private void btnOAuthConnect_Click(object sender, EventArgs e)
    {
      // The dialog receives the current builder. Its result replaces the builder's whole
      // connection string only when the dialog closes with OK.
      using (ConnectionDialog form = new ConnectionDialog(Vendor, this.ConnectionStringBuilder))
      {
        if (form.ShowDialog(this.ParentForm) == DialogResult.OK)
        {
          // The check box state is captured before the new string is loaded. If the box was
          // checked, it stays checked and Persist Security Info is written as true.
          bool persistSecurityInfo = PersistSecurityCheck.Checked;
          connectionStringBuilder.ConnectionString = form.ConnectionString;

          if (persistSecurityInfo)
          {
            PersistSecurityCheck.Checked = true;
            connectionStringBuilder["persist security info"] = true;
          }
          else
            persistSecurityInfo = PersistSecurityCheck.Checked;

          // An unchecked box is checked only while RefreshFromSettings runs, and the finally block
          // unchecks it even if the refresh throws. Each change of Checked raises CheckedChanged,
          // which writes the key through OnParameterChanged unless IsLoading is set.
          if (!persistSecurityInfo)
            PersistSecurityCheck.Checked = true;
          try
          {
            this.RefreshFromSettings();
          }
          finally
          {
            if (!persistSecurityInfo)
              PersistSecurityCheck.Checked = false;
          }
        }
      }
    }

    #endregion

  
  }
}
