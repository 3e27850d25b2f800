/*
 * Holds the error list's state: the wrapper list, the Error List tool window and the sync-invoke
 * object that delivers events. The constructor subscribes to document saves. When a document is
 * saved under a new moniker, errors pointing at the old moniker are retargeted and their tasks are
 * replaced in place. The other part routes every event through EnqueueCall, which hands an On...
 * method to BeginInvoke.
 */
using System;
using Microsoft.VisualStudio.Shell;
using System.Collections.Generic;
using System.ComponentModel;
using Devart.Shell;

internal sealed partial class ErrorListService : ErrorListProvider, IErrorListService
{
	private IToolWindow _window;
	/// <summary>
	/// Position i here matches position i in the provider's Tasks collection.
	/// </summary>
	private List<ErrorTaskWrapper> _errors;
	private ISynchronizeInvoke _syncInvoke;

	#region Events

	private EventHandler<ErrorListEventArgs> _errorsAdded;
	private EventHandler<ErrorListEventArgs> _errorsChanged;
	private EventHandler<ErrorListEventArgs> _errorsRemoved;

	#endregion

	public ErrorListService(Devart.Shell.Vs.IVsServiceProvider serviceProvider)
		: base(serviceProvider)
	{
		this._errors = new List<ErrorTaskWrapper>();
		this._window = ServiceManager.Windows.FindToolWindow(ShellWindowIds.ToolWindowErrorListGuid);
		this._syncInvoke = ServiceManager.SyncInvoke;
		ServiceManager.Documents.DocumentSaved += new DocumentSavedEventHandler(DocumentSaved);
	}

	private void DocumentSaved(IDocument document, string oldMoniker)
	{
		// A save that keeps the same moniker is not a rename, so nothing needs retargeting.
		if (oldMoniker == document.Moniker)
			return;

		List<IError> updatedErrors = new List<IError>();

		try
		{
			// Refresh of the task list is suspended while tasks are swapped. The finally block
			// resumes it even if the loop throws.
			this.SuspendRefresh();
			lock (this.SyncRoot)
			{
				for (int i = 0; i < this.Count; ++i)
				{
					ErrorTaskWrapper vsTask = this._errors[i];
					if (vsTask.Error().Moniker == oldMoniker)
					{
						// The moniker is changed on the shared error object itself. The new
						// wrapper is then built from the updated error.
						vsTask.Error().Moniker = document.Moniker;
						ErrorTaskWrapper newVsTask = new ErrorTaskWrapper(vsTask.Error());

						int pos = this.Tasks.IndexOf(vsTask.ErrorTask());
						this.Tasks.RemoveAt(pos);
						this._errors[pos] = newVsTask;
						this.Tasks.Insert(pos, newVsTask.ErrorTask());

						updatedErrors.Add(vsTask.Error());
					}
				}
			}
		}
		finally
		{
			this.ResumeRefresh();
		}

		if (updatedErrors.Count > 0)
			this.EnqueueCall<ErrorListEventArgs>(OnErrorsChanged, new ErrorListEventArgs(updatedErrors));
	}

	private IList<IError> CollectErrors()
	{
		List<IError> result = new List<IError>(this._errors.Count);

		for (int i = 0; i < this._errors.Count; ++i)
			result.Add(this._errors[i].Error());

		return result;
	}

	#region Service handlers

	private void OnErrorsAdded(ErrorListEventArgs e)
	{
		if (this._errorsAdded != null)
			this._errorsAdded(this, e);
	}

	private void OnErrorsChanged(ErrorListEventArgs e)
	{
		if (this._errorsChanged != null)
			this._errorsChanged(this, e);
	}

	private void OnErrorsRemoved(ErrorListEventArgs e)
	{
		if (this._errorsRemoved != null)
			this._errorsRemoved(this, e);
	}

	#endregion

	#region Invokes

	private void EnqueueCall<T>(Action<T> method, T parameter)
	{
		// The single argument is packed into an object array for BeginInvoke, which returns
		// without waiting for the handler.
		this._syncInvoke.BeginInvoke(method, new object[] { parameter });
	}

	#endregion

}
