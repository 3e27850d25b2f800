namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>How a permission stands: granted (with the right to grant it on), denied or revoked.</summary>
  public enum PermissionState
  {
    Grant,
    GrantsWithGrant,
    Deny,
    Revoke,
    Unknown,
    WithGrant = GrantsWithGrant
  }
}
