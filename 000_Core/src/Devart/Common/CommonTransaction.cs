using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// A provider's transaction on its connection (PgTransaction derives from it): a disposed transaction refuses
  /// to be used, and whoever follows the transaction is told before and after it ends (Ending, Ended), with how it
  /// ends and on which connection.
  /// </summary>
  internal abstract class CommonTransaction : DbTransaction
  {
    /// <summary>Set once the transaction is disposed.</summary>
    protected bool disposed;

    /// <summary>Raised before the transaction ends.</summary>
    public event EventHandler<TransactionEndEventArgs> Ending;

    /// <summary>Raised after the transaction ended.</summary>
    public event EventHandler<TransactionEndEventArgs> Ended;

    protected void CheckDisposed()
    {
      if (disposed)
        throw new ObjectDisposedException(GetType().Name);
    }

    protected void FireBeforeComplete(TransactionEndReason reason, DbConnection connection)
    {
      EventHandler<TransactionEndEventArgs> handler = Ending;
      if (handler != null)
        handler(this, new TransactionEndEventArgs(reason, connection));
    }

    protected void FireComplete(TransactionEndReason reason, DbConnection connection)
    {
      EventHandler<TransactionEndEventArgs> handler = Ended;
      if (handler != null)
        handler(this, new TransactionEndEventArgs(reason, connection));
    }
  }
}
