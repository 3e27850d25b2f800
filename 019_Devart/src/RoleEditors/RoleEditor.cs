/*
 * Configures the editor for database roles by reusing the user general page and adding roles,
 * users, system privilege and object privilege pages, each with a caption, image id and help
 * keyword. IncludeUseDatabase is turned off in both minimal and full synchronization options.
 * Pages call UpdateEditorPageControls with their name to refresh themselves after an edit. The
 * roles page is skipped during loading when the server does not support database roles.
 */
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Security;
using Devart.SytaTor.MySql;
using Devart.SytaTor.Security.MySql;
using PrivilegeEditors;
using SecurityPages;

namespace RoleEditors
{
  internal class RoleEditor : ObjectEditorBase
  {
    public RoleEditor(IIocContainer container)
           : base(container)
    {
      // Only the existing General entry is changed here, and it is pointed at the user general
      // page type.
      EditorPages["General"].EditorPageType = typeof(UserGeneralEditorPage);
      EditorPages["General"].ImageId = 0x057b;
      EditorPages["General"].HelpKeyword = SecurityPageKeys.RolePageKey;

      EditorPages.Add(new EditorPageInfo("PageRoles",
      MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpRoles_Text,
      ContextName, string.Empty, 0x057b,
      typeof(RolesEditorPage), SecurityPageKeys.RolesPageKey));

      EditorPages.Add(new EditorPageInfo("PageUsers",
      MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpUsersDb_Text,
      ContextName, string.Empty, 0x0578,
      typeof(UsersEditorPage), SecurityPageKeys.UsersPageKey));

      EditorPages.Add(new EditorPageInfo("SystemPrivileges",
        MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpSystem_Text,
        ContextName, string.Empty, 0x0579,
        typeof(SystemPrivilegesEditorPage), SecurityPageKeys.SystemPrivilegesPageKey));

      EditorPages.Add(new EditorPageInfo("ObjectPrivileges",
        MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpObject_Text,
        ContextName, string.Empty, 0x057E,
        typeof(ObjectPrivilegesEditorPage), SecurityPageKeys.ObjectPrivilegesPageKey));

      // The created and altered messages reuse the user strings.
      objectCreated = DbStringsRes.UserCreated;
      objectAltered = DbStringsRes.UserAltered;
    }

    public void RefreshTabPages(DbObject grantorRole)
    {
      EditorControl.UpdateTabPages(grantorRole);
    }

    protected override void TuneMinimalSynchronizationOptions(IOptionGroup options)
    {
      base.TuneMinimalSynchronizationOptions(options);
      // Applied after the base tuning so that this value replaces whatever the base set for
      // IncludeUseDatabase.
      options.SetValue("IncludeUseDatabase", false);
    }

    protected override void TuneSynchronizationOptions(IOptionGroup options)
    {
      base.TuneSynchronizationOptions(options);
      options.SetValue("IncludeUseDatabase", false);
    }

    protected override void LoadToControlsPage(DbObject localObject, IEditorPage editorPage, bool isException)
    {
      // On servers without DatabaseRole support the roles page is never passed to the base loader,
      // so it stays unloaded.
      if (editorPage is RolesEditorPage &&
        !LocalObject.ServerInformation.IsPropertySupported("DatabaseRole"))
        return;
      base.LoadToControlsPage(localObject, editorPage, isException);
    }

    internal void UpdateEditorPageControls(string EditorPageName)
    {
      // The page is looked up by its name, and a page that has no instance yet is skipped.
      EditorPage page = (EditorPage)editorPages[EditorPageName].EditorPage;
      if (page != null)
        page.UpdateControls();
    }
  }
}
