/*
 * Loads queued ModelItem entries one at a time in the background and raises ItemLoadUp with each
 * result. Start runs the loop inside a BeginWait/EndWait pair and will not begin while an
 * uncancelled run is active. Cancel only signals the token, so the loop stops at its next check.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

#endregion
namespace gp
{
	internal class LoadUpQueue : nEO
	{
		#region Fields

		private volatile CancellationTokenSource tokenSource;

		#endregion

		#region Public events

		public event EventHandler<UER> ItemLoadUp;
		#endregion
		private readonly Queue<ModelItem> queue = new Queue<ModelItem>();

		#region Public actions

		public void Add(ModelItem modelItem)
		{
			this.queue.Enqueue(modelItem);
		}

		/// <summary>
		/// Stops the async loading up.
		/// </summary>
		public void Cancel()
		{
			this.tokenSource?.Cancel();
		}

		/// <summary>
		/// Starts the async loading up.
		/// </summary>
		public async void Start(Devart.Shell.IWaitable waitable)
		{
			// A run that was cancelled but has not yet finished does not block a new Start.
			if (this.tokenSource != null && !this.tokenSource.IsCancellationRequested)
			{
				return;
			}

			waitable.BeginWait();
			var source = new CancellationTokenSource();
			try
			{
				this.tokenSource = source;
				using (var cancellationTokenSource = source)
				{
					await LoadAsync(source.Token);
				}
			}
			finally
			{
				waitable.EndWait();
				// The field is cleared, unless a later Start has replaced it, so that a later Start
				// is not blocked by a finished run.
				source.Dispose();
				if (this.tokenSource == source)
					this.tokenSource = null;
			}
		}

		private async Task LoadAsync(CancellationToken cancellationToken)
		{
			var workerService = ServiceManager.GetService<IDeclarationRepository>();
			// Count is re-read on each pass, so items added during a run are loaded as well.
			while (this.queue.Count > 0 && !cancellationToken.IsCancellationRequested)
			{
				ModelItem item = this.queue.Count > 0 ? this.queue.Dequeue() : null;
				if (item == null)
					break;
				// When PwX() has entries, the Item of its first entry supplies the declaration
				// instead of the row's own Item.
				R1T declaration = item.PwX()?.Count > 0 ? (R1T)item.PwX()[0].Item : (R1T)item.Item;
				LoadUpResult result = await workerService.LoadUpAsync(declaration.B1W());
				// An item whose load finishes after cancellation is dropped without an event and
				// is not put back in the queue.
				if (cancellationToken.IsCancellationRequested)
					break;
				this.ItemLoadUp?.Invoke(this, new UER(item, result));
			}
		}
		#endregion
	}
}
