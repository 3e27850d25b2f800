namespace Devart.SytaTor.Security
{
  /// <summary>A page that grants and revokes predefined roles (their privileges) on the edited user or group.</summary>
  public interface IRoleEditor
  {
    void GrantRole(DbRole role);

    void RevokeRole(DbRole role);

    void UpdateRoleStateFromUser(DbRole role);

    bool GetIsRoleDependent(DbRole role);
  }
}
