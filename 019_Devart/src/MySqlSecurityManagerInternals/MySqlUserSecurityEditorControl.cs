/*
 * Tabbed editor for a MySQL user. It adds Roles, Users, Global Privileges and Object Privileges
 * pages to the base editor's tab control and hands editing to a MySqlUserSecurityEditor bound to
 * this control. The pages are created, retitled from resources, and then registered with the base
 * class. UpdateTabPages shows or hides them depending on whether the object is a group and on
 * server support.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Security;
using Devart.Shell;
using DevExpress.XtraTab;

namespace MySqlSecurityManagerInternals
{
    internal class MySqlUserSecurityEditorControl : DbSecurityEditorControl
    {
        private XtraTabPage tpSystem;
        private XtraTabPage tpUsersDb;
        private XtraTabPage tpRoles;
        private XtraTabPage tpObject;

        public MySqlUserSecurityEditorControl(IIocContainer container, ISecurityManager securityManager): base(container, securityManager)
        {
            InitializeComponent();
            LocalizeComponent();
            // This must follow InitializeComponent, which creates the page instances passed here.
            RegisterTabPage("PageRoles", 1403, tpRoles);
            RegisterTabPage("PageUsers", 1400, tpUsersDb);
            RegisterTabPage("SystemPrivileges", 1401, tpSystem);
            RegisterTabPage("ObjectPrivileges", 1406, tpObject);
        }

        public override void ShowPrivileges(IDbObject obj)
        {
            // The object page is selected before the base call so that the privileges are shown on
            // that tab.
            tabControl.SelectedTabPage = tpObject;
            base.ShowPrivileges(obj);
        }

        protected override DbSecurityEditor CreateObjectEditor()
        {
            // The editor resolves its services from the MySQL provider container, not from the
            // container given to this control.
            MySqlUserSecurityEditor objectEditor = new MySqlUserSecurityEditor(
                ServiceManager.GetContainer(Constants.MySqlProviderId)
            );
            objectEditor.SecurityManager = securityManager;
            objectEditor.EditorControl = this;
            return objectEditor;
        }

        internal void SelectSystemPrivilegesPage()
        {
            tabControl.SelectedTabPage = tpSystem;
        }

        /// <summary>
        /// Example: for a user on a server supporting SupportsUserAssignmentTo, General, Roles and
        /// Users are inserted at positions 0, 1 and 2. For a group, all three pages are removed.
        /// </summary>
        public override void UpdateTabPages(DbObject dbObject)
        {
            bool isGroup = dbObject is DbPrincipalGroup;
            if (isGroup)
                tabControl.TabPages.Remove(tpGeneral);
            else
                tabControl.TabPages.Insert(0, tpGeneral);

            if (isGroup)
                tabControl.TabPages.Remove(tpRoles);
            else
                tabControl.TabPages.Insert(1, tpRoles);

            if (dbObject.ServerInformation.IsPropertySupported("SupportsUserAssignmentTo") && !isGroup)
                tabControl.TabPages.Insert(2, tpUsersDb);
            else
                tabControl.TabPages.Remove(tpUsersDb);
        }

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Pages are added in the order Roles, Users, Global Privileges, Object Privileges.
        /// LocalizeComponent replaces the literal captions set here.
        /// </summary>
        private void InitializeComponent()
        {
            tpSystem = new XtraTabPage();
            tpRoles = new XtraTabPage();
            tpUsersDb = new XtraTabPage();
            tpObject = new XtraTabPage();

            tpSystem.SuspendLayout();
            tpRoles.SuspendLayout();
            tpObject.SuspendLayout();
            SuspendLayout();

            tabControl.ShowTabHeader = DevExpress.Utils.DefaultBoolean.Default;

            tabControl.TabPages.AddRange(new[] {
                tpRoles,
                tpUsersDb,
                tpSystem,
                tpObject
            });

            tpSystem.AutoScroll = false;
            tpSystem.Name = "tpSystem";
            tpSystem.TabIndex = 3;
            tpSystem.Text = "Global Privileges";
            
            tpRoles.AutoScroll = false;
            tpRoles.Name = "tpRoles";
            tpRoles.TabIndex = 4;
            tpRoles.Text = "Roles";

            tpUsersDb.AutoScroll = false;
            tpUsersDb.Name = "tpUsersDb";
            tpUsersDb.TabIndex = 4;
            tpUsersDb.Text = "Users";

            tpObject.AutoScroll = false;
            tpObject.Name = "tpObject";
            tpObject.TabIndex = 5;
            tpObject.Text = "Object Privileges";

            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Name = "MySqlUserSecurityEditor";

            tpSystem.ResumeLayout(false);
            tpRoles.ResumeLayout(false);
            tpObject.ResumeLayout(false);
            ResumeLayout(false);
            
        }

        private void LocalizeComponent()
        {
            tpSystem.Text = Devart.SytaTor.MySql.MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpSystem_Text;
            tpObject.Text = Devart.SytaTor.MySql.MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpObject_Text;
            tpRoles.Text = Devart.SytaTor.MySql.MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpRoles_Text;
            tpUsersDb.Text = Devart.SytaTor.MySql.MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpUsersDb_Text;
        }
    }
}
