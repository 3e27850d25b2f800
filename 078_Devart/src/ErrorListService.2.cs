/*
 * Keeps a list of error wrappers and the provider's Tasks collection in step, so position i in one
 * always matches position i in the other. Each change takes the lock on SyncRoot, edits both lists
 * together, and then queues an added, removed or changed event through EnqueueCall. Handlers
 * therefore run through the sync-invoke object rather than on the caller's stack inside the lock.
 * Removal paths unsubscribe each error before dropping it. Unload detaches the document-saved
 * handler, empties the list and sets its field to null, then disposes the provider.
 */
using System;
using Microsoft.VisualStudio.Shell;
using System.Collections.Generic;
using Devart.Shell;
using Microsoft.VisualStudio.Shell.Interop;

internal sealed partial class ErrorListService : ErrorListProvider, IErrorListService
{
	public object SyncRoot
	{
		get
		{
			// This is the list's own ICollection sync object, so every lock in both parts of the
			// class shares one monitor.
			return ((System.Collections.ICollection)this._errors).SyncRoot;
		}
	}

	public IError this[int index]
	{
		get
		{
			lock (this.SyncRoot)
			{
				// An out-of-range index returns null instead of throwing; with Count 3, index 3
				// gives null.
				if (index < 0 || index >= this._errors.Count)
					return null;

				return this._errors[index].Error();
			}
		}
	}

	public int Count
	{
		get
		{
			lock (this.SyncRoot)
			{
				return this._errors.Count;
			}
		}
	}

	public IWindow Window
	{
		get
		{
			return this._window;
		}
	}

	public void Add(IError error)
	{
		ErrorTaskWrapper task = new ErrorTaskWrapper(error);
		// Both lists are appended under one lock so their positions stay aligned.
		lock (this.SyncRoot)
		{
			this._errors.Add(task);
			this.Tasks.Add(task.ErrorTask());
		}
		// The event is queued only after the lock is released, because BeginInvoke returns without
		// waiting for handlers.
		this.EnqueueCall<ErrorListEventArgs>(this.OnErrorsAdded, new ErrorListEventArgs(new IError[] { error }));
	}

	public void Add(IList<IError> errors)
	{
		foreach (IError error in errors)
		{
			ErrorTaskWrapper task = new ErrorTaskWrapper(error);
			// The lock is taken once per error, so other threads may interleave their own adds
			// between items. The single added event still carries the whole input list, even when
			// that list is empty.
			lock (this.SyncRoot)
			{
				this._errors.Add(task);
				this.Tasks.Add(task.ErrorTask());
			}
		}
		this.EnqueueCall<ErrorListEventArgs>(this.OnErrorsAdded, new ErrorListEventArgs(errors));
	}

	public void Clear()
	{
		IList<IError> removed = new List<IError>();
		lock (this.SyncRoot)
		{
			// Each wrapped error is unsubscribed and collected before both lists are emptied.
			foreach (ErrorTaskWrapper error in this._errors)
			{
				this.UnsubscribeError(error.Error());
				removed.Add(error.Error());
			}

			this._errors.Clear();
			this.Tasks.Clear();
		}
		// No removed event is raised when the list was already empty.
		if (removed.Count > 0)
			this.EnqueueCall<ErrorListEventArgs>(this.OnErrorsRemoved, new ErrorListEventArgs(removed));
	}

	public void RemoveError(IError error)
	{		
		List<IError> list = new List<IError>(1);			

		lock (this.SyncRoot)
		{
			// The error is unsubscribed even if it is not in the list. Only the first entry
			// holding the same reference is removed.
			this.UnsubscribeError(error);

			int index = -1;
			for (int i = 0; i < this._errors.Count; i++)
				if (this._errors[i].Error() == error)
				{
					index = i;
					break;
				}

			if (index >= 0)
			{
				this._errors.RemoveAt(index);
				// Removing the same index from Tasks depends on the two lists being aligned.
				this.Tasks.RemoveAt(index);
				list.Add(error);
			}
		}
		if (list.Count > 0)
			this.EnqueueCall<ErrorListEventArgs>(this.OnErrorsRemoved, new ErrorListEventArgs(list));
	}

	public void RemoveErrors(IErrorProvider errorProvider)
	{
		if (errorProvider == null)
			throw new ArgumentNullException("errorProvider");

		// Casting both sides to object forces a reference comparison of providers.
		this.RemoveErrors(delegate(IError error) { return ((object)error.ErrorProvider == (object)errorProvider); });
	}

	public void RemoveErrors(string moniker)
	{
		// String equality compares values, so a null moniker matches only errors whose moniker is
		// null.
		this.RemoveErrors(delegate(IError error) { return error.Moniker == moniker; });
	}

