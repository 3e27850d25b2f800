/*
 * Copies each item of a database copy in parallel and reports each item's progress stage to a
 * shared reporter. CopyAsync first marks every item returned by model.qK5sBPyBOB() as Pending and
 * builds one DatabaseCopyEngine that all items share. It then launches one task per item, limited
 * by a semaphore, and each task runs CopyItemAsync. That method reports InProgress, then percent
 * updates, then Completed, Cancelled or Failed. Cancel signals the token source created by
 * CopyAsync, so CopyAsync must have been called first.
 */
namespace DatabaseCopyWorkflow {
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using vZfnTXblVX0mR2I7rj;
    using VdGDxqXoOg8cvoaL56;
    using kYOysuZeuqfnBhmOQa;
    using MpKdqA1mFmqHVmSO6C;
    using QCZItbA0LCHWQhFhjs;
    using u4lTWSL2Yt3tRX6Qmy;
    using v7MeCmPqeTpmJGay7K;

    internal class DatabaseCopier {
        private ICopyExecutionContext _migrationModel;
        private CancellationTokenSource cts;

        public DatabaseCopier(ICopyProgressReporter eventsManager, ICopyExecutionContext model) {
            EventsManager = eventsManager;
            _migrationModel = model;
        }

        private ICopyProgressReporter EventsManager { get; set; }

        public async Task CopyAsync(CopyDatabaseModel model) {
            cts = new CancellationTokenSource();
            var token = cts.Token;

            model.qK5sBPyBOB().ForEach(itemModel => {
                this.EventsManager.OnProgress(itemModel, new CopyProgressInfo(CopyProgressStage.Pending, 0));
            });

            var copyDatabaseEngine = new DatabaseCopyEngine(
                model.Options.GetSchemaExportOptions(),
                model.SourceConnection,
                model.TargetConnection);

            await Task.Run(async () => {
                List<Task> tasks = new List<Task>();
                // At most MaxParallelCopying items copy at once: with 3, the fourth item waits at
                // WaitAsync until some running item releases its slot.
                var throttler = new SemaphoreSlim(model.Options.MaxParallelCopying);

                foreach (var itemModel in model.qK5sBPyBOB()) {
                    // Once cancelled, no new items are started, and items already running see the
                    // same token.
                    if (token.IsCancellationRequested) {
                        break;
                    }
                    await throttler.WaitAsync();

                    // If the token is already cancelled when this task is queued, the task ends as
                    // cancelled without running CopyItemAsync.
                    tasks.Add(Task.Run(async () => {
                        try {
                            await this.CopyItemAsync(itemModel, copyDatabaseEngine, token);
                        } finally {
                            // The slot is released in finally so that a failed or cancelled item
                            // still lets a waiting item start.
                            throttler.Release();
                        }
                    }, token));
                }

                // Awaiting WhenAll rethrows an item's failure or cancellation to the caller of
                // CopyAsync.
                await Task.WhenAll(tasks);
                // Makes cancellation surface even when the loop stopped early and every started
                // item finished normally.
                token.ThrowIfCancellationRequested();
            }, token);
        }

        public void Cancel() {
            cts.Cancel();
        }

        private async Task CopyItemAsync(CopyItemModel copyDatabaseItemModel, DatabaseCopyEngine copyDatabaseEngine, CancellationToken cancellationToken) {
            this.EventsManager.OnProgress(copyDatabaseItemModel, new CopyProgressInfo(CopyProgressStage.InProgress, 0));

            try {
                await copyDatabaseEngine.yM50nWk8VL(cancellationToken, new Progress<int>(percent => this.EventsManager.OnProgress(copyDatabaseItemModel, new CopyProgressInfo(CopyProgressStage.InProgress, percent))), _migrationModel, copyDatabaseItemModel);
                this.EventsManager.OnProgress(copyDatabaseItemModel, new CopyProgressInfo(CopyProgressStage.Completed, 100));
            }  catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested) {
                this.EventsManager.OnProgress(copyDatabaseItemModel, new CopyProgressInfo(CopyProgressStage.Cancelled, 0));
                // Rethrown so that the WhenAll in CopyAsync observes the outcome.
                throw;
            } catch (Exception) {
                this.EventsManager.OnProgress(copyDatabaseItemModel, new CopyProgressInfo(CopyProgressStage.Failed, 0));
                throw;
            }
        }
    }
}
