using System.Linq;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.Security
{
  /// <summary>
  /// A predefined role of the security manager: a named bundle of global privileges, active for a user or group
  /// that holds all of them.
  /// </summary>
  public class DbRole
  {
    private readonly Set<string> privileges;
    private bool active;

    public DbRole(string name, Set<string> privileges)
    {
      Name = name;
      this.privileges = privileges;
    }

    public string Name { get; private set; }

    public Set<string> GetPrivileges()
    {
      return privileges;
    }

    public bool IsActive()
    {
      return active;
    }

    /// <summary>Reads whether the principal holds every privilege of the role (for a group: held by all its users).</summary>
    public void UpdateState(IDbPrincipal user)
    {
      active = privileges.All(name =>
      {
        int index = user.SystemPrivileges.IndexOf(name);
        var group = index < 0 ? null : user.SystemPrivileges[index] as GroupPrivilege;
        return index >= 0 && (group == null || group.BelongsToAllUsers);
      });
    }
  }
}
