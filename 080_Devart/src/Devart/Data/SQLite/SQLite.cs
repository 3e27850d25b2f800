/*
 * Wraps a native statement handle with its owning connection handle, the SQL bytes and the tail
 * pointers, and adds an event-args type that carries a ColumnDefinition. Disposal passes the
 * handle back to the owner and drops the buffers.
 */
namespace Devart.Data.SQLite {
	using System;

	#region StatementHandle
	internal sealed class StatementHandle : IDisposable
	{
		internal SqliteConnectionHandle Owner;
		internal IntPtr Handle;
		internal IntPtr TextPointer;
		internal byte[] SqlBytes;
		internal IntPtr TailPointer;
		internal byte[] TailBytes;

		private bool disposed = false;

		internal StatementHandle(SqliteConnectionHandle aOwner, IntPtr aHandle, IntPtr aTextPointer, byte[] aSqlBytes, IntPtr aTailPointer, byte[] aTailBytes)
		{
			Owner = aOwner;
			Handle = aHandle;
			TextPointer = aTextPointer;
			SqlBytes = aSqlBytes;
			TailPointer = aTailPointer;
			TailBytes = aTailBytes;
		}

		/// <summary>
		/// Passes a non-zero handle to the owner's FinishBackup and then zeroes it, so a second
		/// call does nothing.
		/// </summary>
		internal void ReleaseHandle()
		{
			if (Handle != IntPtr.Zero)
				Owner.FinishBackup(Handle);
			Handle = IntPtr.Zero;
		}

		~ StatementHandle()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The finalizer path (disposing false) only sets the flag. The handle and buffers are
		/// released only by an explicit Dispose, and the flag stops a second run.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					ReleaseHandle();
					TailBytes = null;

					TailPointer = IntPtr.Zero;
					SqlBytes = null;

					TextPointer = IntPtr.Zero;
					Owner = null;
				}
				disposed = true;
			}
		}
	}
	internal sealed class ExceptionEventArgs : EventArgs
	{
		private ColumnDefinition m_exception;
		internal ExceptionEventArgs(ColumnDefinition exception)
		{
			m_exception = exception;
		}

		public ColumnDefinition Exception
		{
			get { return m_exception; } // of property Exception

		}
	}

	#endregion
} // of Namespace Devart.Data.SQLite
