using System;

namespace Devart.Data.DB2
{
  /// <summary>
  /// The server's informational messages of a DB2 connection (Db2ProxyConnection makes it from the client's
  /// InfoMessage event; DB2Connection hands it to its InfoMessage handlers): the messages and where they came from.
  /// </summary>
  internal class Db2InfoMessageEventArgs : EventArgs
  {
    private readonly DB2ErrorList errors;
    private readonly string source;

    public Db2InfoMessageEventArgs(DB2ErrorList errors, string source)
    {
      this.errors = errors;
      this.source = source;
    }

    public DB2ErrorList Errors
    {
      get { return errors; }
    }

    public string Source
    {
      get { return source; }
    }
  }
}
