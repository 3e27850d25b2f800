using System;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.Shell;
using Devart.Shell.Utils;
using System.Threading;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Utils;
using Devart.Shell.Common.AsyncOperation;

namespace BackupReader
{
	/// <summary>
	/// Helper class for asynchronous backup reading.
	/// </summary>
	internal class BackupReaderOperation : AsyncOperation, IDisposable
	{
		private Backup _backup;
		private Action _readerAction;
		private bool _disposed;

		/// <summary>
		/// Initializes a new instance of the <see cref="BackupReaderOperation"/> class.
		/// </summary>
		/// <param name="backup">The backup being read.</param>
		/// <param name="readerAction">The action that reads the backup.</param>
		public BackupReaderOperation(Backup backup, Action readerAction)
			: base(null)
		{
			_backup = backup;
			_readerAction = readerAction;
			// The backup holds a reference to this operation through this handler until Dispose
			// removes it.
			backup.Failed += new EventHandler<AsyncExceptionEventArgs>(backup_Failed);
		}

		void backup_Failed(object sender, AsyncExceptionEventArgs e)
		{
			// Any failure reported by the backup stops this operation.
			Cancel();
		}

		#region IDisposable Members

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="BackupReaderOperation"/> is reclaimed by garbage collection.
		/// </summary>
		~BackupReaderOperation()
		{
			Dispose(false);
		}

		/// <summary>
		/// Disposes this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Cleanup is done, so the finalizer need not run.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes the object.
		/// </summary>
		/// <param name="disposing">if <c>true</c> disposing.</param>
		private void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				// The finalizer path leaves the event alone, since the backup may already be
				// finalized.
				if (disposing)
				{
					// A new delegate over the same method is equal to the one added, so this
					// removes the subscription.
					if (_backup!=null)
						_backup.Failed -= new EventHandler<AsyncExceptionEventArgs>(backup_Failed);
				}
			}
		}

		#endregion

		/// <summary>
		/// Runs the backup reader action.
		/// </summary>
		protected override void DoWork()
		{
			// A thread's name can be set only once, so a pooled thread that already carries a name
			// keeps it instead of throwing.
			if (String.IsNullOrEmpty(Thread.CurrentThread.Name))
				Thread.CurrentThread.Name = "Backup reader" + Thread.CurrentThread.ManagedThreadId.ToString();

			_readerAction();
		}
	}
}
