namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The execute script wizard's run on MySQL: 002's Restore (DATABASE and SCHEMA name a database; the script is
  /// split by the MySQL connection's own script).
  /// </summary>
  internal class MySqlRestore : Restore
  {
  }
}
