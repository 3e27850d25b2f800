using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.MySql;
using Devart.SytaTor.Security;
using Devart.SytaTor.Security.MySql;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Wintellect.PowerCollections;

namespace MySqlSecurity.RolesEditor
{
    /// <summary>
    /// Page that shows predefined role bundles as rows of the privilege grid; each row is a DbRole
    /// whose privileges are applied to or removed from the account's server-wide privileges.
    /// </summary>
    internal class MySqlRolesEditorPage : DbPrivilegeEditorPage, IRoleEditor
    {
        private Devart.Shell.Controls.LinkLabel lbRoleHelpMessage;
        // КОЛЛЕКЦИЯ ВИРТУАЛЬНЫХ РОЛЕЙ
        private Dictionary<string, DbRole> roles;
        // КОЛЛЕКЦИЯ НАЗВАНИЙ ВИРТУАЛЬНЫХ РОЛЕЙ
        private Dictionary<string, string> roleNames;
        // КОЛОНКА С НАЗВАНИЯМИ ВИРТУАЛЬНЫХ РОЛЕЙ
        private GridColumn columnRoleName;

        /// <summary>
        /// КОНСТРУКТОР КЛАССА
        /// </summary>
        public MySqlRolesEditorPage()
        {
            InitializeComponent();
            SetControlsProperties();

            // A single link spanning the whole text makes the entire label clickable.
            lbRoleHelpMessage.Links.Add(0, lbRoleHelpMessage.Text.Length);
        }

        public override string Id
        {
            get
            {
                return "VirtualRoles";
            }
        }

        protected override bool WasChanged
        {
            get
            {
                return base.WasChanged;
            }
            set
            {
                // Tells the editor to refresh this page's controls after every change of the flag.
                base.WasChanged = value;
                ((IDbEditor)Editor).UpdatePageControls(Id);
            }
        }

        /// <summary>
        /// ФУНКЦИЯ, ВОЗВРАЩАЮЩАЯ ПОЛЬЗОВАТЕЛЯ ИЛИ ГРУППУ ПОЛЬЗОВАТЕЛЕЙ
        /// </summary>
        private IDbPrincipal User
        {
            get
            {
                return LocalObject as IDbPrincipal;
            }
        }

        /// <summary>
        /// ФУНКЦИЯ ВЫЗЫВАЕТСЯ ДЛЯ ЗАГРУЗКИ НАСТРОЕК
        /// </summary>
        /// <param name="obj">ОБЪЕКТ, ИЗ КОТОРОГО ИЗВЛЕКАЮТСЯ НАСТРОЙКИ</param>
        protected override void LoadToControlsInternal(DbObject obj)
        {
            // Roles must be built before the base load, because the base load builds rows through
            // CreatePrivilege, which looks up each name in roles.
            this.InitClassRoles(((Devart.SytaTor.Security.MySql.MySqlSecurity)obj.ConnectionSupport.GetProperty("SecurityObject")).SystemPrivileges);
            // Rows are ordered by role size, largest first; for example DBA (29 listed privileges)
            // comes before MonitorAdmin (1).
            allPrivileges = Algorithms.Sort(roles.Keys, SortRoles);
            base.LoadToControlsInternal(obj);
            // Set after the base load so the page stays disabled for embedded servers whatever the
            // load did.
            Enabled = !(bool)obj.ConnectionSupport.GetProperty("IsEmbedded");
        }

        /// <summary>
        /// ФУНКЦИЯ ПРЕДНАЗНАЧЕНА ДЛЯ ИНИЦИАЛИЗАЦИИ ТАБЛИЦЫ
        /// </summary>
        protected override void InitGrid()
        {
            base.InitGrid();
            // ОТКЛЮЧАЕМ ВИДИМОСТЬ КОЛОНКИ С НАЗВАНИЕМ ПРИВИЛЕГИИ
            dgPrivilegesView.Columns[2].Visible = false;
            // ДОБАВЛЯЕМ И НАСТРАИВАЕМ НОВУЮ КОЛОНКУ ДЛЯ НАЗВАНИЯ РОЛИ
            columnRoleName = dgPrivilegesView.Columns.Add();
            columnRoleName.Caption = GlossaryRes.Description;
            columnRoleName.Visible = true;
            columnRoleName.OptionsColumn.ReadOnly = true;
            columnRoleName.OptionsColumn.AllowEdit = false;
            dgPrivilegesView.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(this.GetTextValue);
            // НАСТРАИВАЕМ СВОЙСТВА КОЛОНКИ С ЧЕК БОКСАМИ
            dgPrivilegesView.Columns[1].VisibleIndex = 0;
            dgPrivilegesView.Columns[1].OptionsColumn.ShowCaption = false;
            dgPrivilegesView.Columns[1].OptionsColumn.FixedWidth = true;
            dgPrivilegesView.Columns[1].OptionsColumn.AllowSize = false;
            dgPrivilegesView.Columns[1].Width = 20;
            dgPrivilegesView.BestFitColumns();
        }

