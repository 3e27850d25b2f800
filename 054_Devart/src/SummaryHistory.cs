using System;
using System.Collections.Generic;
using System.Threading;
using Devart.SytaTor;
using Devart.Shell.Utils;
using Devart.Shell;

/// <summary>
/// Linear browsing history. current is the index of the shown entry, with -1 meaning empty. Entries
/// after current are the forward list.
/// </summary>
internal class SummaryHistory : System.IDisposable
{
	List<SummaryHistoryEntry> chain;
	EventHandler changedHandler;
	int current = -1;

	public SummaryHistory() {
		chain = new List<SummaryHistoryEntry>();
		MiscUtils.DoWhenServiceCreated<IDataConnectionService>(delegate(IDataConnectionService conService) {
			conService.ConnectionRemoved += new ConnectionEventHandler(OnConnectionRemoved);
		});
	}

	public bool CanGoForward {
		get { return current < chain.Count - 1; }
	}

	public bool CanGoBack {
		get { return current > 0; }
	}

	/// <summary>
	/// Lock-free add and remove: the combine is retried until no concurrent change slipped in
	/// between the read and the swap.
	/// </summary>
	public void AddHistoryChanged(EventHandler value) {
		EventHandler temp, added;
		do {
			temp = changedHandler;
			added = (EventHandler)Delegate.Combine(temp, value);
		}
		while (temp != Interlocked.CompareExchange<EventHandler>(ref changedHandler, added, temp));
	}

	public void RemoveHistoryChanged(EventHandler value) {
		EventHandler temp, added;
		do {
			temp = changedHandler;
			added = (EventHandler)Delegate.Remove(temp, value);
		}
		while (temp != Interlocked.CompareExchange<EventHandler>(ref changedHandler, added, temp));
	}

	public SummaryHistoryEntry MoveForward() {
		if (!CanGoForward)
			throw new InvalidOperationException();
		current++;
		return chain[current];
	}

	public SummaryHistoryEntry MoveBack() {
		if (!CanGoBack)
			throw new InvalidOperationException();
		current--;
		return chain[current];
	}

	public void Clear() {
		foreach (SummaryHistoryEntry entity in chain) {
			entity.Dispose();
		}
		current = -1;
		chain.Clear();
	}

	/// <summary>
	/// Pushing a new entry discards and disposes every forward entry first, the same way a browser
	/// does.
	/// </summary>
	public void Push(ISummaryObject entity, int index) {
		for (int i = chain.Count - 1; i > current; i--) {
			chain[i].Dispose();
			chain.RemoveAt(i);
		}
		Push(new SummaryHistoryEntry(entity, index));
	}

	private void Push(SummaryHistoryEntry chainItem) {
		chain.Add(chainItem);
		current += 1;
	}

	private void OnChanged() {
		if (changedHandler != null)
			changedHandler(this, EventArgs.Empty);
	}

	/// <summary>
	/// If the removed connection appears in the forward part, the whole history is cleared.
	/// </summary>
	private void OnConnectionRemoved(object sender, IDataConnection connection) {
		if (!((DataConnection)connection).IsConnectionSupportCreated)
			return;
		for (int i = chain.Count - 1; i > current; i--) {
			if (chain[i].ConnectionSupport == connection.ConnectionSupport) {
				Clear();
				OnChanged();
				return;
			}
		}
		// Otherwise, from the first match going back, that entry and every older one are removed.
		// For example, with chain A B C, current 2 and a match at B, only C survives and current
		// ends at 0.
		bool diff = false;
		for (int i = current; i >= 0; i--) {
			diff = diff || (chain[i].ConnectionSupport == connection.ConnectionSupport);
			if (diff) {
				chain[i].Dispose();
				chain.RemoveAt(i);
				current--;
			}
		}
		OnChanged();
	}

	#region IDisposable Members

	/// <summary>
	/// A new handler delegate is used to unsubscribe; that works because delegate removal matches
	/// by target and method.
	/// </summary>
	public void Dispose() {
		Clear();
		IDataConnectionService iConnService = ServiceManager.TryGetService<IDataConnectionService>();
		if (iConnService != null)
			iConnService.ConnectionRemoved -= new ConnectionEventHandler(OnConnectionRemoved);
	}

	#endregion
}
