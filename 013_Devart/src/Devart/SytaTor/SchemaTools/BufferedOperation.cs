/*
 * Runs a double-buffered producer/consumer pass. A caller fills one of two lists made by
 * CreateBuffer while InternalExecute, started by Execute or ExecuteAsync, feeds the other list to
 * ProcessBuffer and ProcessRecord. LockNextBuffer and UnlockLastBuffer queue the codes 1024 and
 * 1025. The worker dequeues one code per loop, switches _processingBuffer to the other list and
 * sets _CS_1024Event so the filler can take the freed list. Failures are stored in _e and rethrown
 * on the filling side by ThrowIfCancelledOrFailed. Call order: start execution, call
 * LockNextBuffer(null), pass each filled list to LockNextBuffer, then call UnlockLastBuffer for
 * the last one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Threading;
using System.Collections;
using Devart.Shell;

namespace Devart.SytaTor.SchemaTools
{
	public abstract class BufferedOperation<TElement>
	{
		/// <summary>
		/// Set by the worker after it takes a buffer, and at start and finish. LockNextBuffer
		/// resets it before queueing, so its second wait only ends after the worker has switched
		/// lists.
		/// </summary>
		private readonly ManualResetEvent _CS_1024Event = new ManualResetEvent(false);
		private readonly ManualResetEvent _BufferRequestedEvent = new ManualResetEvent(false);
		/// <summary>
		/// Codes from the filling side. While this queue is empty the worker blocks on
		/// _BufferRequestedEvent.
		/// </summary>
		private readonly Queue<int> _requestQueue = new Queue<int>();
		private IList<TElement> _primaryBuffer;
		private IList<TElement> _secondaryBuffer;
		private IList<TElement> _processingBuffer;
		private Exception _e;
		private Task _executionTask;
		private CancellationToken _cancellationToken;

		public Task ExecutionTask
		{
			get { return _executionTask; }
			private set { _executionTask = value; }
		}

		protected CancellationToken CancellationToken
		{
			get { return _cancellationToken; }
			private set { _cancellationToken = value; }
		}

		public BufferedOperation()
		{
			_primaryBuffer = CreateBuffer();
			_secondaryBuffer = CreateBuffer();
		}

		/// <summary>
		/// Queues 1025 without waiting. The worker switches to the list the caller still holds,
		/// processes it and leaves its loop, so that list is the last one processed.
		/// </summary>
		public void UnlockLastBuffer()
		{
			EndBufferUsageNotificationRequest(1025);
		}

		/// <summary>
		/// A null argument returns the primary list without signalling, so the first call never
		/// blocks. Otherwise this waits, queues 1024, waits until the worker has switched to
		/// prevBuffer, and returns the other list. Trace: fill primary and pass it; the worker
		/// takes primary and the caller gets secondary. Passing secondary later blocks until
		/// primary has been processed and cleared, then returns primary.
		/// </summary>
		public IList<TElement> LockNextBuffer(IList<TElement> prevBuffer)
		{
			ThrowIfCancelledOrFailed();

			// After the worker has ended, nobody sets the event again after the Reset below, so
			// the second wait would never return.
			if (ExecutionTask != null && ExecutionTask.IsCompleted)
				throw new InvalidOperationException("Operation finished - recreation\\reinitialization is required");

			if (prevBuffer == null)
				return _primaryBuffer;

			if (prevBuffer == _processingBuffer)
				throw new ArgumentException("prevBuffer");
			if (prevBuffer.Count == 0)
				throw new InvalidOperationException("do not pass empty buffers");

			_CS_1024Event.WaitOne();
			// Checking the token between the waits stops a cancelled run here, before another code
			// is queued.
			CancellationToken.ThrowIfCancellationRequested();
			_CS_1024Event.Reset();
			EndBufferUsageNotificationRequest(1024);
			_CS_1024Event.WaitOne();
			ThrowIfCancelledOrFailed();
			return DetermineNextBuffer(_processingBuffer);
		}

		/// <summary>
		/// Runs InternalExecute on the calling thread and returns only when it ends, so buffers
		/// must be filled from another thread. ExecuteAsync runs it on the thread pool instead.
		/// Both methods store the token that every wait point checks.
		/// </summary>
		public Task Execute(CancellationToken cancellationToken)
		{
			CancellationToken = cancellationToken;
			ExecutionTask = new Task(InternalExecute, cancellationToken);
			ExecutionTask.RunSynchronously();
			ExecutionTask.Wait();
			return ExecutionTask;
		}

		public Task ExecuteAsync(CancellationToken cancellationToken)
		{
			CancellationToken = cancellationToken;

			return ExecutionTask = Task.Run(InternalExecute, cancellationToken);
		}

		/// <summary>
		/// Rethrows the worker's failure to the filler. Cancellations, and exceptions that
		/// IErrorReportService counts as message exceptions, keep their own type. Any other
		/// exception is wrapped in an AggregateException that carries its message.
		/// </summary>
		private void ThrowIfCancelledOrFailed()
		{
			CancellationToken.ThrowIfCancellationRequested();
			if (_e != null)
			{
				if (_e is OperationCanceledException || ServiceManager.GetService<IErrorReportService>().IsMessageException(this, _e))
					throw _e;
				else
					throw new AggregateException(_e.Message, _e);
			}
		}

		/// <summary>
		/// Alternates the two lists: null or the secondary list gives the primary, and the primary
		/// gives the secondary.
		/// </summary>
		private IList<TElement> DetermineNextBuffer(IList<TElement> buffer)
		{
			if (buffer != null)
				return (buffer != _primaryBuffer) ? _primaryBuffer : _secondaryBuffer;
			else
				return _primaryBuffer;
		}

		/// <summary>
		/// Called twice from the base constructor, before any derived constructor body has run.
		/// </summary>
		protected virtual IList<TElement> CreateBuffer() => new List<TElement>();

		protected virtual void OnStart()
		{
		}

		protected virtual void OnFinish()
		{
		}

		/// <summary>
		/// Each loop pass takes one code, switches to the other list and processes it. A 1025 code
		/// ends the loop after that pass. When ProcessBuffer returns false the per-record calls are
		/// skipped, but the list is still cleared.
		/// </summary>
		private void InternalExecute()
		{
			// Lets the first LockNextBuffer after start go straight on to queueing.
			_CS_1024Event.Set();

			int recvOpERR = 0;
			try
			{
				OnStart();
				while (recvOpERR != 1025)
				{
					try
					{
						recvOpERR = RequestBufferUsageNotificationIfExists();
						_processingBuffer = DetermineNextBuffer(_processingBuffer);
						// Signalled before processing, so the filler can refill the freed list
						// while this one is being worked on.
						_CS_1024Event.Set();
						CancellationToken.ThrowIfCancellationRequested();
						if (ProcessBuffer(_processingBuffer))
						{
							foreach (var record in _processingBuffer)
							{
								ProcessRecord(record);
								CancellationToken.ThrowIfCancellationRequested();
							}
						}
					}
					finally
					{
						// Empties the list for its next fill. Once cancellation is requested the
						// list is left as it is.
						if (!CancellationToken.IsCancellationRequested)
							_processingBuffer.Clear();
					}

					CancellationToken.ThrowIfCancellationRequested();
				}
			}
			catch (Exception ex)
			{
				// Stored before rethrowing, so the filler, woken by the Set in finally, sees the
				// failure.
				_e = ex;
				throw;
			}
			finally
			{
				_CS_1024Event.Set();
				try
				{
					OnFinish();
				}
				catch (Exception ex)
				{
					// An OnFinish failure is recorded and rethrown only if the loop did not
					// already fail. Otherwise the earlier exception keeps propagating and this one
					// is dropped.
					if (_e == null)
					{
						_e = ex;
						_CS_1024Event.Set();
						throw;
					}
				}
			}
		}

		protected virtual bool ProcessBuffer(IList<TElement> buffer) { return true; }

		protected virtual void ProcessRecord(TElement record) { }

		private void EndBufferUsageNotificationRequest(int code)
		{
			_requestQueue.Enqueue(code);
			_BufferRequestedEvent.Set();
		}

		/// <summary>
		/// Resetting first means a signal left from an earlier request cannot end the wait while
		/// the queue is empty. When codes are already queued, one is dequeued without waiting.
		/// </summary>
		private int RequestBufferUsageNotificationIfExists()
		{
			_BufferRequestedEvent.Reset();

			if (_requestQueue.Count < 1)
				_BufferRequestedEvent.WaitOne();

			return _requestQueue.Dequeue();
		}
	}
}
