/*
 * Provides the shared connection editor control. It holds a group of host, port, user, password,
 * database and persistence inputs, each with a Tag that names a connection-string key, plus a
 * read-only box that shows the resulting string. Edits go through OnParameterChanged into
 * SetParameter, which writes the shared builder, rebuilds the displayed string through the vendor
 * and so raises the validity event. Derived designers hide or add controls, shift them with the
 * Move and Shrink helpers, and refill them in LoadSettings while IsLoading stops write-back. An
 * optional background thread lists network hosts into the host box and moves each update onto the
 * UI thread.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using Devart.SSIS.Common.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Data;
using System.Collections.Generic;
using System.Threading;
using Devart.SSIS.Common;
using Devart.SSIS.Properties;

namespace Devart.SSIS.Common.Design
{
	internal class DesignerProvider : UserControl
	{
		/// <summary>
		/// Aborts the scan thread only while it reports Running, so a thread that has not started
		/// or has finished is left alone. This is also called when the host box is disposed.
		/// </summary>
		public void StopHostScan()
		{
			if (this.hostScanThread != null && this.hostScanThread.ThreadState == ThreadState.Running)
			{
				this.hostScanThread.Abort();
			}
		}
		private void OnHostBoxDisposed(object sender, EventArgs e)
		{
			this.StopHostScan();
		}
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
		/// <summary>
		/// Moves every visible control in the parameters group up by offset pixels, and hidden
		/// controls keep their Top. For example, an offset of 33 moves a control at Top 94 to 61.
		/// </summary>
		protected void MoveParametersUp(int offset)
		{
			IEnumerable<Control> controls = this.connectionParametersGroup.Controls.OfType<Control>().Where((Control control) => control.Visible);
			this.MoveControlsUp(offset, controls);
		}
		protected void MoveControlsUp(int offset, IEnumerable<Control> controls)
		{
			foreach (Control current in controls)
			{
				current.Top -= offset;
			}
		}
		/// <summary>
		/// Mirror of MoveParametersUp: adds offset to each visible control's Top.
		/// </summary>
		protected void MoveParametersDown(int offset)
		{
			IEnumerable<Control> controls = this.connectionParametersGroup.Controls.OfType<Control>().Where((Control control) => control.Visible);
			this.MoveControlsDown(offset, controls);
		}
		protected void MoveControlsDown(int offset, IEnumerable<Control> controls)
		{
			foreach (Control current in controls)
			{
				current.Top += offset;
			}
		}
		/// <summary>
		/// Lowers the minimum height before the height, so Height can drop below the old minimum
		/// instead of being clamped to it.
		/// </summary>
		protected void ShrinkHeight(int offset)
		{
			this.MinimumSize = new Size(this.MinimumSize.Width, this.MinimumSize.Height - offset);
			this.Height -= offset;
		}
		public virtual void LoadSettings()
		{
		}
		/// <summary>
		/// A derived designer returns true to get the scanning placeholder and the host-box
		/// disposal hook in the constructor. It must still call StartHostScan itself.
		/// </summary>
		protected virtual bool SupportsHostScan()
		{
			return false;
		}
		private void InitializeComponent()
		{
			this.components = new Container();
			this.connectionStringBox = new TextBox();
			this.connectionStringLabel = new Label();
			this.connectionParametersGroup = new GroupBox();
			this.webLoginButton = new Button();
			this.hostBox = new ComboBox();
			this.databaseBox = new ComboBox();
			this.databaseLabel = new Label();
			this.persistSecurityCheck = new CheckBox();
			this.portUpDown = new NumericUpDown();
			this.hostLabel = new Label();
			this.passwordLabel = new Label();
			this.passwordBox = new TextBox();
			this.portLabel = new Label();
			this.userLabel = new Label();
			this.userIdBox = new TextBox();
			this.connectionTips = new ToolTip(this.components);
			this.connectionParametersGroup.SuspendLayout();
			((ISupportInitialize)(this.portUpDown)).BeginInit();
			this.SuspendLayout();
			this.connectionStringBox.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.connectionStringBox.Location = new Point(0, 325);
			this.connectionStringBox.Name = "tbConnectionString";
			this.connectionStringBox.ReadOnly = true;
			this.connectionStringBox.Size = new Size(378, 21);
			this.connectionStringBox.TabIndex = 21;
			this.connectionStringBox.TextChanged += new EventHandler(this.OnConnectionStringTextChanged);
			this.connectionStringLabel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.connectionStringLabel.AutoSize = true;
			this.connectionStringLabel.Location = new Point(0, 308);
			this.connectionStringLabel.Margin = new Padding(3, 6, 3, 0);
			this.connectionStringLabel.Name = "lbConnectionString";
			this.connectionStringLabel.Size = new Size(92, 13);
			this.connectionStringLabel.TabIndex = 20;
			this.connectionStringLabel.Text = "&Connection String";
			this.connectionParametersGroup.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.connectionParametersGroup.Controls.Add(this.webLoginButton);
			this.connectionParametersGroup.Controls.Add(this.hostBox);
			this.connectionParametersGroup.Controls.Add(this.databaseBox);
			this.connectionParametersGroup.Controls.Add(this.databaseLabel);
			this.connectionParametersGroup.Controls.Add(this.persistSecurityCheck);
			this.connectionParametersGroup.Controls.Add(this.portUpDown);
			this.connectionParametersGroup.Controls.Add(this.hostLabel);
			this.connectionParametersGroup.Controls.Add(this.passwordLabel);
			this.connectionParametersGroup.Controls.Add(this.passwordBox);
			this.connectionParametersGroup.Controls.Add(this.portLabel);
			this.connectionParametersGroup.Controls.Add(this.userLabel);
			this.connectionParametersGroup.Controls.Add(this.userIdBox);
			this.connectionParametersGroup.Location = new Point(0, 0);
			this.connectionParametersGroup.Name = "gbConnectionParameters";
			this.connectionParametersGroup.Padding = new Padding(5);
			this.connectionParametersGroup.Size = new Size(381, 302);
			this.connectionParametersGroup.TabIndex = 0;
			this.connectionParametersGroup.TabStop = false;
			this.connectionParametersGroup.Text = "Connection Parameters";
			this.webLoginButton.Image = Resources.WebBrowser;
			this.webLoginButton.Location = new Point(104, 222);
			this.webLoginButton.Name = "btOAuthConnect";
			this.webLoginButton.Size = new Size(134, 23);
			this.webLoginButton.TabIndex = 19;
			this.webLoginButton.Text = "&Web Login";
			this.webLoginButton.TextAlign = ContentAlignment.MiddleRight;
			this.webLoginButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.webLoginButton.UseVisualStyleBackColor = true;
			this.webLoginButton.Visible = false;
			this.webLoginButton.Click += new EventHandler(this.OnWebLoginClick);
			this.hostBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.hostBox.FormattingEnabled = true;
			this.hostBox.Location = new Point(104, 28);
			this.hostBox.Name = "cbHost";
			this.hostBox.Size = new Size(269, 21);
			this.hostBox.TabIndex = 1;
			this.hostBox.Tag = "Host";
			this.hostBox.TextChanged += new EventHandler(this.OnParameterChanged);
			this.databaseBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.databaseBox.FormattingEnabled = true;
			this.databaseBox.ItemHeight = 13;
			this.databaseBox.Location = new Point(104, 186);
			this.databaseBox.Margin = new Padding(3, 10, 3, 3);
			this.databaseBox.Name = "cbDatabase";
			this.databaseBox.Size = new Size(269, 21);
			this.databaseBox.TabIndex = 18;
			this.databaseBox.Tag = "Database";
			this.databaseBox.TextChanged += new EventHandler(this.OnParameterChanged);
			this.databaseLabel.AutoSize = true;
			this.databaseLabel.Location = new Point(8, 189);
			this.databaseLabel.Name = "lbDatabase";
			this.databaseLabel.Size = new Size(53, 13);
			this.databaseLabel.TabIndex = 17;
			this.databaseLabel.Text = "&Database";
			this.persistSecurityCheck.AutoSize = true;
			this.persistSecurityCheck.Location = new Point(104, 156);
			this.persistSecurityCheck.Name = "chkPersistSecurityInfo";
			this.persistSecurityCheck.Size = new Size(134, 17);
			this.persistSecurityCheck.TabIndex = 12;
			this.persistSecurityCheck.Tag = "Persist Security Info";
			this.persistSecurityCheck.Text = "Allow sa&ving password";
			this.persistSecurityCheck.UseVisualStyleBackColor = true;
			this.persistSecurityCheck.CheckedChanged += new EventHandler(this.OnParameterChanged);
			this.portUpDown.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.portUpDown.Location = new Point(104, 61);
			this.portUpDown.Margin = new Padding(3, 10, 3, 3);
			this.portUpDown.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
			this.portUpDown.Name = "nudPort";
			this.portUpDown.Size = new Size(269, 21);
			this.portUpDown.TabIndex = 3;
			this.portUpDown.Tag = "Port";
			this.portUpDown.ValueChanged += new EventHandler(this.OnParameterChanged);
			this.hostLabel.AutoSize = true;
			this.hostLabel.Location = new Point(8, 31);
			this.hostLabel.Margin = new Padding(3, 6, 3, 0);
			this.hostLabel.Name = "lbHost";
			this.hostLabel.Size = new Size(29, 13);
			this.hostLabel.TabIndex = 0;
			this.hostLabel.Text = "&Host";
			this.passwordLabel.AutoSize = true;
			this.passwordLabel.Location = new Point(8, 130);
			this.passwordLabel.Margin = new Padding(3, 6, 3, 0);
			this.passwordLabel.Name = "lbPassword";
			this.passwordLabel.Size = new Size(53, 13);
			this.passwordLabel.TabIndex = 6;
			this.passwordLabel.Text = "Pass&word";
			this.passwordBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.passwordBox.Location = new Point(104, 127);
			this.passwordBox.Margin = new Padding(3, 10, 3, 3);
			this.passwordBox.Name = "tbPassword";
			this.passwordBox.PasswordChar = '*';
			this.passwordBox.Size = new Size(269, 21);
			this.passwordBox.TabIndex = 7;
			this.passwordBox.Tag = "Password";
			this.passwordBox.TextChanged += new EventHandler(this.OnParameterChanged);
			this.portLabel.AutoSize = true;
			this.portLabel.Location = new Point(8, 63);
			this.portLabel.Margin = new Padding(3, 6, 3, 0);
			this.portLabel.Name = "lbPort";
			this.portLabel.Size = new Size(27, 13);
			this.portLabel.TabIndex = 2;
			this.portLabel.Text = "P&ort";
			this.userLabel.AutoSize = true;
			this.userLabel.Location = new Point(8, 97);
			this.userLabel.Margin = new Padding(3, 6, 3, 0);
			this.userLabel.Name = "lbUser";
			this.userLabel.Size = new Size(42, 13);
			this.userLabel.TabIndex = 4;
			this.userLabel.Text = "&User Id";
			this.userIdBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.userIdBox.Location = new Point(104, 94);
			this.userIdBox.Margin = new Padding(3, 10, 3, 3);
			this.userIdBox.Name = "tbUserId";
			this.userIdBox.Size = new Size(269, 21);
			this.userIdBox.TabIndex = 5;
			this.userIdBox.Tag = "User Id";
			this.userIdBox.TextChanged += new EventHandler(this.OnParameterChanged);
			this.connectionTips.ShowAlways = true;
			this.Controls.Add(this.connectionParametersGroup);
			this.Controls.Add(this.connectionStringBox);
			this.Controls.Add(this.connectionStringLabel);
			this.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.Margin = new Padding(0);
			this.MinimumSize = new Size(300, 100);
			this.Name = "ConnectionUIControl";
			this.Size = new Size(387, 352);
			this.connectionParametersGroup.ResumeLayout(false);
			this.connectionParametersGroup.PerformLayout();
			((ISupportInitialize)(this.portUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private DesignerProvider()
		{
			this.InitializeComponent();
		}
		/// <summary>
		/// The order matters: the controls must exist before the host box is hooked, and the
		/// builder must exist before any parameter change reaches SetParameter. Deferred Login is
		/// forced off when the builder knows that key, and the persist checkbox starts hidden.
		/// </summary>
		public DesignerProvider(ConnectionManagerBase3 vendor)
		{
			Check.a(vendor, "vendor");
			this.Vendor = vendor;
			this.InitializeComponent();
			if (this.SupportsHostScan())
			{
				this.hostBox.Disposed += new EventHandler(this.OnHostBoxDisposed);
				this.hostBox.Items.Add("Scanning the network...");
			}
			this.connectionStringBuilder = vendor.ProviderFactory().CreateConnectionStringBuilder();
			if (this.connectionStringBuilder.ContainsKey("Deferred Login"))
			{
				this.connectionStringBuilder["Deferred Login"] = false;
			}
			this.persistSecurityCheck.Visible = false;
		}
		protected void StartHostScan(DbDataSourceEnumerator enumerator)
		{
			// The enumerator is passed as the thread's start argument, and ScanHosts casts it
			// back.
			this.hostScanThread = new Thread(new ParameterizedThreadStart(this.ScanHosts));
			this.hostScanThread.Name = "HostList";
			this.hostScanThread.Start(enumerator);
		}
		/// <summary>
		/// Runs on the scan thread. Each data source row's ServerName is added through Invoke, so
		/// the combo box is touched only on its UI thread. Rows are skipped once the box is
		/// disposed or disposing. Any failure, including an abort, ends the loop silently, and the
		/// finally block still tries to remove the placeholder.
		/// </summary>
		private void ScanHosts(object enumerator)
		{
			try
			{
				if (enumerator != null)
				{
					foreach (DataRow dataRow in ((DbDataSourceEnumerator)enumerator).GetDataSources().Rows)
					{
						if (this.hostBox != null && !this.hostBox.IsDisposed && !this.hostBox.Disposing)
						{
							this.hostBox.Invoke(new DesignerProvider.HostListUpdater(this.AddHost), new object[]
							{
								dataRow["ServerName"].ToString()
							});
						}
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
					this.hostBox.Invoke(new DesignerProvider.HostListUpdater(this.RemoveScanningItem), new object[]
					{
						"Scanning the network..."
					});
				}
				catch
				{
				}
			}
		}
		protected virtual void AddHost(string host)
		{
			this.hostBox.Items.Add(host);
		}
		/// <summary>
		/// When the placeholder is the only item, the combo box first gets the window message from
		/// ResetComboBox, and then the placeholder is removed from Items.
		/// </summary>
		private void RemoveScanningItem(string item)
		{
			if (this.hostBox.Items.Count == 1)
			{
				this.ResetComboBox(this.hostBox);
			}
			this.hostBox.Items.Remove(item);
		}
		protected void ResetComboBox(ComboBox comboBox)
		{
			// Sends message 335 straight to the control's native handle. Reading Handle creates
			// the handle if it does not exist yet.
			DesignerProvider.SendMessage(comboBox.Handle, 335u, IntPtr.Zero, IntPtr.Zero);
		}
		/// <summary>
		/// Writes one key into the builder, then regenerates the displayed string. Setting that
		/// Text triggers OnConnectionStringTextChanged and so a validity event, and the tooltip
		/// repeats the full string.
		/// </summary>
		protected virtual void SetParameter(string name, string value)
		{
			this.connectionStringBuilder[name] = value;
			this.connectionStringBox.Text = this.GetConnectionString();
			this.connectionTips.SetToolTip(this.connectionStringBox, this.connectionStringBox.Text);
		}
		protected string GetConnectionString()
		{
			return this.Vendor.BuildConnectionString(this.connectionStringBuilder.ToString(), true);
		}
		/// <summary>
		/// Shared handler for every tagged input. The Tag is the connection-string key, and the
		/// value is read by control type: the text for boxes, Value.ToString for the port (443
		/// gives "443"), and Checked.ToString for check boxes ("True" or "False"). Untagged
		/// controls, other control types and changes made during LoadSettings are ignored.
		/// </summary>
		protected void OnParameterChanged(object sender, EventArgs e)
		{
			if (this.IsLoading)
			{
				return;
			}
			Control control = sender as Control;
			if (control == null || control.Tag == null)
			{
				return;
			}
			string text = control.Tag as string;
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			string text2 = null;
			if (control is TextBox)
			{
				text2 = ((TextBox)control).Text;
			}
			else
			{
				if (control is ComboBox)
				{
					text2 = ((ComboBox)control).Text;
				}
				else
				{
					if (control is NumericUpDown)
					{
						text2 = ((NumericUpDown)control).Value.ToString();
					}
					else
					{
						if (control is CheckBox)
						{
							text2 = ((CheckBox)control).Checked.ToString();
						}
					}
				}
			}
			// The host placeholder text is not a real host, so it never reaches the builder.
			if (text == "Host" && text2 == "Scanning the network...")
			{
				return;
			}
			if (text2 != null)
			{
				this.SetParameter(text, text2);
			}
		}
		private void OnConnectionStringTextChanged(object sender, EventArgs e)
		{
			// Here, valid simply means the displayed connection string is not empty.
			this.RaiseValidityChanged(!string.IsNullOrEmpty(this.connectionStringBox.Text));
		}
		/// <summary>
		/// Lock-free subscribe: combines the handler with a snapshot and retries if another thread
		/// replaced the field between the read and the compare-exchange, so no handler is lost.
		/// </summary>
		internal void AddValidityChanged(DesignEventHandler value)
		{
			DesignEventHandler current = this.validityChanged;
			DesignEventHandler previous;
			do
			{
				previous = current;
				DesignEventHandler combined = (DesignEventHandler)Delegate.Combine(previous, value);
				current = Interlocked.CompareExchange<DesignEventHandler>(ref this.validityChanged, combined, previous);
			}
			while (current != previous);
		}
		/// <summary>
		/// Same retry loop as AddValidityChanged, but removes the handler.
		/// </summary>
		internal void RemoveValidityChanged(DesignEventHandler value)
		{
			DesignEventHandler current = this.validityChanged;
			DesignEventHandler previous;
			do
			{
				previous = current;
				DesignEventHandler remaining = (DesignEventHandler)Delegate.Remove(previous, value);
				current = Interlocked.CompareExchange<DesignEventHandler>(ref this.validityChanged, remaining, previous);
			}
			while (current != previous);
		}
		private void RaiseValidityChanged(bool valid)
		{
			// Copies the field first, so a concurrent unsubscribe cannot set it to null between
			// the check and the call.
			DesignEventHandler handler = this.validityChanged;
			if (handler != null)
			{
				handler(this, new ValidityChangedEventArgs(valid));
			}
		}
		/// <summary>
		/// Same compare-exchange loop as the validity event, applied to settingsChanged.
		/// </summary>
		internal void AddSettingsChanged(EventHandler value)
		{
			EventHandler eventHandler = this.settingsChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler combined = (EventHandler)Delegate.Combine(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.settingsChanged, combined, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		internal void RemoveSettingsChanged(EventHandler value)
		{
			EventHandler eventHandler = this.settingsChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler remaining = (EventHandler)Delegate.Remove(eventHandler2, value);
				eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.settingsChanged, remaining, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		private void RaiseSettingsChanged()
		{
			EventHandler eventHandler = this.settingsChanged;
			if (eventHandler != null)
			{
				eventHandler(this, EventArgs.Empty);
			}
		}
		private void OnSettingsChanged(object sender, EventArgs e)
		{
			this.RaiseSettingsChanged();
		}
		/// <summary>
		/// Builds a keep list and sets Enabled to false on every other control in the parameters
		/// group. The persist checkbox is always kept. The extra controls are also kept when
		/// ShowsExtraControls is true, enabled is true and the persist box is unchecked. No control
		/// is enabled here.
		/// </summary>
		public void SetControlsEnabled(bool enabled)
		{
			List<Control> list = new List<Control>
			{
				this.persistSecurityCheck
			};
			if (this.ShowsExtraControls() && enabled && !this.persistSecurityCheck.Checked)
			{
				list.AddRange(from C in this.GetExtraControls()
				select C);
			}
			foreach (Control item in this.connectionParametersGroup.Controls)
			{
				if (!list.Contains(item))
				{
					item.Enabled = false;
				}
			}
		}
		protected virtual bool ShowsExtraControls()
		{
			return true;
		}
		public DbConnectionStringBuilder GetConnectionStringBuilder()
		{
			return this.connectionStringBuilder;
		}
		public bool GetPersistSecurityInfo()
		{
			return this.persistSecurityCheck.Checked;
		}
		public void SetPersistSecurityInfo(bool value)
		{
			if (this.persistSecurityCheck.Checked != value)
			{
				this.persistSecurityCheck.Checked = value;
			}
		}
		/// <summary>
		/// Returns a new list on each call, so overrides such as the Salesforce designer can append
		/// to it.
		/// </summary>
		protected virtual List<Control> GetExtraControls()
		{
			return new List<Control>
			{
				this.passwordLabel,
				this.passwordBox
			};
		}
		/// <summary>
		/// Runs the editor dialog against the shared builder, and on OK the dialog's result
		/// replaces the whole connection string. If the persist box was checked, the builder's
		/// persist security info key is set to true as well. The box is held checked while
		/// LoadSettings refills the controls from the new string, and it is cleared again afterward
		/// if it was unchecked before.
		/// </summary>
		private void OnWebLoginClick(object sender, EventArgs e)
		{
			using (ConnectionEditorDialog dialog = new ConnectionEditorDialog(this.Vendor, this.GetConnectionStringBuilder()))
			{
				if (dialog.ShowDialog(this.ParentForm) == DialogResult.OK)
				{
					bool @checked = this.persistSecurityCheck.Checked;
					this.connectionStringBuilder.ConnectionString = dialog.b();
					if (@checked)
					{
						this.persistSecurityCheck.Checked = true;
						this.connectionStringBuilder["persist security info"] = true;
					}
					else
					{
						@checked = this.persistSecurityCheck.Checked;
					}
					if (!@checked)
					{
						this.persistSecurityCheck.Checked = true;
					}
					try
					{
						this.LoadSettings();
					}
					finally
					{
						if (!@checked)
						{
							this.persistSecurityCheck.Checked = false;
						}
					}
				}
			}
		}
		/// <summary>
		/// Disposes the designer container only on an explicit dispose, then lets the base release
		/// the controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		protected Label portLabel;
		protected Label passwordLabel;
		protected Label hostLabel;
		protected Label userLabel;
		protected TextBox connectionStringBox;
		protected TextBox passwordBox;
		protected TextBox userIdBox;
		protected NumericUpDown portUpDown;
		protected GroupBox connectionParametersGroup;
		protected Label connectionStringLabel;
		protected ComboBox databaseBox;
		protected Label databaseLabel;
		protected CheckBox persistSecurityCheck;
		protected ComboBox hostBox;
		protected Button webLoginButton;
		/// <summary>
		/// Set only by StartHostScan, so it stays null when no scan has been started.
		/// </summary>
		private Thread hostScanThread;
		/// <summary>
		/// The single builder that every input writes into. GetConnectionStringBuilder hands out
		/// this same instance.
		/// </summary>
		private DbConnectionStringBuilder connectionStringBuilder;
		protected ConnectionManagerBase3 Vendor;
		/// <summary>
		/// True while a derived LoadSettings copies builder values into controls, so
		/// OnParameterChanged does not write them back.
		/// </summary>
		protected bool IsLoading;
		private const int ComboShowDropDownMessage = 335;
		private DesignEventHandler validityChanged;
		private EventHandler settingsChanged;
		protected ToolTip connectionTips;
		/// <summary>
		/// The same text is also written as a literal in the constructor, OnParameterChanged and
		/// ScanHosts.
		/// </summary>
		private const string ScanningMessage = "Scanning the network...";
		private IContainer components;
		protected delegate void HostListUpdater(string host);
	}
}
