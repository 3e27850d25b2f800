namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>How a login signs in: a SQL Server login with a password, or a Windows user or group.</summary>
  public enum SqlLoginType
  {
    SqlLogin,
    WindowsGroup,
    WindowsUser
  }
}
