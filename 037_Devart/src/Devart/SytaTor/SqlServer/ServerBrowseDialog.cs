/*
 * Lets the user pick a SQL Server name, either from instances installed on this machine or from
 * servers found on the network. Local instances are read from the registry when the dialog is
 * built. Network servers are restored from a registry subkey through the base dialog's registry
 * hooks, replaced when an asynchronous enumeration completes, and written back only after such a
 * replacement. Refresh subscribes to the operation and registers it once; closing undoes both. OK
 * copies the selected item of the active tab into ServerName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.SytaTor;
using Microsoft.Win32;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;

namespace Devart.SytaTor.SqlServer
{
	internal class ServerBrowseDialog : SizeableDialog
	{
		public ServerBrowseDialog()
		{
			this.InitializeComponent();
			this.LocalizeComponent();
			this.UpdateButtons();
			// The spinner and the loading label are drawn over the network list, so they take its
			// background color to blend in.
			this.refreshCircle.BackColor = this.listNetworkServers.BackColor;
			this.lbLoading.BackColor = this.listNetworkServers.BackColor;
			base.LayoutInfo = LayoutInfo.IsMinSizeConstraint | LayoutInfo.IsMaxSizeConstraint | LayoutInfo.IsSizeConstraint;
			this.serversOperation = new ServerEnumerationOperation(this);
			this.networkServers = new List<string>();
			string[] localServers = ServerBrowseDialog.GetLocalServers();
			if (localServers != null)
			{
				this.listLocalServers.Items.AddRange(localServers);
			}
			this.HelpKeyword = HelpKeywords.ServerBrowseDialog;
		}

		/// <summary>
		/// Null until OK is pressed; OK with no selection on the active tab leaves it empty.
		/// </summary>
		public string ServerName
		{
			get
			{
				return this.serverName;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Handlers and registration exist only after the first Refresh, so they are removed
			// only in that case.
			if (this.operationRegistered)
			{
				this.serversOperation.Completed -= new EventHandler<AsyncOperationEventArgs>(this.OnOperationCompleted);
				this.serversOperation.Done -= new EventHandler<AsyncOperationEventArgs>(this.OnOperationDone);
				ServiceManager.AsyncOperations.UnregisterOperation(this.serversOperation);
			}
			base.OnClosing(e);
		}

		protected override void SaveRegistryAdditionalInfo(RegistryKey rk)
		{
			// The stored list is rewritten only after an enumeration has completed. The subkey is
			// deleted whenever the key has any subkey, then rebuilt with each server as a value
			// name holding empty data.
			if (this.networkServersChanged)
			{
				if (rk.SubKeyCount > 0)
				{
					rk.DeleteSubKey("Network Servers\\");
				}
				RegistryKey registryKey = rk.CreateSubKey("Network Servers\\");
				if (registryKey != null)
				{
					for (int i = 0; i < this.networkServers.Count; i++)
					{
						registryKey.SetValue(this.networkServers[i], string.Empty, RegistryValueKind.String);
					}
					registryKey.Close();
				}
			}
		}

		protected override void LoadRegistryAdditionalInfo(RegistryKey rk)
		{
			string[] savedServers = null;
			RegistryKey registryKey = rk.OpenSubKey("Network Servers\\");
			if (registryKey != null)
			{
				if (registryKey.ValueCount > 0)
				{
					// Server names are the value names; the value data is ignored. Loading does
					// not set networkServersChanged, so closing without a refresh writes nothing
					// back.
					savedServers = registryKey.GetValueNames();
					this.networkServers.AddRange(savedServers);
					this.listNetworkServers.Items.AddRange(savedServers);
				}
				registryKey.Close();
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			this.UpdateLoadingPosition();
		}

		private void UpdateButtons()
		{
			// OK is enabled only when the list on the visible tab has a selection.
			this.btnOk.Enabled = ((this.tcServers.SelectedTabPage == this.tpLocalServers) ? (this.listLocalServers.SelectedIndex > -1) : (this.listNetworkServers.SelectedIndex > -1));
		}

		private void UpdateLoadingPosition()
		{
			// Centers the spinner over the list, 5 px above center, with the label 3 px below it.
			// For example, a list width of 344 and a spinner width of 30 give Left = list.Left +
			// 157.
			this.refreshCircle.Left = this.listNetworkServers.Left + (this.listNetworkServers.Width - this.refreshCircle.Width) / 2;
			this.refreshCircle.Top = this.listNetworkServers.Top + (this.listNetworkServers.Height - this.refreshCircle.Height) / 2 - 5;
			this.lbLoading.Top = this.refreshCircle.Top + this.refreshCircle.Height + 3;
			this.lbLoading.Left = this.refreshCircle.Left + this.refreshCircle.Width / 2 - this.lbLoading.Width / 2 + 5;
		}

		private void CancelOperation()
		{
			if (!this.serversOperation.IsDone)
			{
				this.serversOperation.Cancel();
			}
		}

		private static string[] GetLocalServers()
		{
			List<string> servers = new List<string>(2);
			// On 64-bit Windows both registry views are read, so 32-bit and 64-bit installs both
			// appear. The 32-bit results come first, each group is sorted on its own, and
			// duplicates are kept.
			if (WinUtils.IsUnderWin64())
			{
				string[] instances = ServerBrowseDialog.GetInstalledInstances("SOFTWARE\\Microsoft\\Microsoft SQL Server\\", RegistryView.Registry32);
				if (instances != null && instances.Length > 0)
				{
					servers.AddRange(instances);
				}
				instances = ServerBrowseDialog.GetInstalledInstances("SOFTWARE\\Microsoft\\Microsoft SQL Server\\", RegistryView.Registry64);
				if (instances != null && instances.Length > 0)
				{
					servers.AddRange(instances);
				}
			}
			else
			{
				string[] instances = ServerBrowseDialog.GetInstalledInstances("SOFTWARE\\Microsoft\\Microsoft SQL Server\\", RegistryView.Default);
				if (instances != null && instances.Length > 0)
				{
					servers.AddRange(instances);
				}
			}
			return servers.ToArray();
		}

		/// <summary>
		/// Returns null when the key or the InstalledInstances value is missing, when the value is
		/// not a string array, or when any exception occurs. For example, on machine HOST the
		/// entries {"MSSQLSERVER", "SQLEXPRESS"} become {"HOST", "HOST\SQLEXPRESS"}.
		/// </summary>
		private static string[] GetInstalledInstances(string keyName, RegistryView view)
		{
			string[] instances = null;
			IntPtr keyHandle = IntPtr.Zero;
			try
			{
				keyHandle = RegistryUtils.RegOpenKey(RegistryHive.LocalMachine, keyName, view);
				if (keyHandle != IntPtr.Zero)
				{
					instances = (RegistryUtils.RegQueryValue(keyHandle, "InstalledInstances", null) as string[]);
					if (instances != null && instances.Length > 0)
					{
						string machineName = Environment.MachineName;
						for (int i = 0; i < instances.Length; i++)
						{
							instances[i] = (instances[i].Equals("MSSQLSERVER", StringComparison.OrdinalIgnoreCase) ? machineName : (machineName + "\\" + instances[i]));
						}
						Array.Sort<string>(instances);
					}
				}
			}
			catch
			{
			}
			finally
			{
				// The native key handle is closed even when reading the value throws.
				if (keyHandle != IntPtr.Zero)
				{
					RegistryUtils.CloseKey(keyHandle);
				}
			}
			return instances;
		}

		#region InitializeComponent

		private void InitializeComponent()
		{
			this.tcServers = new DevExpress.XtraTab.XtraTabControl();
			this.tpLocalServers = new DevExpress.XtraTab.XtraTabPage();
			this.listLocalServers = new DevExpress.XtraEditors.ListBoxControl();
			this.lbLocalServers = new DevExpress.XtraEditors.LabelControl();
			this.tpNetworkServers = new DevExpress.XtraTab.XtraTabPage();
			this.refreshCircle = new Devart.Shell.Controls.LoadingCircle();
			this.lbLoading = new DevExpress.XtraEditors.LabelControl();
			this.tlpNetworkServers = new System.Windows.Forms.TableLayoutPanel();
			this.btnRefresh = new DevExpress.XtraEditors.SimpleButton();
			this.lbNetworkServers = new DevExpress.XtraEditors.LabelControl();
			this.listNetworkServers = new DevExpress.XtraEditors.ListBoxControl();
			this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
			this.btnOk = new DevExpress.XtraEditors.SimpleButton();
			this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.tcServers)).BeginInit();
			this.tcServers.SuspendLayout();
			this.tpLocalServers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.listLocalServers)).BeginInit();
			this.tpNetworkServers.SuspendLayout();
			this.tlpNetworkServers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.listNetworkServers)).BeginInit();
			this.tlpLayout.SuspendLayout();
			base.SuspendLayout();
			this.tcServers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right));
			this.tlpLayout.SetColumnSpan(this.tcServers, 2);
			this.tcServers.Location = new System.Drawing.Point(0, 0);
			this.tcServers.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.tcServers.Name = "tcServers";
			this.tcServers.SelectedTabPage = this.tpLocalServers;
			this.tcServers.Size = new System.Drawing.Size(366, 346);
			this.tcServers.TabIndex = 0;
			this.tcServers.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[]
			{
				this.tpLocalServers,
				this.tpNetworkServers
			});
			this.tcServers.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.tcServers_SelectedPageChanged);
			this.tpLocalServers.Appearance.PageClient.BackColor = System.Drawing.SystemColors.Control;
			this.tpLocalServers.Appearance.PageClient.Options.UseBackColor = true;
			this.tpLocalServers.Controls.Add(this.listLocalServers);
			this.tpLocalServers.Controls.Add(this.lbLocalServers);
			this.tpLocalServers.Name = "tpLocalServers";
			this.tpLocalServers.Padding = new System.Windows.Forms.Padding(8);
			this.tpLocalServers.Size = new System.Drawing.Size(360, 315);
			this.tpLocalServers.Text = "Local Servers";
			this.listLocalServers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listLocalServers.Location = new System.Drawing.Point(8, 36);
			this.listLocalServers.Name = "listLocalServers";
			this.listLocalServers.Size = new System.Drawing.Size(344, 271);
			this.listLocalServers.TabIndex = 1;
			this.listLocalServers.SelectedIndexChanged += new System.EventHandler(this.list_SelectedIndexChanged);
			this.listLocalServers.DoubleClick += new System.EventHandler(this.list_DoubleClick);
			this.lbLocalServers.Dock = System.Windows.Forms.DockStyle.Top;
			this.lbLocalServers.Location = new System.Drawing.Point(8, 8);
			this.lbLocalServers.Name = "lbLocalServers";
			this.lbLocalServers.Padding = new System.Windows.Forms.Padding(0, 4, 0, 8);
			this.lbLocalServers.Size = new System.Drawing.Size(180, 28);
			this.lbLocalServers.TabIndex = 0;
			this.lbLocalServers.Text = "&Select the server to connect to:";
			this.tpNetworkServers.Appearance.PageClient.BackColor = System.Drawing.SystemColors.Control;
			this.tpNetworkServers.Appearance.PageClient.Options.UseBackColor = true;
			this.tpNetworkServers.Controls.Add(this.refreshCircle);
			this.tpNetworkServers.Controls.Add(this.lbLoading);
			this.tpNetworkServers.Controls.Add(this.tlpNetworkServers);
			this.tpNetworkServers.Name = "tpNetworkServers";
			this.tpNetworkServers.Padding = new System.Windows.Forms.Padding(8);
			this.tpNetworkServers.Size = new System.Drawing.Size(360, 315);
			this.tpNetworkServers.Text = "Network Servers";
			this.refreshCircle.Active = false;
			this.refreshCircle.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.refreshCircle.BackColor = System.Drawing.Color.Transparent;
			this.refreshCircle.InnerCircleRadius = 7;
			this.refreshCircle.Location = new System.Drawing.Point(137, 121);
			this.refreshCircle.Name = "refreshCircle";
			this.refreshCircle.NumberSpoke = 13;
			this.refreshCircle.OuterCircleRadius = 12;
			this.refreshCircle.RotationSpeed = 50;
			this.refreshCircle.Size = new System.Drawing.Size(30, 30);
			this.refreshCircle.SpokeThickness = 2;
			this.refreshCircle.TabIndex = 26;
			this.refreshCircle.Visible = false;
			this.lbLoading.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.lbLoading.Location = new System.Drawing.Point(137, 121);
			this.lbLoading.Name = "lbLoading";
			this.lbLoading.Size = new System.Drawing.Size(79, 16);
			this.lbLoading.TabIndex = 27;
			this.lbLoading.Text = "Please Wait...";
			this.lbLoading.Visible = false;
			this.tlpNetworkServers.ColumnCount = 1;
			this.tlpNetworkServers.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.tlpNetworkServers.Controls.Add(this.btnRefresh, 0, 2);
			this.tlpNetworkServers.Controls.Add(this.lbNetworkServers, 0, 0);
			this.tlpNetworkServers.Controls.Add(this.listNetworkServers, 0, 1);
			this.tlpNetworkServers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpNetworkServers.Location = new System.Drawing.Point(8, 8);
			this.tlpNetworkServers.Name = "tlpNetworkServers";
			this.tlpNetworkServers.RowCount = 3;
			this.tlpNetworkServers.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpNetworkServers.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.tlpNetworkServers.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpNetworkServers.Size = new System.Drawing.Size(344, 299);
			this.tlpNetworkServers.TabIndex = 28;
			this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.btnRefresh.Location = new System.Drawing.Point(0, 276);
			this.btnRefresh.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(75, 23);
			this.btnRefresh.TabIndex = 2;
			this.btnRefresh.Text = "&Refresh";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			this.lbNetworkServers.Location = new System.Drawing.Point(0, 4);
			this.lbNetworkServers.Margin = new System.Windows.Forms.Padding(0, 4, 0, 8);
			this.lbNetworkServers.Name = "lbNetworkServers";
			this.lbNetworkServers.Size = new System.Drawing.Size(257, 16);
			this.lbNetworkServers.TabIndex = 0;
			this.lbNetworkServers.Text = "Select a SQL Server &instance in the network:";
			this.listNetworkServers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right));
			this.listNetworkServers.Location = new System.Drawing.Point(0, 28);
			this.listNetworkServers.Margin = new System.Windows.Forms.Padding(0);
			this.listNetworkServers.Name = "listNetworkServers";
			this.listNetworkServers.Size = new System.Drawing.Size(344, 240);
			this.listNetworkServers.TabIndex = 1;
			this.listNetworkServers.SelectedIndexChanged += new System.EventHandler(this.list_SelectedIndexChanged);
			this.listNetworkServers.DoubleClick += new System.EventHandler(this.list_DoubleClick);
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(291, 354);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(0);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btnOk.Location = new System.Drawing.Point(208, 354);
			this.btnOk.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "&OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			this.tlpLayout.ColumnCount = 2;
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpLayout.Controls.Add(this.btnOk, 0, 1);
			this.tlpLayout.Controls.Add(this.tcServers, 0, 0);
			this.tlpLayout.Controls.Add(this.btnCancel, 1, 1);
			this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpLayout.Location = new System.Drawing.Point(8, 8);
			this.tlpLayout.Name = "tlpLayout";
			this.tlpLayout.RowCount = 2;
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.Size = new System.Drawing.Size(366, 377);
			this.tlpLayout.TabIndex = 3;
			base.AcceptButton = this.btnOk;
			base.CancelButton = this.btnCancel;
			base.ClientSize = new System.Drawing.Size(382, 393);
			base.Controls.Add(this.tlpLayout);
			base.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			base.MinimumSize = new System.Drawing.Size(310, 340);
			base.Name = "ServerBrowseDialog";
			base.Padding = new System.Windows.Forms.Padding(8);
			base.Text = "Browse for Servers";
			((System.ComponentModel.ISupportInitialize)(this.tcServers)).EndInit();
			this.tcServers.ResumeLayout(false);
			this.tpLocalServers.ResumeLayout(false);
			this.tpLocalServers.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.listLocalServers)).EndInit();
			this.tpNetworkServers.ResumeLayout(false);
			this.tpNetworkServers.PerformLayout();
			this.tlpNetworkServers.ResumeLayout(false);
			this.tlpNetworkServers.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.listNetworkServers)).EndInit();
			this.tlpLayout.ResumeLayout(false);
			base.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Runs after InitializeComponent, so these resource strings replace the designer texts.
		/// </summary>
		private void LocalizeComponent()
		{
			this.lbLoading.Text = MsSqlRes.ServerBrowseDialog_lbLoading_Text;
			this.btnCancel.Text = MsSqlRes.ServerBrowseDialog_btnCancel_Text;
			this.btnOk.Text = MsSqlRes.ServerBrowseDialog_btnOk_Text;
			this.lbLocalServers.Text = MsSqlRes.ServerBrowseDialog_lbLocalServers_Text;
			this.lbNetworkServers.Text = MsSqlRes.ServerBrowseDialog_lbNetworkServers_Text;
			this.btnRefresh.Text = MsSqlRes.ServerBrowseDialog_btnRefresh_Text;
			this.Text = MsSqlRes.ServerBrowseDialog_this_Text;
			this.tpLocalServers.Text = MsSqlRes.ServerBrowseDialog_tpLocalServers_Text;
			this.tpNetworkServers.Text = MsSqlRes.ServerBrowseDialog_tpNetworkServers_Text;
		}
		
		/// <summary>
		/// Returns the network tab to its idle state: the spinner and label are hidden and Refresh
		/// is enabled again.
		/// </summary>
		private void OnOperationDone(object sender, AsyncOperationEventArgs e)
		{
			this.refreshCircle.Active = false;
			this.refreshCircle.Visible = false;
			this.lbLoading.Visible = false;
			this.btnRefresh.Enabled = true;
		}

		private void OnOperationCompleted(object sender, AsyncOperationEventArgs e)
		{
			// Marks the list as changed so that SaveRegistryAdditionalInfo rewrites the stored
			// servers.
			this.networkServersChanged = true;
			this.networkServers.Clear();
			foreach (string value in this.serversOperation.Servers)
			{
				this.networkServers.Add(value);
				this.listNetworkServers.Items.Add(value);
			}
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			// Refresh stays disabled until OnOperationDone enables it again. The list is emptied
			// at once, so UpdateButtons turns OK off while on this tab.
			this.btnRefresh.Enabled = false;
			this.listNetworkServers.Items.Clear();
			this.UpdateButtons();
			// Event handlers are attached and the operation is registered only once for the
			// dialog's lifetime, however many times Refresh is clicked.
			if (!this.operationRegistered)
			{
				this.operationRegistered = true;
				this.serversOperation.Completed += new EventHandler<AsyncOperationEventArgs>(this.OnOperationCompleted);
				this.serversOperation.Done += new EventHandler<AsyncOperationEventArgs>(this.OnOperationDone);
				ServiceManager.AsyncOperations.RegisterOperation(this.serversOperation);
			}
			this.UpdateLoadingPosition();
			this.refreshCircle.Active = true;
			this.refreshCircle.Visible = true;
			this.lbLoading.Visible = true;
			this.serversOperation.Start(false);
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// Stops a running enumeration before the dialog closes with a result.
			this.CancelOperation();
			this.serverName = string.Empty;
			if (this.tcServers.SelectedTabPage == this.tpLocalServers)
			{
				if (this.listLocalServers.SelectedIndex > -1)
				{
					this.serverName = (string)this.listLocalServers.SelectedItem;
				}
			}
			else if (this.listNetworkServers.SelectedIndex > -1)
			{
				this.serverName = (string)this.listNetworkServers.SelectedItem;
			}
			this.DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.CancelOperation();
		}

		private void list_DoubleClick(object sender, EventArgs e)
		{
			// A double-click acts as OK only when OK is enabled, that is, when the active list has
			// a selection.
			if (this.btnOk.Enabled)
			{
				this.btnOk_Click( this.btnOk, new EventArgs());
			}
		}

		private void list_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.UpdateButtons();
		}

		private void tcServers_SelectedPageChanged(object sender, TabPageChangedEventArgs e)
		{
			this.UpdateButtons();
		}

		private IContainer components;

		private XtraTabControl tcServers;

		private XtraTabPage tpLocalServers;

		private XtraTabPage tpNetworkServers;

		private SimpleButton btnCancel;

		private SimpleButton btnOk;

		private ListBoxControl listLocalServers;

		private ListBoxControl listNetworkServers;

		private LabelControl lbLocalServers;

		private LabelControl lbNetworkServers;

		private SimpleButton btnRefresh;

		private LabelControl lbLoading;

		private LoadingCircle refreshCircle;

		/// <summary>
		/// Created in the constructor with this dialog as its argument; it supplies Servers to
		/// OnOperationCompleted.
		/// </summary>
		private ServerEnumerationOperation serversOperation;

		private bool operationRegistered;

		private string serverName;

		/// <summary>
		/// Mirrors the network list box contents and is the source written to the registry on save.
		/// </summary>
		private List<string> networkServers;

		private TableLayoutPanel tlpLayout;

		private TableLayoutPanel tlpNetworkServers;

		private bool networkServersChanged;
	}
}
