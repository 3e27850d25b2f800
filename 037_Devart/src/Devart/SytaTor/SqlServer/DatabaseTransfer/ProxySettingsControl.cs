/*
 * A WinForms user control for choosing the account a step runs under: either an operating-system
 * proxy picked from a drop-down, or a Windows account given by user name and password. The two
 * check edits share radio group 0, so checking one unchecks the other. Each check change toggles
 * read-only on the matching inputs and raises ValidateUserName, as does editing the user name.
 * GetProxies is assigned as the combo's ObjectsGetter and queries msdb through ConnectionSupport.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
	internal class ProxySettingsControl : UserControl
	{
		private System.Windows.Forms.TableLayoutPanel tlpMainPanel;
		private System.Windows.Forms.TableLayoutPanel tlpProxyPanel;
		private DevExpress.XtraEditors.LabelControl lbUser;
		private DevExpress.XtraEditors.TextEdit edUser;
		private DevExpress.XtraEditors.LabelControl lbPassword;
		private DevExpress.XtraEditors.TextEdit edPassword;
		private DevExpress.XtraEditors.CheckEdit chkOperatingSystemProxy;
		private DevExpress.XtraEditors.CheckEdit chkWindowsAccount;
		private Devart.Shell.Controls.ComboBoxWithActiveItem cbOperatingSystemProxy;
		private DevExpress.XtraEditors.GroupControl gbMainGroupControl;

		public ProxySettingsControl()
		{
			this.InitializeComponent();
			// Must follow InitializeComponent, since it overwrites the designer texts of controls
			// created there.
			this.InitializeStrings();
			this.ResetControls();
			this.cbOperatingSystemProxy.ObjectsGetter = GetProxies;
			this.cbOperatingSystemProxy.Properties.ActiveItem = ControlsSR.ComboBoxWithActiveItemRefresh;
		}

		public IDataConnectionSupport ConnectionSupport { get; set; }

		public string Caption
		{
			get { return this.gbMainGroupControl.Text; }
			set { this.gbMainGroupControl.Text = value; }
		}

		public bool OperatingSystemProxyChecked
		{
			get { return this.chkOperatingSystemProxy.Checked; }
			set { this.chkOperatingSystemProxy.Checked = value; }
		}

		public bool WindowsAccountChecked
		{
			get { return this.chkWindowsAccount.Checked; }
			set { this.chkWindowsAccount.Checked = value; }
		}

		public string UserName
		{
			get { return this.edUser.Text; }
			set { this.edUser.Text = value; }
		}

		public string Password
		{
			get { return this.edPassword.Text; }
			set { this.edPassword.Text = value; }
		}

		public string OperatingSystemProxy
		{
			get { return this.cbOperatingSystemProxy.SelectedItem as string; }
			set
			{
				// A value not yet in the list is appended first so SelectedItem can take it, e.g.
				// the default entry right after ResetComboBox clears the list.
				if (!this.cbOperatingSystemProxy.Properties.Items.Contains(value))
				{
					this.cbOperatingSystemProxy.Properties.Items.Add(value);
				}
				this.cbOperatingSystemProxy.SelectedItem = value;
			}
		}

		private const string GetProxiesQuery = "DECLARE @login sysname\r\nSET @login = suser_sname()\r\nEXEC msdb.dbo.sp_help_proxy @subsystem_name = 'CmdExec', @name = @login";

		public event EventHandler ValidateUserName;


		public void ResetControls()
		{
			this.edUser.Text = this.edPassword.Text = string.Empty;
			// Checking the proxy box unchecks the Windows-account box through the shared radio
			// group, whose handler then makes the credential editors read-only.
			this.OperatingSystemProxyChecked = true;
			this.ResetComboBox();
		}

		private void ResetComboBox()
		{
			// After clearing, only the default entry is put back and selected.
			this.cbOperatingSystemProxy.Clear();
			this.OperatingSystemProxy = MsSqlSR.DatabaseTransfer_OperatingSystemProxyDefaultValue;
		}

		private ICollection GetProxies(Boolean force)
		{
			ICollection<string> proxies = new List<string>();
			// The default entry always comes first, so the list holds at least one item even when
			// the query returns no rows.
			proxies.Add(MsSqlSR.DatabaseTransfer_OperatingSystemProxyDefaultValue);
			QueryHelper.ExecuteReader(this.ConnectionSupport, GetProxiesQuery,
				(reader) =>
				{
					while (reader.Read())
						proxies.Add(reader.GetString(1));
				});
			return (ICollection)proxies;
		}

		private void InitializeComponent()
		{
            this.tlpProxyPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tlpMainPanel = new System.Windows.Forms.TableLayoutPanel();
            this.chkWindowsAccount = new DevExpress.XtraEditors.CheckEdit();
            this.lbUser = new DevExpress.XtraEditors.LabelControl();
            this.edUser = new DevExpress.XtraEditors.TextEdit();
            this.lbPassword = new DevExpress.XtraEditors.LabelControl();
            this.edPassword = new DevExpress.XtraEditors.TextEdit();
            this.chkOperatingSystemProxy = new DevExpress.XtraEditors.CheckEdit();
            this.cbOperatingSystemProxy = new Devart.Shell.Controls.ComboBoxWithActiveItem();
            this.gbMainGroupControl = new DevExpress.XtraEditors.GroupControl();
            ((System.ComponentModel.ISupportInitialize)(this.cbOperatingSystemProxy.Properties)).BeginInit();
            this.tlpProxyPanel.SuspendLayout();
            this.tlpMainPanel.SuspendLayout();
            this.gbMainGroupControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkOperatingSystemProxy
            // 
            this.chkOperatingSystemProxy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chkOperatingSystemProxy.Margin = new System.Windows.Forms.Padding(4, 4, 4, 2);
            this.chkOperatingSystemProxy.Checked = true;
            this.chkOperatingSystemProxy.Name = "chkOperatingSystemProxy";
            this.chkOperatingSystemProxy.Properties.AutoWidth = true;
            this.chkOperatingSystemProxy.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
            this.chkOperatingSystemProxy.Properties.RadioGroupIndex = 0;
            this.chkOperatingSystemProxy.Text = "Operating S&ystem Proxy Account";
            this.chkOperatingSystemProxy.TabIndex = 1;
            this.chkOperatingSystemProxy.CheckedChanged += new System.EventHandler(this.chkOperatingSystemProxy_CheckedChanged);
            // 
            // cbOperatingSystemProxy
            // 
            this.cbOperatingSystemProxy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbOperatingSystemProxy.Margin = new System.Windows.Forms.Padding(19, 2, 8, 4);
            this.cbOperatingSystemProxy.Name = "cbOperatingSystemProxy";
            this.cbOperatingSystemProxy.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.cbOperatingSystemProxy.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbOperatingSystemProxy.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbOperatingSystemProxy.TabIndex = 2;
            // 
            // chkWindowsAccount
            // 
            this.chkWindowsAccount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chkWindowsAccount.Margin = new System.Windows.Forms.Padding(4, 4, 4, 2);
            this.chkWindowsAccount.Name = "chkWindowsAccount";
            this.chkWindowsAccount.Properties.AutoWidth = true;
            this.chkWindowsAccount.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
            this.chkWindowsAccount.Properties.RadioGroupIndex = 0;
            this.chkWindowsAccount.Text = "&Windows Account";
            this.chkWindowsAccount.TabIndex = 3;
            this.chkWindowsAccount.CheckedChanged += new System.EventHandler(this.chkWindowsAccount_CheckedChanged);
            // 
            // lbUser
            // 
            this.lbUser.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbUser.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbUser.Margin = new System.Windows.Forms.Padding(4, 2, 2, 4);
            this.lbUser.Name = "lbUser";
            this.lbUser.Text = "&User:";
            this.lbUser.TabIndex = 4;
            // 
            // edUser
            // 
            this.edUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edUser.Margin = new System.Windows.Forms.Padding(2, 2, 4, 4);
            this.edUser.Name = "edUser";
            this.edUser.Properties.ReadOnly = true;
            this.edUser.TabIndex = 5;
            this.edUser.TextChanged += new System.EventHandler(this.edUser_TextChanged);
            // 
            // lbPassword
            // 
            this.lbPassword.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbPassword.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbPassword.Margin = new System.Windows.Forms.Padding(4, 2, 2, 4);
            this.lbPassword.Name = "lbPassword";
            this.lbPassword.Text = "&Password:";
            this.lbPassword.TabIndex = 6;
            // 
            // edPassword
            // 
            this.edPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edPassword.Margin = new System.Windows.Forms.Padding(2, 2, 4, 4);
            this.edPassword.Name = "edPassword";
            this.edPassword.Properties.PasswordChar = '*';
            this.edPassword.Properties.ReadOnly = true;
            this.edPassword.TabIndex = 7;
            // 
            // tlpProxyPanel
            // 
            this.tlpProxyPanel.AutoSize = true;
            this.tlpProxyPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpProxyPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpProxyPanel.Padding = new System.Windows.Forms.Padding(12, 0, 0, 0);
            this.tlpProxyPanel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 4);
            this.tlpProxyPanel.Name = "tlpProxyPanel";
            this.tlpProxyPanel.ColumnCount = 2;
            this.tlpProxyPanel.RowCount = 2;
            this.tlpProxyPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.AutoSize));
            this.tlpProxyPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.AutoSize));
            this.tlpProxyPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(SizeType.AutoSize));
            this.tlpProxyPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(SizeType.Percent, 100f));
            this.tlpProxyPanel.Controls.Add(this.lbUser, 0, 0);
            this.tlpProxyPanel.Controls.Add(this.lbPassword, 0, 1);
            this.tlpProxyPanel.Controls.Add(this.edUser, 1, 0);
            this.tlpProxyPanel.Controls.Add(this.edPassword, 1, 1);
            // 
            // tlpMainPanel
            // 
            this.tlpMainPanel.AutoSize = true;
            this.tlpMainPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpMainPanel.Dock = DockStyle.Fill;
            this.tlpMainPanel.Name = "tlpMainPanel";
            this.tlpMainPanel.ColumnCount = 1;
            this.tlpMainPanel.RowCount = 4;
            this.tlpMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.AutoSize));
            this.tlpMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.AutoSize));
            this.tlpMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(SizeType.AutoSize));
            this.tlpMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(SizeType.AutoSize));
            this.tlpMainPanel.Controls.Add(this.chkOperatingSystemProxy, 0, 0);
            this.tlpMainPanel.Controls.Add(this.cbOperatingSystemProxy, 0, 1);
            this.tlpMainPanel.Controls.Add(this.chkWindowsAccount, 0, 2);
            this.tlpMainPanel.Controls.Add(this.tlpProxyPanel, 0, 3);
            // 
            // gbMainGroupControl
            // 
            this.gbMainGroupControl.AutoSize = true;
            this.gbMainGroupControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.gbMainGroupControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbMainGroupControl.Name = "gbMainGroupControl";
            this.gbMainGroupControl.Controls.Add(this.tlpMainPanel);
            // 
            // ProxySettingsControl
            // 
            this.Name = "ProxySettingsControl";
            this.Controls.Add(this.gbMainGroupControl);
            ((System.ComponentModel.ISupportInitialize)(this.cbOperatingSystemProxy.Properties)).EndInit();
            this.tlpProxyPanel.ResumeLayout();
            this.tlpMainPanel.ResumeLayout();
            this.gbMainGroupControl.ResumeLayout();
            this.ResumeLayout();
		}	

		private void InitializeStrings()
		{
            this.lbUser.Text = MsSqlRes.ProxySettingsControl_lbUser_Text;
            this.lbPassword.Text = MsSqlRes.ProxySettingsControl_lbPassword_Text;
            this.chkOperatingSystemProxy.Text = MsSqlRes.ProxySettingsControl_chkOperatingSystemProxy_Text;
            this.chkWindowsAccount.Text = MsSqlRes.ProxySettingsControl_chkWindowsAccount_Text;
		}

		private void edUser_TextChanged(object sender, EventArgs e)
		{
			// Host code subscribes here to re-check the entered credentials; this control is
			// passed as sender.
			if (this.ValidateUserName != null)
				this.ValidateUserName(this, EventArgs.Empty);
		}

		private void chkOperatingSystemProxy_CheckedChanged(object sender, EventArgs e)
		{
			// The proxy drop-down is editable only while its check box is checked.
			this.cbOperatingSystemProxy.Properties.ReadOnly = !this.chkOperatingSystemProxy.Checked;

			if (this.ValidateUserName != null)
				this.ValidateUserName(this, EventArgs.Empty);
		}

		private void chkWindowsAccount_CheckedChanged(object sender, EventArgs e)
		{
			// User and password stay read-only unless the Windows-account option is checked.
			this.edUser.Properties.ReadOnly = this.edPassword.Properties.ReadOnly = !this.chkWindowsAccount.Checked;

			if (this.ValidateUserName != null)
				this.ValidateUserName(this, EventArgs.Empty);
		}
	}
}
