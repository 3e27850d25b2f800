/*
 * Keeps the shell's error list in step with a Visual Studio task list. Each IError added is
 * wrapped in an ErrorTaskItem, and the wrapper's ErrorTask goes into the inherited Tasks
 * collection at the same position the wrapper holds in _errorTasks, so one index addresses both.
 * Reads and changes take the lock on SyncRoot. Changes then post ErrorsAdded, ErrorsChanged or
 * ErrorsRemoved through the ISynchronizeInvoke taken from ServiceManager, so handlers run later
 * rather than inside the call. When a document is saved under a new moniker, matching errors get
 * the new moniker and fresh tasks. Unload detaches from document events, clears and drops the
 * wrapper list and disposes the provider.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Devart.Shell.Vs
{
	sealed partial class ErrorListService : ErrorListProvider,  IErrorListService, IService
	{
		#region Fields

		/// <summary>
		/// Wrappers in the same order as base.Tasks; removals and replacements rely on index i
		/// naming the same error in both lists.
		/// </summary>
		private List<ErrorTaskItem> _errorTasks;
		private IToolWindow _errorListWindow;
		/// <summary>
		/// Target that event notifications are posted to with BeginInvoke.
		/// </summary>
		private ISynchronizeInvoke _application;

		private EventHandler<ErrorListEventArgs> _errorsAdded;
		private EventHandler<ErrorListEventArgs> _errorsChanged;
		private EventHandler<ErrorListEventArgs> _errorsRemoved;

		#endregion

		#region Constructors

		public ErrorListService(IVsServiceProvider provider)
			: base((System.IServiceProvider)provider)
		{
			_errorTasks= new List<ErrorTaskItem>();
			_errorListWindow = ServiceManager.Windows.FindToolWindow(ToolWindows.ErrorList);
			_application = ServiceManager.SyncInvoke;
			// Unload removes this subscription again; delegates built from the same method and
			// target compare equal, so the new instance there matches this one.
			ServiceManager.Documents.DocumentSaved+= new DocumentSavedEventHandler(HandleDocumentSaved);
		}

		/// <summary>
		/// Runs only when the saved document's moniker differs from the one it was saved under.
		/// ErrorTaskItem copies the moniker into ErrorTask.Document once, at construction, so each
		/// matching error is given the new moniker and then rebuilt into a new task at the same
		/// position.
		/// </summary>
		private void HandleDocumentSaved(IDocument document, string moniker)
		{
			if(moniker != document.Moniker)
			{
				List<IError> list= new List<IError>();
				try
				{
					// Batches the task list updates. The finally block resumes refresh even if a
					// rebuild throws.
					SuspendRefresh();
					lock (SyncRoot)
					{
						for (int i= 0; i < Count; i++)
						{
							ErrorTaskItem errorTask = _errorTasks[i];
							if (errorTask.ProviderError.Moniker == moniker)
							{
								errorTask.ProviderError.Moniker = document.Moniker;
								ErrorTaskItem errorTask2 = new ErrorTaskItem(errorTask.ProviderError);
								int task= base.Tasks.IndexOf(errorTask.Task);
								base.Tasks.RemoveAt(task);
								_errorTasks[task] = errorTask2;
								base.Tasks.Insert(task, errorTask2.Task);
								list.Add(errorTask.ProviderError);
							}
							
						}
					}
				}
				finally
				{
					ResumeRefresh();
				}
				// ErrorsChanged is raised only when at least one error was moved to the new
				// moniker, and only after refresh has resumed.
				if(list.Count > 0)
				{
					AsyncInvoke<ErrorListEventArgs>(OnErrorChanged, new ErrorListEventArgs(list));
				}
			}

		}

		/// <summary>
		/// Snapshot of the current errors, so event arguments don't change when _errorTasks is
		/// edited later; callers hold the lock.
		/// </summary>
		private IList<IError> CopyErrors()
		{
			List<IError> c= new List<IError>(_errorTasks.Count);
			for(int i = 0; i<_errorTasks.Count; i++) 
				c.Add(_errorTasks[i].ProviderError);
			return c;
		}

		#endregion

		#region Events

		/// <summary>
		/// Lock-free subscription: the handler list is rebuilt from the value last read, and
		/// CompareExchange stores it only if the field still holds that value. If another thread
		/// changed it in between, the loop retries from the newer value, so no concurrent add or
		/// remove is lost.
		/// </summary>
		public event EventHandler<ErrorListEventArgs> ErrorsAdded
		{
			add
			{
				EventHandler<ErrorListEventArgs> handler = this._errorsAdded;
				EventHandler<ErrorListEventArgs> compared;
				do
				{
					compared = handler;
					EventHandler<ErrorListEventArgs> newVal = (EventHandler<ErrorListEventArgs>) Delegate.Combine(compared, value);
					handler = Interlocked.CompareExchange<EventHandler<ErrorListEventArgs>>(ref _errorsAdded, newVal, compared);
				}
				while(handler != compared);
			}
			remove
			{
				EventHandler<ErrorListEventArgs> handler = this._errorsAdded;
				EventHandler<ErrorListEventArgs> compared;
				do
				{
					compared = handler;
					EventHandler<ErrorListEventArgs> newVal = (EventHandler<ErrorListEventArgs>) Delegate.Remove(compared, value);
					handler = Interlocked.CompareExchange<EventHandler<ErrorListEventArgs>>(ref _errorsAdded, newVal, compared);
				}
				while(handler != compared);
			}
		}

		public event EventHandler<ErrorListEventArgs> ErrorsChanged
		{
			add
			{
				EventHandler<ErrorListEventArgs> handler = this._errorsChanged;
				EventHandler<ErrorListEventArgs> compared;
				do
				{
					compared = handler;
					EventHandler<ErrorListEventArgs> newVal = (EventHandler<ErrorListEventArgs>) Delegate.Combine(compared, value);
					handler = Interlocked.CompareExchange<EventHandler<ErrorListEventArgs>>(ref _errorsChanged, newVal, compared);
				}
				while(handler != compared);
			}
			remove
			{
				EventHandler<ErrorListEventArgs> handler = this._errorsChanged;
				EventHandler<ErrorListEventArgs> compared;
				do
				{
					compared = handler;
					EventHandler<ErrorListEventArgs> newVal = (EventHandler<ErrorListEventArgs>) Delegate.Remove(compared, value);
					handler = Interlocked.CompareExchange<EventHandler<ErrorListEventArgs>>(ref _errorsChanged, newVal, compared);
				}
				while(handler != compared);
			}
		}

		public event EventHandler<ErrorListEventArgs> ErrorsRemoved
		{
			add
			{
				EventHandler<ErrorListEventArgs> handler = this._errorsRemoved;
				EventHandler<ErrorListEventArgs> compared;
				do
				{
					compared = handler;
					EventHandler<ErrorListEventArgs> newVal = (EventHandler<ErrorListEventArgs>) Delegate.Combine(compared, value);
					handler = Interlocked.CompareExchange<EventHandler<ErrorListEventArgs>>(ref _errorsRemoved, newVal, compared);
				}
				while(handler != compared);
			}
			remove
			{
				EventHandler<ErrorListEventArgs> handler = this._errorsRemoved;
				EventHandler<ErrorListEventArgs> compared;
				do
				{
					compared = handler;
					EventHandler<ErrorListEventArgs> newVal = (EventHandler<ErrorListEventArgs>) Delegate.Remove(compared, value);
					handler = Interlocked.CompareExchange<EventHandler<ErrorListEventArgs>>(ref _errorsRemoved, newVal, compared);
				}
				while(handler != compared);
			}
		}

		private void OnErrorAdded(ErrorListEventArgs e)
		{
			if(_errorsAdded != null)
				_errorsAdded(this, e);
		}

		private void OnErrorChanged(ErrorListEventArgs e)
		{
			if(_errorsChanged != null)
				_errorsChanged(this, e);
		}

		private void OnErrorRemoved(ErrorListEventArgs e)
		{
			if(_errorsRemoved != null)
				_errorsRemoved(this, e);
		}
		#endregion

		#region Methods

		/// <summary>
		/// BeginInvoke returns without waiting, so the action runs on the sync target once it
		/// processes the queued call, after the caller's lock has been released.
		/// </summary>
		private void AsyncInvoke<T1>(Action<T1> action, T1 param1)
		{
			_application.BeginInvoke(action, new object[]{param1});
		}
		#endregion

		#region IErrorListService Members

		public object SyncRoot
		{
			get { return ((ICollection)_errorTasks).SyncRoot; }
		}

		public IError this[int index]
		{
			get 
			{
				lock(SyncRoot)
				{
					// An out-of-range index yields null rather than an exception.
					if(index < 0 || index >= _errorTasks.Count) return null;
					return _errorTasks[index].ProviderError;
				}
			}
		}

		public int Count
		{
			get 
			{
				lock(SyncRoot)
					return _errorTasks.Count;
			}
		}

		public IWindow Window
		{
			get { return _errorListWindow; }
		}

		public void Add(IError item)
		{
			// The wrapper is built before taking the lock. A null item throws here, because its
			// Category is read.
			ErrorTaskItem error2 = new ErrorTaskItem(item);
			lock(SyncRoot)
			{
				_errorTasks.Add(error2);
				base.Tasks.Add(error2.Task);
			}
			AsyncInvoke<ErrorListEventArgs>(OnErrorAdded, new ErrorListEventArgs(new IError[]{item}));
		}

		/// <summary>
		/// The lock is taken per item, so other threads may interleave between items. The event
		/// carries the caller's own list, not a copy.
		/// </summary>
		public void Add(IList<IError> items)
		{
			foreach(IError item in items)
			{
				ErrorTaskItem error2 = new ErrorTaskItem(item);
				lock(SyncRoot)
				{
					_errorTasks.Add(error2);
					 base.Tasks.Add(error2.Task);
				}
			}
			AsyncInvoke<ErrorListEventArgs>(OnErrorAdded, new ErrorListEventArgs(items));
		}

		public void Clear()
		{
			IList<IError> list = new List<IError>();
			lock(SyncRoot)
			{
				// Clear empties both the wrapper list and the tasks in the base list.
				foreach(ErrorTaskItem temp in _errorTasks)
				{
					// Each error goes through DetachError before both lists are emptied.
					DetachError(temp.ProviderError);
					list.Add(temp.ProviderError);
				}
				_errorTasks.Clear();
				base.Tasks.Clear();
			}
			if(list.Count > 0)
			{
				AsyncInvoke<ErrorListEventArgs>(OnErrorRemoved, new ErrorListEventArgs(list));
			}
		}

		public void RemoveError(IError error)
		{
			List<IError> list = new List<IError>(1);
			lock(SyncRoot)
			{
				DetachError(error);
				int index = -1;
				// Linear search by reference. The found index is used for both lists, relying on
				// their parallel order.
				for(int i= 0; i<_errorTasks.Count; i++) {
					if(_errorTasks[i].ProviderError == error)
					{
						index = i;
						break;
					}
				}
				if(index >= 0)
				{
					_errorTasks.RemoveAt(index);
					Tasks.RemoveAt(index);
					list.Add(error);
				}
			}
			if(list.Count > 0)
			{
				AsyncInvoke<ErrorListEventArgs>(OnErrorRemoved, new ErrorListEventArgs(list));
			}
		}

		public void RemoveErrors(IErrorProvider errorProvider)
		{
			if(errorProvider == null) throw new ArgumentNullException("errorProvider");
			RemoveErrors(delegate(IError error) {
				return error.ErrorProvider == errorProvider;
			});
		}

		/// <summary>
		/// Uses string equality on Moniker; a null path matches errors whose Moniker is null.
		/// </summary>
		public void RemoveErrors(string path)
		{
			RemoveErrors(delegate(IError error) {
				return error.Moniker == path;
			});
		}

		/// <summary>
		/// The index advances only on a non-match, because RemoveAt shifts the next entry into the
		/// current slot. Example: with [a, b, c] and a and b matching, index 0 removes a, then b
		/// (now at 0), then c stays at 0 unmatched, index becomes 1 and the loop ends.
		/// </summary>
		public void RemoveErrors(Predicate<IError> match)
		{
			int index = 0;
			List<IError> list = new List<IError>();
			lock(SyncRoot)
			{
				while(index < this.Count)
				{
					IError error = _errorTasks[index].ProviderError;
					if(match(error))
					{
						DetachError(error);
						_errorTasks.RemoveAt(index);
						base.Tasks.RemoveAt(index);
						list.Add(error);
					}
					else index++;
				}
			}
			if(list.Count > 0)
			{
				AsyncInvoke<ErrorListEventArgs>(OnErrorRemoved, new ErrorListEventArgs(list));
			}
		}

		public void SortErrors(Comparison<IError> comparison)
		{
			// The wrapper list is reordered and the base tasks follow it; subscribers are told of
			// the new order as a removal followed by an addition of every error.
			if(_errorTasks.Count != 0)
			{
				IList<IError> list;
				lock(SyncRoot)
				{
					// After sorting, base.Tasks is cleared and refilled from the sorted wrappers
					// so the two lists stay parallel.
					_errorTasks.Sort(delegate(ErrorTaskItem x, ErrorTaskItem y) {
						return comparison(x.ProviderError, y.ProviderError);
					});
					base.Tasks.Clear();
					foreach(ErrorTaskItem temp in _errorTasks)
						base.Tasks.Add(temp.Task);
					list = CopyErrors();
				}
				AsyncInvoke<ErrorListEventArgs>(OnErrorRemoved, new ErrorListEventArgs(list));
				AsyncInvoke<ErrorListEventArgs>(OnErrorAdded, new ErrorListEventArgs(list));
			}
		}

		/// <summary>
		/// The predicate returns true for an error whose data has changed. That error gets a new
		/// task built from its current state, because ErrorTaskItem copies line, column, moniker
		/// and text only when it is constructed.
		/// </summary>
		public void ForEach(Predicate<IError> action)
		{
			if(_errorTasks.Count != 0)
			{
				List<IError> list = new List<IError>();
				lock(SyncRoot)
				{
					for(int i= 0; i<_errorTasks.Count; i++) {
						if(action(_errorTasks[i].ProviderError))
						{
							ErrorTaskItem errorTask2 = new ErrorTaskItem(_errorTasks[i].ProviderError);
							int task= Tasks.IndexOf(_errorTasks[i].Task);
							Tasks.RemoveAt(task);
							_errorTasks[task] = errorTask2;
							Tasks.Insert(task, errorTask2.Task);
							list.Add(_errorTasks[i].ProviderError);
						}
					}

					if(list.Count > 0)
					{
						AsyncInvoke<ErrorListEventArgs>(OnErrorChanged, new ErrorListEventArgs(list));
					}
				}
			}
		}

		public void SelectError(Devart.Shell.IError error)
		{
			//does nothing.
		}
		#endregion

		#region IService Members

		/// <summary>
		/// Unsubscribes first, so a save cannot reach HandleDocumentSaved while the lists are being
		/// dropped. After this call _errorTasks is null.
		/// </summary>
		public void Unload()
		{
			ServiceManager.Documents.DocumentSaved-= new DocumentSavedEventHandler(HandleDocumentSaved);
			lock(SyncRoot)
			{
				_errorTasks.Clear();
				_errorTasks = null;
				_errorListWindow = null;
				GC.SuppressFinalize(this);
			}
			base.Dispose();
		}
		#endregion
	}
}