        /// <summary>
        /// ФУНКЦИЯ ВЫЗЫВАЕТСЯ ПРИ ОТОБРАЖЕНИИ ГРАФИЧЕСКОГО ИНТЕРФЕЙСА ПОЛЬЗОВАТЕЛЯ
        /// </summary>
        /// <param name="e">ПАРАМЕТРЫ СОБЫТИЯ</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            if (WinUtils.SystemHasLargeFonts)
            {
                // Shifts the grid down and shrinks it by the same amount, so its bottom edge stays
                // put.
                dgPrivileges.Top += 5;
                dgPrivileges.Height -= 5;
            }
        }

        /// <summary>
        /// ФУНКЦИЯ ВОЗВРАЩАЕТ РОЛЬ ПО ЕЕ НАЗВАНИЮ
        /// </summary>
        /// <param name="roleName">НАЗВАНИЕ РОЛИ</param>
        /// <returns>РОЛЬ</returns>
        protected override PrivilegeView CreatePrivilege(string roleName)
        {
            // Throws KeyNotFoundException for any name not kept by InitClassRoles, so
            // allPrivileges must hold only keys of roles.
            return new RolePrivilegeView(roles[roleName], this);
        }

        /// <summary>
        /// ФУНКЦИЯ ОБНОВЛЯЕТ ЭЛЕМЕНТ УПРАВЛЕНИЯ ТАБЛИЦЕЙ С ДАННЫМИ
        /// </summary>
        public override void UpdateControls()
        {
            // Role states are refreshed from the account before the base redraw, so checkboxes
            // reflect the current privileges.
            this.AcceptChanges();
            base.UpdateControls();
        }

