namespace Devart.SytaTor.SqlServer.DatabaseManagement
{
  /// <summary>
  /// A control of the database management screens (restore, attach); the refreshable controls and the script
  /// sources are kinds of it.
  /// </summary>
  public interface IManagementControl
  {
  }
}
