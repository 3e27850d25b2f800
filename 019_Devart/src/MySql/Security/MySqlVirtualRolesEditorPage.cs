/*
 * Presents predefined MySQL role bundles as a check-box grid for the principal being edited. On
 * load it resolves the connection's security object and keeps only the bundle privileges the
 * server lists. It fills rolesMap and hintsMap, orders the role names by bundle size, and hands
 * them to the base grid, where CreatePrivilege wraps each name in a MySqlRoleView. The page also
 * acts as that view's strategy: checking a row adds the bundle's privileges to the principal, and
 * unchecking removes those that no other fully granted role keeps. UpdateControls refreshes every
 * role state before the base redraws.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using Wintellect.PowerCollections;
using System.Drawing;
using Devart.SytaTor.Security;
using Devart.SytaTor.Security.MySql;
using Devart.SytaTor.DbObjects;

namespace MySql.Security
{
    class MySqlVirtualRolesEditorPage : DbPrivilegeEditorPage, MySqlRoleStrategy
    {
        private Devart.Shell.Controls.LinkLabel gotoGlobalPrivileges;
        /// <summary>
        /// Role name to state, holding only roles that kept at least one server-listed privilege.
        /// </summary>
        private Dictionary<string, MySqlRoleState> rolesMap;
        /// <summary>
        /// Role name to description text, filled for every predefined role, including roles left
        /// out of rolesMap.
        /// </summary>
        private Dictionary<string, string> hintsMap;

        private GridColumn roleHintsColumn;

        public MySqlVirtualRolesEditorPage()
        {
            this.InitComponent();
            this.InitResources();
            // Runs after InitResources, so the link spans the whole localized text rather than the
            // designer text.
            this.gotoGlobalPrivileges.Links.Add(0, this.gotoGlobalPrivileges.Text.Length);
        }

        public override string Id
        {
            get { return "VirtualRoles"; }
        }

        protected override bool WasChanged
        {
            get { return base.WasChanged; }
            set
            {
                // Every assignment, including false, notifies the editor that this page changed.
                base.WasChanged = value;
                ((SecurityEditor)this.Editor).OnPageChanged(Id);
            }
        }

        private IDbPrincipal User
        {
            // Null when LocalObject is not a principal.
            get { return this.LocalObject as IDbPrincipal; }
        }

        protected override void LoadToControlsInternal(DbObject obj)
        {
            MySqlSecurity virtualRoles = (MySqlSecurity)Devart.Shell.IocContainerExtentions.Resolve<Devart.SytaTor.ISecurityManager>(Devart.Shell.ServiceManager.GetContainer(Devart.SytaTor.Constants.MySqlProviderId)).GetSecurityObject(obj.ConnectionSupport);

            // Must come before the sort and the base load, because CreatePrivilege looks each name
            // up in rolesMap.
            InitializeRoles(virtualRoles.SystemPrivileges);

            this.allPrivileges = Algorithms.Sort(this.rolesMap.Keys, delegate(string privilegeName1, string privilegeName2)
            {
                // Compares sizes in reverse, so larger bundles come first; a DBA row with 29
                // privileges sorts ahead of MonitorAdmin with 1.
                return this.rolesMap[privilegeName2].AllPrivileges.Count - this.rolesMap[privilegeName1].AllPrivileges.Count;
            });

            base.LoadToControlsInternal(obj);
            // The whole page is disabled on embedded connections.
            this.Enabled = !(bool)obj.ConnectionSupport.GetProperty("IsEmbedded");
        }

        protected override void InitGrid()
        {
            base.InitGrid();
            // Hides the column at index 2, and the added description column takes its place in the
            // view.
            this.dgPrivilegesView.Columns[2].Visible = false;

            this.roleHintsColumn = this.dgPrivilegesView.Columns.Add();
            this.roleHintsColumn.Caption = Devart.Shell.GlossaryRes.Description;
            this.roleHintsColumn.Visible = true;
            this.roleHintsColumn.OptionsColumn.ReadOnly = true;
            this.roleHintsColumn.OptionsColumn.AllowEdit = false;

            this.dgPrivilegesView.CustomColumnDisplayText += delegate(object sender, CustomColumnDisplayTextEventArgs e)
            {
                // Description cells come from hintsMap, keyed by the role name in column 0 of the
                // source row. The lookup cannot miss, because hintsMap holds an entry for every
                // predefined role.
                e.DisplayText = e.Column == this.roleHintsColumn ? this.hintsMap[(string)this.dtPrivileges.Rows[e.ListSourceRowIndex][0]] : e.DisplayText;
            };

            // Column 1 is moved to the front and fixed at 20 pixels without a caption.
            this.dgPrivilegesView.Columns[1].VisibleIndex = 0;

            this.dgPrivilegesView.Columns[1].OptionsColumn.ShowCaption = false;
            this.dgPrivilegesView.Columns[1].OptionsColumn.FixedWidth = true;
            this.dgPrivilegesView.Columns[1].OptionsColumn.AllowSize = false;
            this.dgPrivilegesView.Columns[1].Width = 20;

            this.dgPrivilegesView.BestFitColumns();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            
            if (Devart.Shell.Common.Utils.WinUtils.SystemHasLargeFonts)
            {
                // With large system fonts, the grid moves down 5 pixels and loses 5 pixels of
                // height, so its bottom edge stays put.
                this.dgPrivileges.Top += 5;
                this.dgPrivileges.Height -= 5;
            }
        }

        protected override PrivilegeView CreatePrivilege(string privilegeName)
        {
            return new MySqlRoleView(this.rolesMap[privilegeName], this);
        }

        public override void UpdateControls()
        {
            // States are refreshed first so the check boxes the base redraws reflect the
            // principal's current privileges.
            UpdateRoles();
            base.UpdateControls();
        }

        private void InitializeRoles(ICollection<string> privileges)
        {
            rolesMap = new Dictionary<string, MySqlRoleState>();
            hintsMap = new Dictionary<string,string>();
            Set<string> rolePrivileges = null;
            // Matching is by exact string, so mixed-case entries such as "Select" survive only if
            // the server list spells them the same way.
            Set<string> loadedPrivileges = new Set<string>(privileges);
            rolePrivileges = new Set<string>
            {
                "ALTER",
                "ALTER ROUTINE",
                "CREATE",
                "CREATE ROUTINE",
                "CREATE TABLESPACE",
                "CREATE TEMPORARY TABLES",
                "CREATE USER",
                "CREATE VIEW",
                "Delete",
                "DROP",
                "EVENT",
                "EXECUTE",
                "FILE",
                "GRANT OPTION",
                "INDEX",
                "Insert",
                "LOCK TABLES",
                "PROCESS",
                "REFERENCES",
                "RELOAD",
                "REPLICATION CLIENT",
                "REPLICATION SLAVE",
                "Select",
                "SHOW DATABASES",
                "SHOW VIEW",
                "SHUTDOWN",
                "SUPER",
                "TRIGGER",
                "Update",
            };
                    
            // Each InitRole call trims its bundle to the server list, and the hint is stored even
            // when the role is dropped.
            InitRole("DBA", rolePrivileges, loadedPrivileges);
            hintsMap["DBA"] = Devart.SytaTor.MySql.MySqlSR.RoleDBA;
            rolePrivileges = new Set<string>
            {
                "EVENT",
				"RELOAD",
				"SHOW DATABASES",
				"SHUTDOWN",
				"SUPER"
            };

            InitRole("MaintenanceAdmin", rolePrivileges, loadedPrivileges);
            hintsMap["MaintenanceAdmin"] = Devart.SytaTor.MySql.MySqlSR.RoleMaintenanceAdmin;
            rolePrivileges = new Set<string>
            {
                "RELOAD",
                "SUPER"
            };

            InitRole("ProcessAdmin", rolePrivileges, loadedPrivileges);
            hintsMap["ProcessAdmin"] = Devart.SytaTor.MySql.MySqlSR.RoleProcessAdmin;
            rolePrivileges = new Set<string>
            {
                "CREATE USER",
                "RELOAD"
            };

            InitRole("UserAdmin", rolePrivileges, loadedPrivileges);
            hintsMap["UserAdmin"] = Devart.SytaTor.MySql.MySqlSR.RoleUserAdmin;
            rolePrivileges = new Set<string>
            {
                "CREATE USER",
				"GRANT OPTION",
				"RELOAD",
				"SHOW DATABASES"
            };

            InitRole("SecurityAdmin", rolePrivileges, loadedPrivileges);
            hintsMap["SecurityAdmin"] = Devart.SytaTor.MySql.MySqlSR.RoleSecurityAdmin;
            rolePrivileges = new Set<string>
            {
                "PROCESS"
            };

            InitRole("MonitorAdmin", rolePrivileges, loadedPrivileges);
            hintsMap["MonitorAdmin"] = Devart.SytaTor.MySql.MySqlSR.RoleMonitorAdmin;
            rolePrivileges = new Set<string>
            {
                "ALTER",
				"ALTER ROUTINE",
				"CREATE",
				"CREATE ROUTINE",
				"CREATE TEMPORARY TABLES",
				"CREATE VIEW",
				"Delete",
				"DROP",
				"EVENT",
				"GRANT OPTION",
				"INDEX",
				"Insert",
				"LOCK TABLES",
				"Select",
				"SHOW DATABASES",
				"SHOW VIEW",
				"TRIGGER",
				"Update"
            };

            InitRole("DbManager", rolePrivileges, loadedPrivileges);
            hintsMap["DbManager"] = Devart.SytaTor.MySql.MySqlSR.RoleDbManager;
            rolePrivileges = new Set<string>
            {
                "ALTER",
                "ALTER ROUTINE",
                "CREATE",
                "CREATE ROUTINE",
                "CREATE VIEW",
                "INDEX",
                "SHOW DATABASES",
                "SHOW VIEW",
                "TRIGGER"
            };

            InitRole("DbDesigner", rolePrivileges, loadedPrivileges);
            hintsMap["DbDesigner"] = Devart.SytaTor.MySql.MySqlSR.RoleDbDesigner;
            rolePrivileges = new Set<string>
            {
                "REPLICATION CLIENT",
                "REPLICATION SLAVE",
                "SUPER"
            };

            InitRole("ReplicationAdmin", rolePrivileges, loadedPrivileges);
            hintsMap["ReplicationAdmin"] = Devart.SytaTor.MySql.MySqlSR.RoleReplicationAdmin;
            rolePrivileges = new Set<string>
            {
                "EVENT",
                "LOCK TABLES",
                "Select",
                "SHOW DATABASES"
            };

            InitRole("BackupAdmin", rolePrivileges, loadedPrivileges);
            hintsMap["BackupAdmin"] = Devart.SytaTor.MySql.MySqlSR.RoleBackupAdmin;
        }

        private void InitRole(string roleName, Set<string> rolePrivileges, Set<string> loadedPrivileges)
        {
            // Trims the passed set in place, and the new state keeps that same set as its bundle.
            // For example, MonitorAdmin {PROCESS} on a server that does not list PROCESS ends up
            // empty and gets no row. Dictionary.Add would throw on a repeated role name, so each
            // name is used once.
            rolePrivileges.IntersectionWith(loadedPrivileges);
            if (rolePrivileges.Count > 0)
                this.rolesMap.Add(roleName, new MySqlRoleState(roleName, rolePrivileges));
        }

        #region Actions

        private void InitComponent()
        {
            this.gotoGlobalPrivileges = new Devart.Shell.Controls.LinkLabel();

            ((System.ComponentModel.ISupportInitialize)(this.dgPrivileges)).BeginInit();
            this.SuspendLayout();
            // 
            // dgPrivileges
            // 
            this.dgPrivileges.Location = new System.Drawing.Point(8, 8);
            // Shrinks the grid to leave room for the link label anchored below it.
            this.dgPrivileges.Height -= 24;
            
            // 
            // gotoGlobalPrivileges
            // 
            this.gotoGlobalPrivileges.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.gotoGlobalPrivileges.AutoSize = false;
            this.gotoGlobalPrivileges.AutoEllipsis = true;
            this.gotoGlobalPrivileges.Location = new System.Drawing.Point(8, 374);
            this.gotoGlobalPrivileges.Name = "lbRoleHelpMessage";
            this.gotoGlobalPrivileges.Size = new System.Drawing.Size(584, 20);
            this.gotoGlobalPrivileges.TabIndex = 10;
            this.gotoGlobalPrivileges.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.gotoGlobalPrivileges.Text = "Selected privileges can be viewed on the Global Privileges tab";
            this.gotoGlobalPrivileges.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(gotoGlobalPrivileges_LinkClicked);

            this.Controls.Add(this.gotoGlobalPrivileges);
            this.Name = "MySqlRolesEditorPage";

            ((System.ComponentModel.ISupportInitialize)(this.dgPrivileges)).EndInit();
            this.ResumeLayout(false);
        }

        private void InitResources()
        {
            this.gotoGlobalPrivileges.Text = Devart.SytaTor.MySql.MySqlSecurityManagerRes.MySqlVirtualRolesEditorPage_lbRoleHelpMessage_Text;
        }

        private void gotoGlobalPrivileges_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ((SecurityEditor)this.Editor).ShowMasterTab();
        }
        #endregion

        #region VirtualRoles methods

        #region MySqlRoleStrategy Members

        void MySqlRoleStrategy.GrantRole(MySqlRoleState state)
        {
			Devart.Shell.ServiceManager.Analytics.TrackFeature("MySqlVirtualRole");
            // Missing privileges are queued as new group entries. Ones the principal already holds
            // are not duplicated; if such an entry is a group privilege, it is marked as belonging
            // to all users.
            List<GroupPrivilege> privilegesToInsert = new List<GroupPrivilege>(privileges.Count);
            foreach (string privilegeName in state.AllPrivileges)
            {
                int index = this.User.SystemPrivileges.IndexOf(privilegeName);
                if (index < 0)
                    privilegesToInsert.Add(new GroupPrivilege(new Privilege(privilegeName, string.Empty, false), true, false));
                else
                {
                    GroupPrivilege privilege = this.User.SystemPrivileges[index] as GroupPrivilege;
                    if (privilege != null)
                        privilege.BelongsToAllUsers = true;
                }
            }

            // The queued entries are appended after the scan, and one sort then restores the
            // list's order.
            privilegesToInsert.ForEach(delegate(GroupPrivilege privilege)
            {
                this.User.SystemPrivileges.Add(privilege);
            });

            this.User.SystemPrivileges.Sort();

            WasChanged = true;
        }

        void MySqlRoleStrategy.RevokeRole(MySqlRoleState state)
        {
			Devart.Shell.ServiceManager.Analytics.TrackFeature("MySqlVirtualRole");
            // The clone keeps the role's own bundle intact. Privileges of every other fully
            // granted role, as of that role's last Refresh, are spared. Example: revoking
            // UserAdmin {CREATE USER, RELOAD} while ProcessAdmin {RELOAD, SUPER} is fully on
            // removes only CREATE USER.
            Set<string> pivilegesToDelete = state.AllPrivileges.Clone();
            foreach (MySqlRoleState roleState in rolesMap.Values)
                if (roleState != state && roleState.IsFullOn())
                    pivilegesToDelete.DifferenceWith(roleState.AllPrivileges);

            foreach (string privilegeName in pivilegesToDelete)
            {
                int index = this.User.SystemPrivileges.IndexOf(privilegeName);
                if (index > -1)
                {
                    // The list is re-sorted after each removal.
                    this.User.SystemPrivileges.RemoveAt(index);
                    this.User.SystemPrivileges.Sort();
                }
            }

            WasChanged = true;
        }

        void MySqlRoleStrategy.UpdateRoleStateFromUser(MySqlRoleState state)
        {
            state.Refresh(this.User);
        }

        bool MySqlRoleStrategy.GetIsRoleDependent(MySqlRoleState state)
        {
            // Runs the same subtraction as RevokeRole without changing anything. An empty
            // remainder means unchecking would remove nothing, and the view then disables the row.
            // Example: ProcessAdmin {RELOAD, SUPER} is dependent while MaintenanceAdmin, which
            // includes both, is fully on.
            Set<string> pivilegesToDelete = state.AllPrivileges.Clone();
            foreach (MySqlRoleState roleState in rolesMap.Values)
                if (roleState != state && roleState.IsFullOn())
                    pivilegesToDelete.DifferenceWith(roleState.AllPrivileges);

            return pivilegesToDelete.Count == 0;
        }

        #endregion

        private void UpdateRoles()
        {
            // A group applies its pending modifications before the states are recomputed from its
            // members.
            if (this.LocalObject is DbPrincipalGroup)
                ((DbPrincipalGroup)this.LocalObject).ApplyModifications();
            foreach (MySqlRoleState state in this.rolesMap.Values)
                state.Refresh(this.User);
        }

        #endregion
    }
}
