/*
 * Shares one failover state among nested users of a single connection. StartUse counts a user and
 * returns the same manager, Dispose uncounts it, and when the count falls to zero the retry mode,
 * reconnect attempts and event flag are reset. Only a lone user hands failover on to the
 * connection.
 */
using System;

namespace Devart.Common
{
  //implements counting of Reexecute retries of several prepared statement for one connection.
  internal class LocalFailoverManager : ILocalFailoverManager, IDisposable
  {
    private DbConnectionBase connection;
    private int usersCount = 0;
    private int reconnectAttempts = 0;
    private bool fireConnErrorEvent;
    private RetryMode retryMode = RetryMode.Reexecute;

    internal LocalFailoverManager(DbConnectionBase connection)
    {
      this.connection = connection;
    }

    public ILocalFailoverManager StartUse()
    {
      return StartUse(false);
    }

    public ILocalFailoverManager StartUse(bool fireConnErrorEvent)
    {
      usersCount++;

      // Only the first user decides whether the connection error event fires.
      if (usersCount <= 1)
        this.fireConnErrorEvent = fireConnErrorEvent;

      return this;
    }

    public RetryMode DoLocalFailoverEvent(object sender, ConnectionLostCause cause, RetryMode retryMode, Exception e)
    {
      // Once Raise is requested, the mode stays Raise until the last user disposes.
      if (this.retryMode == RetryMode.Reexecute && retryMode == RetryMode.Raise)
        this.retryMode = RetryMode.Raise;

      // reconnectAttempts is passed by ref so the connection's count carries over between calls;
      // with more than one user the error is raised.
      return (usersCount <= 1) ?
        connection.DoLocalFailoverEvent(sender, cause, this.retryMode, e, ref reconnectAttempts, fireConnErrorEvent) :
        RetryMode.Raise;
    }

    public void Dispose()
    {
      usersCount--;
      if (usersCount == 0)
      {
        this.retryMode = RetryMode.Reexecute;
        this.reconnectAttempts = 0;
        this.fireConnErrorEvent = false;
      }
    }
  }
}
