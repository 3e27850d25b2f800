/*
 * Tab control for the MySQL user editor, built on DbSecurityEditorControl. The constructor creates
 * seven tab pages and registers each one under the same name and image the user editor uses for
 * the matching page. UpdateTabPages rebuilds the visible tabs for each object, adding or removing
 * General, SSL, Proxy, Roles, Users and virtual roles according to group status and server
 * support. CreateObjectEditor returns a new MySqlUserSecurityEditor whose security manager and
 * EditorControl point back to this control.
 */
namespace Devart.SytaTor.Security.MySql.Editors
{
    using DevExpress.XtraTab;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjects;
    using Devart.SytaTor.MySql;
    using Devart.SytaTor.Security;
    using Devart.SytaTor.Security.MySql;
    using Devart.SytaTor.Security.Objects;
    using Devart.Shell;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Linq;

    internal class MySqlUserSecurityEditorControl : DbSecurityEditorControl
    {
        private XtraTabPage tpSystem;
        private XtraTabPage tpVirtualRoles;
        private XtraTabPage tpRolesDb;
        private XtraTabPage tpUsersDb;
        private XtraTabPage tpObject;
        private XtraTabPage tpSSL;
        private XtraTabPage tpProxy;
        /// <summary>
        /// Holds designer-created components; Dispose releases it only when it is non-null.
        /// </summary>
        private IContainer components = null;

