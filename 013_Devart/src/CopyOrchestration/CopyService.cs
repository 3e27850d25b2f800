/*
 * Copies a batch of database items from a source to a target connection, running several at once
 * and reporting each item's progress. CopyAllAsync first reports a Start stage for every item
 * returned by model.k6qQUUcA4g(). It then builds one SchemaCopier that all items share, and starts
 * one task per item on a background task, with a semaphore limiting how many run at a time. Each
 * task goes through CopyItemAsync, which reports Copy progress and then a final succeeded,
 * canceled or failed stage. Cancel acts on the token source that the most recent CopyAllAsync call
 * created, so it must come after that call.
 */
using Kr7MiiOWw6ZVsQCpav;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SchemaCopyEngine;
using FAZrrteQrk2VB13BWh;
using gBGFtQUf5w3RFMWhJf;
using E2a3rybgXtSW6fdyiX;
using Evqj4yu2Sgi5UmPKeV;
using dUQm0ZFc9aonLxM1Di;

namespace CopyOrchestration
{
    internal class CopyService
    {
        private ErrorSink eventsListener;

        private CancellationTokenSource cancellationTokenSource;

        private ProgressReporter progressReporter;

        public CopyService(ProgressReporter model, ErrorSink eventsListener)
        {
            SetReporter(model);
            this.eventsListener = eventsListener;
        }

        private ProgressReporter GetReporter() => progressReporter;

        private void SetReporter(ProgressReporter value) => progressReporter = value;

        public async Task CopyAllAsync(CopyModel model)
        {
            // Each call replaces the source, so Cancel only reaches the run started last.
            cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            model.k6qQUUcA4g().ForEach(delegate (DatabaseItemModel itemModel)
            {
                GetReporter().OnProgress(itemModel, new CopyProgress(ProgressStage.Start, 0));
            });

            var copyDatabaseEngine = new SchemaCopier(model.Options.GetSchemaExportOptions(), model.SourceConnection, model.TargetConnection);

            await Task.Run(
                async delegate
                {
                    var schemaTasks = new List<Task>();
                    // The count limits concurrency: with MaxParallelCopying of 3, three items copy
                    // at once and the fourth waits in WaitAsync until one releases.
                    var throttler = new SemaphoreSlim(model.Options.MaxParallelCopying);
                    foreach (var itemModel in model.k6qQUUcA4g())
                    {
                        // Checked before each slot is taken, so cancelling stops new items from
                        // starting while running ones observe the token themselves.
                        cancellationToken.ThrowIfCancellationRequested();
                        await throttler.WaitAsync();
                        schemaTasks.Add(
                            Task.Run(
                                async delegate
                                {
                                    try
                                    {
                                        await CopyItemAsync(itemModel, copyDatabaseEngine, cancellationToken);
                                    }
                                    finally
                                    {
                                        // Releasing in finally frees the slot even when an item
                                        // fails or is canceled; otherwise the loop could wait
                                        // forever on WaitAsync.
                                        throttler.Release();
                                    }
                                },
                                cancellationToken));
                    }

                    // Any item's rethrown exception surfaces here, after every started task has
                    // finished.
                    await Task.WhenAll(schemaTasks);
                },
                cancellationToken);
        }

        public void Cancel()
        {
            cancellationTokenSource.Cancel();
        }

        private async Task CopyItemAsync(DatabaseItemModel copyDatabaseItemModel, SchemaCopier copyDatabaseEngine, CancellationToken cancellationToken)
        {
            // Turns the engine's percentage callbacks into Copy-stage reports for this item.
            var low = new Action<int>(delegate (int percent)
            {
                GetReporter().OnProgress(copyDatabaseItemModel, new CopyProgress(ProgressStage.Copy, percent));
            });
            GetReporter().OnProgress(copyDatabaseItemModel, new CopyProgress(ProgressStage.Copy, 0));

            try
            {
                await copyDatabaseEngine.CopyItemAsync(cancellationToken, new Progress<int>(low), eventsListener, copyDatabaseItemModel);
                GetReporter().OnProgress(copyDatabaseItemModel, new CopyProgress(ProgressStage.CopySucceeded, 100));
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                GetReporter().OnProgress(copyDatabaseItemModel, new CopyProgress(ProgressStage.CopyCanceled, 0));
                // Rethrown so the failure reaches Task.WhenAll in CopyAllAsync.
                throw;
            }
            catch (Exception)
            {
                GetReporter().OnProgress(copyDatabaseItemModel, new CopyProgress(ProgressStage.CopyFailed, 0));
                throw;
            }
        }
    }
}
