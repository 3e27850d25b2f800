using Devart.Shell;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.MySql;
using Devart.SytaTor.MySql.Security.Design;

namespace Devart.SytaTor.Security.MySql
{
  /// <summary>
  /// The MySQL security manager's editor of a user (019's MySqlSecurityManagerControl makes it): 019's
  /// security editor with the user's general, predefined roles and global privileges pages, the pages of this version
  /// that build (of the pages the left-out Design user editor lists).
  /// </summary>
  public class MySqlUserEditorControl : DbObjectEditorControl, IDbSecurityEditor
  {
    private readonly IIocContainer container;

    public MySqlUserEditorControl(IIocContainer container, ISecurityManager securityManager)
    {
      this.container = container;
      // The pages after General get their tabs here (the Design version's designer made them); a page loads when its tab is first shown.
      foreach (string key in new[] { "VirtualRoles", "SystemPrivileges" })
      {
        var tab = new DevExpress.XtraTab.XtraTabPage { Text = DbObjectEditor.EditorPages[key].Text };
        tabControl.TabPages.Add(tab);
        RegisterTabPage(key, DbObjectEditor.EditorPages[key].ImageId, tab);
      }
    }

    protected override DbSecurityEditor CreateObjectEditor()
    {
      DbSecurityEditor editor = new MySqlSecurityEditor(container);
      editor.EditorPages["General"].EditorPageType = typeof(MySqlUserEditors.MySqlUserEditorPage);
      editor.EditorPages.Add(new EditorPageInfo("VirtualRoles", MySqlSecurityManagerRes.MySqlUserSecurityEditorControl_tpVirtualRoles_Text, editor.ContextName, string.Empty, 1403, typeof(global::MySqlSecurity.RolesEditor.MySqlRolesEditorPage), null));
      editor.EditorPages.Add(new EditorPageInfo("SystemPrivileges", MySqlSecurityManagerRes.MySqlRoleSecurityEditorControl_tpSystem_Text, editor.ContextName, string.Empty, 1401, typeof(global::MySqlSecurity.SystemPrivilegesEditor.MySqlSystemPrivilegesEditorPage), null));
      return editor;
    }

    /// <summary>The object privileges page is not in this version: the editor stays on its page.</summary>
    public void ShowPrivileges(IDbObject dbObject)
    {
    }
  }
}
