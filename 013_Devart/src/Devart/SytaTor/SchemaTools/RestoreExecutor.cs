/*
 * Runs a buffered stream of SQL statements one at a time through a shared SQL executor, reporting
 * percentage progress and deciding per error whether to stop. ProcessRecord checks for
 * cancellation, raises Progress when the rounded percentage changes, then passes the statement to
 * ExecuteStatement and advances the offset by its text length. UpdateProgress divides the offset
 * by the total size, so progress counts characters already executed. Failures go to OnFailed
 * before the error action or a dead connection decides whether the run continues.
 */
using System;
using System.Data;
using System.Data.Common;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.Shell;
using Devart.Shell.Common.AsyncOperation;

namespace Devart.SytaTor.SchemaTools
{
    internal class RestoreExecutor : BufferAsyncOperation<ISqlStatement>, IDisposable
    {
        private IAsyncSqlOperation executor;
        private IDbConnection connection;
        /// <summary>
        /// This is the denominator for progress. Zero or a negative value turns off progress
        /// events.
        /// </summary>
        private long totalScriptSize;
        private long offset;
        private ISqlStatement currentRecord;
        
        public virtual ErrorAction ErrorAction { get; set; }

        public RestoreExecutor(IAsyncSqlOperation executor, long totalScriptSize)
        {
            this.executor = executor;
            this.totalScriptSize = totalScriptSize;
        }

        public void Dispose()
        {
            executor?.TryDispose();
            executor = null;
        }

        internal bool IsConnectionValid
        {
            get
            {
                // The connection is fetched from the executor on the first check and cached after
                // that.
                if (connection == null)
                    connection = executor.ExternalConnection;
                return connection.State != ConnectionState.Closed && connection.State != ConnectionState.Broken;
            }
        }

        /// <summary>
        /// The add accessor combines the delegate and swaps it in with CompareExchange. It retries
        /// if another thread changed the field in between, so no lock is needed.
        /// </summary>
        public event EventHandler<Devart.SytaTor.ProgressEventArgs> Progress
        {
            add
            {
                EventHandler<Devart.SytaTor.ProgressEventArgs> handler = dg;
                EventHandler<Devart.SytaTor.ProgressEventArgs> comparand;
                do
                {
                    comparand = handler;
                    EventHandler<Devart.SytaTor.ProgressEventArgs> value2 = (EventHandler<Devart.SytaTor.ProgressEventArgs>)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref dg, value2, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                EventHandler<Devart.SytaTor.ProgressEventArgs> handler = dg;
                EventHandler<Devart.SytaTor.ProgressEventArgs> comparand;
                do
                {
                    comparand = handler;
                    EventHandler<Devart.SytaTor.ProgressEventArgs> value2 = (EventHandler<Devart.SytaTor.ProgressEventArgs>)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref dg, value2, comparand);
                }
                while (handler != comparand);
            }
        }


        protected void OnProgress(Devart.SytaTor.ProgressEventArgs e) => dg?.Invoke((object)this, e);

        /// <summary>
        /// This starts at -1 so that the first call at 0 percent differs and fires an event when a
        /// total size is known.
        /// </summary>
        private int percentage = -1;
        private EventHandler<Devart.SytaTor.ProgressEventArgs> dg;

        protected override void DoCancel()
        {
            base.DoCancel();
            // Cancellation also goes to the executor, not only to this buffered operation.
            executor.Cancel();
        }

        protected override void ProcessRecord(ISqlStatement record)
        {
            if (CancelRequested)
                throw new OperationCanceledException();
            if (UpdateProgress())
                OnProgress(new Devart.SytaTor.ProgressEventArgs(percentage));
            currentRecord = record;
            ExecuteStatement(record);
            // The offset advances only after execution, so progress raised before a statement
            // covers only the statements before it.
            offset += (record.Text.Length);
        }

        private bool UpdateProgress()
        {
            if (this.totalScriptSize <= 0L)
                return false;
            // For example, an offset of 250 out of 1000 gives 25.0, which becomes 25.
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even.
            int num = Convert.ToInt32((float)this.offset / (float)this.totalScriptSize * 100f);
            if (num == this.percentage)
                return false;
            int num1 = num;
            this.percentage = num1;
            return true;
        }

        private void ExecuteStatement(ISqlStatement record)
        {
            executor.FragmentSqlStatement = record;
            executor.FragmentText = record.Text;
            try
            {
                executor.Invoke();
            }
            catch (DbException ex)
            {
                OnFailed(new AsyncExceptionEventArgs(this, ex));
                // A closed or broken connection ends the run as a cancellation, whatever the
                // ErrorAction is.
                if (!IsConnectionValid)
                    throw new OperationCanceledException();
                // Only SkipAndContinue and Continue swallow the error. Any other action rethrows
                // the original exception.
                if (ErrorAction != ErrorAction.SkipAndContinue && ErrorAction != ErrorAction.Continue)
                    throw;
            }
        }
    }
}
