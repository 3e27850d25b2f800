using System;

namespace Devart.Data.DB2
{
  /// <summary>An error of a DB2 connection (DB2Connection.RaiseErrorEvent hands it to its Error handlers).</summary>
  internal class Db2ErrorEventArgs : EventArgs
  {
    private readonly Exception exception;

    public Db2ErrorEventArgs(Exception exception)
    {
      this.exception = exception;
    }

    public Exception Exception
    {
      get { return exception; }
    }
  }
}
