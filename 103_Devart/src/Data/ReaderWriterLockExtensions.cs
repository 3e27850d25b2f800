/*
 * Extension methods that enter a read or write lock and return an IDisposable whose Dispose
 * releases it, for use in using blocks.
 */
using System;
using System.Threading;

namespace Devart.Data
{
	internal static class ReaderWriterLockExtensions
	{
		internal static IDisposable WriteLock(this ReaderWriterLockSlim lockSlim)
		{
			return new ReaderWriterLockExtensions.WriteLockScope(lockSlim);
		}

		internal static IDisposable ReadLock(this ReaderWriterLockSlim lockSlim)
		{
			return new ReaderWriterLockExtensions.ReadLockScope(lockSlim);
		}

		private struct WriteLockScope : IDisposable
		{
			private ReaderWriterLockSlim lockSlim;

			public WriteLockScope(ReaderWriterLockSlim lockSlim)
			{
				this.lockSlim = lockSlim;
				// The lock is held once WriteLock returns, and ReaderWriterLockSlim requires the
				// same thread to release it.
				this.lockSlim.EnterWriteLock();
			}

			public void Dispose()
			{
				this.lockSlim.ExitWriteLock();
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
				this.lockSlim.ExitReadLock();
			}
		}
	}
}
