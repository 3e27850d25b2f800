/*
 * Editor for MySQL roles, built on the principal editor. Its constructor replaces the General page
 * type and adds pages for roles, users, global privileges and object privileges. Each page is
 * keyed by a name that UpdatePageControls uses to find it. Both synchronization option sets turn
 * off IncludeUseDatabase. The page registered under PageRoles is loaded only when the server
 * supports the DatabaseRole property.
 */
namespace Devart.SytaTor.Security.MySql.Editors
{
    using Devart.SytaTor;
    using Devart.SytaTor.Compare;
    using Devart.SytaTor.Data.Interfaces;
    using Devart.SytaTor.MySql;
    using Devart.SytaTor.Security;
    using Devart.SytaTor.Security.MySql;
    using Devart.Shell;
    using Devart.SytaTor.DbObjects;

    internal class MySqlRoleSecurityEditor : MySqlPrincipalSecurityEditor
    {
        public MySqlRoleSecurityEditor(IIocContainer container)
            : base(container)
        {
            // The General entry must already exist from the base editor; only its page type, image
            // and help keyword are replaced here.
            EditorPages["General"].EditorPageType = typeof(MNht);
            EditorPages["General"].ImageId = 1403;
            EditorPages["General"].HelpKeyword = ENHT.tNHD;
            // Each page name here is the key later used to look the page up in EditorPages.
            EditorPages.Add(new EditorPageInfo("PageRoles", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpRoles_Text, string.Empty, 1403, typeof(JN9a), ENHT.nNHs));
            EditorPages.Add(new EditorPageInfo("PageUsers", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpUsersDb_Text, string.Empty, 1400, typeof(zN9C), ENHT.INHp));
            EditorPages.Add(new EditorPageInfo("SystemPrivileges", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpSystem_Text, string.Empty, 1401, typeof(uN9c), ENHT.pNHG));
            EditorPages.Add(new EditorPageInfo("ObjectPrivileges", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpObject_Text, string.Empty, 1406, typeof(MySqlObjectPrivilegeEditorPage), ENHT.ENH2));
            // Created and altered messages reuse the user strings, the same ones the user editor
            // sets.
            this.objectCreated = DbStringsRes.UserCreated;
            this.objectAltered = DbStringsRes.UserAltered;
        }

        /// <summary>
        /// Updates the tab pages of the editor control.
        /// </summary>
        /// <param name="dbObject"></param>
        public void RefreshTabPages(DbObject dbObject)
        {
            this.EditorControl.UpdateTabPages(dbObject);
        }

        protected override void TuneMinimalSynchronizationOptions(IOptionGroup options)
        {
            // The base tuning runs first, so setting IncludeUseDatabase to false afterwards
            // overrides whatever value it chose; the full option set below does the same.
            base.TuneMinimalSynchronizationOptions(options);
            options.SetValue("IncludeUseDatabase", false);
        }

        protected override void TuneSynchronizationOptions(IOptionGroup options)
        {
            base.TuneSynchronizationOptions(options);
            options.SetValue("IncludeUseDatabase", false);
        }

        protected override void LoadToControlsPage(DbObject dbObject, IEditorPage page, bool verifyChange)
        {
            // For the JN9a page (registered as PageRoles), a server without DatabaseRole returns
            // before the base load, so that page's controls are never filled.
            if (page is JN9a)
            {
                if (!((IPropertyProvider)base.LocalObject.ServerInformation).IsPropertySupported("DatabaseRole"))
                    return;
            }
            base.LoadToControlsPage(dbObject, page, verifyChange);
        }
        internal void UpdatePageControls(string pageName)
        {
            // A page whose EditorPage is still null is skipped; a non-null page that is not a
            // SecurityEditorPage makes the cast throw InvalidCastException.
            SecurityEditorPage securityEditorPage = (Devart.SytaTor.Security.SecurityEditorPage)this.EditorPages[pageName].EditorPage;
            if (securityEditorPage != null)
                securityEditorPage.UpdateControls();
        }
    }
}
