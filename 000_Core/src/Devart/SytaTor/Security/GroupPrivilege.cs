namespace Devart.SytaTor.Security
{
  /// <summary>A privilege of a group of users or roles: held by all of them, or by some only.</summary>
  public class GroupPrivilege : Privilege
  {
    public GroupPrivilege(Privilege privilege, bool belongsToAllUsers, bool withGrantOptionForAllUsers)
      : base(privilege.Name, privilege.ObjectType, privilege.WithGrantOption)
    {
      BelongsToAllUsers = belongsToAllUsers;
      WithGrantOptionForAllUsers = withGrantOptionForAllUsers;
    }

    public bool BelongsToAllUsers { get; set; }

    public bool WithGrantOptionForAllUsers { get; set; }
  }
}
