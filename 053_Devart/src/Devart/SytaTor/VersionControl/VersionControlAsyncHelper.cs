/*
 * Runs version control operations (create folder, list subfolders, read history, describe
 * changesets, read file text) on a background task, one at a time, and reports each outcome
 * through an event. Each public method builds an unstarted Task. The task's body borrows a client
 * from the client manager, calls it, and in a finally block returns the client and clears the
 * current task. A continuation scheduled on the caller's synchronization context then takes the
 * first inner exception, if any, and raises the matching event. RunTask rejects a new operation
 * while the task field is set, and Cancel reaches the borrowed client under a lock shared with
 * ReleaseClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl
{
	public class VersionControlAsyncHelper
	{
		private IRepositoryInfo repositoryInfo;
		/// <summary>
		/// Holds a client only between AcquireClient and ReleaseClient inside a running task; it is
		/// null otherwise, which Cancel and ReleaseClient check.
		/// </summary>
		private IVersionControlClient vvcClient;
		private IVersionControlClientManager vvcManager;
		/// <summary>
		/// Set by RunTask and cleared by ReleaseTask from inside the task body, so it turns null
		/// before the continuation raises the event.
		/// </summary>
		private Task task;
		/// <summary>
		/// Lets Cancel on the caller's thread and ReleaseClient on the worker thread avoid
		/// interleaving, so Cancel does not reach a client that is being handed back.
		/// </summary>
		private readonly object clientLock = new object();

		public delegate void CreateFolderDoneEventHandler(object sender, Exception error);
		/// <summary>
		/// The argument order differs between these delegates: here the error comes before the
		/// result, while the history, changeset and file text delegates put the result first.
		/// </summary>
		public delegate void GetSubfoldersAsyncDoneEventHandler(object sender, Exception error, string[] subfolders);
		public delegate void GetHistoryDoneEventHandler(object sender, IRevision[] revisions, Exception error);
		public delegate void DescribeChangesetDoneEventHandler(object sender, IRevision[] revisions, Exception error);
		public delegate void GetFileTextDoneEventHandler(object sender, string fileText, Exception error);

	#region class MergedRevision

		/// <summary>
		/// Built by GetHistoryAsync when several files report the same revision id. It holds the
		/// concatenated changesets and takes its comment, date and user from the first duplicate.
		/// </summary>
		private class MergedRevision : IRevision
		{
			public MergedRevision(string revisionId, IList<IRevisionItem> mergedChangeset, string comment, DateTime dateTime, string userName)
			{
				RevisionId = revisionId;
				Changeset = mergedChangeset;
				Comment = comment;
				DateTime = dateTime;
				UserName = userName;
			}
			public string RevisionId { get; private set; }

			public IList<IRevisionItem> Changeset { get; private set; }

			public string Comment { get; private set; }

			public DateTime DateTime { get; private set; }

			public string UserName { get; private set; }
		}

	#endregion

	#region Constructor

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public VersionControlAsyncHelper(IRepositoryInfo repositoryInfo)
		{
			Guard.ArgumentNotNull(repositoryInfo, "repositoryInfo");
			this.RepositoryInfo = repositoryInfo;

			// Resolved once here; every operation borrows a client from this manager and returns
			// it when the operation ends.
			vvcManager = IocContainerExtentions.Resolve<IVersionControlClientManager>(ServiceManager.Container);
		}
	#endregion
		
	#region Busy
		
		public IRepositoryInfo RepositoryInfo { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }
		
		public bool IsBusy { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return task != null && !task.IsCompleted; } }

		/// <summary>
		/// Cancels current operation.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Cancel()
		{
			lock (clientLock)
			{
				// Before AcquireClient or after ReleaseClient there is no client, so the call does
				// nothing and the operation runs to its end.
				if (task != null && vvcClient != null)
				{
					vvcClient.Cancel();
				}
			}
		}

		/// <summary>
		/// Waits current operation.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void WaitOne()
		{
			if (task == null)
				return;

			try
			{
				// A failed task makes Wait throw; the exception is traced and swallowed, and
				// handlers still receive the error through the event.
				task.Wait();
			}
			catch (Exception e)
			{
				Tracer.WriteException(e);
			}
		}

		/// <summary>
		/// Cancels current operation and waits until it interrupts
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void CancelAndWait()
		{
			Cancel();
			WaitOne();
		}

		/// <summary>
		/// Starts task associated with current operation.
		/// </summary>
		/// <param name="task">Action to be executed.
		/// <br>Note! You must call ReleaseTask after completing the Action.</br>
		/// </param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void RunTask(Task task)
		{
			// Allows one operation at a time. A rejected task is never started, so its
			// continuation never runs and its event is not raised.
			if (this.task != null)
				throw new InvalidOperationException("VC Async helper is busy");

			this.task = task;
			this.task.Start();
		}

		#endregion
		
	#region Helper methods

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void ReleaseTask()
		{
			// Throws if the field is already null.
			Guard.ArgumentNotNull(task, "currentTask");
			task = null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AcquireClient()
		{
			Guard.ArgumentNotNull(RepositoryInfo, "RepositoryInfo");
			// Each operation gets a fresh client for this repository, and the guard that follows
			// fails the task if the manager returns none.
			vvcClient = vvcManager.GetClient(RepositoryInfo);
			Guard.ArgumentNotNull(vvcClient, "versionControlClient");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReleaseClient()
		{
			lock (clientLock)
			{
				if (vvcClient == null)
					return;

				vvcManager.ReleaseClient(vvcClient);
				vvcClient = null;
			}
		}
		#endregion
		
	#region Create folder

		public event CreateFolderDoneEventHandler CreateFolderDone;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void CreateFolderAsync(string path, string name, string comment = null)
		{
			Task task = new Task(() =>
				{
					try
					{
						AcquireClient();
						vvcClient.CreateFolder(path, name, comment);
					}
					finally
					{
						ReleaseClient();
						ReleaseTask();
					}
				});
			// FromCurrentSynchronizationContext throws when the calling thread has no
			// synchronization context, so these methods must be called from such a thread, for
			// example the UI thread; the event handlers then run on it.
			task.ContinueWith(CreateFolderDone_ContinueWith, TaskScheduler.FromCurrentSynchronizationContext());

			RunTask(task);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void CreateFolderDone_ContinueWith(Task task)
		{
			// The task stores its failure wrapped in an AggregateException; handlers get the first
			// inner exception, or null on success.
			Exception error = task.Exception == null ? null : task.Exception.InnerException;
			if (CreateFolderDone != null)
				CreateFolderDone(this, error);
		}

		#endregion

	#region Get subfolders

		public event GetSubfoldersAsyncDoneEventHandler GetSubfoldersDone;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GetSubfoldersAsync(string path)
		{
			Task<string[]> task = new Task<string[]>(() =>
				{
					try
					{
						AcquireClient();
						string[] result = vvcClient.GetSubfolders(path);
						// A null result becomes an empty list, and the names are sorted with the
						// default string comparer, so ["b", "a"] is reported as ["a", "b"].
						List<string> subfoldersList = new List<string>(result ?? new string[] { });
						subfoldersList.Sort();
						return subfoldersList.ToArray();
					}
					finally
					{
						ReleaseClient();
						ReleaseTask();
					}
				});
			task.ContinueWith(GetSubfoldersAsyncDone_ContinueWith, TaskScheduler.FromCurrentSynchronizationContext());

			RunTask(task);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void GetSubfoldersAsyncDone_ContinueWith(Task<string[]> task)
		{
			Exception error = task.Exception == null ? null : task.Exception.InnerException;
			if (GetSubfoldersDone != null)
				GetSubfoldersDone(this, error, (error == null) ? task.Result : new string[] { });
		}

		#endregion

	#region Get history
		
		public event GetHistoryDoneEventHandler GetHistoryDone;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GetHistoryAsync(string file)
		{
			GetHistoryAsync(new[] { file });
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GetHistoryAsync(IEnumerable<string> files)
		{
			Task<IRevision[]> task = new Task<IRevision[]>(() =>
				{
					try
					{
						// Null or empty input returns an empty array without borrowing a client;
						// the finally block still clears the task, and ReleaseClient finds no
						// client.
						if (files == null || files.Count() == 0)
							return new IRevision[] { };

						AcquireClient();
						// get all revisions (history for each file)
						List<IRevision> allRevisions = new List<IRevision>();
						foreach (string file in files)
						{
							IRevision[] revisions = vvcClient.GetHistory(file);
							// Histories are appended file by file in the order the files were
							// given.
							if (revisions != null && revisions.Length > 0) // assume later revisions goes first
								allRevisions.AddRange(revisions);
						}

						// merge revisions with merged changesets
						List<string> revisionIds = allRevisions.Select(revision => revision.RevisionId).Distinct().ToList();
						// Merging runs only when some id repeats. For example, if files A and B
						// both report r5 with changesets [a.cs] and [b.cs], both entries are
						// replaced by one MergedRevision at A's position holding [a.cs, b.cs].
						if (revisionIds.Count() != allRevisions.Count)
						{
							foreach (string id in revisionIds)
							{
								var mergeCandidates = allRevisions.Where(candidate => string.Equals(candidate.RevisionId, id, StringComparison.Ordinal)).ToList();
								if (mergeCandidates.Count == 1)
									continue;

								// If any duplicate has a null changeset, the first such entry is
								// kept and the other duplicates are removed, leaving one
								// undescribed entry for that id.
								IRevision undescribedRevision = mergeCandidates.FirstOrDefault(candidate => candidate.Changeset == null);
								if (undescribedRevision != null)
									allRevisions.RemoveAll(revision => (revision != undescribedRevision) && mergeCandidates.Contains(revision));
								else
								{
									List<IRevisionItem> mergedChangeset = new List<IRevisionItem>();
									foreach (IRevision candidate in mergeCandidates)
										mergedChangeset.AddRange(candidate.Changeset);
									IRevision firstCandidate = mergeCandidates.First();
									var mergedRevision = new MergedRevision(firstCandidate.RevisionId, mergedChangeset, firstCandidate.Comment, firstCandidate.DateTime, firstCandidate.UserName);
									// Inserting before the first candidate and then removing all
									// candidates leaves the merged revision where the first
									// candidate stood.
									allRevisions.Insert(allRevisions.IndexOf(firstCandidate), mergedRevision);
									allRevisions.RemoveAll(revision => mergeCandidates.Contains(revision));
								}
							}
						}
						return allRevisions.ToArray();
					}
					finally
					{
						ReleaseClient();
						ReleaseTask();
					}
				});
			task.ContinueWith(GetHistoryDone_ContinueWith, TaskScheduler.FromCurrentSynchronizationContext());

			RunTask(task);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void GetHistoryDone_ContinueWith(Task<IRevision[]> task)
		{
			Exception error = task.Exception == null ? null : task.Exception.InnerException;
			if (GetHistoryDone != null)
				GetHistoryDone(this, (error == null) ? task.Result : new IRevision[] { }, error);
		}
		#endregion

	#region Describe changeset

		public event DescribeChangesetDoneEventHandler DescribeChangesetDone;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DescribeChangesetAsync(IRevision revision)
		{
			DescribeChangesetAsync(new[] {revision});
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DescribeChangesetAsync(IEnumerable<IRevision> revisions)
		{
			Task task = new Task(() =>
			{
				try
				{
					// With no revisions the task returns before borrowing a client, but the
					// continuation still raises the event.
					if (revisions == null || revisions.Count() == 0)
						return;

					AcquireClient();
					foreach (IRevision revision in revisions)
					{
						// The client's return value is not used; the event hands back the same
						// revision objects that were passed in.
						vvcClient.DescribeChangeset(revision);
					}
				}
				finally
				{
					ReleaseClient();
					ReleaseTask();
				}
			});
			// On success or failure the event receives the input revisions as an array, or an
			// empty array when none were given.
			task.ContinueWith(task1 =>
				{
					Exception error = task1.Exception == null ? null : task1.Exception.InnerException;
					if (DescribeChangesetDone != null)
						DescribeChangesetDone(this, (revisions == null) ? new IRevision[] { } : revisions.ToArray(), error);
				}, TaskScheduler.FromCurrentSynchronizationContext());

			RunTask(task);
		}

		#endregion

	#region GetFileText

		public event GetFileTextDoneEventHandler GetFileTextDone;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void GetFileTextAsync(string path, string revisionId = null)
		{
			Task<string> task = new Task<string>(() =>
				{
					try
					{
						AcquireClient();
						// A null revisionId is passed to the client unchanged.
						return vvcClient.GetFileText(path, revisionId);
					}
					finally
					{
						ReleaseClient();
						ReleaseTask();
					}
				});
			task.ContinueWith(GetFileTextDone_ContinueWith, TaskScheduler.FromCurrentSynchronizationContext());

			RunTask(task);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void GetFileTextDone_ContinueWith(Task<string> task)
		{
			Exception error = task.Exception == null ? null : task.Exception.InnerException;
			if (GetFileTextDone != null)
				GetFileTextDone(this, (error == null) ? task.Result : string.Empty, error);
		}
		#endregion

	}
}
