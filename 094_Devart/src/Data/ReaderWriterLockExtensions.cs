/*
 * Turns ReaderWriterLockSlim entry and exit into disposable scopes. Creating a scope enters the
 * write or read lock and Dispose exits it, so a using block releases the lock even if its body
 * throws.
 */
using System;
using System.Threading;

namespace Devart.Data
{
  static class ReaderWriterLockExtensions
  {
    internal static IDisposable WriteLock(this ReaderWriterLockSlim rwLock) => new WriteLockScope(rwLock);
    internal static IDisposable ReadLock(this ReaderWriterLockSlim rwLock) => new ReadLockScope(rwLock);

    struct WriteLockScope : IDisposable
    {
      ReaderWriterLockSlim m_lock;
      public WriteLockScope(ReaderWriterLockSlim rwLock)
      {
        m_lock = rwLock;
        m_lock.EnterWriteLock();
      }

      /// <summary>
      /// Each scope must be disposed exactly once, on the thread that entered.
      /// </summary>
      public void Dispose() => m_lock.ExitWriteLock();
    }

    struct ReadLockScope : IDisposable
    {
      ReaderWriterLockSlim m_lock;
      public ReadLockScope(ReaderWriterLockSlim rwLock)
      {
        m_lock = rwLock;
        m_lock.EnterReadLock();
      }

      public void Dispose() => m_lock.ExitReadLock();
    }

  }
}
