namespace Devart.Data.DB2
{
  /// <summary>A handler of a DB2 connection's errors (DB2Connection.AddErrorHandler).</summary>
  internal delegate void Db2ErrorEventHandler(object sender, Db2ErrorEventArgs e);
}
