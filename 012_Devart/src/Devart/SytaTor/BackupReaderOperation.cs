/*
 * Runs a supplied action as an asynchronous operation and cancels it when the given backup raises
 * Failed. The constructor subscribes to that event and explicit disposal unsubscribes, so the
 * backup stops referencing this operation.
 */
using System;
using System.ComponentModel;
using Devart.Shell.Common.AsyncOperation;

namespace Devart.SytaTor
{
    internal class BackupReaderOperation: Devart.Shell.Common.AsyncOperation.AsyncOperation, IDisposable
    {
        private Backup backup;
        private Action action;
        private bool isDisposed;

        public BackupReaderOperation(Backup backup, Action action)
            : base(null)
        {
            this.backup = backup;
            this.action = action;
            backup.Failed += backup_Failed;
        }

        ~BackupReaderOperation()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override void DoWork()
        {
            // The action runs on the base operation's worker.
            this.action.Invoke();
        }

        void backup_Failed(object sender, Devart.Shell.AsyncExceptionEventArgs e)
        {
            this.Cancel();
        }

        private void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                // Only explicit disposal unsubscribes; the finalizer path leaves the backup alone,
                // since managed objects may already be finalized.
                if (disposing && this.backup != null)
                {
                    this.backup.Failed -= backup_Failed;
                }
            }
        }
    }
}
