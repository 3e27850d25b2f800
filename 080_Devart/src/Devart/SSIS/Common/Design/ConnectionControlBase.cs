/*
 * Provides a Windows Forms panel of connection fields whose Tag strings are connection string
 * keywords. Change events from the text boxes, combo boxes, port spinner and checkbox all go to
 * OnParameterChanged. It writes the field's value under its tag into one shared
 * DbConnectionStringBuilder and rebuilds the read-only connection string box through the provider.
 * Subclasses fill the fields in LoadSettings with Updating set, so nothing is written back. An
 * optional background thread fills the host list from a data source enumerator, marshalling each
 * name onto the UI thread. The Web Login button replaces the builder's whole connection string
 * from a dialog and then calls LoadSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Devart.SSIS.Properties;

namespace Devart.SSIS.Common.Design
{
	internal class ConnectionControlBase : UserControl
	{
        /// <summary>
        /// Win32 SendMessage, used only by CloseDropDown to send CB_SHOWDROPDOWN.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        #region Private constants

        /// <summary>
        /// With wParam zero, this message hides a combo box's drop-down list.
        /// </summary>
        private const int CB_SHOWDROPDOWN = 0x14F;
        /// <summary>
        /// Placeholder shown in the host list while a scan runs. OnParameterChanged ignores it as a
        /// Host value, and the scan removes it when done.
        /// </summary>
        private const string Scanning = @"Scanning the network...";

        #endregion Private constants

        #region Private variables

        /// <summary>
        /// The current scan thread, which StopHostScan aborts when the host box is disposed.
        /// </summary>
        private Thread _threadUpdate;
        /// <summary>
        /// The single builder every field writes into and ConnectionBuilder returns, created from
        /// the provider's factory in the public constructor.
        /// </summary>
        private DbConnectionStringBuilder _connStringBld;
        private System.ComponentModel.IContainer components;

        protected Label HostLabel;
        protected Label PortLabel;
        protected Label PasswordLabel;
        protected Label UserLabel;
        protected Label ConnectionStringLabel;
        protected TextBox ConnectionStringBox;
        protected TextBox PasswordBox;
        protected TextBox UserIdBox;
        protected NumericUpDown PortUpDown;
        protected GroupBox ConnectionParametersGroup;
        protected Label DatabaseLabel;
        protected ComboBox DatabaseBox;
        protected CheckBox PersistSecurityInfoCheck;
        protected ComboBox HostBox;
        protected ToolTip Hints;
        protected ComponentBase Provider;
        /// <summary>
        /// While true, OnParameterChanged returns at once, so code can set field values without
        /// writing them to the builder.
        /// </summary>
        protected bool Updating = false;

        protected Button OAuthConnectButton;

        #endregion Private variables

        #region Private methods

        /// <summary>
        /// Move control
        /// </summary>
        /// <param name="topOffset"></param>
        protected void MoveVisibleControlsUp(int topOffset)
        {
            // Only controls in the parameter group with Visible true move; hidden ones keep their
            // Top.
            var controls = ConnectionParametersGroup.Controls.OfType<Control>().Where(сontrol => сontrol.Visible);
            MoveControlsUp(topOffset, controls);
        }

        /// <summary>
        /// Move control
        /// </summary>
        /// <param name="topOffset"></param>
        /// <param name="controls"></param>
        protected void MoveControlsUp(int topOffset, IEnumerable<Control> controls)
        {
            // Top shrinks by topOffset: a control at Top 94 moved up by 33 ends at 61, and a
            // negative offset moves it down instead.
            foreach (var cont in controls)
                cont.Top -= topOffset;
        }

        /// <summary>
        /// Move control
        /// </summary>
        /// <param name="topOffset"></param>
        protected void MoveVisibleControlsDown(int topOffset)
        {
            var controls = ConnectionParametersGroup.Controls.OfType<Control>().Where(сontrol => сontrol.Visible);
            MoveControlsDown(topOffset, controls);
        }

        /// <summary>
        /// Move control
        /// </summary>
        /// <param name="topOffset"></param>
        /// <param name="controls"></param>
        protected void MoveControlsDown(int topOffset, IEnumerable<Control> controls)
        {
            foreach (var cont in controls)
                cont.Top += topOffset;
        }

        /// <summary>
        /// Reduce control height
        /// </summary>
        /// <param name="addingHeight"></param>
        protected void ReduceHeight(int addingHeight)
        {
            // The minimum height is lowered first so the new Height is not held at the old
            // minimum. For example, minimum 100 and Height 352 reduced by 33 give 67 and 319.
            MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height - addingHeight);
            Height -= addingHeight;
        }

        #endregion Private methods

        #region Protected methods

        /// <summary>
        /// Constructor not initialize variables
        /// </summary>
        /// <remarks>
        /// For internal use only
        /// </remarks>
        private ConnectionControlBase()
        {
            // Only builds the controls; Provider and the builder stay null.
            InitializeComponent();
        }

		/// <summary>
        /// Connection UI
        /// </summary>
        /// <param name="vendor"></param>
        public ConnectionControlBase(ComponentBase vendor)
        {
            // Throws for a null vendor before anything is built.
            Check.ThrowIfNull(vendor, "vendor");
            Provider = vendor;

            InitializeComponent();
            // SupportsHostScan is virtual and called during construction, so a subclass override
            // runs before that subclass's own constructor body.
            if (SupportsHostScan)
            {
                // Aborts a scan still running when the host box is disposed.
                HostBox.Disposed += cbHost_Disposed;
                HostBox.Items.Add(Scanning);
            }
            _connStringBld = vendor.GetProviderFactory().CreateConnectionStringBuilder();
            // Deferred Login is set to false only when the provider's builder knows that keyword.
            if (_connStringBld.ContainsKey("Deferred Login"))
                _connStringBld["Deferred Login"] = false;

            // The persist-password checkbox starts hidden, yet it still takes part in
            // EnableParameters and the Web Login flow.
            PersistSecurityInfoCheck.Visible = false;
        }

		#endregion Protected methods

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the host list can be filled by scanning the network
        /// </summary>
        protected virtual bool SupportsHostScan { get { return false; } }

        #endregion

        #region Instance methods

        void cbHost_Disposed(object sender, EventArgs e)
        {
            StopHostScan();
        }

        public void StopHostScan()
        {
            // Only a thread still alive, running or blocked, is aborted; one that has finished or
            // not yet started is left alone.
            if (_threadUpdate != null && _threadUpdate.IsAlive)
                _threadUpdate.Abort();
        }

        /// <summary>
        /// Update host combo box objects thread start
        /// </summary>
        /// <param name="enumId"></param>
        protected void StartHostScan(DbDataSourceEnumerator enumId)
        {
            // Each call replaces _threadUpdate with a new thread and passes the enumerator as the
            // ScanHosts argument. An earlier scan keeps running unless StopHostScan was called.
            _threadUpdate = new System.Threading.Thread(ScanHosts);
            _threadUpdate.Name = "HostList";
            _threadUpdate.Start(enumId);
        }

        /// <summary>
        /// Lets ScanHosts hand one host name to AddHost or RemoveHost through Control.Invoke.
        /// </summary>
        protected delegate void HostNameHandler(string serverName);

        /// <summary>
        /// Update host combo box objects
        /// </summary>
        private void ScanHosts(object obj)
        {
            // Runs on the scan thread. An exception ends the loop quietly, but the finally still
            // removes the placeholder; a null argument adds nothing and only removes it.
            try
            {
                if (obj != null)
                {
                    DbDataSourceEnumerator id = (DbDataSourceEnumerator)obj;

                    DataTable dt;
                    dt = id.GetDataSources();

                    foreach (DataRow dr in dt.Rows)
                    {
                        // Checked before every row because the box can be disposed while the
                        // enumerator runs. Invoke runs AddHost on the UI thread and waits for it.
                        if (HostBox != null && !HostBox.IsDisposed && !HostBox.Disposing)
                            HostBox.Invoke(new HostNameHandler(AddHost), dr["ServerName"].ToString());
                    }
                }
            }
            catch
            {
                return;
            }
            finally
            {
                // Failures of the removal itself, such as a disposed host box, are swallowed so
                // nothing escapes the thread.
                try
                {
                    HostBox.Invoke(new HostNameHandler(RemoveHost), Scanning);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Add host to hosts list
        /// </summary>
        /// <param name="hostName">Name of host to add</param>
        protected virtual void AddHost(string hostName)
        {
            // Called on the UI thread through Invoke.
            HostBox.Items.Add(hostName);
        }

        /// <summary>
        /// Remove host from hosts list
        /// </summary>
        /// <param name="hostName">Name of host to remove</param>
        private void RemoveHost(string hostName)
        {
            // With one item left, which is the placeholder when no host was added, the drop-down
            // is closed before the removal leaves the list empty.
            if (HostBox.Items.Count == 1)
                CloseDropDown(HostBox);
            HostBox.Items.Remove(hostName);
        }

        /// <summary>
        /// Close the drop-down list of a combo box
        /// </summary>
        /// <param name="cb"></param>
        protected void CloseDropDown(ComboBox cb)
        {
            SendMessage(cb.Handle, CB_SHOWDROPDOWN, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Set connection string parameter's value
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="propValue"></param>
        protected virtual void SetConnectionProperty(string propName, string propValue)
        {
            // Writes the keyword, then regenerates the shown string from the whole builder.
            // Setting the box text also raises ConnectionChanged, and the tooltip shows the full
            // string when it is wider than the box.
            _connStringBld[propName] = propValue;

            ConnectionStringBox.Text = BuildConnectionString();

            Hints.SetToolTip(ConnectionStringBox, ConnectionStringBox.Text);
        }

        /// <summary>
        /// Return correct connection string
        /// </summary>
        /// <returns></returns>
        protected string BuildConnectionString()
        {
            return Provider.BuildConnectionString(_connStringBld.ToString(), true);
        }

        #endregion Instance methods

        #region Event handlers

        protected void OnParameterChanged(object sender, EventArgs e)
        {
            // Skipped while Updating, so loading code can fill fields silently. A control with no
            // string tag or an empty tag is ignored.
            if (Updating)
                return;
            Control theControl = sender as Control;

            if (theControl == null || theControl.Tag == null)
                return;

            var tag = theControl.Tag as string;
            if (string.IsNullOrEmpty(tag))
                return;
            string value = null;
            // Text boxes and combo boxes give their text, the spinner gives its decimal as a
            // string (443 gives "443") and the checkbox gives "True" or "False". Any other control
            // type leaves value null, so nothing is written.
            if (theControl is TextBox)
                value = ((TextBox)theControl).Text;
            else if (theControl is ComboBox)
                value = ((ComboBox)theControl).Text;
            else if (theControl is NumericUpDown)
                value = ((NumericUpDown)theControl).Value.ToString();
            else if (theControl is CheckBox)
                value = ((CheckBox)theControl).Checked.ToString();

            // The scan placeholder is never stored as the host.
            if (tag == "Host" && value == Scanning)
                return;

            if (value != null)
            SetConnectionProperty(tag, value);
        }

        /// <summary>
        /// Wired to the connection string box's TextChanged, so each rebuilt string raises
        /// ConnectionChanged, with true when the text is non-empty.
        /// </summary>
        void ConnectionUIControl_Load(object sender, EventArgs e)
        {
            OnConnectionChanged(!String.IsNullOrEmpty(ConnectionStringBox.Text));
        }

        #endregion Event handlers

        #region Eventing

        internal event ComponentEventHandler ConnectionChanged;

        /// <summary>
        /// Tells listeners whether a connection string is present.
        /// </summary>
        private void OnConnectionChanged(bool connectionChanged)
        {
            if (ConnectionChanged != null)
                ConnectionChanged(this, new ConnectionChangedArgs(connectionChanged));
        }

        internal event EventHandler ConfigurationChanged;

        private void OnConfigurationChanged()
        {
            if (ConfigurationChanged != null)
                ConfigurationChanged(this, EventArgs.Empty);
        }

        private void LinkButton_LinkClicked(object sender, EventArgs e)
        {
            OnConfigurationChanged();
        }
        #endregion Eventing

        #region Connection Properties

        /// <summary>
        /// Handle controls visibility depending on getter result
        /// </summary>
        public virtual void LoadSettings()
        {
        }

        /// <summary>
        /// Allow enable/disable dialog controls depending on connection type
        /// </summary>
        /// <param name="customValue">External flag depending to control state</param>
        public void EnableParameters(bool customValue)
        {
            // PersistSecurityInfoCheck is always kept. The authentication controls are kept only
            // when the subclass allows them, customValue is true and the box is unchecked. Every
            // other group control is disabled, and kept controls are left as they are rather than
            // re-enabled.
            var dialogControls = new List<Control> { PersistSecurityInfoCheck };
            if (AllowsExtraControls && customValue && !PersistSecurityInfoCheck.Checked)
                dialogControls.AddRange(GetAuthenticationControls());

            foreach (Control dialogControl in ConnectionParametersGroup.Controls)
				if (!dialogControls.Contains(dialogControl))
					dialogControl.Enabled = false;
        }

        /// <summary>
        /// Get a value indicating whether authentication controls may stay enabled
        /// </summary>
        protected virtual bool AllowsExtraControls { get { return true; } }

        /// <summary>
        /// Return UI controls which state need change depending on connection string availability
        /// </summary>
        /// <returns></returns>
        protected virtual List<Control> GetAuthenticationControls()
        {
            // By default only the password label and box count as authentication controls;
            // subclasses can return others.
            return new List<Control> { PasswordLabel, PasswordBox };
        }

        /// <summary>
        /// Get current connection parameters
        /// </summary>
        public DbConnectionStringBuilder ConnectionBuilder()
        {
            // Returns the live builder, so subclasses read and write the same values the
            // connection string is built from.
            return _connStringBld;
        }

        public bool PersistSecurityInfo
        {
            get { return PersistSecurityInfoCheck.Checked; }
            set
            {
                // Assigning only on a change avoids raising CheckedChanged, and with it a builder
                // write, when the value is already set.
                if (PersistSecurityInfoCheck.Checked != value)
                    PersistSecurityInfoCheck.Checked = value;
            }
        }

        #endregion Connection Properties

        /// <summary>
        /// Opens the connection dialog on the current builder. On OK, the dialog's string replaces
        /// the builder's whole connection string, which can drop the persist flag.
        /// </summary>
        void btOAuthConnect_Click(object sender, EventArgs e)
        {
            using (var form = new ConnectionStringDialog(Provider, ConnectionBuilder()))
            {
                if (form.ShowDialog(ParentForm) == DialogResult.OK)
                {                    
                    bool currentPersistValue = PersistSecurityInfo;
                    _connStringBld.ConnectionString = form.NewConnectionString;

                    // Assigning true to a box that is already checked raises no event, so the
                    // keyword is written to the builder directly.
                    if (currentPersistValue)
                    {
                        // Set property to 'true' for bypass 'persist security info' editor.
                        PersistSecurityInfo = true;

                        // Restore the model state.
                        _connStringBld["persist security info"] = true;
                    } else
                        currentPersistValue = PersistSecurityInfo;

                    // An unchecked box is checked for the length of LoadSettings, and with
                    // Updating off that also writes True to the builder. The finally unchecks it
                    // even if LoadSettings throws, which writes False again.
                    if (!currentPersistValue)
                        PersistSecurityInfo = true;

                    try
                    {
                        LoadSettings();
                    }
                    finally
                    {
                        if (!currentPersistValue)
                            PersistSecurityInfo = false;
                    }

                }
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Disposes the container holding the tooltip, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		/// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.ConnectionStringBox = new System.Windows.Forms.TextBox();
			this.ConnectionStringLabel = new System.Windows.Forms.Label();
			this.ConnectionParametersGroup = new System.Windows.Forms.GroupBox();
			this.OAuthConnectButton = new System.Windows.Forms.Button();
			this.HostBox = new System.Windows.Forms.ComboBox();
			this.DatabaseBox = new System.Windows.Forms.ComboBox();
			this.DatabaseLabel = new System.Windows.Forms.Label();
			this.PersistSecurityInfoCheck = new System.Windows.Forms.CheckBox();
			this.PortUpDown = new System.Windows.Forms.NumericUpDown();
			this.PortLabel = new System.Windows.Forms.Label();
			this.HostLabel = new System.Windows.Forms.Label();
			this.PasswordLabel = new System.Windows.Forms.Label();
			this.PasswordBox = new System.Windows.Forms.TextBox();
			this.UserLabel = new System.Windows.Forms.Label();
			this.UserIdBox = new System.Windows.Forms.TextBox();
			this.Hints = new System.Windows.Forms.ToolTip(this.components);
			this.ConnectionParametersGroup.SuspendLayout();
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
			this.ConnectionStringBox.TextChanged += new System.EventHandler(this.ConnectionUIControl_Load);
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
			// ConnectionParametersGroup
			// 
			this.ConnectionParametersGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ConnectionParametersGroup.Controls.Add(this.OAuthConnectButton);
			this.ConnectionParametersGroup.Controls.Add(this.HostBox);
			this.ConnectionParametersGroup.Controls.Add(this.DatabaseBox);
			this.ConnectionParametersGroup.Controls.Add(this.DatabaseLabel);
			this.ConnectionParametersGroup.Controls.Add(this.PersistSecurityInfoCheck);
			this.ConnectionParametersGroup.Controls.Add(this.PortUpDown);
			this.ConnectionParametersGroup.Controls.Add(this.HostLabel);
			this.ConnectionParametersGroup.Controls.Add(this.PasswordLabel);
			this.ConnectionParametersGroup.Controls.Add(this.PasswordBox);
			this.ConnectionParametersGroup.Controls.Add(this.PortLabel);
			this.ConnectionParametersGroup.Controls.Add(this.UserLabel);
			this.ConnectionParametersGroup.Controls.Add(this.UserIdBox);
			this.ConnectionParametersGroup.Location = new System.Drawing.Point(0, 0);
			this.ConnectionParametersGroup.Name = "gbConnectionParameters";
			this.ConnectionParametersGroup.Padding = new System.Windows.Forms.Padding(5);
			this.ConnectionParametersGroup.Size = new System.Drawing.Size(381, 302);
			this.ConnectionParametersGroup.TabIndex = 0;
			this.ConnectionParametersGroup.TabStop = false;
			this.ConnectionParametersGroup.Text = "Connection Parameters";
			// 
			// OAuthConnectButton
			// 
			this.OAuthConnectButton.Image = global::Devart.SSIS.Properties.Resources.WebBrowser;
			this.OAuthConnectButton.Location = new System.Drawing.Point(104, 222);
			this.OAuthConnectButton.Name = "btOAuthConnect";
			this.OAuthConnectButton.Size = new System.Drawing.Size(134, 23);
			this.OAuthConnectButton.TabIndex = 19;
			this.OAuthConnectButton.Text = "&Web Login";
			this.OAuthConnectButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.OAuthConnectButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.OAuthConnectButton.UseVisualStyleBackColor = true;
			this.OAuthConnectButton.Visible = false;
			this.OAuthConnectButton.Click += new System.EventHandler(this.btOAuthConnect_Click);
			// 
			// HostBox
			// 
			this.HostBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.HostBox.FormattingEnabled = true;
			this.HostBox.Location = new System.Drawing.Point(104, 28);
			this.HostBox.Name = "cbHost";
			this.HostBox.Size = new System.Drawing.Size(269, 21);
			this.HostBox.TabIndex = 1;
			this.HostBox.Tag = "Host";
			this.HostBox.TextChanged += new System.EventHandler(this.OnParameterChanged);
			// 
			// DatabaseBox
			// 
			this.DatabaseBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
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
			// DatabaseLabel
			// 
			this.DatabaseLabel.AutoSize = true;
			this.DatabaseLabel.Location = new System.Drawing.Point(8, 189);
			this.DatabaseLabel.Name = "lbDatabase";
			this.DatabaseLabel.Size = new System.Drawing.Size(53, 13);
			this.DatabaseLabel.TabIndex = 17;
			this.DatabaseLabel.Text = "&Database";
			// 
			// PersistSecurityInfoCheck
			// 
			this.PersistSecurityInfoCheck.AutoSize = true;
			this.PersistSecurityInfoCheck.Location = new System.Drawing.Point(104, 156);
			this.PersistSecurityInfoCheck.Name = "chkPersistSecurityInfo";
			this.PersistSecurityInfoCheck.Size = new System.Drawing.Size(134, 17);
			this.PersistSecurityInfoCheck.TabIndex = 12;
			this.PersistSecurityInfoCheck.Tag = "Persist Security Info";
			this.PersistSecurityInfoCheck.Text = "Allow sa&ving password";
			this.PersistSecurityInfoCheck.UseVisualStyleBackColor = true;
			this.PersistSecurityInfoCheck.CheckedChanged += new System.EventHandler(this.OnParameterChanged);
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
			this.PortUpDown.ValueChanged += new System.EventHandler(this.OnParameterChanged);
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
			this.PasswordBox.TextChanged += new System.EventHandler(this.OnParameterChanged);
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
			this.UserIdBox.TextChanged += new System.EventHandler(this.OnParameterChanged);
			// 
			// Hints
			// 
			this.Hints.ShowAlways = true;
			// 
			// ConnectionUIControl
			// 
			this.Controls.Add(this.ConnectionParametersGroup);
			this.Controls.Add(this.ConnectionStringBox);
			this.Controls.Add(this.ConnectionStringLabel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Margin = new System.Windows.Forms.Padding(0);
			this.MinimumSize = new System.Drawing.Size(300, 100);
			this.Name = "ConnectionUIControl";
			this.Size = new System.Drawing.Size(387, 352);
			this.ConnectionParametersGroup.ResumeLayout(false);
			this.ConnectionParametersGroup.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.PortUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion Component Designer generated code
    }
}
