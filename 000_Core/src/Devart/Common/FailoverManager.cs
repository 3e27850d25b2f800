using System;

namespace Devart.Common
{
  /// <summary>
  /// A connection's failover: the operations in progress are counted (Enter, EnterTransaction), and when the
  /// outermost one fails with an error that breaks the connection, the connection's ConnectionLost handlers are
  /// asked whether to reconnect and try again; nested operations, other errors and a connection nobody listens to
  /// get the given answer only where it is Raise, else Raise.
  /// </summary>
  internal sealed class FailoverManager
  {
    private readonly CoreConnection connection;
    private int users;
    private int attempts;
    private bool inTransaction;

    public FailoverManager(CoreConnection connection)
    {
      this.connection = connection;
    }

    public IDisposable Enter()
    {
      return EnterTransaction(inTransaction);
    }

    public IDisposable EnterTransaction(bool transaction)
    {
      if (users++ == 0)
        inTransaction = transaction;
      return new Scope(this);
    }

    public FailoverAction HandleException(CoreConnection sender, FailoverOperation operation, FailoverAction action, Exception e)
    {
      if (action == FailoverAction.Raise || users > 1 || !connection.IsConnectionLost(e))
        return FailoverAction.Raise;
      ConnectionLostEventArgs args = new ConnectionLostEventArgs(e, ++attempts);
      args.Cause = ConnectionLostCause.NetworkConnectionLost;
      if (!connection.RaiseConnectionLost(sender, args) || args.RetryMode != RetryMode.RetryConnection)
        return FailoverAction.Raise;
      connection.Reopen();
      return FailoverAction.Retry;
    }

    private sealed class Scope : IDisposable
    {
      private FailoverManager owner;

      public Scope(FailoverManager owner)
      {
        this.owner = owner;
      }

      public void Dispose()
      {
        if (owner != null && --owner.users == 0)
          owner.attempts = 0;
        owner = null;
      }
    }
  }
}
