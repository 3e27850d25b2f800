namespace Devart.Data.DB2
{
  /// <summary>A handler of a DB2 connection's informational messages (DB2Connection.AddInfoMessageHandler).</summary>
  internal delegate void Db2InfoMessageEventHandler(object sender, Db2InfoMessageEventArgs e);
}
