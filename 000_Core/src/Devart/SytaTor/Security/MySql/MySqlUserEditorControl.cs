using Devart.Shell;
using Devart.SytaTor.MySql.Security.Design;

namespace Devart.SytaTor.Security.MySql
{
  /// <summary>
  /// The MySQL security manager's editor of a user (019's MySqlSecurityManagerControl makes it): 019's
  /// security editor with the user's general page, the page of this version that builds.
  /// </summary>
  public class MySqlUserEditorControl : DbObjectEditorControl, IDbSecurityEditor
  {
    private readonly IIocContainer container;

    public MySqlUserEditorControl(IIocContainer container, ISecurityManager securityManager)
    {
      this.container = container;
    }

    protected override DbSecurityEditor CreateObjectEditor()
    {
      DbSecurityEditor editor = new MySqlSecurityEditor(container);
      editor.EditorPages["General"].EditorPageType = typeof(MySqlUserEditors.MySqlUserEditorPage);
      return editor;
    }

    /// <summary>The object privileges page is not in this version: the editor stays on its page.</summary>
    public void ShowPrivileges(IDbObject dbObject)
    {
    }
  }
}
