/*
 * Editor for MySQL users, built on the principal editor. The constructor replaces the General page
 * and registers proxy, roles, users, virtual roles, global privilege, object privilege and SSL
 * pages under names the editor control also uses for its tabs. Its synchronization options turn
 * off IncludeUseDatabase and add a GenerateGrants option group. Before a script is built, the
 * plain password of an ed25519 user is passed through the server's ed25519_password function and
 * stored as the plugin string. After changes are applied, the plain password is cleared.
 */
namespace Devart.SytaTor.Security.MySql.Editors
{
    using Devart.SytaTor;
    using Devart.SytaTor.Common;
    using Devart.SytaTor.Compare;
    using Devart.SytaTor.Data.Interfaces;
    using Devart.SytaTor.MySql;
    using Devart.SytaTor.Security;
    using Devart.SytaTor.Security.MySql;
    using Devart.SytaTor.Utils;
    using Devart.Shell;
    using Devart.Shell.Common.OptionGroup;
    using Devart.Windows.Forms;
    using System.Windows.Forms;
    using Devart.SytaTor.DbObjects;

    internal class MySqlUserSecurityEditor : MySqlPrincipalSecurityEditor
    {
        public MySqlUserSecurityEditor(IIocContainer container)
            : base(container)
        {
            // Only the page type, image and help keyword of the General entry from the base editor
            // change.
            EditorPages["General"].EditorPageType = typeof(BN9x);
            EditorPages["General"].ImageId = 1400;
            EditorPages["General"].HelpKeyword = ENHT.jNH8;
            // These names match those registered by MySqlUserSecurityEditorControl, which shows or
            // hides the tabs.
            EditorPages.Add(new EditorPageInfo("PageProxyPrivileges", MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpProxy_Text, string.Empty, 1418, typeof(UNhU), ENHT.XNHZ));
            EditorPages.Add(new EditorPageInfo("PageRoles", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpRoles_Text, string.Empty, 1403, typeof(JN9a), ENHT.nNHs));
            EditorPages.Add(new EditorPageInfo("PageUsers", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpUsersDb_Text, string.Empty, 1400, typeof(zN9C), ENHT.INHp));
            EditorPages.Add(new EditorPageInfo("VirtualRoles", MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpVirtualRoles_Text, string.Empty, 1403, typeof(VN92), ENHT.nNHs));
            EditorPages.Add(new EditorPageInfo("SystemPrivileges", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpSystem_Text, string.Empty, 1401, typeof(uN9c), ENHT.pNHG));
            EditorPages.Add(new EditorPageInfo("ObjectPrivileges", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpObject_Text, string.Empty, 1406, typeof(MySqlObjectPrivilegeEditorPage), ENHT.ENH2));
            EditorPages.Add(new EditorPageInfo("PageUserSSL", MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpSSL_Text, string.Empty, 1412, typeof(yNYy), ENHT.fNHN));
            // Created and altered messages use the shared user strings.
            this.objectCreated = DbStringsRes.UserCreated;
            this.objectAltered = DbStringsRes.UserAltered;
        }

        /// <summary>
        /// Updates the tab pages of the editor control.
        /// </summary>
        /// <param name="dbObject"></param>
        public void RefreshTabPages(DbObject dbObject)
        {
            EditorControl.UpdateTabPages(dbObject);
        }

        protected override void TuneMinimalSynchronizationOptions(IOptionGroup options)
        {
            base.TuneMinimalSynchronizationOptions(options);
            options.SetValue("IncludeUseDatabase", false);
            // GenerateGrants goes into a separate group that is registered only when the options
            // implement ISchemaComparisonOptions; for any other option group it is dropped without
            // error.
            SimpleOptionGroup options2 = new SimpleOptionGroup();
            options2.AddOption("GenerateGrants", true);
            (options as ISchemaComparisonOptions)?.RegisterOptionGroup(options2);
        }

        protected override void TuneSynchronizationOptions(IOptionGroup options)
        {
            // The full option set gets the same changes as the minimal one, so scripts agree in
            // both modes.
            base.TuneSynchronizationOptions(options);
            options.SetValue("IncludeUseDatabase", false);
            SimpleOptionGroup options2 = new SimpleOptionGroup();
            options2.AddOption("GenerateGrants", true);
            (options as ISchemaComparisonOptions)?.RegisterOptionGroup(options2);
        }

