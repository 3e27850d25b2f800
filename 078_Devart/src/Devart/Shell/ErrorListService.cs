/*
 * Keeps errors reported by other parts of the program in the Visual Studio error list and tells
 * subscribers when errors are added, changed or removed. A private list of Error wrappers, each
 * pairing an IError with its list task, is kept index-for-index parallel with the provider's Tasks
 * collection. Every edit changes both lists under the SyncRoot lock. Notifications are posted
 * through the shell's synchronizing invoker, so ErrorsAdded, ErrorsChanged and ErrorsRemoved
 * handlers run on that invoker's thread, not the caller's. Saving a document under a new moniker
 * moves its errors to that moniker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Vs;

namespace Devart.Shell
{
	internal sealed partial class ErrorListService : ErrorListProvider, IErrorListService
	{
		public ErrorListService(IVsServiceProvider provider)
			: base(provider)
		{
			tasks = new List<Error>();
			// The error list tool window is looked up once and cached for the Window property; the
			// DocumentSaved subscription made below is removed again in Unload.
			errorListWindow = ServiceManager.Windows.FindToolWindow(ShellConst.ErrorListGuid);
			syncInvoker = ServiceManager.SyncInvoke;
			ServiceManager.Documents.DocumentSaved += new DocumentSavedEventHandler(OnDocumentSaved);
		}

		void OnDocumentSaved(IDocument document, string oldMoniker)
		{
			// A save that keeps the same moniker leaves every error as it is; only a save under a
			// different moniker moves errors.
			if (oldMoniker == document.Moniker)
				return;
			var changedTasks = new List<IError>();
			try
			{
				// SuspendRefresh and ResumeRefresh bracket the edits so the list refreshes once,
				// and the finally block resumes refreshing even if an edit throws.
				SuspendRefresh();
				lock (SyncRoot)
				{
					for (int i = 0; i < Count; i++)
					{
						Error error = tasks[i];
						if (error.Error.Moniker == oldMoniker)
						{
							// The error takes the new moniker, then a fresh Error is built from it
							// so its task is made from the new name; the old task is swapped out
							// at the same index in both lists, which relies on them being
							// parallel.
							error.Error.Moniker = document.Moniker;
							Error newTask = new Error(error.Error);
							int taskIndex = Tasks.IndexOf(error.Task);
							Tasks.RemoveAt(taskIndex);
							tasks[taskIndex] = newTask;
							Tasks.Insert(taskIndex, newTask.Task);

							changedTasks.Add(error.Error);
						}
					}
				}
			}
			finally { ResumeRefresh(); }
			// The event is raised after the lock is left, and only when at least one error was
			// moved.
			if (changedTasks.Count > 0)
				SyncRaise<ErrorListEventArgs>(RaiseErrorsChanged, new ErrorListEventArgs(changedTasks));
		}
		List<Error> tasks;
		IToolWindow errorListWindow;
		ISynchronizeInvoke syncInvoker;

		private IList<IError> GetErrors()
		{
			List<IError> list = new List<IError>(tasks.Count);
			for (int i = 0; i < tasks.Count; i++)
				list.Add(tasks[i].Error);

			return list;
		}

		private void RaiseErrorsAdded(ErrorListEventArgs args)
		{
			if (ErrorsAdded != null)
				ErrorsAdded(this, args);
		}

		private void RaiseErrorsChanged(ErrorListEventArgs args)
		{
			if (ErrorsChanged != null)
				ErrorsChanged(this, args);
		}

		private void RaiseErrorsRemoved(ErrorListEventArgs args)
		{
			if (ErrorsRemoved != null)
				ErrorsRemoved(this, args);
		}

		/// <summary>
		/// Posts the raise method and its argument with BeginInvoke and does not wait, so
		/// subscribers run on the invoker's thread and the caller carries on at once.
		/// </summary>
		private void SyncRaise<T>(Action<T> action, T arg)
		{
			syncInvoker.BeginInvoke(action, new object[] { arg });
		}

		#region IErrorListService Members

		public event EventHandler<ErrorListEventArgs> ErrorsAdded;

		public event EventHandler<ErrorListEventArgs> ErrorsChanged;

		public event EventHandler<ErrorListEventArgs> ErrorsRemoved;

		#endregion

		public object SyncRoot
		{
			// The lock object is the list's own SyncRoot, shared by every method that edits tasks
			// and Tasks together.
			get { return ((System.Collections.ICollection)tasks).SyncRoot; }
		}

		public IError this[int index]
		{
			get
			{
				lock (SyncRoot)
				{
					// An index outside the list yields null instead of throwing.
					if (index < 0 || index >= tasks.Count)
						return null;

					return tasks[index].Error;
				}
			}
		}

		public int Count
		{
			get { lock (SyncRoot) { return tasks.Count; } }
		}

		public IWindow Window
		{
			get { return errorListWindow; }
		}

		public void Add(IError value)
		{
			Error error = new Error(value);
			lock (SyncRoot)
			{
				tasks.Add(error);
				Tasks.Add(error.Task);
			}
			SyncRaise<ErrorListEventArgs>(RaiseErrorsAdded, new ErrorListEventArgs(new IError[] { value }));
		}

		public void Add(IList<IError> value)
		{
			// The lock is taken once per item, and a single ErrorsAdded event carries the caller's
			// list itself.
			foreach (IError err in value)
			{
				Error error = new Error(err);
				lock (SyncRoot)
				{
					tasks.Add(error);
					Tasks.Add(error.Task);
				}
			}
			SyncRaise<ErrorListEventArgs>(RaiseErrorsAdded, new ErrorListEventArgs(value));
		}

		public void Clear()
		{
			IList<IError> removed = new List<IError>();
			lock (SyncRoot)
			{
				// Each error is offered to TryDisposeError and collected for ErrorsRemoved before
				// both lists are emptied; an empty list raises no event.
				foreach (Error error in tasks)
				{
					TryDisposeError(error.Error);
					removed.Add(error.Error);
				}

				tasks.Clear();
				Tasks.Clear();
			}
			if (removed.Count > 0)
				SyncRaise<ErrorListEventArgs>(RaiseErrorsRemoved, new ErrorListEventArgs(removed));
		}

		public void RemoveError(IError error)
		{
			List<IError> removedErrors = new List<IError>(1);
			lock (SyncRoot)
			{
				TryDisposeError(error);
				int index = -1;
				// Matching is by reference, and only the first occurrence is removed, at the same
				// index from both lists.
				for (int i = 0; i < tasks.Count; i++)
				{
					if (tasks[i].Error == error)
					{
						index = i;
						break;
					}
				}
				if (index >= 0)
				{
					tasks.RemoveAt(index);
					Tasks.RemoveAt(index);
					removedErrors.Add(error);
				}
			}
			if (removedErrors.Count > 0)
				SyncRaise<ErrorListEventArgs>(RaiseErrorsRemoved, new ErrorListEventArgs(removedErrors));
		}

		public void RemoveErrors(IErrorProvider errorProvider)
		{
			if (errorProvider == null)
				throw new ArgumentNullException("errorProvider");

			RemoveErrors(delegate(IError error) { return error.ErrorProvider == errorProvider; });
		}

		public void RemoveErrors(string moniker)
		{
			RemoveErrors(delegate(IError error) { return error.Moniker == moniker; });
		}

		public void RemoveErrors(Predicate<IError> condition)
		{
			int i = 0;
			IError error;
			List<IError> removedErrors = new List<IError>();
			lock (SyncRoot)
			{
				// i advances only when the error at i is kept, because RemoveAt shifts later items
				// down: for [a, b, c] with a and b matching, a is removed at 0, then b at 0, then
				// c is kept and i becomes 1, which ends the loop.
				while (i < Count)
				{
					error = tasks[i].Error;
					if (condition(error))
					{
						TryDisposeError(error);
						tasks.RemoveAt(i);
						Tasks.RemoveAt(i);
						removedErrors.Add(error);
					}
					else
						i++;
				}
			}
			if (removedErrors.Count > 0)
				SyncRaise<ErrorListEventArgs>(RaiseErrorsRemoved, new ErrorListEventArgs(removedErrors));
		}

		/// <summary>
		/// The private list and the task list are reordered together; subscribers are told by a
		/// removal of every error followed by an addition of the sorted list.
		/// </summary>
		public void SortErrors(Comparison<IError> comparer)
		{
			if (tasks.Count == 0)
				return;
			IList<IError> sortedErrors;
			lock (SyncRoot)
			{
				// The caller's comparison on IError is applied to the wrappers, and Tasks is then
				// rebuilt in the new order so both lists stay parallel.
				tasks.Sort(delegate(Error x, Error y) { return comparer(x.Error, y.Error); });
				Tasks.Clear();
				foreach (Error error in tasks)
					Tasks.Add(error.Task);
				sortedErrors = GetErrors();
			}
			SyncRaise<ErrorListEventArgs>(RaiseErrorsRemoved, new ErrorListEventArgs(sortedErrors));
			SyncRaise<ErrorListEventArgs>(RaiseErrorsAdded, new ErrorListEventArgs(sortedErrors));
		}

		public void ForEach(Predicate<IError> action)
		{
			if (tasks.Count == 0)
				return;
			List<IError> changedErrors = new List<IError>();
			lock (SyncRoot)
			{
				for (int i = 0; i < tasks.Count; i++)
				{
					// Returning true reports that the action changed the error; a fresh Error is
					// then built from it and its task replaces the old one at the same index in
					// both lists.
					if (action(tasks[i].Error))
					{
						Error newTask = new Error(tasks[i].Error);
						int taskIndex = Tasks.IndexOf(tasks[i].Task);
						Tasks.RemoveAt(taskIndex);
						tasks[taskIndex] = newTask;
						Tasks.Insert(taskIndex, newTask.Task);

						changedErrors.Add(tasks[i].Error);
					}
				}
				if (changedErrors.Count > 0)
					SyncRaise<ErrorListEventArgs>(RaiseErrorsChanged, new ErrorListEventArgs(changedErrors));
			}
		}

		public void SelectError(IError error)
		{
		}

		#region IService Members

		public void Unload()
		{
			// The handler is detached with a new delegate for the same method and target, which
			// removes the one added in the constructor; the private list is then dropped under the
			// lock before the provider is disposed.
			ServiceManager.Documents.DocumentSaved -= new DocumentSavedEventHandler(OnDocumentSaved);
			lock (SyncRoot)
			{
				tasks.Clear();
				tasks = null;
				errorListWindow = null;		  
				GC.SuppressFinalize(this);
			}
			Dispose();
		}

		#endregion
	}
}
