/*
 * Runs a double-buffered producer–consumer pipeline. A caller thread fills one of two lists while
 * the worker in DoWork processes the other through ProcessBuffer and ProcessRecord. LockNextBuffer
 * hands over a filled list by queuing a command, which wakes the worker in PopCommand. The worker
 * then switches OpenedList to that list and signals operationWaitHandle so the caller can take the
 * other one. UnlockLastBuffer, which DoCancel also queues, makes the worker process the final
 * buffer and leave its loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.CompilerServices;
using Devart.Shell.Utils;

using Devart.Shell;
using Devart.Shell.Common.AsyncOperation;

namespace Devart.SytaTor {
	/// <summary>
	/// Asynchronous Operation that works perfectly with database readers that returns data in buffers
	/// </summary>
	public abstract class BufferAsyncOperation<TElement> : AsyncOperation {
		private const int CmdNothing = 0;
		private const int LockNextBufferCommand = 1024;
		private const int UnlockLastBufferCommand = 1025;

		private IList<TElement> FirstList;
		private IList<TElement> SecondList;
		/// <summary>
		/// The list the worker is processing. It is null until the first command, then alternates
		/// between FirstList and SecondList.
		/// </summary>
		private IList<TElement> OpenedList;
		private BufferAsyncOperationState state;
		/// <summary>
		/// Set by the worker after each buffer switch and on finishing; the caller resets it before
		/// queuing a command.
		/// </summary>
		private ManualResetEvent operationWaitHandle = new ManualResetEvent(false);
		private ManualResetEvent commandWaitHandle = new ManualResetEvent(false);
		private Queue<int> commands = new Queue<int>();

		/// <summary>
		/// Constructs a new instance
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BufferAsyncOperation()
			: base(null) {
			FirstList = CreateBuffer();
			SecondList = CreateBuffer();
		}

		/// <summary>
		/// State of operation
		/// </summary>
		protected BufferAsyncOperationState State {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return state; }
		}

		/// <summary>
		/// UnlockLastBuffer
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UnlockLastBuffer() {
			PushCommand(UnlockLastBufferCommand);
		}

		/// <summary>
		/// Perform additional actions on cancellation. 
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void DoCancel() {
			base.DoCancel();
			// Queues the unlock command so a worker blocked in PopCommand wakes up and sees the
			// cancellation.
			UnlockLastBuffer();
		}

		/// <summary>
		/// Locks the next buffer.
		/// </summary>
		/// <param name="prevBuffer">The previous buffer.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList<TElement> LockNextBuffer(IList<TElement> prevBuffer) {
			if (CancelRequested || state == BufferAsyncOperationState.Failed) {
				throw new OperationAbortedException();
			}

			if (state == BufferAsyncOperationState.Completed) {
				throw new InvalidOperationException("Operation finished - recreation\\reinitialization is required");
			}

			// The first call returns FirstList at once, because the worker has not opened any
			// buffer yet.
			if (prevBuffer == null) { return FirstList; } // return first buffer
			// Handing back the buffer the worker is still processing is rejected.
			if (ReferenceEquals(prevBuffer, OpenedList)) { throw new ArgumentException("prevBuffer"); }
			if (prevBuffer.Count == 0) { throw new InvalidOperationException("do not pass empty buffers"); }

			operationWaitHandle.WaitOne();

			// The worker may have failed or been cancelled while this thread waited; its finally
			// block sets the handle in both cases.
			if (CancelRequested || state == BufferAsyncOperationState.Failed) {
				throw new OperationAbortedException();
			}
			operationWaitHandle.Reset();

			PushCommand(LockNextBufferCommand);

			// The worker sets the handle again only after it has processed and cleared its
			// previous buffer, popped this command and switched. For example, after FirstList is
			// filled, OpenedList becomes FirstList and SecondList is returned.
			operationWaitHandle.WaitOne();
			if (CancelRequested || state == BufferAsyncOperationState.Failed) {
				throw new OperationAbortedException();
			}
			return GetNextBuffer(OpenedList);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IList<TElement> GetNextBuffer(IList<TElement> currentBuffer) {
			if (currentBuffer != null) {
				if (ReferenceEquals(currentBuffer, FirstList)) return SecondList;
				return FirstList;
			}
			else
				return FirstList;
		}

		/// <summary>
		/// Creates a buffer 
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual IList<TElement> CreateBuffer() {
			return new List<TElement>();
		}

		/// <summary>
		/// Called when operation starts. Can be used to open resources.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void StartedAsync() { }

		/// <summary>
		/// Called when operation finishes. Can be used to close resources.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnFinish() { }

		/// <summary>
		/// Perform work
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected sealed override void DoWork() {
			state = BufferAsyncOperationState.Running;
			// Releases a caller that reaches its first wait before any command has been queued.
			operationWaitHandle.Set();
			int cmd = CmdNothing;
			Exception ex = null;
			try {
				StartedAsync();
				// The condition is tested after processing, so the buffer opened for
				// UnlockLastBufferCommand is still processed before the loop ends.
				while (cmd != UnlockLastBufferCommand) {
					try {
						cmd = PopCommand();

						OpenedList = GetNextBuffer(OpenedList);

						// Lets the caller start filling the other list while this one is
						// processed.
						operationWaitHandle.Set();
						if (CancelRequested) {
							break;
						}
						// If ProcessBuffer returns false, per-record processing is skipped, but
						// the buffer is still cleared.
						if (ProcessBuffer(OpenedList)) {
							foreach (TElement record in OpenedList) {
								ProcessRecord(record);
								if (CancelRequested) {
									break;
								}
							}
						}
					}
					finally {
						// Buffer will be open until Cancel.
						if (!CancelRequested) { OpenedList.Clear(); }
					}
					if (CancelRequested) {
						break;
					}
				}
			}
			catch (Exception e) {
				ex = e;
				throw;
			}
			finally {
				// The state is set before the handle is released, so a waiting caller throws
				// OperationAbortedException instead of returning a buffer.
				if (ex != null) {
					state = BufferAsyncOperationState.Failed;
				}
				else {
					state = BufferAsyncOperationState.Completed;
				}
				operationWaitHandle.Set();
				OnFinish();
			}
		}

		/// <summary>
		/// Processes the buffer.
		/// </summary>
		/// <param name="buffer">The buffer.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool ProcessBuffer(IList<TElement> buffer) {
			return true;
		}

		/// <summary>
		/// Processes the record.
		/// </summary>
		/// <param name="record">The record.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void ProcessRecord(TElement record) {

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PushCommand(int cmd) {
			lock (commands) { commands.Enqueue(cmd); }
			commandWaitHandle.Set();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int PopCommand() {
			// The handle is reset before the count is read, so a push that arrives after the check
			// sets it again and the wait returns.
			commandWaitHandle.Reset();
			int count;
			lock (commands) { count = commands.Count; }
			if (count < 1) { commandWaitHandle.WaitOne(); }
			lock (commands) { return commands.Dequeue(); }
		}

	}

}