        /// <summary>
        /// The conversion below runs only when all four guards pass: the object is a User, the
        /// server supports authentication plugins, the plugin is exactly "ed25519", and the
        /// password is not blank.
        /// </summary>
        protected override void BeforeGetScript()
        {
            base.BeforeGetScript();

            if (base.LocalObject.ObjectType != "User")
                return;

            if (!((IPropertyProvider)base.LocalObject.ServerInformation).IsPropertySupported("SupportsAuthenticationPlugins"))
                return;

            // The ObjectType check above is what allows this cast to MySqlUser.
            MySqlUser user = (MySqlUser)base.LocalObject;
            if (user.AuthenticationPlugin != "ed25519")
                return;

            if (string.IsNullOrWhiteSpace(user.Password))
                return;

            var converter = ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<ISchemaObjectNameConverter>();
            // The password goes through the converter's ValidateString before it is joined into
            // the query text, and a single scalar SELECT is sent.
            string commandText = "SELECT ed25519_password(" + converter.ValidateString(user.Password) + ")";
            // The query runs on the local object's connection, in the database returned for that
            // object by DbObjectUtils.
            object ed25519Password = QueryHelper.ExecuteScalar(((IConnectionProvider)base.LocalObject).ConnectionSupport, commandText, DbObjectUtils.GetDatabaseName(base.LocalObject));
            // The scalar is cast to a byte array, which throws if the server returns another type,
            // and is decoded as ASCII text.
            string password = System.Text.Encoding.ASCII.GetString((byte[])ed25519Password);

            // The converted string is stored on the user object for the script generated next.
            user.AuthenticationPluginString = password;
        }

        /// <summary>
        /// Once the password is cleared, the blank-password guard in BeforeGetScript skips the
        /// ed25519 conversion until a new password is entered.
        /// </summary>
        protected override void AfterApplyChanges()
        {
            base.AfterApplyChanges();
            if (base.LocalObject.ObjectType == "User")
                ((MySqlUser)base.LocalObject).Password = null;
        }

        protected override void LoadToControlsPage(DbObject dbObject, IEditorPage page, bool verifyChange)
        {
            // For the JN9a page (PageRoles), a server without DatabaseRole returns before the base
            // load, so the page's controls stay unfilled.
            if (page is JN9a)
            {
                if (!((IPropertyProvider)base.LocalObject.ServerInformation).IsPropertySupported("DatabaseRole"))
                    return;
            }
            base.LoadToControlsPage(dbObject, page, verifyChange);
        }

        /// <summary>
        /// Despite its name, this selects the global privileges tab through the control's
        /// UpdateMySqlObjectPrivilegePage; the cast fails if EditorControl is another control type.
        /// </summary>
        internal void ShowSystemPrivileges()
        {
            ((MySqlUserSecurityEditorControl)base.EditorControl).UpdateMySqlObjectPrivilegePage();
        }
        /// <summary>
        /// Only SystemPrivileges, VirtualRoles and PageProxyPrivileges are handled; any other name,
        /// or a page not yet created, leaves nothing updated.
        /// </summary>
        internal void UpdatePageControls(string pageName)
        {
            SecurityEditorPage securityEditorPage = null;
            if (pageName == "SystemPrivileges")
            {
                securityEditorPage = (Devart.SytaTor.Security.SecurityEditorPage)this.EditorPages["SystemPrivileges"].EditorPage;
            }
            else if (pageName == "VirtualRoles")
            {
                securityEditorPage = (Devart.SytaTor.Security.SecurityEditorPage)this.EditorPages["VirtualRoles"].EditorPage;
            }
            else if (pageName == "PageProxyPrivileges")
            {
                securityEditorPage = (Devart.SytaTor.Security.SecurityEditorPage)this.EditorPages["PageProxyPrivileges"].EditorPage;
            }
            if (securityEditorPage != null)
                securityEditorPage.UpdateControls();
        }
    }
}
