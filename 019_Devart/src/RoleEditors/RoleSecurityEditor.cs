/*
 * Sets up the MySQL role editor. It keeps the inherited General page but gives it a role image and
 * help topic, then adds pages for roles, users, system privileges and object privileges. Both
 * script option sets leave out USE-database statements. The Roles page is not loaded when the
 * server does not support database roles.
 */
using DatabaseSecurityEditors;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.MySql;
using Devart.Shell;

namespace RoleEditors
{
	class RoleSecurityEditor : PrincipalGroupEditor
	{
		public RoleSecurityEditor(IIocContainer container) : base(container)
		{
			// The General entry must already exist in EditorPages, since the indexer is used to
			// retarget it rather than add it.
			EditorPages["General"].EditorPageType = typeof(RoleGeneralPage);
			EditorPages["General"].ImageId = (int)DbSecurityImageKind.Role;
			EditorPages["General"].HelpKeyword = HelpKeywords.RolesSecurityGeneral;

			EditorPages.Add(new EditorPageInfo("PageRoles", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpRoles_Text, ContextName,
				string.Empty, (int)DbSecurityImageKind.Role, typeof(RolesPage),
				HelpKeywords.RolesSecurityMembership));
			EditorPages.Add(new EditorPageInfo("PageUsers", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpUsersDb_Text, ContextName,
				string.Empty, (int)DbSecurityImageKind.User, typeof(UsersPage),
				HelpKeywords.RolesSecurityMembers));
			EditorPages.Add(new EditorPageInfo("SystemPrivileges", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpSystem_Text, ContextName,
				string.Empty, (int)DbSecurityImageKind.System, typeof(SystemPrivilegesPage),
				HelpKeywords.RolesSecuritySystemPrivileges));
			EditorPages.Add(new EditorPageInfo("ObjectPrivileges", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpObject_Text, ContextName,
				string.Empty, (int)DbSecurityImageKind.Object, typeof(ObjectPrivilegesPage),
				HelpKeywords.RolesSecurityDbPrivileges));

			// The created and altered messages are taken from the user strings.
			objectCreated = DbStringsRes.UserCreated;
			objectAltered = DbStringsRes.UserAltered;
		}

		public void RefreshTabPages(DbObject dbObject)
		{
			// The editor control rebuilds its tab pages from the given object.
			EditorControl.UpdateTabPages(dbObject);
		}

		protected override void TuneMinimalSynchronizationOptions(IOptionGroup syncOptions)
		{
			// The base tuning runs first so that the setting below overrides any value it sets.
			base.TuneMinimalSynchronizationOptions(syncOptions);
			syncOptions.SetValue("IncludeUseDatabase", false);
		}

		protected override void TuneSynchronizationOptions(IOptionGroup syncOptions)
		{
			base.TuneSynchronizationOptions(syncOptions);
			syncOptions.SetValue("IncludeUseDatabase", false);
		}

		protected override void LoadToControlsPage(DbObject dbObject, IEditorPage page, bool forceLoad)
		{
			// Returning early leaves the Roles page controls unloaded on servers that lack the
			// DatabaseRole property.
			if (page is RolesPage && !((IPropertyProvider)LocalObject.ServerInformation).IsPropertySupported("DatabaseRole"))
				return;
			base.LoadToControlsPage(dbObject, page, forceLoad);
		}

		internal void UpdatePageControls(string pageName)
		{
			// The page object may still be null, for example if the page was never opened, and
			// then nothing is updated.
			EditorPage editorPage = (EditorPage)this.editorPages[pageName].EditorPage;
			if (editorPage != null)
				editorPage.UpdateControls();
		}
	}
}
