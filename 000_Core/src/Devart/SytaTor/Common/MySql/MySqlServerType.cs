namespace Devart.SytaTor.Common.MySql
{
  /// <summary>
  /// The kind of server a MySQL connection talks to, as the server information's "ServerType"
  /// property tells it: the profiler reads MariaDB's plans with ANALYZE, the security manager
  /// shows MySQL's own privileges.
  /// </summary>
  public enum MySqlServerType
  {
    MySql,
    MariaDb
  }
}
