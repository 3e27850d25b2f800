/*
 * Runs a delegate on a given main thread and exposes the outcome through IAsyncResult. Created on
 * the main thread, it runs at once and reports CompletedSynchronously. Created elsewhere, it
 * captures the caller's execution context and waits for Run, which then invokes the delegate under
 * that context. Completion sets the wait handle, and an exception thrown by the delegate is kept
 * and rethrown when AsyncState is read.
 */
using System;
using System.Threading;

namespace Microsoft.VisualStudio.Package
{
	/// <summary>
	/// This wraps up calling a delegate on the main thread.  This is necessary when
	/// we implement COM delegates to allow calbacks from other threads.  So the
	/// delegate always goes to the proper thread owning the language service.
	/// </summary>
	internal class MainThreadTask : IAsyncResult, IDisposable
    {
        private Delegate method;
        private object[] args;
        private bool completed;
        private bool completedSynchronously;
        private Thread main;
        private object result;
        /// <summary>
        /// Link to another task; this class only stores it.
        /// </summary>
        private MainThreadTask next;
        private ManualResetEvent evt = new ManualResetEvent(false);
        private ExecutionContext context;
        private Exception error;

        public MainThreadTask(Thread main, Delegate method, object[] args)
        {
            this.main = main;
            this.method = method;
            this.args = args;
            if (Thread.CurrentThread == main)
            {
                Run();
                completedSynchronously = true;
            }
            else
            {
                context = ExecutionContext.Capture();
            }
        }
        public MainThreadTask Next
        {
            get { return next; }
            set { next = value; }
        }

        /// <summary>
        /// Does nothing once completed or after Dispose has cleared the method, so Run after
        /// completion has no effect.
        /// </summary>
        public void Run()
        {
            if (!completed && method != null)
            {
                if (context == null)
                {
                    RunSecure(null);
                }
                else
                    ExecutionContext.Run(context, new ContextCallback(this.RunSecure), null);
            }
        }
        /// <summary>
        /// completed and the event are set in finally, so waiters wake even when the delegate
        /// throws.
        /// </summary>
        void RunSecure(object state)
        {
            try
            {
                result = method.DynamicInvoke(args);
            }
            catch (Exception e) {
                error = e;
            }
            finally
            {
                completed = true;
                evt.Set();
            }
        }

        #region IAsyncResult Members

        /// <summary>
        /// Holds the delegate's return value rather than caller state, and rethrows the delegate's
        /// exception if one was caught.
        /// </summary>
        public object AsyncState
        {
            get
            {
                if (error != null)
                    throw error;
                return result;
            }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                return evt;
            }
        }

        public bool CompletedSynchronously
        {
            get
            {
                return completedSynchronously;
            }
        }

        public bool IsCompleted
        {
            get
            {
                return completed;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Clearing method makes any later Run a no-op.
        /// </summary>
        public void Dispose()
        {
            if (evt != null)
            {
                evt.Close();
                evt = null;
            }
            method = null;
            args = null;
        }

        #endregion
    }
}
