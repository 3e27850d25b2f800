namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL security pages' messages and predefined role names, and the MySQL profiler's headers. The string table was not shipped: each
  /// key answers its own name.
  /// </summary>
  internal static class MySqlSR
  {
    internal static string AuthenticationNotRequired { get { return "AuthenticationNotRequired"; } }
    internal static string AuthenticationSpecified { get { return "AuthenticationSpecified"; } }
    internal static string SslOptionsAreNotSet { get { return "SslOptionsAreNotSet"; } }
    internal static string RoleDBA { get { return "RoleDBA"; } }
    internal static string RoleMaintenanceAdmin { get { return "RoleMaintenanceAdmin"; } }
    internal static string RoleProcessAdmin { get { return "RoleProcessAdmin"; } }
    internal static string RoleUserAdmin { get { return "RoleUserAdmin"; } }
    internal static string RoleSecurityAdmin { get { return "RoleSecurityAdmin"; } }
    internal static string RoleMonitorAdmin { get { return "RoleMonitorAdmin"; } }
    internal static string RoleDbManager { get { return "RoleDbManager"; } }
    internal static string RoleDbDesigner { get { return "RoleDbDesigner"; } }
    internal static string RoleReplicationAdmin { get { return "RoleReplicationAdmin"; } }
    internal static string RoleBackupAdmin { get { return "RoleBackupAdmin"; } }
    internal static string AllUsersFrom { get { return "AllUsersFrom {0}"; } }
    internal static string ProfilerNodeNameProfile { get { return "ProfilerNodeNameProfile"; } }
    internal static string SqlProfilerChangesHeader { get { return "SqlProfilerChangesHeader {0}"; } }
    internal static string SqlProfilerCompareStatusHeader { get { return "SqlProfilerCompareStatusHeader"; } }
    internal static string SqlProfilerCompareProfilesHeader { get { return "SqlProfilerCompareProfilesHeader {0}"; } }
  }
}
