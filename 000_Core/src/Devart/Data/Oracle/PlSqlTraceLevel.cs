namespace Devart.Data.Oracle
{
  /// <summary>
  /// 097's OracleTrace's PL/SQL trace level, sent as its number to DBMS_TRACE.SET_PLSQL_TRACE; with
  /// Default nothing is sent.
  /// </summary>
  public enum PlSqlTraceLevel
  {
    Default = 0
  }
}
