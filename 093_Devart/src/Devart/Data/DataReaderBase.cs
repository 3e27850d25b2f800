/*
 * Base for commands that produce records. It adds batch, asynchronous and discard-the-result
 * execution on top of the abstract Execute, plus disposal that waits for outstanding records.
 * Records registered through WaitForResult(BaseRecord) report their disposal back, and Dispose2
 * runs only once no registered record remains open.
 */
using System;

namespace Devart.Data
{
	internal abstract class DataReaderBase : IDataCommand, System.IDisposable
	{
		/// <summary>
		/// Runs Execute once for each pass of rows.im() and disposes each record before the next
		/// pass. It adds each record's Behavior() into the returned KeyedRow, so with no passes the
		/// total is 0.
		/// </summary>
		public virtual BaseRecord ExecuteAll(IRowValueSink rows)
		{
			int total = 0;
			while (rows.im())
			{
				using (BaseRecord record = this.Execute(rows, CommandBehavior.a))
				{
					total += record.Behavior();
				}
			}
			return new KeyedRow(total);
		}

		public virtual IAsyncOperation<BaseRecord> BeginExecute(ParameterSet parameters, CommandBehavior behavior)
		{
			return new AsyncInvoker<ParameterSet, CommandBehavior, BaseRecord>(this.Execute, parameters, behavior);
		}

		public void ExecuteAndDiscard(ParameterSet parameters = null, CommandBehavior behavior = CommandBehavior.a)
		{
			using (this.Execute(parameters, behavior))
			{
			}
		}

		public abstract BaseRecord Execute(ParameterSet parameters, CommandBehavior behavior = CommandBehavior.a);
		public void Dispose()
		{
			// Disposal is deferred while registered records are open. With two open, Dispose only
			// sets the flag. The second OnRecordDisposed brings the count to 0 and re-enters here,
			// and the disposed flag limits Dispose2 to one call.
			this.disposeRequested = true;
			if (this.openRecords <= 0 && !this.disposed)
			{
				this.disposed = true;
				this.Dispose2(true);
			}
		}

		protected abstract void Dispose2(bool disposing);
		protected static T WaitForResult<T>(IAsyncOperation<T> operation)
		{
			operation.WaitForCompletion();
			return operation.Result();
		}

		protected BaseRecord WaitForResult(BaseRecord record)
		{
			this.openRecords++;
			record.AddDisposed(new EventHandler(this.OnRecordDisposed));
			return record;
		}
		private void OnRecordDisposed(object sender, System.EventArgs e)
		{
			this.openRecords--;
			if (this.openRecords <= 0 && this.disposeRequested)
				this.Dispose();
		}
		private bool disposed;
		private bool disposeRequested;
		private int openRecords;
		private sealed class AsyncInvoker<T1, T2, TResult> : IAsyncOperation<TResult>
		{
			public AsyncInvoker(System.Func<T1, T2, TResult> function, T1 first, T2 second)
			{
				this.function = function;
				this.asyncResult = function.BeginInvoke(first, second, null, null);
			}
			[System.Runtime.CompilerServices.SpecialName]
			public TResult Result()
			{
				return this.function.EndInvoke(this.asyncResult);
			}
			public void WaitForCompletion()
			{
				this.asyncResult.AsyncWaitHandle.WaitOne();
			}
			private System.IAsyncResult asyncResult;
			private System.Func<T1, T2, TResult> function;
		}
	}
}
