/*
 * Shows a SQL Server connect dialog. The form fills an authentication control from a connection
 * string builder, lets the user pick an authentication mode, user, password and database, then
 * writes those choices back into the builder. SqlConnectForm registers one authentication group
 * under the key "General" and reaches its SqlServerAuthenticationControl through that key; the
 * overrides that use it skip their work when the key is absent. The control maps four combo items
 * to SqlAuthenticationMethod values and enables the user and password fields only for modes that
 * send credentials. It keeps a list of recent users in the current user's registry, loaded when
 * the controls are filled and saved when Connect is clicked. Database edits are forwarded as
 * DatabaseChanged so the form can refresh its second info line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.Data.SqlServer;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.SqlServer
{
	public class SqlConnectForm : ConnectFormBase
	{
		private Container components;

		public SqlConnectForm()
		{
			InitializeComponent();
			InitializeStrings();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns null when no group is registered under "General", and callers below treat that
		/// as nothing to do.
		/// </summary>
		private SqlServerAuthenticationControl AuthenticationControl
		{
			get
			{
				if (AuthenticationGroups.ContainsKey("General"))
					return (SqlServerAuthenticationControl) AuthenticationGroups["General"];
				return null;
			}
		}

		/// <summary>
		/// A child may toggle only if both the base and the authentication control allow it; with
		/// no control the answer is false.
		/// </summary>
		protected override bool CanChangeEnabled(Control child)
		{
			if (!base.CanChangeEnabled(child))
				return false;

			SqlServerAuthenticationControl control = AuthenticationControl;
			return control != null && control.CanChangeEnabled(child);
		}

		/// <summary>
		/// Left empty, so no focus change happens after a connection error.
		/// </summary>
		protected override void AdjustFocusAfterError(Exception exception)
		{
		}

		protected override void FillControls(IDataConnectionSupport connectionSupport, System.Data.Common.DbConnectionStringBuilder connectionStringBuilder)
		{
			SqlConnectionStringBuilder sqlConnectionStringBuilder = (SqlConnectionStringBuilder)connectionStringBuilder;

			// This must come first, because AuthenticationControl only finds the control once the
			// "General" group exists.
			AddAuthenticationGroup("General", string.Empty, MsSqlRes.SqlDataConnectionEditor_lbUser_Text,
				MsSqlSR.ConnectForm_GeneralPassword, sqlConnectionStringBuilder.UserID);

			SqlServerAuthenticationControl authenticationControl = AuthenticationControl;
			if (authenticationControl != null)
			{
				authenticationControl.Database = sqlConnectionStringBuilder.InitialCatalog;

				authenticationControl.Authentication = sqlConnectionStringBuilder.Authentication;
				// With no explicit Authentication keyword, Integrated Security picks the mode:
				// "Integrated Security=True" selects the Windows item (NotSpecified), anything
				// else selects SQL Server login.
				if (sqlConnectionStringBuilder.Authentication == SqlAuthenticationMethod.NotSpecified)
				{
					authenticationControl.Authentication = sqlConnectionStringBuilder.IntegratedSecurity ? SqlAuthenticationMethod.NotSpecified : SqlAuthenticationMethod.SqlServer;
				}
				else
				{
					authenticationControl.Authentication = sqlConnectionStringBuilder.Authentication;
				}

				// Keeps the form's second info line in step with edits to the database box.
				authenticationControl.DatabaseChanged += AuthenticationControl_DatabaseChanged;

				// Seeds the user list with the user ID just passed to AddAuthenticationGroup,
				// followed by the stored recent users.
				authenticationControl.LoadUsers();
				authenticationControl.CorrectControls();
			}
		}

		protected override AuthenticationControl CreateAuthenticationControl()
		{
			return new SqlServerAuthenticationControl();
		}

		protected override string[] GetInfoLines(IDataConnectionSupport connectionSupport)
		{
			// Parses the stored connection string, not the dialog fields; an empty catalog is
			// shown as the default-database text.
			SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(connectionSupport.ConnectionString);
			return new[]
			{
				string.Format(System.Globalization.CultureInfo.CurrentCulture, MsSqlSR.ConnectForm_InfoLine1, csb.DataSource),
				string.Format(System.Globalization.CultureInfo.CurrentCulture, MsSqlSR.ConnectForm_InfoLine2,
					string.IsNullOrEmpty(csb.InitialCatalog) ? MsSqlSR.DatabaseMainPageDefault : csb.InitialCatalog),
			};
		}

		protected override void BuildConnectionString(System.Data.Common.DbConnectionStringBuilder connectionStringBuilder)
		{
			SqlConnectionStringBuilder sqlConnectionStringBuilder = (SqlConnectionStringBuilder)connectionStringBuilder;
			SqlServerAuthenticationControl authenticationControl = AuthenticationControl;
			if (authenticationControl == null)
				return;

			// Empty fields leave the builder's existing values in place, so clearing a box does
			// not remove a stored user ID, password or catalog.
			if (!string.IsNullOrEmpty(authenticationControl.User))
				sqlConnectionStringBuilder.UserID = authenticationControl.User;
			if (!string.IsNullOrEmpty(authenticationControl.Password))
				sqlConnectionStringBuilder.Password = authenticationControl.Password;
			if (!string.IsNullOrEmpty(authenticationControl.Database))
				sqlConnectionStringBuilder.InitialCatalog = authenticationControl.Database;

			// Windows mode removes the Authentication and Password keywords and turns on
			// Integrated Security; any User ID is left as is.
			if (authenticationControl.Authentication == SqlAuthenticationMethod.NotSpecified)
			{
				sqlConnectionStringBuilder.Remove("Authentication");
				sqlConnectionStringBuilder.Remove("Password");
				sqlConnectionStringBuilder.IntegratedSecurity = true;
			}
			else
			{
				sqlConnectionStringBuilder.IntegratedSecurity = false;

				// SQL Server login sends user and password with Integrated Security off and no
				// Authentication keyword, returning before Authentication is assigned.
				if (authenticationControl.Authentication == SqlAuthenticationMethod.SqlServer)
				{
					sqlConnectionStringBuilder.Remove("Authentication");
					return;
				}
				// Active Directory Integrated drops User ID and Password, while Active Directory
				// Password keeps both; both modes then get the explicit Authentication keyword.
				if (authenticationControl.Authentication == SqlAuthenticationMethod.ActiveDirectoryIntegrated)
				{
					sqlConnectionStringBuilder.Remove("User ID");
					sqlConnectionStringBuilder.Remove("Password");
				}

				sqlConnectionStringBuilder.Authentication = authenticationControl.Authentication;
			}
		}

		protected override void OnHelpRequested(HelpEventArgs e)
		{
			// Marks F1 handled according to the help call's result, then still passes the event to
			// the base.
			e.Handled = MiscUtils.ShowHelpFromF1Keyword(Devart.SytaTor.HelpKeywords.ConnectionPrompt);
			base.OnHelpRequested(e);
		}

		/// <summary>
		/// Sets English defaults and wires the Connect click; InitializeStrings runs after this and
		/// replaces the texts with resource strings.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelSize.Width = 320;
			this.btConnect.Text = "&Connect";
			this.btConnect.Click += btConnect_Click;
			this.btCancel.Text = "Cancel";
			this.Name = "SqlConnectForm";
			this.Text = "Connect to SQL Database";
		}

		private void InitializeStrings()
		{
			this.Text = MsSqlRes.SqlConnectForm_this_Text;
			this.btConnect.Text = MsSqlRes.SqlConnectForm_btConnect_Text;
			this.btCancel.Text = MsSqlRes.SqlConnectForm_btCancel_Text;
		}

		#region Event Handlers

		private void AuthenticationControl_DatabaseChanged(object sender, EventArgs e)
		{
			DevExpress.XtraEditors.TextEdit textEdit = (DevExpress.XtraEditors.TextEdit) sender;
			SetInfoLine2(string.Format(System.Globalization.CultureInfo.CurrentCulture,
				MsSqlSR.ConnectForm_InfoLine2,
				string.IsNullOrEmpty(textEdit.Text) ? MsSqlSR.DatabaseMainPageDefault : textEdit.Text));
		}

		private void btConnect_Click(object sender, EventArgs e)
		{
			// Stores the entered user in the recent-users list when Connect is clicked.
			AuthenticationControl.SaveUsers();
		}

		#endregion
	}

	#region SqlServerAuthenticationControl

	internal class SqlServerAuthenticationControl : AuthenticationControl
	{
		/// <summary>
		/// Combo item pairing a display name with an authentication method; ToString supplies the
		/// text the combo shows.
		/// </summary>
		private class AuthenticationItem
		{
			#region Constructor
			public AuthenticationItem(string name, SqlAuthenticationMethod authenticationMethod)
			{
				Name = name;
				SqlAuthenticationMethod = authenticationMethod;
			}
			#endregion

			#region Properties
			public string Name { get; }

			public SqlAuthenticationMethod SqlAuthenticationMethod { get; }
			#endregion

			#region Methods
			public override string ToString()
			{
				return Name;
			}
			#endregion
		}

		#region Control Fields
		private DevExpress.XtraEditors.LabelControl lbAuthentication;
		private DevExpress.XtraEditors.ComboBoxEdit cbAuthentication;
		private DevExpress.XtraEditors.TextEdit edDatabase;
		private DevExpress.XtraEditors.LabelControl lbDatabase;
		private DevExpress.XtraEditors.ComboBoxEdit cbUser;

		/// <summary>
		/// standardAuthUser remembers the user typed for credential modes so it can be restored
		/// after switching away from a Windows-style mode; winAuthUser caches the logged-on name.
		/// </summary>
		private string standardAuthUser;
		private string winAuthUser;
		private readonly MruList mruUser = new MruList();
		private readonly AuthenticationItem authenticationItemActiveDirectoryIntegrated;
		private readonly AuthenticationItem authenticationItemActiveDirectoryPassword;
		private readonly AuthenticationItem authenticationItemNotSpecified;
		private readonly AuthenticationItem authenticationItemSqlPassword;
		#endregion

		#region Consructor
		/// <summary>
		/// The base layout is cleared so InitializeComponent can re-add the base's user and
		/// password controls in this control's four-row order. The items are then added and Windows
		/// is selected as the default.
		/// </summary>
		public SqlServerAuthenticationControl()
		{
			tlpLayout.Controls.Clear();
			InitializeComponent();

			InitializeStrings();

			this.authenticationItemActiveDirectoryIntegrated = new AuthenticationItem(MsSqlSR.AuthenticationActiveDirectoryIntegrated, SqlAuthenticationMethod.ActiveDirectoryIntegrated);
			this.authenticationItemActiveDirectoryPassword = new AuthenticationItem(MsSqlSR.AuthenticationActiveDirectoryPassword, SqlAuthenticationMethod.ActiveDirectoryPassword);
			this.authenticationItemNotSpecified = new AuthenticationItem(MsSqlSR.AuthenticationWindows, SqlAuthenticationMethod.NotSpecified);
			this.authenticationItemSqlPassword = new AuthenticationItem(MsSqlSR.AuthenticationSqlServer, SqlAuthenticationMethod.SqlServer);

			this.cbAuthentication.Properties.Items.Add(this.authenticationItemNotSpecified);
			this.cbAuthentication.Properties.Items.Add(this.authenticationItemSqlPassword);
			this.cbAuthentication.Properties.Items.Add(this.authenticationItemActiveDirectoryPassword);
			this.cbAuthentication.Properties.Items.Add(this.authenticationItemActiveDirectoryIntegrated);

			this.cbAuthentication.SelectedItem = this.authenticationItemNotSpecified;
		}
		#endregion

		#region Properties

		/// <summary>
		/// The setter also records the value as standardAuthUser, so a user loaded from the
		/// connection string comes back after a switch to Windows and back.
		/// </summary>
		public override string User
		{
			get { return cbUser.Text; }
			set
			{
				cbUser.Text = this.standardAuthUser = value;
			}
		}

		public string Database
		{
			get { return edDatabase.Text; }
			set 
			{
				edDatabase.Text = value;
			}
		}

		/// <summary>
		/// The getter casts the selected item; the setter ignores any method other than the four
		/// listed, leaving the selection unchanged.
		/// </summary>
		public SqlAuthenticationMethod Authentication
		{
			get
			{
				return ((AuthenticationItem) this.cbAuthentication.SelectedItem).SqlAuthenticationMethod;
			}
			set
			{
				if (value == SqlAuthenticationMethod.NotSpecified)
				{
					this.cbAuthentication.SelectedItem = this.authenticationItemNotSpecified;
				}
				else if (value == SqlAuthenticationMethod.SqlServer)
				{
					this.cbAuthentication.SelectedItem = this.authenticationItemSqlPassword;
				}
				else if (value == SqlAuthenticationMethod.ActiveDirectoryPassword)
				{
					this.cbAuthentication.SelectedItem = this.authenticationItemActiveDirectoryPassword;
				}
				else if (value == SqlAuthenticationMethod.ActiveDirectoryIntegrated)
				{
					this.cbAuthentication.SelectedItem = this.authenticationItemActiveDirectoryIntegrated;
				}
			}
		}

		/// <summary>
		/// Fetched lazily and fetched again while it is still empty.
		/// </summary>
		private string WinAuthUser
		{
			get
			{
				if (string.IsNullOrEmpty(winAuthUser))
					winAuthUser = WinUtils.GetLoggedUserName();
				return winAuthUser;
			}
		}
		#endregion

		#region Methods

		#region Internal Methods
		
		/// <summary>
		/// The user and password labels and editors may toggle only under SQL Server login; every
		/// other child may always toggle.
		/// </summary>
		public bool CanChangeEnabled(Control child)
		{
			return cbAuthentication.SelectedItem == authenticationItemSqlPassword || ((child != lbUser) && (child != lbPassword) && (child != cbUser) && (child != edPassword));
		}
		#endregion

		/// <summary>
		/// The current user comes first, then stored entries not already present; if the registry
		/// key is missing, only the current user is listed. The list's MaxCount is 10.
		/// </summary>
		public void LoadUsers()
		{
			List<string> userList = new List<string>();
			userList.Add(User);

			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Shell.ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.CurrentUser) + @"MRU Lists\"))
			{
				mruUser.MaxCount = 10;
				mruUser.ItemName = "User";
				if (key != null)
				{
					mruUser.LoadFromRegistry(key, "Recent Users (SQL Server)");
					key.Close();

					if (mruUser.ItemList.Count > 0)
					{
						foreach (string userItem in mruUser.ItemList)
						{
							if (!userList.Contains(userItem))
								userList.Add(userItem);
						}
					}
				}
			}
			cbUser.Properties.Items.AddRange(userList);
		}

		/// <summary>
		/// Only an enabled, non-empty user box is stored, so Windows and Active Directory
		/// Integrated modes never record a name; CreateSubKey opens or creates the key.
		/// </summary>
		public void SaveUsers()
		{
			if (cbUser.Enabled && !string.IsNullOrEmpty(cbUser.Text))
			{
				mruUser.AddItem(cbUser.Text);

				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Shell.ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.CurrentUser) + @"MRU Lists\"))
				{
					if (key != null)
					{
						mruUser.SaveToRegistry(key, "Recent Users (SQL Server)");
						key.Close();
					}
				}
			}
		}

		/// <summary>
		/// Restores the password label's 8-pixel bottom margin.
		/// </summary>
		public void CorrectControls()
		{
			lbPassword.Margin = new Padding(0, 0, 0, 8);
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbAuthentication = new DevExpress.XtraEditors.LabelControl();
			this.cbAuthentication = new DevExpress.XtraEditors.ComboBoxEdit();
			this.edDatabase = new DevExpress.XtraEditors.TextEdit();
			this.lbDatabase = new DevExpress.XtraEditors.LabelControl();
			this.cbUser = new DevExpress.XtraEditors.ComboBoxEdit();
			this.SuspendLayout();

			this.tlpLayout.SuspendLayout();
			this.tlpLayout.Controls.Add(this.lbAuthentication, 0, 0);
			this.tlpLayout.Controls.Add(this.cbAuthentication, 1, 0);
			this.tlpLayout.Controls.Add(this.lbUser, 0, 1);
			this.tlpLayout.Controls.Add(this.cbUser, 1, 1);
			this.tlpLayout.Controls.Add(this.lbPassword, 0, 2);
			this.tlpLayout.Controls.Add(this.edPassword, 1, 2);
			this.tlpLayout.Controls.Add(this.lbDatabase, 0, 3);
			this.tlpLayout.Controls.Add(this.edDatabase, 1, 3);
			this.tlpLayout.ColumnCount = 2;
			this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tlpLayout.RowCount = 4;
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			// 
			// lbAuthentication
			// 
			this.lbAuthentication.AutoSize = true;
			this.lbAuthentication.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbAuthentication.Anchor = AnchorStyles.Left;
			this.lbAuthentication.Margin = new Padding(0, 0, 4, 8);
			this.lbAuthentication.Name = "lbAuthentication";
			this.lbAuthentication.Size = new Size(27, 14);
			this.lbAuthentication.TabIndex = 1;
			this.lbAuthentication.Text = "&Authentication:";
			// 
			// cbAuthentication
			// 
			this.cbAuthentication.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cbAuthentication.Margin = new Padding(0, 0, 0, 8);
			this.cbAuthentication.Name = "cbAuthentication";
			this.cbAuthentication.TabIndex = 2;
			this.cbAuthentication.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbAuthentication.SelectedIndexChanged += cbAuthentication_SelectedIndexChanged;
			// 
			// lbDatabase
			// 
			this.lbDatabase.Anchor = AnchorStyles.Left;
			this.lbDatabase.Margin = new Padding(0, 0, 4, 0);
			this.lbDatabase.AutoSize = true;
			this.lbDatabase.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbDatabase.Name = "lbDatabase";
			this.lbDatabase.Size = new Size(51, 14);
			this.lbDatabase.TabIndex = 9;
			this.lbDatabase.Text = "&Database:";
			// 
			// edDatabase
			// 
			this.edDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.edDatabase.Margin = new Padding(0);
			this.edDatabase.Name = "edDatabase";
			this.edDatabase.Size = new Size(155, 21);
			this.edDatabase.TabIndex = 10;
			this.edDatabase.Text = "";
			this.edDatabase.EditValueChanged += edDatabase_EditValueChanged;
			// 
			// cbUser
			// 
			this.cbUser.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cbUser.Margin = new Padding(0, 0, 0, 8);
			this.cbUser.Name = "cbUser";
			this.cbUser.Properties.AutoComplete = false;
			this.cbUser.Size = new Size(140, 20);
			this.cbUser.TabIndex = 3;
			//
			// lbPassword
			//
			this.lbPassword.Margin = new Padding(0, 0, 0, 8);
			//
			// edPassword
			//
			this.edPassword.Margin = new Padding(0, 0, 0, 8);

			this.tlpLayout.ResumeLayout(false);
			this.tlpLayout.PerformLayout();

			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Replaces the designer's literal label texts with resource strings.
		/// </summary>
		private void InitializeStrings()
		{
			this.lbAuthentication.Text = MsSqlRes.SqlServerAuthenticationControl_lbAuthentication_Text;
			this.lbDatabase.Text = MsSqlRes.SqlServerAuthenticationControl_lbDatabase_Text;
		}

		#region Event Handlers
		private void cbAuthentication_SelectedIndexChanged(object sender, EventArgs e)
		{
			bool userEnabled = this.cbUser.Enabled = this.edPassword.Enabled = (this.cbAuthentication.SelectedItem) != this.authenticationItemNotSpecified && ((this.cbAuthentication.SelectedItem) != this.authenticationItemActiveDirectoryIntegrated);
			this.lbPassword.Enabled = this.lbUser.Enabled = userEnabled;

			if (this.cbAuthentication.SelectedItem == this.authenticationItemNotSpecified || this.cbAuthentication.SelectedItem == this.authenticationItemActiveDirectoryIntegrated)
			{
				base.UserCaption = MsSqlSR.SqlDataConnectionEditor_lbUser_WinAuthText;
				if (cbUser.Text != WinAuthUser)
					standardAuthUser = cbUser.Text;
				cbUser.Text = WinAuthUser;
				base.Password = string.Empty;
			}
			else
			{
				base.UserCaption = MsSqlRes.SqlDataConnectionEditor_lbUser_Text;
				cbUser.Text = standardAuthUser;
			}
		}

		/// <summary>
		/// Raised with the database TextEdit as sender, which the form's handler casts back to
		/// TextEdit.
		/// </summary>
		public event EventHandler DatabaseChanged;

		private void edDatabase_EditValueChanged(object sender, EventArgs e)
		{
			if (DatabaseChanged != null)
				DatabaseChanged(sender, e);
		}
		#endregion
	}
	#endregion
}
