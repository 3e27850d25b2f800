/*
 * Turns entering a ReaderWriterLockSlim read or write lock into an IDisposable scope, so a caller
 * can hold the lock for the length of a using block. The lock is entered when the scope is created
 * and exited when it is disposed.
 */
using System;
using System.Threading;

namespace Devart.Data
{
  internal static class LockExtensions
  {
    internal static IDisposable AcquireWriteLock(this ReaderWriterLockSlim rwLock)
    {
      return new WriteLockScope(rwLock);
    }

    internal static IDisposable AcquireReadLock(this ReaderWriterLockSlim rwLock)
    {
      return new ReadLockScope(rwLock);
    }

    /// <summary>
    /// Dispose must run exactly once, on the thread that entered the lock. ReaderWriterLockSlim
    /// tracks ownership per thread and throws when a lock it does not hold is exited.
    /// </summary>
    private struct WriteLockScope : IDisposable
    {
      public WriteLockScope(ReaderWriterLockSlim rwL)
      {
        lockObject = rwL;

        lockObject.EnterWriteLock();
      }

      public void Dispose()
      {
        lockObject.ExitWriteLock();
      }

      private ReaderWriterLockSlim lockObject;
    }
    
    private struct ReadLockScope : IDisposable
    {
      public ReadLockScope(ReaderWriterLockSlim rwL)
      {
        lockObject = rwL;

        lockObject.EnterReadLock();
      }

      public void Dispose()
      {
        lockObject.ExitReadLock();
      }

      private ReaderWriterLockSlim lockObject;
    }
  }
}
