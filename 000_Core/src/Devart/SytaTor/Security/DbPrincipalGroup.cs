using System.Collections.Generic;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor.Security
{
  /// <summary>
  /// Several users or roles edited as one object in the security manager: their privileges are shown together and,
  /// changed, applied to each of them.
  /// </summary>
  public abstract class DbPrincipalGroup : DbObject
  {
    private readonly List<IDbPrincipal> users = new List<IDbPrincipal>();

    /// <summary>The principals of the group.</summary>
    public IList<IDbPrincipal> Users
    {
      get { return users; }
    }

    /// <summary>The object type of the group's principals; null while it has none.</summary>
    public virtual string ItemType
    {
      get { return users.Count == 0 ? null : users[0].ObjectType; }
    }

    /// <summary>Applies the privileges changed on the group to each of its principals.</summary>
    public abstract void ApplyModifications();

    /// <summary>Reads the group's privileges again from its principals, dropping the changes.</summary>
    public abstract void ResetPrivileges();
  }
}