        /// <summary>
        /// ФУНКЦИЯ ЗАПОЛНЯЕТ КОЛЛЕКЦИИ РОЛЕЙ
        /// </summary>
        /// <param name="currentPrivileges">ПРИВИЛЕГИИ</param>
        private void InitClassRoles(ICollection<string> currentPrivileges)
        {
            // ИНИЦИАЛИЗИРУЕМ КОЛЛЕКЦИИ ВИРТУАЛЬНЫХ РОЛЕЙ
            roles = new Dictionary<string, DbRole>();
            roleNames = new Dictionary<string, string>();
            Set<string> rolePrivileges = null;
            Set<string> privileges = new Set<string>(currentPrivileges);

            // НАСТРАИВАЕМ ВИРТУАЛЬНУЮ РОЛЬ DBA
            rolePrivileges = new Set<string>() {
                "Alter",
                "Alter Routine",
                "Create",
                "Create Routine",
                "Create Tablespace",
                "Create Temporary Tables",
                "Create User",
                "Create View",
                "Delete",
                "Drop",
                "Event",
                "Execute",
                "File",
                "Grant Option",
                "Index",
                "Insert",
                "Lock Tables",
                "Process",
                "References",
                "Reload",
                "Replication Client",
                "Replication Slave",
                "Select",
                "Show Databases",
                "Show View",
                "Shutdown",
                "Super",
                "Trigger",
                "Update"
            };
            // Each role keeps only the privileges the server reports, so a role with none of them
            // is left out entirely and gets no row.
            this.AddRole("DBA", rolePrivileges, privileges);
            roleNames["DBA"] = MySqlSR.RoleDBA;
            // НАСТРАИВАЕМ ВИРТУАЛЬНУЮ РОЛЬ MaintenanceAdmin
            rolePrivileges = new Set<string>() { "Event", "Reload", "Show Databases", "Shutdown", "Super" };
            this.AddRole("MaintenanceAdmin", rolePrivileges, privileges);
            roleNames["MaintenanceAdmin"] = MySqlSR.RoleMaintenanceAdmin;
            // НАСТРАИВАЕМ ВИРТУАЛЬНУЮ РОЛЬ ProcessAdmin
            rolePrivileges = new Set<string>() { "Reload", "Super" };
            this.AddRole("ProcessAdmin", rolePrivileges, privileges);
            roleNames["ProcessAdmin"] = MySqlSR.RoleProcessAdmin;
            // НАСТРАИВАЕМ ВИРТУАЛЬНУЮ РОЛЬ UserAdmin
            rolePrivileges = new Set<string>() { "Create User", "Reload" };
            this.AddRole("UserAdmin", rolePrivileges, privileges);
            roleNames["UserAdmin"] = MySqlSR.RoleUserAdmin;
            // НАСТРАИВАЕМ ВИРТУАЛЬНУЮ РОЛЬ SecurityAdmin
            rolePrivileges = new Set<string>() { "Create User", "Grant Option", "Reload", "Show Databases" };
            this.AddRole("SecurityAdmin", rolePrivileges, privileges);
            roleNames["SecurityAdmin"] = MySqlSR.RoleSecurityAdmin;
            // НАСТРАИВАЕМ ВИРТУАЛЬНУЮ РОЛЬ MonitorAdmin
            rolePrivileges = new Set<string>() { "Process" };
            this.AddRole("MonitorAdmin", rolePrivileges, privileges);
            roleNames["MonitorAdmin"] = MySqlSR.RoleMonitorAdmin;
            // НАСТРАИВАЕМ ВИРТУАЛЬНУЮ РОЛЬ DbManager
            rolePrivileges = new Set<string>() {
                "Alter",
                "Alter Routine",
                "Create",
                "Create Routine",
                "Create Temporary Tables",
                "Create View",
                "Delete",
                "Drop",
                "Event",
                "Grant Option",
                "Index",
                "Insert",
                "Lock Tables",
                "Select",
                "Show Databases",
                "Show View",
                "Trigger",
                "Update"
            };
            this.AddRole("DbManager", rolePrivileges, privileges);
            roleNames["DbManager"] = MySqlSR.RoleDbManager;
            // НАСТРАИВАЕМ ВИРТУАЛЬНУЮ РОЛЬ DbDesigner
            rolePrivileges = new Set<string>() {
                "Alter",
                "Alter Routine",
                "Create",
                "Create Routine",
                "Create View",
                "Index",
                "Show Databases",
                "Show View",
                "Trigger"
            };
            this.AddRole("DbDesigner", rolePrivileges, privileges);
            roleNames["DbDesigner"] = MySqlSR.RoleDbDesigner;
            // НАСТРАИВАЕМ ВИРТУАЛЬНУЮ РОЛЬ ReplicationAdmin
            rolePrivileges = new Set<string>() { "Replication Client", "Replication Slave", "Super" };
            this.AddRole("ReplicationAdmin", rolePrivileges, privileges);
            roleNames["ReplicationAdmin"] = MySqlSR.RoleReplicationAdmin;
            // НАСТРАИВАЕМ ВИРТУАЛЬНУЮ РОЛЬ BackupAdmin
            rolePrivileges = new Set<string>() { "Event", "Lock Tables", "Select", "Show Databases" };
            this.AddRole("BackupAdmin", rolePrivileges, privileges);
            roleNames["BackupAdmin"] = MySqlSR.RoleBackupAdmin;
        }

        /// <summary>
        /// ФУНКЦИЯ ПРЕДНАЗНАЧЕНА ДЛЯ ПОЛУЧЕНИЯ ПЕРЕСЕЧЕНИЯ РОЛИ И ПРИВИЛЕГИЙ
        /// </summary>
        /// <param name="roleName">НАЗВАНИЕ РОЛИ</param>
        /// <param name="rolePrivileges">ПРИВИЛЕГИИ РОЛИ</param>
        /// <param name="privileges">ПРИВИЛЕГИИ, НА ОСНОВЕ КОТОРЫХ ФОРМИРУЕТСЯ РОЛЬ</param>
        private void AddRole(string roleName, Set<string> rolePrivileges, Set<string> privileges)
        {
            // ПОЛУЧАЕМ ПЕРЕСЕЧЕНИЕ РОЛИ И ПРИВИЛЕГИЙ
            rolePrivileges.IntersectionWith(privileges);
            // ЕСЛИ ТАКОВОЕ ИМЕЕТСЯ, ТО
            if (rolePrivileges.Count > 0)
                // ДОБАВЛЯЕМ РОЛЬ В КОЛЛЕКЦИЮ РОЛЕЙ
                roles.Add(roleName, new DbRole(roleName, rolePrivileges));
        }

