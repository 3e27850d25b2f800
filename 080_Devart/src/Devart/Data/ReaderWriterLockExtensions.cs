/*
 * Turns entering a read or write lock on a ReaderWriterLockSlim into an IDisposable, so a using
 * block releases the same kind of lock it took. Each scope enters the lock in its constructor and
 * exits it in Dispose. The lock is held before the scope is returned, and each scope must be
 * disposed exactly once, on the thread that entered.
 */
using System;
using System.Threading;

namespace Devart.Data
{
  internal static class ReaderWriterLockExtensions
  {
    internal static IDisposable WriteLock(this ReaderWriterLockSlim lockSlim)
    {
      return new WriteLockScope(lockSlim);
    }

    internal static IDisposable ReadLock(this ReaderWriterLockSlim lockSlim)
    {
      return new ReadLockScope(lockSlim);
    }

    private struct WriteLockScope : IDisposable
    {
      private ReaderWriterLockSlim lockSlim;

      public WriteLockScope(ReaderWriterLockSlim lockSlim)
      {
        this.lockSlim = lockSlim;
        this.lockSlim.EnterWriteLock();
      }

      public void Dispose()
      {
        lockSlim.ExitWriteLock();
      }
    }

    private struct ReadLockScope : IDisposable
    {
      private ReaderWriterLockSlim lockSlim;

      public ReadLockScope(ReaderWriterLockSlim lockSlim)
      {
        this.lockSlim = lockSlim;
        this.lockSlim.EnterReadLock();
      }

      public void Dispose()
      {
        lockSlim.ExitReadLock();
      }
    }
  }
}
