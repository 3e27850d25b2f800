using System.Windows.Forms;

namespace Devart.SytaTor.Security
{
  /// <summary>A predefined role as a row of the roles page: checked while active; checking grants it through the page.</summary>
  public class RolePrivilegeView : PrivilegeView
  {
    private readonly DbRole role;
    private readonly IRoleEditor editor;

    public RolePrivilegeView(DbRole role, IRoleEditor editor)
      : base(new PrivilegeBase(role.Name), null)
    {
      this.role = role;
      this.editor = editor;
    }

    public override CheckState CheckState
    {
      get { return role.IsActive() ? CheckState.Checked : CheckState.Unchecked; }
      set
      {
        if (value == CheckState.Checked)
          editor.GrantRole(role);
        else
          editor.RevokeRole(role);
        editor.UpdateRoleStateFromUser(role);
      }
    }

    /// <summary>A role whose privileges other active roles all hold cannot be cleared alone.</summary>
    public override bool Enabled
    {
      get { return !editor.GetIsRoleDependent(role); }
    }
  }
}
