using System.Windows.Forms;

namespace Devart.SytaTor.Security
{
  /// <summary>
  /// A privilege as a row of a privilege page: checked when the privileges hold it, indeterminate when a group's
  /// privilege belongs to some of its users only; checking adds it, unchecking removes it.
  /// </summary>
  public class PrivilegeView
  {
    private readonly PrivilegeCollection privileges;

    public PrivilegeView(PrivilegeBase privilege, PrivilegeCollection privileges)
    {
      Privilege = privilege;
      this.privileges = privileges;
    }

    public PrivilegeBase Privilege { get; private set; }

    public virtual CheckState CheckState
    {
      get
      {
        int index = privileges == null ? -1 : privileges.IndexOf(Privilege.Name);
        if (index < 0)
          return CheckState.Unchecked;
        var group = privileges[index] as GroupPrivilege;
        return group != null && !group.BelongsToAllUsers ? CheckState.Indeterminate : CheckState.Checked;
      }
      set
      {
        int index = privileges.IndexOf(Privilege.Name);
        if (value == CheckState.Checked)
        {
          if (index < 0)
            privileges.Add(Privilege as Privilege ?? new Privilege(Privilege.Name, string.Empty, false));
          else if (privileges[index] is GroupPrivilege)
            ((GroupPrivilege)privileges[index]).BelongsToAllUsers = true;
          privileges.Sort();
        }
        else if (value == CheckState.Unchecked && index >= 0)
          privileges.RemoveAt(index);
      }
    }

    public virtual bool Enabled
    {
      get { return true; }
    }
  }
}