	public void RemoveErrors(Predicate<IError> criteria)
	{
		int i = 0;
		IError item;
		List<IError> resultList = new List<IError>();

		lock (this.SyncRoot)
		{
			// i advances only when an item is kept, because RemoveAt shifts the next item into
			// slot i. With [A,B,C] where A and B match, A goes at 0, B moves to 0 and goes, C is
			// kept, and the loop ends.
			while (i < this.Count)
			{
				item = this._errors[i].Error();
				if (criteria(item))
				{
					this.UnsubscribeError(item);
					this._errors.RemoveAt(i);
					this.Tasks.RemoveAt(i);
					resultList.Add(item);
				}
				else
					i++;
			}
		}

		if (resultList.Count > 0)
			this.EnqueueCall<ErrorListEventArgs>(this.OnErrorsRemoved, new ErrorListEventArgs(resultList));
	}

	/// <summary>
	/// After sorting, Tasks is rebuilt in the order of _errors; subscribers get a removed event then an added
	/// event with the full sorted list, so they can rebuild in the new order.
	/// </summary>
	public void SortErrors(Comparison<IError> comparison)
	{
		if (_errors.Count == 0)
			return;

		IList<IError> errors;
		lock (this.SyncRoot)
		{
			// The wrappers are ordered by comparing their unwrapped errors. List.Sort is not
			// stable, so errors that compare equal may swap places.
			this._errors.Sort((ErrorTaskWrapper obj1, ErrorTaskWrapper obj2) => comparison(obj1.Error(), obj2.Error()));
			this.Tasks.Clear();
			foreach (ErrorTaskWrapper task in this._errors)
				this.Tasks.Add(task.ErrorTask());
			// The snapshot is taken inside the lock so both events carry the same order that Tasks
			// now has.
			errors = this.CollectErrors();
		}
		this.EnqueueCall<ErrorListEventArgs>(this.OnErrorsRemoved, new ErrorListEventArgs(errors));
		this.EnqueueCall<ErrorListEventArgs>(this.OnErrorsAdded, new ErrorListEventArgs(errors));
	}

	public void ForEach(Predicate<IError> action)
	{
		if (this._errors.Count == 0)
			return;

		List<IError> resultList = new List<IError>();

		lock (this.SyncRoot)
		{
			for (int i = 0; i < this._errors.Count; i++)
			{
				if (action(this._errors[i].Error()))
				{
					// Each selected error gets a fresh wrapper and task, which replaces the old
					// task at the same position. That position is found in Tasks and used in
					// _errors, relying on the alignment.
					ErrorTaskWrapper newTask = new ErrorTaskWrapper(this._errors[i].Error());
					int pos = this.Tasks.IndexOf(this._errors[i].ErrorTask());
					this.Tasks.RemoveAt(pos);
					this._errors[pos] = newTask;
					this.Tasks.Insert(pos, newTask.ErrorTask());
					resultList.Add(this._errors[i].Error());
				}
			}
			// Here the changed event is queued before the lock is left; BeginInvoke only queues
			// it.
			if (resultList.Count > 0)
				this.EnqueueCall<ErrorListEventArgs>(this.OnErrorsChanged, new ErrorListEventArgs(resultList));
		}
	}

	public void SelectError(IError error)
	{
	}

	public void Unload()
	{
		// The handler is detached first so a save can no longer touch the list once it is cleared.
		ServiceManager.Documents.DocumentSaved -= new DocumentSavedEventHandler(this.DocumentSaved);
		lock (this.SyncRoot)
		{
			this._errors.Clear();
			this._errors = null;
			this._window = null;
			GC.SuppressFinalize(this);
		}
		// The provider base is disposed only after the list is emptied and the field set to null.
		this.Dispose();
	}

	#region Events

	/// <summary>
	/// These custom accessors store handlers in the private delegate fields that the On... methods
	/// invoke.
	/// </summary>
	public event EventHandler<ErrorListEventArgs> ErrorsAdded
	{
		add
		{
			this._errorsAdded = (EventHandler<ErrorListEventArgs>)Delegate.Combine(this._errorsAdded, value);
		}
		remove
		{
			this._errorsAdded = (EventHandler<ErrorListEventArgs>)Delegate.Remove(this._errorsAdded, value);
		}
	}

	public event EventHandler<ErrorListEventArgs> ErrorsChanged
	{
		add
		{
			this._errorsChanged = (EventHandler<ErrorListEventArgs>)Delegate.Combine(this._errorsChanged, value);
		}
		remove
		{
			this._errorsChanged = (EventHandler<ErrorListEventArgs>)Delegate.Remove(this._errorsChanged, value);
		}
	}

	public event EventHandler<ErrorListEventArgs> ErrorsRemoved
	{
		add
		{
			this._errorsRemoved = (EventHandler<ErrorListEventArgs>)Delegate.Combine(this._errorsRemoved, value);
		}
		remove
		{
			this._errorsRemoved = (EventHandler<ErrorListEventArgs>)Delegate.Remove(this._errorsRemoved, value);
		}
	}

	#endregion
}
