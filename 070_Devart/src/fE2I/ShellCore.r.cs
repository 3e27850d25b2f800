/*
 * Holds the shell's list of IError objects, guarded by a lock on the list's SyncRoot. Each change
 * posts a notification through PostInvoke, which queues the handler call on
 * ServiceManager.SyncInvoke and returns without waiting. The handler gets a list of the errors
 * that were affected. Document moniker changes rewrite the monikers of matching errors. NavigateTo
 * opens the editor for an error that has no provider and attaches that document as provider to
 * every error with the same moniker. Unload clears and drops the list and disposes the
 * document-service subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Devart.Shell;
using Devart.Shell.Common;

namespace fE2I
{
	internal partial class ErrorListService : IErrorListService
	{
		/// <summary>
		/// Stays null when no IWindowService is available; in that case SelectError returns without
		/// doing anything.
		/// </summary>
		private IToolWindow toolWindow;
		private ISynchronizeInvoke syncInvoke;
		private IDisposable documentServiceSubscription;
		private List<IError> errors = new List<IError>();
		public ErrorListService()
		{
			IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
			if (windowService != null)
			{
				toolWindow = windowService.FindToolWindow(ShellToolWindows.ErrorList);
			}
			// The returned handle is kept so Unload can dispose it.
			documentServiceSubscription = ServiceManager.DoWhenServiceCreated<IDocumentService>(SubscribeDocumentService, UnsubscribeDocumentService);
			syncInvoke = ServiceManager.SyncInvoke;
		}
		public object SyncRoot
		{
			// This object is the single lock for every member here; SortErrors locks the same
			// object directly.
			get { return ((System.Collections.ICollection)errors).SyncRoot; }
		}
		public IError this[int index]
		{
			get
			{
				lock (SyncRoot)
				{
					return errors[index];
				}
			}
		}
		public int Count
		{
			get
			{
				lock (SyncRoot)
				{
					return errors.Count;
				}
			}
		}
		public IWindow Window
		{
			get
			{
				return toolWindow;
			}
		}
		public void UpdateErrorList()
		{
			lock (SyncRoot)
			{
				// Takes a snapshot, because the queued handler runs later and the list may change
				// before it does.
				IError[] array = errors.ToArray();
				PostInvoke(OnErrorListUpdated, new ErrorListEventArgs(array));
			}
		}
		public void Add(IError error)
		{
			lock (SyncRoot)
			{
				errors.Add(error);
				PostInvoke(OnErrorsAdded, new ErrorListEventArgs(new IError[] { error }));
			}
		}
		public void Add(IList<IError> errors)
		{
			lock (SyncRoot)
			{
				this.errors.AddRange(errors);
				// The event gets a copy of the list, so later changes to the caller's list do not
				// reach the handlers.
				PostInvoke(OnErrorsAdded, new ErrorListEventArgs(new List<IError>(errors)));
			}
		}
		public void Clear()
		{
			IList<IError> clearedErrors = new List<IError>();
			lock (SyncRoot)
			{
				foreach (IError error in errors)
				{
					oEsP(error);
				}
				clearedErrors = errors.ToArray();
				errors.Clear();
				// An event is posted only when the list actually held errors.
				if (clearedErrors.Count > 0)
				{
					PostInvoke(OnErrorsRemoved, new ErrorListEventArgs(clearedErrors));
				}
			}
		}
		public void RemoveError(IError error)
		{
			List<IError> removedErrors = new List<IError>(1);
			lock (SyncRoot)
			{
				oEsP(error);
				// The list is changed and an event is posted only if the error is present.
				if (errors.IndexOf(error) >= 0)
				{
					errors.Remove(error);
					removedErrors.Add(error);
				}
				if (removedErrors.Count > 0)
				{
					PostInvoke(OnErrorsRemoved, new ErrorListEventArgs(removedErrors));
				}
			}
		}
		public void RemoveErrors(IErrorProvider errorProvider)
		{
			if (errorProvider == null)
			{
				throw new ArgumentNullException("errorProvider");
			}
			RemoveErrors(delegate (IError error) { return error.ErrorProvider == errorProvider; });
		}
		public void RemoveErrors(string moniker)
		{
			RemoveErrors(delegate (IError error) { return error.Moniker == moniker; });
		}
		/// <summary>
		/// The index advances only when an error is kept, because RemoveAt shifts the later items
		/// down. Example: with [a, b, c] and a predicate that matches a and b, i stays 0 while a
		/// and then b are removed, c is kept, i becomes 1, and the loop ends.
		/// </summary>
		public void RemoveErrors(Predicate<IError> predicate)
		{
			int i = 0;
			IError error;
			List<IError> removedErrors = new List<IError>();
			lock (SyncRoot)
			{
				// Count takes the same lock again; Monitor locks are reentrant, so this does not
				// block.
				while (i < Count)
				{
					error = errors[i];
					if (predicate(error))
					{
						oEsP(error);
						errors.RemoveAt(i);
						removedErrors.Add(error);
					}
					else
					{
						i++;
					}
				}
				if (removedErrors.Count > 0)
				{
					PostInvoke(OnErrorsRemoved, new ErrorListEventArgs(removedErrors));
				}
			}
		}
		/// <summary>
		/// Listeners are told that the whole sorted list was removed and then added, so they can
		/// rebuild their view in the new order.
		/// </summary>
		public void SortErrors(Comparison<IError> comparison)
		{
			if (errors.Count == 0)
			{
				return;
			}
			lock (((System.Collections.ICollection)errors).SyncRoot)
			{
				errors.Sort(comparison);
				IList<IError> sortedErrors = errors.ToArray();
				PostInvoke(OnErrorsRemoved, new ErrorListEventArgs(sortedErrors));
				PostInvoke(OnErrorsAdded, new ErrorListEventArgs(sortedErrors));
			}
		}
		/// <summary>
		/// Despite its name, this runs no action of its own: it collects the errors the predicate
		/// matches and posts ErrorsChanged for them.
		/// </summary>
		public void ForEach(Predicate<IError> predicate)
		{
			if (errors.Count == 0)
			{
				return;
			}
			List<IError> matchedErrors = new List<IError>();
			lock (SyncRoot)
			{
				foreach (IError error in errors)
				{
					if (predicate(error))
					{
						matchedErrors.Add(error);
					}
				}
				if (matchedErrors.Count > 0)
				{
					PostInvoke(OnErrorsChanged, new ErrorListEventArgs(matchedErrors));
				}
			}
		}
		public void NavigateTo(IError error)
		{
			PostInvoke(NavigateToError, error);
		}
		public void SelectError(IError error)
		{
			if (toolWindow == null || toolWindow.HostedControl == null)
			{
				return;
			}
			PostInvoke(OnSelectErrorsRequested, new ErrorListEventArgs(new IError[] { error }));
		}
		public void Load()
		{
		}
		public void Unload()
		{
			lock (SyncRoot)
			{
				errors.Clear();
				errors = null;
				toolWindow = null;
				if (documentServiceSubscription != null)
				{
					documentServiceSubscription.Dispose();
				}
			}
		}
		/// <summary>
		/// Runs on the SyncInvoke target, because NavigateTo posts it there.
		/// </summary>
		private void NavigateToError(IError targetError)
		{
			IErrorProvider errorProvider = targetError.ErrorProvider;
			bool documentOpened = false;
			if (errorProvider == null && !string.IsNullOrEmpty(targetError.Moniker))
			{
				IDocumentWindow documentWindow = ServiceManager.UIShell.OpenEditor(targetError.Moniker, "Text", targetError.EditorFactoryId, null, null, null, true);
				if (documentWindow != null)
				{
					documentOpened = true;
					errorProvider = documentWindow.Document as IErrorProvider;
					lock (SyncRoot)
					{
						for (int i = 0; i < errors.Count; i++)
						{
							IError error = errors[i];
							if (error.Moniker == targetError.Moniker)
							{
								error.ErrorProvider = errorProvider;
							}
						}
					}
				}
			}
			if (errorProvider != null)
			{
				errorProvider.NavigateToError(targetError);
				return;
			}
			// The failure message appears only when an editor was opened, no provider was found,
			// and the error has a non-empty span.
			if (documentOpened && !targetError.Span.IsEmpty)
			{
				ServiceManager.Messages.ShowError(null, Devart.Shell.ShellSR.ErrorNavigationFailed);
			}
		}
		public event EventHandler<ErrorListEventArgs> ErrorsAdded;
		public event EventHandler<ErrorListEventArgs> ErrorListUpdated;
		public event EventHandler<ErrorListEventArgs> ErrorsChanged;
		public event EventHandler<ErrorListEventArgs> ErrorsRemoved;
		internal event EventHandler<ErrorListEventArgs> SelectErrorsRequested;
		/// <summary>
		/// Each raiser copies the event to a local first, so a handler removed between the null
		/// check and the call cannot cause a null invocation.
		/// </summary>
		private void OnErrorListUpdated(ErrorListEventArgs args)
		{
			EventHandler<ErrorListEventArgs> handler = ErrorListUpdated;
			if (handler != null)
			{
				handler(this, args);
			}
		}
		private void OnErrorsAdded(ErrorListEventArgs args)
		{
			EventHandler<ErrorListEventArgs> handler = ErrorsAdded;
			if (handler != null)
			{
				handler(this, args);
			}
		}
		private void OnErrorsChanged(ErrorListEventArgs args)
		{
			EventHandler<ErrorListEventArgs> handler = ErrorsChanged;
			if (handler != null)
			{
				handler(this, args);
			}
		}
		private void OnErrorsRemoved(ErrorListEventArgs args)
		{
			EventHandler<ErrorListEventArgs> handler = ErrorsRemoved;
			if (handler != null)
			{
				handler(this, args);
			}
		}
		private void OnSelectErrorsRequested(ErrorListEventArgs args)
		{
			EventHandler<ErrorListEventArgs> handler = SelectErrorsRequested;
			if (handler != null)
			{
				handler(this, args);
			}
		}
		private void OnDocumentMonikerChanged(IDocument document, string oldMoniker)
		{
			List<IError> updatedErrors = new List<IError>();
			lock (SyncRoot)
			{
				IError error;
				for (int i = 0; i < Count; i++)
				{
					error = errors[i];
					if (error.Moniker == oldMoniker)
					{
						error.Moniker = document.Moniker;
						// Location is updated only on errors whose Moniker matched and only when
						// it equals the old moniker.
						if (error.Location == oldMoniker)
						{
							error.Location = document.Moniker;
						}
						updatedErrors.Add(error);
					}
				}
				if (updatedErrors.Count > 0)
				{
					PostInvoke(OnErrorsChanged, new ErrorListEventArgs(updatedErrors));
				}
			}
		}
		/// <summary>
		/// Wraps the action and its argument in one object and passes it to BeginInvoke as the
		/// single argument; the anonymous delegate then calls it. The class constraint on TArg
		/// allows both ErrorListEventArgs and IError.
		/// </summary>
		private void PostInvoke<TArg>(Action<TArg> action, TArg arg) where TArg : class
		{
			ActionCaller<TArg> caller = new ActionCaller<TArg>(action, arg);
			Action<ActionCaller<TArg>> call = delegate (ActionCaller<TArg> c)
			{
				c.Call();
			};
			syncInvoke.BeginInvoke(call, new object[] { caller });
		}
		private void SubscribeDocumentService(IDocumentService docService)
		{
			docService.DocumentMonikerChanged += OnDocumentMonikerChanged;
		}
		private void UnsubscribeDocumentService(IDocumentService docService)
		{
			docService.DocumentMonikerChanged -= OnDocumentMonikerChanged;
		}
	}
}
