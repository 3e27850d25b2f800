/*
 * Runs every guarded source control operation through one gate. It rejects a call while another is
 * running, clears earlier errors, hands the action a fresh cancellation token and reports real
 * failures. It shares IsRunning, the token source and lockObject with the lifetime code, so a
 * Dispose that arrives mid-run leaves Properties alive until the action's finally block releases
 * them.
 */
using System;
using System.Threading;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
    partial class SourceControl
    {
        private void DoAction(Action<ActionParams> action, ActionParams parameters)
        {
            if (this.IsRunning) throw new InvalidOperationException("Is busy.");
            if (this.ErrorProvider != null) ServiceManager.ErrorList.RemoveErrors(ErrorProvider);
            // The source is kept in the field so CancelInternal can reach it, and is disposed when
            // the action ends. CancelInternal checks IsRunning first, so it never cancels a source
            // that has already been disposed.
            using (var tokenSource = this.cancellationTokenSource = new CancellationTokenSource())
            {
                this.IsRunning = true;
                try
                {
                    parameters.CancellationToken = this.cancellationTokenSource.Token;
                    action(parameters);
                }
                catch (Exception e)
                {
                    // A failure after Dispose or after a cancel is swallowed, so a cancelled
                    // Commit returns normally. Any other failure is reported to ErrorProvider and
                    // rethrown.
                    if (!this.isDisposed && !this.cancellationTokenSource.IsCancellationRequested && !(e is OperationCanceledException))
                    {
                        TaskUtils.HandleException(e, ErrorProvider, this);
                        throw;
                    }
                }
                finally
                {
                    // This takes the same lock as Dispose. If Dispose ran while the action was
                    // busy, ReleaseProperties skipped its work because IsRunning was true, so the
                    // release happens here once IsRunning is false.
                    lock (this.lockObject)
                    {
                        this.IsRunning = false;
                        if (this.isDisposed) this.ReleaseProperties();
                    }
                }
            }
        }

        private void CancelInternal()
        {
            if (this.IsRunning) this.cancellationTokenSource.Cancel();
        }

        private void ReleaseProperties()
        {
            if (this.Properties != null && !this.IsRunning)
            {
                this.Properties.Dispose();
                this.Properties = null;
            }
        }
    }
}