        public MySqlUserSecurityEditorControl(IIocContainer container, ISecurityManager securityManager)
            : base(container, securityManager)
        {
            this.InitializeComponent();
            this.InitializeLocalization();
            // Registration names must match the EditorPageInfo names in MySqlUserSecurityEditor,
            // or the pages and tabs will not pair up.
            base.RegisterTabPage("PageProxyPrivileges", 1418, this.tpProxy);
            base.RegisterTabPage("PageRoles", 1403, this.tpRolesDb);
            base.RegisterTabPage("PageUsers", 1400, this.tpUsersDb);
            base.RegisterTabPage("VirtualRoles", 1403, this.tpVirtualRoles);
            base.RegisterTabPage("SystemPrivileges", 1401, this.tpSystem);
            base.RegisterTabPage("ObjectPrivileges", 1406, this.tpObject);
            base.RegisterTabPage("PageUserSSL", 1412, this.tpSSL);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public override void ShowPrivileges(IDbObject dbObject)
        {
            ((XtraTabControl)tabControl).SelectedTabPage = tpObject;
            base.ShowPrivileges(dbObject);
        }

        /// <summary>
        /// Tabs are adjusted in a set order: base update, General and SSL, Proxy, then Roles at
        /// index 1 and Users at index 2. Example for a proxy user, with DatabaseRole and
        /// SupportsUserAssignmentTo supported: General 0, Proxy inserted at 1, Roles inserted at 1
        /// pushes Proxy to 2, Users inserted at 2 pushes Proxy to 3.
        /// </summary>
        public override void UpdateTabPages(DbObject dbObject)
        {
            base.UpdateTabPages(dbObject);
            bool isGroup = dbObject is DbPrincipalGroup;
            // Groups have no General or SSL tab; a non-group object gets General back at the front
            // and SSL at the end.
            if (!isGroup && !((XtraTabControl)this.tabControl).TabPages.Contains(this.tpGeneral))
                ((XtraTabControl)this.tabControl).TabPages.Insert(0, this.tpGeneral);
            if (isGroup && ((XtraTabControl)this.tabControl).TabPages.Contains(this.tpGeneral))
                ((XtraTabControl)this.tabControl).TabPages.Remove(this.tpGeneral);
            if (!isGroup && !((XtraTabControl)this.tabControl).TabPages.Contains(this.tpSSL))
                ((XtraTabControl)this.tabControl).TabPages.Add(this.tpSSL);
            if (isGroup && ((XtraTabControl)this.tabControl).TabPages.Contains(this.tpSSL))
                ((XtraTabControl)this.tabControl).TabPages.Remove(this.tpSSL);

            // The cast to MySqlUser is reached only for non-groups on servers with
            // SupportsAuthenticationProxy; a proxy-plugin user sees Proxy in place of SSL.
            if (!isGroup && ((IPropertyProvider)dbObject.ServerInformation).IsPropertySupported("SupportsAuthenticationProxy") && MySqlSecurityUtils.IsProxyPlugin((MySqlUser)dbObject))
            {
                if (((XtraTabControl)this.tabControl).TabPages.Contains(this.tpSSL))
                    ((XtraTabControl)this.tabControl).TabPages.Remove(this.tpSSL);
                if (!((XtraTabControl)this.tabControl).TabPages.Contains(this.tpProxy))
                    ((XtraTabControl)this.tabControl).TabPages.Insert(1, this.tpProxy);
            }
            else
            {
                if (((XtraTabControl)this.tabControl).TabPages.Contains(this.tpProxy))
                    ((XtraTabControl)this.tabControl).TabPages.Remove(this.tpProxy);
            }


            // With DatabaseRole support, the virtual roles tab is always removed and only
            // non-group objects get the Roles tab; without it, virtual roles sit at index 1 for
            // every object.
            if (((IPropertyProvider)dbObject.ServerInformation).IsPropertySupported("DatabaseRole"))
            {
                ((XtraTabControl)this.tabControl).TabPages.Remove(this.tpVirtualRoles);
                if (!isGroup)
                    ((XtraTabControl)this.tabControl).TabPages.Insert(1, this.tpRolesDb);
                else
                    ((XtraTabControl)this.tabControl).TabPages.Remove(this.tpRolesDb);
            }
            else
            {
                ((XtraTabControl)this.tabControl).TabPages.Remove(this.tpRolesDb);
                ((XtraTabControl)this.tabControl).TabPages.Insert(1, this.tpVirtualRoles);
            }

            // Users is inserted at index 2 only for non-group objects on servers with
            // SupportsUserAssignmentTo.
            if (((IPropertyProvider)dbObject.ServerInformation).IsPropertySupported("SupportsUserAssignmentTo") && !isGroup)
                ((XtraTabControl)this.tabControl).TabPages.Insert(2, this.tpUsersDb);
            else
                ((XtraTabControl)this.tabControl).TabPages.Remove(this.tpUsersDb);
        }

        protected override DbSecurityEditor CreateObjectEditor()
        {
            // The editor comes from the MySQL provider container and gets this control as
            // EditorControl, which is what lets its RefreshTabPages and ShowSystemPrivileges call
            // back here.
            MySqlUserSecurityEditor editor = new MySqlUserSecurityEditor(ServiceManager.GetContainer(Constants.MySqlProviderId));
            editor.SecurityManager = securityManager;
            editor.EditorControl = this;
            return editor;
        }

        /// <summary>
        /// Despite its name, this selects the global privileges tab, not the object privileges tab.
        /// </summary>
        internal void UpdateMySqlObjectPrivilegePage()
        {
            ((XtraTabControl)tabControl).SelectedTabPage = tpSystem;
        }

        /// <summary>
        /// Designer setup: all seven tabs are added in a fixed order with placeholder texts, and
        /// UpdateTabPages later removes or reinserts them for each object.
        /// </summary>
        private void InitializeComponent()
        {
            this.tpSystem = new DevExpress.XtraTab.XtraTabPage();
            this.tpRolesDb = new DevExpress.XtraTab.XtraTabPage();
            this.tpUsersDb = new DevExpress.XtraTab.XtraTabPage();
            this.tpVirtualRoles = new DevExpress.XtraTab.XtraTabPage();
            this.tpObject = new DevExpress.XtraTab.XtraTabPage();
            this.tpSSL = new DevExpress.XtraTab.XtraTabPage();
            this.tpProxy = new DevExpress.XtraTab.XtraTabPage();
            this.tpSystem.SuspendLayout();
            this.tpRolesDb.SuspendLayout();
            this.tpUsersDb.SuspendLayout();
            this.tpVirtualRoles.SuspendLayout();
            this.tpObject.SuspendLayout();
            this.tpSSL.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            ((XtraTabControl)this.tabControl).ShowTabHeader = DevExpress.Utils.DefaultBoolean.Default;
            ((XtraTabControl)this.tabControl).TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.tpProxy,
            this.tpRolesDb,
            this.tpUsersDb,
            this.tpVirtualRoles,
            this.tpSystem,
            this.tpObject,
            this.tpSSL});
            // 
            // tpProxy
            // 
            this.tpProxy.AutoScroll = false;
            this.tpProxy.Name = "tpProxy";
            this.tpProxy.TabIndex = 2;
            this.tpProxy.Text = "Proxy";
            // 
            // tpSystem
            // 
            this.tpSystem.AutoScroll = false;
            this.tpSystem.Name = "tpSystem";
            this.tpSystem.TabIndex = 3;
            this.tpSystem.Text = "Global Privileges";
            // 
            // tpRolesDb
            // 
            this.tpRolesDb.AutoScroll = false;
            this.tpRolesDb.Name = "tpRolesDb";
            this.tpRolesDb.TabIndex = 4;
            this.tpRolesDb.Text = "Roles";
            // 
            // tpUsersDb
            // 
            this.tpUsersDb.AutoScroll = false;
            this.tpUsersDb.Name = "tpUsersDb";
            this.tpUsersDb.TabIndex = 4;
            this.tpUsersDb.Text = "Users";
            // 
            // tpVirtualRoles
            // 
            this.tpVirtualRoles.AutoScroll = false;
            this.tpVirtualRoles.Name = "tpVirtualRoles";
            this.tpVirtualRoles.TabIndex = 4;
            this.tpVirtualRoles.Text = "Roles";
            // 
            // tpObject
            // 
            this.tpObject.AutoScroll = false;
            this.tpObject.Name = "tpObject";
            this.tpObject.TabIndex = 5;
            this.tpObject.Text = "Object Privileges";
            // 
            // tpSSL
            // 
            this.tpSSL.AutoScroll = false;
            this.tpSSL.Name = "tpSSL";
            this.tpSSL.TabIndex = 6;
            this.tpSSL.Text = "SSL";
            // 
            // MySqlUserSecurityEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MySqlUserSecurityEditor";
            this.tpProxy.ResumeLayout(false);
            this.tpSystem.ResumeLayout(false);
            this.tpRolesDb.ResumeLayout(false);
            this.tpUsersDb.ResumeLayout(false);
            this.tpVirtualRoles.ResumeLayout(false);
            this.tpObject.ResumeLayout(false);
            this.tpSSL.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Localized resource texts replace the designer placeholder texts; this must run after
        /// InitializeComponent creates the pages.
        /// </summary>
        private void InitializeLocalization()
        {
            this.tpSSL.Text = MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpSSL_Text;
            this.tpSystem.Text = MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpSystem_Text;
            this.tpObject.Text = MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpObject_Text;
            this.tpRolesDb.Text = MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpRolesDb_Text;
            this.tpVirtualRoles.Text = MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpVirtualRoles_Text;
            this.tpProxy.Text = MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpProxy_Text;
            this.tpUsersDb.Text = MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpUsersDb_Text;
        }
    }
}
