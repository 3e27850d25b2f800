/*
 * A connection editor for a data provider: labelled inputs whose Tag names a connection-string key
 * write their values into a provider-created DbConnectionStringBuilder, and the rebuilt string is
 * shown read-only underneath. Each edit flows through OnParameterChanged into
 * SetConnectionProperty, whose text update raises the connection-changed event with whether the
 * string is non-empty. Subclasses shape the layout by hiding rows and shifting the visible ones,
 * override LoadFromConnectionString to fill the inputs back from the builder, and may start a
 * background scan that adds server names to the host list on the UI thread. The shared
 * suppressEvents flag stops input events from writing back while the inputs are being filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using System.Threading;
using System.Linq;
using System.Runtime.InteropServices;
using Devart.SSIS.Properties;

namespace Devart.SSIS.Common.Design
{
	internal class ConnectionControl : UserControl
	{
		#region Protected Delegates

		protected delegate void ManageHostListDelegate(string host);

		#endregion

		#region Private Constants

		/// <summary>
		/// Combo-box message that opens or closes the drop-down list; sent with wParam zero by
		/// CloseHostDropDown.
		/// </summary>
		private const int CB_SHOWDROPDOWN = 335;
		/// <summary>
		/// Placeholder item shown in the host list while a scan runs; OnParameterChanged ignores it
		/// as a host value and LoseHost removes it.
		/// </summary>
		private const string _scanningNetworkString = "Scanning the network...";

		#endregion

		#region Private Fields

		/// <summary>
		/// Background thread running FillServerNames; kept so AbortScan can stop it.
		/// </summary>
		private Thread _hostListThread;
		private DbConnectionStringBuilder _connectionStringBuilder;

        /// <summary>
        /// Descriptor supplying the provider factory and the final connection-string formatting.
        /// </summary>
        protected ComponentDescriptor Provider;
        /// <summary>
        /// While true, OnParameterChanged ignores input events, so filling the inputs from the
        /// builder does not write the values back into it.
        /// </summary>
        protected bool suppressEvents;

		private ConnectionChangedHandler _connectionChangedHandler;
		private EventHandler _settingsChangedHandler;
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		protected System.Windows.Forms.Label PortLabel;
		protected System.Windows.Forms.Label PasswordLabel;
		protected System.Windows.Forms.Label HostLabel;
		protected System.Windows.Forms.Label UserLabel;
		protected System.Windows.Forms.TextBox ConnectionStringBox;
		protected System.Windows.Forms.TextBox PasswordBox;
		protected System.Windows.Forms.TextBox UserIdBox;
		protected System.Windows.Forms.NumericUpDown PortNumeric;
		protected System.Windows.Forms.GroupBox ParametersGroup;
		protected System.Windows.Forms.Label ConnectionStringLabel;
		protected System.Windows.Forms.ComboBox DatabaseCombo;
		protected System.Windows.Forms.Label DatabaseLabel;
		protected System.Windows.Forms.CheckBox SavePasswordCheck;
		protected System.Windows.Forms.ComboBox HostCombo;
		protected System.Windows.Forms.ToolTip Tooltips;
		protected System.Windows.Forms.Button WebLoginButton;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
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
			this.ParametersGroup = new System.Windows.Forms.GroupBox();
			this.WebLoginButton = new System.Windows.Forms.Button();
			this.HostCombo = new System.Windows.Forms.ComboBox();
			this.DatabaseCombo = new System.Windows.Forms.ComboBox();
			this.DatabaseLabel = new System.Windows.Forms.Label();
			this.SavePasswordCheck = new System.Windows.Forms.CheckBox();
			this.PortNumeric = new System.Windows.Forms.NumericUpDown();
			this.HostLabel = new System.Windows.Forms.Label();
			this.PasswordLabel = new System.Windows.Forms.Label();
			this.PasswordBox = new System.Windows.Forms.TextBox();
			this.PortLabel = new System.Windows.Forms.Label();
			this.UserLabel = new System.Windows.Forms.Label();
			this.UserIdBox = new System.Windows.Forms.TextBox();
			this.Tooltips = new System.Windows.Forms.ToolTip(this.components);

			this.ParametersGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.PortNumeric)).BeginInit();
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
			this.ConnectionStringBox.TextChanged += new System.EventHandler(this.tbConnectionString_TextChanged);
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
			this.ParametersGroup.Controls.Add(this.HostCombo);
			this.ParametersGroup.Controls.Add(this.DatabaseCombo);
			this.ParametersGroup.Controls.Add(this.DatabaseLabel);
			this.ParametersGroup.Controls.Add(this.SavePasswordCheck);
			this.ParametersGroup.Controls.Add(this.PortNumeric);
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
			this.WebLoginButton.Image = Resources.WebBrowser;
			this.WebLoginButton.Location = new System.Drawing.Point(104, 222);
			this.WebLoginButton.Name = "btOAuthConnect";
			this.WebLoginButton.Size = new System.Drawing.Size(134, 23);
			this.WebLoginButton.TabIndex = 19;
			this.WebLoginButton.Text = "&Web Login";
			this.WebLoginButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.WebLoginButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.WebLoginButton.UseVisualStyleBackColor = true;
			this.WebLoginButton.Visible = false;
			this.WebLoginButton.Click += new System.EventHandler(this.btOAuthConnect_Click);
			// 
			// HostCombo
			// 
			this.HostCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.HostCombo.FormattingEnabled = true;
			this.HostCombo.Location = new System.Drawing.Point(104, 28);
			this.HostCombo.Name = "cbHost";
			this.HostCombo.Size = new System.Drawing.Size(269, 21);
			this.HostCombo.TabIndex = 1;
			this.HostCombo.Tag = "Host";
			this.HostCombo.TextChanged += new System.EventHandler(this.OnParameterChanged);
			// 
			// DatabaseCombo
			// 
			this.DatabaseCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.DatabaseCombo.FormattingEnabled = true;
			this.DatabaseCombo.ItemHeight = 13;
			this.DatabaseCombo.Location = new System.Drawing.Point(104, 186);
			this.DatabaseCombo.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			this.DatabaseCombo.Name = "cbDatabase";
			this.DatabaseCombo.Size = new System.Drawing.Size(269, 21);
			this.DatabaseCombo.TabIndex = 18;
			this.DatabaseCombo.Tag = "Database";
			this.DatabaseCombo.TextChanged += new System.EventHandler(this.OnParameterChanged);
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
			// SavePasswordCheck
			// 
			this.SavePasswordCheck.AutoSize = true;
			this.SavePasswordCheck.Location = new System.Drawing.Point(104, 156);
			this.SavePasswordCheck.Name = "chkPersistSecurityInfo";
			this.SavePasswordCheck.Size = new System.Drawing.Size(134, 17);
			this.SavePasswordCheck.TabIndex = 12;
			this.SavePasswordCheck.Tag = "Persist Security Info";
			this.SavePasswordCheck.Text = "Allow sa&ving password";
			this.SavePasswordCheck.UseVisualStyleBackColor = true;
			this.SavePasswordCheck.CheckedChanged += new System.EventHandler(this.OnParameterChanged);
			// 
			// PortNumeric
			// 
			this.PortNumeric.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.PortNumeric.Location = new System.Drawing.Point(104, 61);
			this.PortNumeric.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			this.PortNumeric.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.PortNumeric.Name = "nudPort";
			this.PortNumeric.Size = new System.Drawing.Size(269, 21);
			this.PortNumeric.TabIndex = 3;
			this.PortNumeric.Tag = "Port";
			this.PortNumeric.ValueChanged += new System.EventHandler(this.OnParameterChanged);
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
			this.UserIdBox.TextChanged += new System.EventHandler(this.OnParameterChanged);
			// 
			// Tooltips
			// 
			this.Tooltips.ShowAlways = true;
			// 
			// ConnectionControl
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
			((System.ComponentModel.ISupportInitialize)(this.PortNumeric)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		#region Constructors

        /// <summary>
        /// Builds only the layout; Provider and the builder stay null, so nothing that edits the
        /// connection can be used on this instance.
        /// </summary>
        private ConnectionControl()
        {
            InitializeComponent();
        }

		public ConnectionControl(ComponentDescriptor vendor)
		{
            Check.NotNull(vendor, "vendor");

            Provider = vendor;
            // IsScanEnabled is virtual and is called here, so an override runs before the derived
            // constructor body has set any of its own fields.
            InitializeComponent();
            if (IsScanEnabled())
            {
                HostCombo.Disposed += new EventHandler(cbHost_Disposed);
                // The placeholder is added at once so the list shows that a scan is under way
                // until FillServerNames removes it.
                HostCombo.Items.Add(_scanningNetworkString);
			}
            _connectionStringBuilder = vendor.GetProviderFactory().CreateConnectionStringBuilder();

            // Forced to false only when the provider's builder knows this key; other builders are
            // left unchanged.
            if (_connectionStringBuilder.ContainsKey("Deferred Login"))
                _connectionStringBuilder["Deferred Login"] = false;

			SavePasswordCheck.Visible = false;
		}

		#endregion

		#region Private methods

        /// <summary>
        /// Moves every control in the group that is currently visible up by offset pixels; hidden
        /// controls keep their positions.
        /// </summary>
        protected void ShiftVisibleUp(int offset)
        {
            IEnumerable<Control> visibleControls = ParametersGroup.Controls.OfType<Control>().Where(control => control.Visible);

            MoveControlsUp(offset, visibleControls);
        }

		protected void MoveControlsUp(int offset, IEnumerable<Control> visibleControls)
        {
            foreach (Control visibleControl in visibleControls)
            {
                visibleControl.Top -= offset;
			}
        }

        protected void ShiftVisibleDown(int offset)
        {
            IEnumerable<Control> visibleControls = ParametersGroup.Controls.OfType<Control>().Where(control => control.Visible);

            MoveControlsDown(offset, visibleControls);
        }

		protected void MoveControlsDown(int offset, IEnumerable<Control> visibleControls)
        {
            foreach (Control visibleControl in visibleControls)
            {
                visibleControl.Top += offset;
			}
        }

        /// <summary>
        /// The minimum height is lowered first because Windows Forms clamps Height to MinimumSize;
        /// reducing Height first would stop at the old minimum.
        /// </summary>
        protected void ReduceHeight(int diff)
        {
            MinimumSize = new System.Drawing.Size(MinimumSize.Width, MinimumSize.Height - diff);
            Height -= diff;
        }

        /// <summary>
        /// Does nothing here; subclasses fill their inputs from the builder.
        /// </summary>
        public virtual void LoadFromConnectionString()
        {

        }

        protected virtual bool IsScanEnabled()
        {
            return false;
        }

		void cbHost_Disposed(object sender, EventArgs e)
		{
			AbortScan();
		}

		public void AbortScan()
		{
            // Only a thread whose state is exactly Running is aborted; a scan that was never
            // started or has finished is left alone.
            if (_hostListThread != null && _hostListThread.ThreadState == System.Threading.ThreadState.Running)
                _hostListThread.Abort();
		}

        protected void StartScan(DbDataSourceEnumerator enumerator)
        {
            _hostListThread = new Thread(new ParameterizedThreadStart(FillServerNames));
            _hostListThread.Name = "HostList";
            _hostListThread.Start(enumerator);
        }

		/// <summary>
		/// Runs on the scan thread and hands each server name to AddHost through Invoke, so the
		/// combo box is only changed on its own UI thread. Exceptions from the enumeration are
		/// swallowed, and the finally block removes the placeholder whether the scan finished or
		/// failed.
		/// </summary>
		private void FillServerNames(object enumeratorObject)
		{
			try
			{
				if (enumeratorObject != null)
				{
					DataTable hostDataTable = ((DbDataSourceEnumerator)enumeratorObject).GetDataSources();

					foreach (DataRow hostDataRow in hostDataTable.Rows)
					{
						// Checked before each row because the combo box may be disposed while the
						// scan is still running.
						if (HostCombo != null && !HostCombo.IsDisposed && !HostCombo.Disposing)
							HostCombo.Invoke(new ManageHostListDelegate(AddHost), hostDataRow["ServerName"].ToString());
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				try
				{
					// Wrapped in its own try because Invoke on a disposed combo box throws.
					HostCombo.Invoke(new ManageHostListDelegate(LoseHost), _scanningNetworkString);
				}
				catch { }
			}
		}

		/// <summary>
		/// Manages the adding the host to the host list.
		/// </summary>
		/// <param name="hostString">Host item string.</param>
		protected virtual void AddHost(string hostString)
		{
            HostCombo.Items.Add(hostString);
		}

		/// <summary>
		/// Manages the deleting the host from the host list.
		/// </summary>
		/// <param name="hostString">Host item string.</param>
		private void LoseHost(string hostString)
		{
			// When the placeholder is the only item, the open drop-down is closed first so it is
			// not left showing an empty list.
			if (HostCombo.Items.Count == 1)
				CloseHostDropDown(HostCombo);

            HostCombo.Items.Remove(hostString);
		}

		protected void CloseHostDropDown(ComboBox cb)
		{
            // wParam zero asks the combo box to hide its list rather than show it.
            SendMessage(cb.Handle, CB_SHOWDROPDOWN, System.IntPtr.Zero, System.IntPtr.Zero);
		}

        /// <summary>
        /// Writes one key into the builder and rebuilds the displayed string; the text change
        /// raises TextChanged, which leads to the connection-changed event.
        /// </summary>
        protected virtual void SetConnectionProperty(string name, string value)
        {
            _connectionStringBuilder[name] = value;

            ConnectionStringBox.Text = BuildConnectionString();
            Tooltips.SetToolTip(ConnectionStringBox, ConnectionStringBox.Text);
        }

		protected string BuildConnectionString()
		{
			return Provider.BuildConnectionString(_connectionStringBuilder.ToString(), true);
		}

		/// <summary>
		/// Default handler for each input control.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Eventargs.</param>
		protected void OnParameterChanged(object sender, EventArgs e)
		{
			// Returning here keeps programmatic filling from writing values back into the builder.
			if (suppressEvents)
                return;

			Control control = sender as Control;

			if (control == null || control.Tag == null)
				return;

			// The Tag is the connection-string key, such as "User Id" or "Port"; a control without
			// a string Tag is not bound to any key.
			string tag = control.Tag as string;
			if (String.IsNullOrEmpty(tag))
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

            // The placeholder text in the host box is never written as a host name.
            if (tag == "Host" && value == _scanningNetworkString)
                return;

			// Null only for control types not handled above, which are ignored.
			if (value != null)
				SetConnectionProperty(tag, value);
		}

        private void tbConnectionString_TextChanged(object sender, EventArgs e)
        {
            // The flag passed on is true for any non-empty string and false when the box is empty.
            OnConnectionChanged(!String.IsNullOrEmpty(ConnectionStringBox.Text));
        }

        #endregion

        #region Public Events

        #region Connection changed

        /// <summary>
        /// Adds the handler without a lock: the read, combine and compare-exchange repeat until no
        /// other thread has replaced the delegate in between.
        /// </summary>
        internal void AddConnectionChanged(ConnectionChangedHandler value)
        {
            ConnectionChangedHandler handler = _connectionChangedHandler;
            ConnectionChangedHandler newEvent;
            do
            {
                newEvent = handler;
                ConnectionChangedHandler wantedEvent = (ConnectionChangedHandler)Delegate.Combine(newEvent, value);
                handler = System.Threading.Interlocked.CompareExchange(ref _connectionChangedHandler, wantedEvent, newEvent);
            }
            while (handler != newEvent);
        }

        internal void RemoveConnectionChanged(ConnectionChangedHandler value)
        {
            ConnectionChangedHandler handler = _connectionChangedHandler;
            ConnectionChangedHandler newEvent;
            do
            {
                newEvent = handler;
                ConnectionChangedHandler wantedEvent = (ConnectionChangedHandler)Delegate.Remove(newEvent, value);
                handler = System.Threading.Interlocked.CompareExchange(ref _connectionChangedHandler, wantedEvent, newEvent);
            }
            while (handler != newEvent);
        }

        /// <summary>
        /// The field is read twice, so a handler removed on another thread between the null check
        /// and the call can still lead to a null call.
        /// </summary>
        private void OnConnectionChanged(bool applyButton)
        {
            if (_connectionChangedHandler != null)
                _connectionChangedHandler(this, new ConnectionChangedEventArgs(applyButton));
        }

        #endregion

        #region Settings changed

        internal void AddSettingsChanged(EventHandler value)
        {
            EventHandler handler = _settingsChangedHandler;
            EventHandler newEvent;
            do
            {
                newEvent = handler;
                EventHandler wantedEvent = (EventHandler)Delegate.Combine(newEvent, value);
                handler = System.Threading.Interlocked.CompareExchange(ref _settingsChangedHandler, wantedEvent, newEvent);
            }
            while (handler != newEvent);
        }

        internal void RemoveSettingsChanged(EventHandler value)
        {
            EventHandler handler = _settingsChangedHandler;
            EventHandler newEvent;
            do
            {
                newEvent = handler;
                EventHandler wantedEvent = (EventHandler)Delegate.Remove(newEvent, value);
                handler = System.Threading.Interlocked.CompareExchange(ref _settingsChangedHandler, wantedEvent, newEvent);
            }
            while (handler != newEvent);
        }

        private void OnSettingsChanged()
        {
            if (_settingsChangedHandler != null)
                _settingsChangedHandler(this, EventArgs.Empty);
        }

        private void control_SettingsChanged(object sender, EventArgs e)
        {
            OnSettingsChanged();
        }

        #endregion

        #endregion

        #region Public Members

        /// <summary>
        /// Each control in the group is disabled except the save-password box and, when saving
        /// passwords is supported, advanced mode is on and the box is unchecked, the dependent
        /// password controls; controls in the list keep their current Enabled state rather than
        /// being enabled.
        /// </summary>
        public void UpdateControlEnablement(bool showAdvanced)
		{
            List<Control> controlsToBeAvailable = new List<Control>();
            controlsToBeAvailable.Add(SavePasswordCheck);

            if (SupportsSavePassword())
            {
                if (showAdvanced && !SavePasswordCheck.Checked)
                    controlsToBeAvailable.AddRange(GetDependentControls());
            }

			foreach (Control innerControl in this.ParametersGroup.Controls)
			{
				if (!controlsToBeAvailable.Contains(innerControl))
					innerControl.Enabled = false;
			}
		}

        protected virtual bool SupportsSavePassword()
        {
            return true;
        }

        /// <summary>
        /// Password label and box; these stay usable in advanced mode while saving the password is
        /// off.
        /// </summary>
        protected virtual List<Control> GetDependentControls()
        {
            List<Control> controlsToBeAvailable = new List<Control>();
            controlsToBeAvailable.Add(PasswordLabel);
            controlsToBeAvailable.Add(PasswordBox);

            return controlsToBeAvailable;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets DbConnectionStringBuilder
        /// </summary>
        /// <returns></returns>
        public DbConnectionStringBuilder GetConnectionBuilder()
        {
            return _connectionStringBuilder;
        }

		/// <summary>
		/// Gets value of "Persist security info" checkbox
		/// </summary>
		/// <returns></returns>
		public bool IsSavePasswordChecked()
		{
			return this.SavePasswordCheck.Checked;
		}

		/// <summary>
		/// Sets value of "Persist security info" checkbox
		/// </summary>
        public void SetSavePasswordChecked(bool value)
		{
            if(this.SavePasswordCheck.Checked != value)
                this.SavePasswordCheck.Checked = value;
		}

		#endregion

		#region Win32 Interop Members

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern System.IntPtr SendMessage(
			IntPtr hWnd,
			uint wMsg,
			IntPtr wParam,
			IntPtr lParam);

		#endregion

		#region OAuth log in

		/// <summary>
		/// Opens the web-login dialog on the current builder and, on OK, replaces the whole
		/// connection string with the returned token before refilling the inputs.
		/// </summary>
		private void btOAuthConnect_Click(object sender, EventArgs e)
		{
            using (ConnectionEditorDialog authForm = new ConnectionEditorDialog(Provider, GetConnectionBuilder()))
			{
				if (authForm.ShowDialog(this.ParentForm) == DialogResult.OK)
				{
					bool wasChecked = SavePasswordCheck.Checked;
					_connectionStringBuilder.ConnectionString = authForm.GetToken();

					if (wasChecked)
					{
						SavePasswordCheck.Checked = true;
						// The token string replaces every key, so the persist flag is written back
						// into the builder when the box was checked before.
						_connectionStringBuilder["persist security info"] = true;
					}
					else
						wasChecked = SavePasswordCheck.Checked;

					// Checking the box here raises OnParameterChanged, which writes "Persist
					// Security Info" = "True" into the builder before the inputs are filled from
					// it.
					if (!wasChecked)
						SavePasswordCheck.Checked = true;

					try
					{
						LoadFromConnectionString();
					}
					finally
					{
						// Restores the unchecked state after loading; this raises
						// OnParameterChanged again and writes "False" back.
						if (!wasChecked)
							SavePasswordCheck.Checked = false;
					}
				}
			}
		}
		#endregion
	}
}