        /// <summary>
        /// ФУНКЦИЯ СОЗДАЕТ И РАЗМЕЩАЕТ ГРАФИЧЕСКИЕ ЭЛЕМЕНТЫ УПРАВЛЕНИЯ
        /// </summary>
        private void InitializeComponent()
        {
            lbRoleHelpMessage = new Devart.Shell.Controls.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)dgPrivileges).BeginInit();
            SuspendLayout();
            dgPrivileges.Location = new Point(8, 8);
            dgPrivileges.Height = dgPrivileges.Height - 24;
            lbRoleHelpMessage.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbRoleHelpMessage.AutoSize = false;
            lbRoleHelpMessage.AutoEllipsis = true;
            lbRoleHelpMessage.Location = new Point(8, 374);
            lbRoleHelpMessage.Name = "lbRoleHelpMessage";
            lbRoleHelpMessage.Size = new Size(584, 20);
            lbRoleHelpMessage.TabIndex = 10;
            lbRoleHelpMessage.TextAlign = ContentAlignment.MiddleLeft;
            lbRoleHelpMessage.Text = "Selected privileges can be viewed on the Global Privileges tab";
            lbRoleHelpMessage.LinkClicked += new LinkLabelLinkClickedEventHandler(GetLinkClick);
            Controls.Add(lbRoleHelpMessage);
            Name = "MySqlRolesEditorPage";
            ((System.ComponentModel.ISupportInitialize)dgPrivileges).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// ФУНКЦИЯ УСТАНАВЛИВАЕТ НАСТРОЙКИ ДЛЯ ГРАФИЧЕСКИХ ЭЛЕМЕНТОВ УПРАВЛЕНИЯ
        /// </summary>
        private void SetControlsProperties()
        {
            lbRoleHelpMessage.Text = MySqlSecurityManagerRes.MySqlRolesEditorPage_lbRoleHelpMessage_Text;
        }

        #region РАБОТА СО ССЫЛКОЙ НА ПРИВИЛЕГИИ

        /// <summary>
        /// ФУНКЦИЯ ПРЕДНАЗНАЧЕНА ДЛЯ ОБНАРУЖЕНИЯ КЛИКА ПО ССЫЛКЕ НА ПРИВИЛЕГИИ
        /// </summary>
        /// <param name="sender">ОТПРАВИТЕЛЬ СОБЫТИЯ</param>
        /// <param name="e">ПАРАМЕТРЫ СОБЫТИЯ</param>
        private void GetLinkClick(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ((IDbEditor)Editor).ShowSystemPrivilegesPage();
        }
        #endregion

        /// <summary>
        /// ФУНКЦИЯ ИЗМЕНЯЕТ НАСТРОЙКИ ЗАДАННОГО ОБЪЕКТА НА ОСНОВЕ ЗАДАННОЙ РОЛИ
        /// </summary>
        /// <param name="role">РОЛЬ</param>
        void IRoleEditor.GrantRole(DbRole role)
        {
            // New privileges are collected first and added after the loop, so the list being
            // searched does not grow while role names are still being looked up.
            List<GroupPrivilege> added = new List<GroupPrivilege>(privileges.Count);
            foreach (string privilegeName in role.GetPrivileges())
            {
                int idx = User.SystemPrivileges.IndexOf(privilegeName);
                if (idx < 0)
                    added.Add(new GroupPrivilege(new Privilege(privilegeName, string.Empty, false), true, false));
                else
                {
                    GroupPrivilege gp = User.SystemPrivileges[idx] as GroupPrivilege;
                    // A privilege already present on a group is marked as belonging to all users
                    // instead of being added twice.
                    if (gp != null) gp.BelongsToAllUsers = true;
                }
            }
            added.ForEach(delegate(GroupPrivilege privilege) { User.SystemPrivileges.Add(privilege); });

            // Sorted after adding so later IndexOf lookups and the grid see a consistent order.
            User.SystemPrivileges.Sort();
            WasChanged = true;
        }

        /// <summary>
        /// ФУНКЦИЯ ОТМЕНЯЕТ ЗАДАННУЮ РОЛЬ
        /// </summary>
        /// <param name="role">РОЛЬ</param>
        void IRoleEditor.RevokeRole(DbRole role)
        {
            // НАХОДИМ ПРИВИЛЕГИИ РОЛИ, НЕ ВХОДЯЩИЕ В ДРУГИЕ АКТИВНЫЕ РОЛИ
            Set<string> revoked = role.GetPrivileges().Clone();
            foreach (DbRole r in roles.Values)
            {
                // A privilege still needed by another active role is kept, so revoking for example
                // ProcessAdmin leaves Reload and Super while MaintenanceAdmin is active.
                if (r != role && r.IsActive()) revoked.DifferenceWith(r.GetPrivileges());
            }
            foreach (string privilegeName in revoked)
            {
                int idx = User.SystemPrivileges.IndexOf(privilegeName);
                if (idx > -1)
                {
                    // Only privileges the account actually holds are removed; names not found are
                    // skipped.
                    User.SystemPrivileges.RemoveAt(idx);
                    User.SystemPrivileges.Sort();
                }
            }
            WasChanged = true;
        }

        /// <summary>
        /// ФУНКЦИЯ ОБНОВЛЯЕТ НАСТРОЙКИ ВИРТУАЛЬНОЙ РОЛИ
        /// </summary>
        /// <param name="role">РОЛЬ</param>
        void IRoleEditor.UpdateRoleStateFromUser(DbRole role)
        {
            role.UpdateState(User);
        }

        /// <summary>
        /// ФУНКЦИЯ ОПРЕДЕЛЯЕТ ЗАВИСИМОСТЬ РОЛИ ОТ ДРУГИХ РОЛЕЙ
        /// </summary>
        /// <param name="role">РОЛЬ</param>
        /// <returns>ВОЗВРАЩАЕТ ИСТИНА, ЕСЛИ ВСЕ ПРИВИЛЕГИИ РОЛИ ВХОДЯТ В ДРУГИЕ АКТИВНЫЕ РОЛИ</returns>
        bool IRoleEditor.GetIsRoleDependent(DbRole role)
        {
            // True when every privilege of this role is also held by some other active role, so
            // clearing it would revoke nothing.
            Set<string> score = role.GetPrivileges().Clone();
            foreach (DbRole r in roles.Values)
            {
                if (r != role && r.IsActive()) score.DifferenceWith(r.GetPrivileges());
            }
            return score.Count == 0;
        }

        /// <summary>
        /// ФУНКЦИЯ СОХРАНЯЕТ ИЗМЕНЕНИЯ ДЛЯ ТЕКУЩЕГО ОБЪЕКТА
        /// </summary>
        private void AcceptChanges()
        {
            DbPrincipalGroup group = LocalObject as DbPrincipalGroup;
            // Pending group changes are applied first so UpdateState reads the group's final
            // privileges.
            if (group != null) group.ApplyModifications();
            foreach (DbRole r in roles.Values) r.UpdateState(User);
        }

        /// <summary>
        /// ФУНКЦИЯ ПРЕДНАЗНАЧЕНА ДЛЯ СОРТИРОВКИ РОЛЕЙ
        /// </summary>
        /// <param name="x">ПЕРВАЯ РОЛЬ</param>
        /// <param name="y">ВТОРАЯ РОЛЬ</param>
        /// <returns>ВОЗВРАЩАЕТ ЧИСЛО, КОТОРОЕ ОПРЕДЕЛЯЕТ ИТОГОВЫЙ РЕЗУЛЬТАТ</returns>
        private int SortRoles(string x, string y)
        {
            // Descending by privilege count; roles of equal size keep no defined relative order.
            return roles[y].GetPrivileges().Count - roles[x].GetPrivileges().Count;
        }

        /// <summary>
        /// ФУНКЦИЯ УСТАНАВЛИВАЕТ ТЕКСТ ДЛЯ СВОЙСТВА DisplayText
        /// </summary>
        /// <param name="sender">ОТПРАВИТЕЛЬ СОБЫТИЯ</param>
        /// <param name="e">ПАРАМЕТРЫ СОБЫТИЯ</param>
        private void GetTextValue(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // Only the added description column is replaced; it maps the role key in column 0 of
            // the row to its display name, and throws if the key has no entry in roleNames.
            e.DisplayText = e.Column == columnRoleName ? roleNames[(string)dtPrivileges.Rows[e.ListSourceRowIndex][0]] : e.DisplayText;
        }
    }
}
