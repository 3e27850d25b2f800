/*
 * Runs version-control operations one at a time on a background task, borrowing a client from a
 * manager resolved from the service container. Each XxxAsync method builds an unstarted Task. Its
 * body gets a client, makes one call, and in finally releases the client and clears _currentTask.
 * A continuation on the caller's synchronization context then raises the matching Done event with
 * the unwrapped exception, or an empty result on failure. The Async methods must be called on a
 * thread with a synchronization context, because TaskScheduler.FromCurrentSynchronizationContext
 * throws otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.VersionControl
{
	public class VersionControlAsyncHelper
	{
		public delegate void GetHistoryDoneEventHandler(object sender, IRevision[] revisions, Exception error);

		public delegate void DescribeChangesetDoneEventHandler(object sender, IRevision[] revisions, Exception error);

		public delegate void GetSubfoldersAsyncDoneEventHandler(object sender, Exception error, string[] subfolders);

		public delegate void GetFileTextDoneEventHandler(object sender, string fileText, Exception error);

		public delegate void CreateFolderDoneEventHandler(object sender, Exception error);

		/// <summary>
		/// Set by BeginTask and cleared by EndTask inside the task body, so it is already null when
		/// a Done handler runs, and that handler may start the next operation.
		/// </summary>
		private System.Threading.Tasks.Task _currentTask;

		/// <summary>
		/// Non-null only while an operation holds a client; Cancel and CloseVersionControlClient
		/// touch it under _clientLock.
		/// </summary>
		private IVersionControlClient _versionControlClient;

		/// <summary>
		/// Keeps Cancel from calling into a client while CloseVersionControlClient releases it on
		/// the worker thread.
		/// </summary>
		private readonly object _clientLock = new object();

		private IVersionControlClientManager _versionControlClientManager;

		private IRepositoryInfo _repositoryInfo;

		public IRepositoryInfo RepositoryInfo
		{
			get
			{
				return _repositoryInfo;
			}
			private set
			{
				_repositoryInfo = value;
			}
		}

		public bool IsBusy
		{
			get
			{
				return _currentTask != null && !_currentTask.IsCompleted;
			}
		}

		public event CreateFolderDoneEventHandler CreateFolderDone;

		public event GetSubfoldersAsyncDoneEventHandler GetSubfoldersDone;

		public event GetHistoryDoneEventHandler GetHistoryDone;

		public event DescribeChangesetDoneEventHandler DescribeChangesetDone;

		public event GetFileTextDoneEventHandler GetFileTextDone;

		public VersionControlAsyncHelper(IRepositoryInfo repositoryInfo)
		{
			Devart.Guard.ArgumentNotNull(repositoryInfo, "repositoryInfo");
			RepositoryInfo = repositoryInfo;
			_versionControlClientManager = Devart.Shell.IocContainerExtentions.Resolve<IVersionControlClientManager>(Devart.Shell.ServiceManager.Container);
		}

		public void Cancel()
		{
			lock (_clientLock)
			{
				// Does nothing when idle; otherwise cancellation is left to the client, and the
				// task still ends through its finally block.
				if (_currentTask != null && _versionControlClient != null)
				{
					_versionControlClient.Cancel();
				}
			}
		}

		public void WaitOne()
		{
			if (_currentTask == null)
			{
				return;
			}
			try
			{
				// A faulted task makes Wait throw an AggregateException, which is logged here
				// instead of being passed to the caller.
				_currentTask.Wait();
			}
			catch (Exception ex)
			{
				Devart.Shell.Common.Tracer.WriteException(ex);
			}
		}

		public void CancelAndWait()
		{
			Cancel();
			WaitOne();
		}

		private void BeginTask(System.Threading.Tasks.Task task)
		{
			// A second operation started before the first task's finally has run is rejected
			// rather than queued.
			if (_currentTask != null)
			{
				throw new InvalidOperationException("VC Async helper is busy");
			}
			_currentTask = task;
			// The continuation was registered before Start, so it runs once the body finishes.
			_currentTask.Start();
		}

		private void EndTask()
		{
			// Called at most once per task, from its finally block.
			Devart.Guard.ArgumentNotNull(_currentTask, "currentTask");
			_currentTask = null;
		}

		private void PrepareVersionControlClient()
		{
			Devart.Guard.ArgumentNotNull(RepositoryInfo, "RepositoryInfo");
			_versionControlClient = _versionControlClientManager.GetClient(RepositoryInfo, false);
			Devart.Guard.ArgumentNotNull(_versionControlClient, "versionControlClient");
		}

		private void CloseVersionControlClient()
		{
			lock (_clientLock)
			{
				if (_versionControlClient == null)
				{
					return;
				}
				_versionControlClientManager.ReleaseClient(_versionControlClient);
				_versionControlClient = null;
			}
		}

		public void CreateFolderAsync(string path, string name, string comment = null)
		{
			System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(delegate()
			{
				try
				{
					PrepareVersionControlClient();
					_versionControlClient.CreateFolder(path, name, comment);
				}
				finally
				{
					CloseVersionControlClient();
					EndTask();
				}
			});
			task.ContinueWith(delegate(System.Threading.Tasks.Task completedTask)
			{
				// Task exceptions arrive wrapped in an AggregateException; only its first inner
				// exception reaches handlers.
				Exception error = ((completedTask.Exception != null) ? completedTask.Exception.InnerException : null);
				if (CreateFolderDone != null)
				{
					CreateFolderDone(this, error);
				}
			}, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
			BeginTask(task);
		}

		public void GetSubfoldersAsync(string path)
		{
			System.Threading.Tasks.Task<string[]> task = new System.Threading.Tasks.Task<string[]>(delegate()
			{
				try
				{
					PrepareVersionControlClient();
					// A null result from the client becomes an empty list, and names are sorted
					// with the default string comparer, so {"src","docs"} is reported as
					// {"docs","src"}.
					List<string> list = new List<string>(_versionControlClient.GetSubfolders(path) ?? new string[0]);
					list.Sort();
					return list.ToArray();
				}
				finally
				{
					CloseVersionControlClient();
					EndTask();
				}
			});
			task.ContinueWith(delegate(System.Threading.Tasks.Task<string[]> completedTask)
			{
				Exception error = ((completedTask.Exception != null) ? completedTask.Exception.InnerException : null);
				if (GetSubfoldersDone != null)
				{
					// On failure an empty array is passed, because reading Result on a faulted
					// task would throw.
					GetSubfoldersDone(this, error, (error == null) ? completedTask.Result : new string[0]);
				}
			}, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
			BeginTask(task);
		}

		public void GetHistoryAsync(string file)
		{
			// Wraps a single file into a one-element list.
			GetHistoryAsync(new string[1] { file });
		}

		public void GetHistoryAsync(IEnumerable<string> files)
		{
			System.Threading.Tasks.Task<IRevision[]> task = new System.Threading.Tasks.Task<IRevision[]>(delegate()
			{
				try
				{
					PrepareVersionControlClient();
					return _versionControlClient.GetHistory(files);
				}
				finally
				{
					CloseVersionControlClient();
					EndTask();
				}
			});
			task.ContinueWith(delegate(System.Threading.Tasks.Task<IRevision[]> completedTask)
			{
				Exception error = ((completedTask.Exception != null) ? completedTask.Exception.InnerException : null);
				if (GetHistoryDone != null)
				{
					GetHistoryDone(this, (error == null) ? completedTask.Result : new IRevision[0], error);
				}
			}, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
			BeginTask(task);
		}

		public void DescribeChangesetAsync(IRevision revision)
		{
			DescribeChangesetAsync(new IRevision[1] { revision });
		}

		public void DescribeChangesetAsync(IEnumerable<IRevision> revisions)
		{
			System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(delegate()
			{
				try
				{
					// A null or empty list skips getting a client; the finally still runs, and
					// CloseVersionControlClient returns early since no client was set. The list is
					// enumerated up to three times (Count, foreach, ToArray).
					if (revisions != null && revisions.Count() != 0)
					{
						PrepareVersionControlClient();
						foreach (IRevision revision in revisions)
						{
							// Any return value is ignored; the Done event receives the same input
							// revisions.
							_versionControlClient.DescribeChangeset(revision);
						}
					}
				}
				finally
				{
					CloseVersionControlClient();
					EndTask();
				}
			});
			task.ContinueWith(delegate(System.Threading.Tasks.Task completedTask)
			{
				Exception error = ((completedTask.Exception != null) ? completedTask.Exception.InnerException : null);
				if (DescribeChangesetDone != null)
				{
					// The input revisions are passed back even when an error occurred.
					DescribeChangesetDone(this, (revisions == null) ? new IRevision[0] : revisions.ToArray(), error);
				}
			}, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
			BeginTask(task);
		}

		public void GetFileTextAsync(string path, string revisionId = null)
		{
			System.Threading.Tasks.Task<string> task = new System.Threading.Tasks.Task<string>(delegate()
			{
				try
				{
					PrepareVersionControlClient();
					return _versionControlClient.GetFileText(path, revisionId);
				}
				finally
				{
					CloseVersionControlClient();
					EndTask();
				}
			});
			task.ContinueWith(delegate(System.Threading.Tasks.Task<string> completedTask)
			{
				Exception error = ((completedTask.Exception != null) ? completedTask.Exception.InnerException : null);
				if (GetFileTextDone != null)
				{
					// On failure handlers get an empty string along with the error.
					GetFileTextDone(this, (error == null) ? completedTask.Result : string.Empty, error);
				}
			}, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
			BeginTask(task);
		}
	}
}
