/*
 * Keeps a registry of async operations and guards it with a lock on the service instance.
 * Registration raises its event on the calling thread while the lock is still held. Unregistration
 * removes the entry under the lock, then raises its event outside it, passing it to the shell's
 * synchronizing target when that target requires it. Unload cancels operations one at a time,
 * waits on each, then discards pending window messages.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using Devart.Common;
using Devart.Shell.Common;

namespace Devart.Shell
{
	public class AsyncOperationService : IAsyncOperationService
	{
		protected AsyncOperationCollection operations = new AsyncOperationCollection();
		protected bool unloading = false;
		/// <summary>
		/// Built once in the constructor so every cross-thread unregister hands BeginInvoke the
		/// same delegate.
		/// </summary>
		private EventHandler<AsyncOperationEventArgs> unregisterOperation;

		public AsyncOperationService()
		{
			unregisterOperation = new EventHandler<AsyncOperationEventArgs>(OnOperationUnregistered);
		}

		protected virtual void OnOperationRegistered(IAsyncOperation operation)
		{
			if (OperationRegistered != null)
				OperationRegistered(this, new AsyncOperationEventArgs(operation));
		}

		protected virtual void UnregisterOperationInternal(IAsyncOperation operation)
		{
			operations.Remove(operation);
		}

		protected virtual void OnOperationUnregistered(object sender, AsyncOperationEventArgs e)
		{
			if (OperationUnregistered != null)
				OperationUnregistered(this, e);
		}

		protected virtual void OnOperationCancelling()
		{
		}

		protected bool IsOperationRegistered(IAsyncOperation operation)
		{
			return (operations.IndexOf(operation) >= 0);
		}

		#region IAsyncOperationService members
		public IAsyncOperation this[string name]
		{
			get
			{
				lock (this)
				{
					return operations[name];
				}
			}
		}

		public ISynchronizeInvokeEx Target
		{
			get
			{
				return ServiceManager.SyncInvoke;
			}
		}

		public bool IsRunning(string operationName)
		{
			lock (this)
			{
				IAsyncOperation curOp = operations[operationName];
				// Null means no operation has that name; an operation that is found but finished
				// still counts as not running.
				if (curOp != null && !curOp.IsDone)
					return true;
				else
					return false;
			}
		}

		public void RegisterOperation(IAsyncOperation operation)
		{
			lock (this)
			{
				operations.Add(operation);
				OnOperationRegistered(operation);
			}
		}

		public virtual void UnregisterOperation(IAsyncOperation operation)
		{
			bool registered = false;
			lock (this)
			{
				registered = IsOperationRegistered(operation);

				if (registered)
					UnregisterOperationInternal(operation);
			}
			// The event is raised after the lock is released, so handlers never run while holding
			// it. BeginInvoke queues the event without waiting for the target thread.
			if (registered)
			{
				if (Target.InvokeRequired)
					Target.BeginInvoke(unregisterOperation,
						new object[] { this, new AsyncOperationEventArgs(operation)});
				else
					OnOperationUnregistered(this, new AsyncOperationEventArgs(operation));
			}
		}

		public event EventHandler<AsyncOperationEventArgs> OperationRegistered;

		public event EventHandler<AsyncOperationEventArgs> OperationUnregistered;

		#endregion

		#region IUnloadable members
		public void Unload()
		{
			unloading = true;
			try
			{
				int iter;
				while (true)
				{
					lock (this)
					{
						// This snapshot of the count lets the step below tell whether the
						// operation left the list during the wait.
						iter = operations.Count;
						if (iter == 0)
							break;
						try
						{
							IAsyncOperation operation = operations[0];
							int totalTimeout = 0;
							int timeout = 50;
							int maxTimeout = 30 * 1000;
							operation.Cancel();
							// Monitor.Wait releases the lock for up to 50 ms so other threads can
							// unregister, and a pulse ends the wait early. The waits add up to at
							// most 30 000 ms, that is 600 waits, before giving up.
							while (!operation.IsDone || IsOperationRegistered(operation))
							{
								if (Monitor.Wait(this, timeout))
									break;
								totalTimeout += timeout;
								OnOperationCancelling();
								if (totalTimeout >= maxTimeout)
									break;
							}
						}
						catch (Exception e)
						{
							Tracer.WriteException(e);
						}
						// If nothing was removed, the first entry is unregistered by force so the
						// outer loop still advances.
						if (operations.Count == iter)
							UnregisterOperation(operations[0]);
					}
				}
				OnOperationCancelling();
				Devart.Common.NativeMethods.Message msg = new Devart.Common.NativeMethods.Message();
				// Each loop keeps removing queued messages until PeekMessage finds none, first
				// with a zero window handle and then with a handle of -1.
				while (UnsafeNativeMethods.PeekMessage(ref msg, IntPtr.Zero, 0, 0, 1)) { }
				while (UnsafeNativeMethods.PeekMessage(ref msg, new IntPtr(-1), 0, 0, 1)) { }
			}
			catch
			{
			}
			finally
			{
				unloading = false;
			}
		}
		#endregion
	}
}
