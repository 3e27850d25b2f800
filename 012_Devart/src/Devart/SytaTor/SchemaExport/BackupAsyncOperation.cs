/*
 * Runs a supplied delegate as an asynchronous operation's work, and cancels that operation when
 * the given backup raises its Failed event. The constructor subscribes to Failed, and an explicit
 * Dispose detaches the handler.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.SchemaExport
{
	internal class BackupAsyncOperation : Devart.Shell.Common.AsyncOperation.AsyncOperation, IDisposable
	{
		private Devart.SytaTor.Backup backup;

		private Action work;

		private bool disposed;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BackupAsyncOperation(Devart.SytaTor.Backup backup, Action work)
			: base((ISynchronizeInvoke)null)
		{
			this.backup = backup;
			this.work = work;
			// Through this subscription the backup keeps a reference to this operation until
			// Dispose removes the handler.
			backup.Failed += new EventHandler<Devart.Shell.AsyncExceptionEventArgs>(OnBackupFailed);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		~BackupAsyncOperation()
		{
			Dispose(disposing: false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void DoWork()
		{
			// Exceptions thrown by the delegate are not caught here.
			work();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBackupFailed(object sender, Devart.Shell.AsyncExceptionEventArgs e)
		{
			Cancel();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				// The handler is removed only on explicit Dispose, because the finalizer passes
				// false.
				if (disposing && backup != null)
				{
					backup.Failed -= new EventHandler<Devart.Shell.AsyncExceptionEventArgs>(OnBackupFailed);
				}
			}
		}
	}
}
