using System;
using System.Threading;

namespace Devart.Common
{
  /// <summary>
  /// What a public connection shares with the sessions lent to it: a lock that the ends of a distributed transaction
  /// take for reading while they run on the session, and the trace of the errors they meet.
  /// </summary>
  internal sealed class ConnectionProvider
  {
    private readonly ReaderWriterLockSlim sessionLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

    public IDisposable GetReadLock()
    {
      sessionLock.EnterReadLock();
      return new Release(sessionLock);
    }

    public void TraceError(object connection, ErrorLevel level, ErrorSource source, Exception e)
    {
      System.Diagnostics.Trace.WriteLine(string.Format("{0} ({1}, {2}): {3}", connection, level, source, e.Message), "Error");
    }

    private sealed class Release : IDisposable
    {
      private ReaderWriterLockSlim owner;

      public Release(ReaderWriterLockSlim owner)
      {
        this.owner = owner;
      }

      public void Dispose()
      {
        if (owner != null)
          owner.ExitReadLock();
        owner = null;
      }
    }
  }
}
