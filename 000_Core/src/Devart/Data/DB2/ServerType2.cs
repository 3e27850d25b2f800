namespace Devart.Data.DB2
{
  /// <summary>The kind of DB2 server a connection reaches (DB2Utils.ParseServerType reads it from the connection's mode).</summary>
  internal enum ServerType2
  {
    Unspecified,
    Db2Luw,
    As400,
    Other
  }
}
