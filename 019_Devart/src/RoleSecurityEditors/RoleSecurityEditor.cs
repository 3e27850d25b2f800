/*
 * Sets up a role editor. It retypes the existing "General" page to GeneralEditorPage and adds
 * pages for roles, system privileges and object privileges, each with an image id and help key. It
 * also sets the created and altered messages. Both synchronization tuners turn off
 * IncludeUseDatabase after the base defaults are applied. Pages are loaded only when visible
 * unless loading is forced.
 */
using VcU3joXaBYgT8yosls;

namespace RoleSecurityEditors
{
using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.MySql;
using Devart.SytaTor.Security;
using Devart.Shell;

using GeneralEditors;
using ObjectPrivilegeEditors;

internal class RoleSecurityEditor : DbSecurityEditor
{
    public RoleSecurityEditor(IIocContainer container)
       :base(container)
    {
        // The "General" entry must already exist in EditorPages; this only changes its page type,
        // image and help key.
        EditorPages["General"].EditorPageType = typeof(GeneralEditorPage);
        EditorPages["General"].ImageId = 1403;
        EditorPages["General"].HelpKeyword = EditorPageKeys.L4OXLxQG2;

        EditorPages.Add(new EditorPageInfo("PageRoles",
            MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpRoles_Text,
            ContextName, string.Empty, 1403, typeof(AwtlXpIcIp2bK1ka6V.RolePrivilegesEditorPage), EditorPageKeys.uus6E5WFG));
        EditorPages.Add(new EditorPageInfo("SystemPrivileges",
            MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpSystem_Text,
            ContextName, string.Empty, 1401, typeof(global::MySqlSecurity.SystemPrivilegesEditor.MySqlSystemPrivilegesEditorPage), EditorPageKeys.EojDOZ3Xv));
        EditorPages.Add(new EditorPageInfo("ObjectPrivileges",
            MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpObject_Text,
            ContextName, string.Empty, 1406, typeof(ObjectPrivilegeEditorPage), EditorPageKeys.optj0yTWC));

        // Both messages take their text from the user strings in DbStringsRes.
        objectCreated = DbStringsRes.UserCreated;
        objectAltered = DbStringsRes.UserAltered;
    }

    public void RefreshTabPages(DbObject obj)
    {
        EditorControl.UpdateTabPages(obj);
    }

    protected override void TuneMinimalSynchronizationOptions(IOptionGroup options)
    {
        base.TuneMinimalSynchronizationOptions(options);
        // Set after the base call so that false overrides any value the base applied.
        options.SetValue("IncludeUseDatabase", false);
    }

    protected override void TuneSynchronizationOptions(IOptionGroup options)
    {
        base.TuneSynchronizationOptions(options);
        options.SetValue("IncludeUseDatabase", false);
    }

    protected override void LoadToControlsPage(DbObject obj, IEditorPage page, bool b)
    {
        // && binds tighter than ||, so a true b forces loading even when page is null; otherwise
        // the page must exist and be visible.
        if (page != null && page.Visible || b)
            base.LoadToControlsPage(obj, page, b);
    }
 
    internal void UpdatePageControls(string key)
    {
        var page = (EditorPage)editorPages[key].EditorPage;
        // When no page instance is attached to the entry, nothing is updated. The key itself must
        // be present in editorPages.
        if (page != null)
            page.UpdateControls();
    }
 
}
}
