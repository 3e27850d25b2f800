/*
 * A SQL Server sign-in panel. The constructor lays out the designer rows, fills the authentication
 * combo with four methods and selects Windows login. Changing the method enables or disables the
 * user and password editors. For Windows and integrated login it shows the logged-on user name and
 * keeps the typed name aside, and it restores that name when a login-based method is chosen again.
 * IsControlAvailable reports which rows apply to the current method. LoadRecentUsers and
 * SaveRecentUsers keep recent user names in a registry MRU list, and database edits are passed on
 * through db_EditValueChange.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Data.SqlServer;
using Devart.SytaTor.SqlServer;
using Devart.Shell.Common.Utils;
using Devart.Shell.Common;
using Microsoft.Win32;


namespace Devart.SytaTor.SqlServer.ConnectionEditors {
    internal partial class SqlServerAuthenticationControl : Devart.SytaTor.AuthenticationControl {
        /// <summary>
        /// Raised with the database editor as sender each time its value changes. Nothing happens
        /// when no handler is attached.
        /// </summary>
        public event EventHandler db_EditValueChange;

        /// <summary>
        /// Shared by LoadRecentUsers and SaveRecentUsers. Its size cap of 10 and its item name are
        /// set only in LoadRecentUsers.
        /// </summary>
        private MruList recentUsers = new MruList();

        private AuthenticationItem authActiveDirectoryIntegrated;
        private AuthenticationItem authActiveDirectoryPassword;
        private AuthenticationItem authWindows;
        private AuthenticationItem authSqlServer;

        public SqlServerAuthenticationControl() {
            // Emptying the inherited table first leaves only the four rows that
            // InitializeComponent adds, which include the base control's user and password label
            // and editor.
            tlpLayout.Controls.Clear();
            InitializeComponent();
            LocalizeComponent();

            authActiveDirectoryIntegrated = new AuthenticationItem(MsSqlSR.AuthenticationActiveDirectoryIntegrated, SqlAuthenticationMethod.ActiveDirectoryIntegrated);
            authActiveDirectoryPassword = new AuthenticationItem(MsSqlSR.AuthenticationActiveDirectoryPassword, SqlAuthenticationMethod.ActiveDirectoryPassword);
            authWindows = new AuthenticationItem(MsSqlSR.AuthenticationWindows, SqlAuthenticationMethod.WindowsAuthentication);
            authSqlServer = new AuthenticationItem(MsSqlSR.AuthenticationSqlServer, SqlAuthenticationMethod.SqlServerAuthentication);

            this.cbAuthentication.Properties.Items.Add(authWindows);
            this.cbAuthentication.Properties.Items.Add(authSqlServer);
            this.cbAuthentication.Properties.Items.Add(authActiveDirectoryPassword);
            this.cbAuthentication.Properties.Items.Add(authActiveDirectoryIntegrated);

            // Setting SelectedItem fires cbAuthentication_SelectedIndexChanged, so the user box
            // already shows the logged-on name when the constructor ends.
            this.cbAuthentication.SelectedItem = authWindows;
        }

        /// <summary>
        /// Holds the user name typed under a login-based method, so switching back from Windows or
        /// integrated login restores it.
        /// </summary>
        private string savedUser;
        private string loggedUserName;

        public override string User {
            get { return this.cbUser.Text; }
            // Also stores the value in savedUser, so a later switch away from Windows login brings
            // this name back.
            set { this.cbUser.Text = savedUser = value; }
        }

        public string Database {
            get { return this.edDatabase.Text; }
            set { this.edDatabase.Text = value; }
        }

        public SqlAuthenticationMethod Authentication {
            get {
                // Depends on an item being selected. The constructor selects Windows login, so an
                // item is selected from the start.
                return ((AuthenticationItem)cbAuthentication.SelectedItem).Method;
            }
            set {
                // Any other method value leaves the current selection unchanged.
                if (value == SqlAuthenticationMethod.WindowsAuthentication) {
                    cbAuthentication.SelectedItem = authWindows;
                }
                else if (value == SqlAuthenticationMethod.SqlServerAuthentication) {
                    cbAuthentication.SelectedItem = authSqlServer;
                }
                else if (value == SqlAuthenticationMethod.ActiveDirectoryPassword) {
                    cbAuthentication.SelectedItem = authActiveDirectoryPassword;
                }
                else if (value == SqlAuthenticationMethod.ActiveDirectoryIntegrated) {
                    cbAuthentication.SelectedItem = authActiveDirectoryIntegrated;
                }
            }
        }

        #region AuthenticationControl Members

        private string LoggedUserName {
            get {
                // The name is looked up on first use and cached. An empty result is looked up
                // again on the next read.
                if (string.IsNullOrEmpty(this.loggedUserName))
                    this.loggedUserName = WinUtils.GetLoggedUserName();
                return this.loggedUserName;
            }
        }

        /// <summary>
        /// Example: with Windows login selected, cbUser returns false and edDatabase returns true.
        /// </summary>
        public bool IsControlAvailable(Control control) {

            // Server login and directory password show every control; other methods hide only the
            // user and password pair and their labels.
            if( cbAuthentication.SelectedItem == authSqlServer || cbAuthentication.SelectedItem == authActiveDirectoryPassword)
                return true;

            if (control != lbUser && control != lbPassword && control != cbUser && control != edPassword) {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Combo entry that pairs a display caption with its method. ToString supplies the text the
        /// combo shows.
        /// </summary>
        private class AuthenticationItem {
            public AuthenticationItem(string text, SqlAuthenticationMethod method) {
                name = text;
                this.method = method;
            }

            private readonly string name;
            private readonly SqlAuthenticationMethod method;

            public string Name => name;

            public SqlAuthenticationMethod Method => method;

            public override string ToString() {
                return this.Name;
            }
        }


        private void cbAuthentication_SelectedIndexChanged(object sender, EventArgs e) {
            // The state is captured before the enabled flags change. The typed name is saved only
            // when leaving an editable method, so going from Windows to integrated login keeps
            // savedUser intact.
            bool userWasEditable = this.cbUser.Enabled;
            this.cbUser.Enabled = edPassword.Enabled = (this.cbAuthentication.SelectedItem != authWindows && this.cbAuthentication.SelectedItem != authActiveDirectoryIntegrated);
            this.lbPassword.Enabled = this.lbUser.Enabled = this.cbUser.Enabled;
            if (this.cbAuthentication.SelectedItem == authWindows || this.cbAuthentication.SelectedItem == authActiveDirectoryIntegrated) {
                this.UserCaption = MsSqlSR.SqlDataConnectionEditor_lbUser_WinAuthText;
                if (userWasEditable)
                    savedUser = this.cbUser.Text;
                this.cbUser.Text = LoggedUserName;
                // These methods take no password, so any entered password is cleared.
                this.Password = string.Empty;
            }
            else {
                this.UserCaption = MsSqlRes.SqlDataConnectionEditor_lbUser_Text;
                // Brings back the name that was in the box before Windows or integrated login was
                // chosen.
                this.cbUser.Text = savedUser;
            }
        }

        public void LoadRecentUsers() {
            List<string> users = new List<string>();
            // The current user comes first. Registry names follow in list order, and duplicates
            // are skipped.
            users.Add(this.User);
            RegistryKey registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Devart.Shell.ServiceManager.Shell.GetRegistryRoot() + "MRU Lists\\");
            this.recentUsers.MaxCount = 10;
            this.recentUsers.ItemName = "User";
            if (registryKey != null) {
                this.recentUsers.LoadFromRegistry(registryKey, "Recent Users (SQL Server)");
                registryKey.Close();
                if (this.recentUsers.ItemList.Count > 0) {
                    foreach (string recentUser in this.recentUsers.ItemList) {
                        if (!users.Contains(recentUser))
                            users.Add(recentUser);
                    }
                }
            }
            this.cbUser.Properties.Items.AddRange((ICollection)users);
        }

        public void SaveRecentUsers() {
            // Nothing is saved while the user box is disabled (Windows or integrated login) or
            // empty, so the logged-on name is not added to the list.
            if (this.cbUser.Enabled && !string.IsNullOrEmpty(this.cbUser.Text)) {
                this.recentUsers.AddItem(this.cbUser.Text);
                // CreateSubKey opens the key or creates it, whereas OpenSubKey in LoadRecentUsers
                // returns null when the key is absent.
                RegistryKey registryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Devart.Shell.ServiceManager.Shell.GetRegistryRoot() + "MRU Lists\\");
                if (registryKey != null) {
                    this.recentUsers.SaveToRegistry(registryKey, "Recent Users (SQL Server)");
                    registryKey.Close();
                }
            }
        }

        private void edDatabase_EditValueChanged(object sender, EventArgs e) {
            if (db_EditValueChange != null)
                db_EditValueChange(sender, e);
        }
    }
}
