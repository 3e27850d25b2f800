namespace Devart.Data.MySql
{
  /// <summary>
  /// The command bytes of the MySQL client/server protocol (COM_*), in their protocol order.
  /// </summary>
  internal enum CommandType2 : byte
  {
    a = 0,   // sleep
    b = 1,   // quit
    c = 2,   // init db
    d = 3,   // query
    e = 4,   // field list
    f = 5,   // create db
    g = 6,   // drop db
    h = 7,   // refresh
    i = 8,   // shutdown
    j = 9,   // statistics
    k = 10,  // process info
    l = 11,  // connect
    m = 12,  // process kill
    n = 13,  // debug
    o = 14,  // ping
    StmtPrepare = 22,
    StmtExecute = 23,
    StmtClose = 25
  }
}
