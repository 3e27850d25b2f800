/*
 * Copies every item of a model from source to target with one shared CopyDatabaseEngine, running
 * up to MaxParallelCopying items at once. Each item's state goes to the listener as Waiting, then
 * Processing with a percentage, then Finish, Canceled or Error. CopyAsync creates the token source
 * that Cancel signals, so Cancel acts on the latest copy run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor.SchemaTools.CopyDatabase;

namespace tD
{
	class DatabaseCopier
	{

		private NkL errorReporter = null;

		private CancellationTokenSource cancellationTokenSource = null;

		private ckl listener;

		public DatabaseCopier(ckl listener, NkL errorReporter)
		{
            SetListener(listener);
			this.errorReporter = errorReporter;
			return;
		}
		
		private ckl GetListener()
		{
			return this.listener;
		}
		
		private void SetListener(ckl value)
		{
			this.listener = value;
		}
		
		public async Task CopyAsync(CopyDatabaseModel model)
		{
			this.cancellationTokenSource = new CancellationTokenSource();
			CancellationToken token = this.cancellationTokenSource.Token;
			// Every item is reported as Waiting before the first one starts, so the listener has
			// the full list up front.
			model.GetItems().ForEach(delegate(CopyDatabaseItemModel itemModel)
			{
				this.GetListener().OnProgress(itemModel, new CopyProgress(kkY.Waiting, 0));
			});
			CopyDatabaseEngine engine = new CopyDatabaseEngine(model.Options.GetSchemaExportOptions(), model.SourceConnection, model.TargetConnection);
			await Task.Run(async delegate
			{
				List<Task> tasks = new List<Task>();
				SemaphoreSlim semaphore = new SemaphoreSlim(model.Options.MaxParallelCopying);
				foreach (CopyDatabaseItemModel itemModel in model.GetItems())
				{
					if (token.IsCancellationRequested)
					{
						break;
					}
					// A slot is taken before each task starts and freed in finally, so at most
					// MaxParallelCopying copies run at once. With a limit of 2, a third item waits
					// here until either earlier copy ends, whether it failed or not.
					await semaphore.WaitAsync();
					tasks.Add(Task.Run(async delegate
					{
						try
						{
							await this.CopyDatabase(itemModel, engine, token);
						}
						finally
						{
							semaphore.Release();
						}
					}, token));
				}
				await Task.WhenAll(tasks);
				// This throws even when no task failed, for example after the loop broke early, so
				// the caller sees the run as canceled.
				token.ThrowIfCancellationRequested();
			}, token);
		}
		
		public void Cancel()
		{
			this.cancellationTokenSource.Cancel();
		}
		
		private async Task CopyDatabase(CopyDatabaseItemModel copyDatabaseItemModel, CopyDatabaseEngine copyDatabaseEngine, CancellationToken cancellationToken)
		{
			this.GetListener().OnProgress(copyDatabaseItemModel, new CopyProgress(kkY.Processing, 0));
			try
			{
				await copyDatabaseEngine.Run(cancellationToken, new Progress<int>(delegate(int percent)
				{
					this.GetListener().OnProgress(copyDatabaseItemModel, new CopyProgress(kkY.Processing, percent));
				}), this.errorReporter, copyDatabaseItemModel);
				this.GetListener().OnProgress(copyDatabaseItemModel, new CopyProgress(kkY.Finish, 100));
			}
			catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
			{
				// Only a cancellation of this run's token counts as Canceled. Any other exception,
				// including an unrelated OperationCanceledException, is reported as Error. Both
				// cases rethrow, so Task.WhenAll fails.
				this.GetListener().OnProgress(copyDatabaseItemModel, new CopyProgress(kkY.Canceled, 0));
				throw;
			}
			catch (Exception)
			{
				this.GetListener().OnProgress(copyDatabaseItemModel, new CopyProgress(kkY.Error, 0));
				throw;
			}
		}
	}
}
