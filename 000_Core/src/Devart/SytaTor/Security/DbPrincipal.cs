using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor.Security
{
  /// <summary>The base of a provider's users and roles in the object model.</summary>
  public abstract class DbPrincipal : DbObject, IDbPrincipal
  {
    public PrivilegeCollection SystemPrivileges { get; protected set; } = new PrivilegeCollection();

    /// <summary>The principal's name, as the security manager's header and tree show it.</summary>
    public override string ToString()
    {
      return Name;
    }
  }
}
