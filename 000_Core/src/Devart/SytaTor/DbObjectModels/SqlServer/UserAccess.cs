namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>Who may connect to a database.</summary>
  public enum UserAccess
  {
    MultiUser,
    SingleUser,
    RestrictedUser
  }
}
