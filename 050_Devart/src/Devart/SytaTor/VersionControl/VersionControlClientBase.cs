/*
 * Base class for version-control clients. Each public async method forwards to a protected
 * "Internal" hook through StatefullCall, which checks and updates the shared client state, links
 * the caller's token into the current CancellationTokenSource, and runs the hook off the UI
 * thread. State starts as Disconnected and moves to Working during a call. It ends as Connected on
 * success or cancellation. On other failures a Ping decides between Connected and Disconnected.
 * Subclasses must supply check-out, check-in and revert; most other hooks throw
 * NotSupportedException unless overridden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Devart.ComponentModel;
using Devart.Shell.Common;
using Tracer = Devart.Shell.Common.Tracer;

namespace Devart.SytaTor.VersionControl
{
	public abstract class VersionControlClientBase: IVersionControlClient, IDisposable
	{
		protected const string ConnectionMustBeOpenError = "Connection must be open";
		protected const string BusyError = "Is busy";
		/// <summary>
		/// Thirty seconds, built from hours, minutes and seconds.
		/// </summary>
		protected static readonly TimeSpan ExecuteTimeout = new TimeSpan(0, 0, 30);
		protected const bool Debug = false;
		private IRepositoryInfo repositoryInfo;
		private ClientState state;
		/// <summary>
		/// Replaced at the start of every StatefullCall, so Cancel and DisconnectAsync only reach
		/// the operation started most recently; null until the first call.
		/// </summary>
		private CancellationTokenSource cancellationTokenSource;

		protected abstract Task<string[]> CheckOutInternal(CancellationToken cancellation, string fileName, IRevision revision);
		protected abstract Task RevertInternal(CancellationToken cancellation, IEnumerable<string> filesToRevert = null);
		protected abstract Task CheckInInternal(CancellationToken cancellation, IList<IRevisionItem> changeset, string comment);

		protected VersionControlClientBase(IRepositoryInfo repositoryInfo)
		{
			RepositoryInfo = repositoryInfo;
			// Starting Disconnected means only ConnectAsync, which passes mustBeConnected false,
			// gets past CheckState before a connection exists.
			State = ClientState.Disconnected;
		}

		public IRepositoryInfo RepositoryInfo
		{
			get
			{
				return repositoryInfo;
			}
			private set
			{
				repositoryInfo = value;
			}
		}

		public ClientState State
		{
			get
			{
				return state;
			}
			protected set
			{
				state = value;
			}
		}

		protected CancellationTokenSource CancellationTokenSource
		{
			get
			{
				return cancellationTokenSource;
			}
			private set
			{
				cancellationTokenSource = value;
			}
		}

		protected string LocalFolder
		{
			get
			{
				return RepositoryInfo.LocalFolder;
			}
		}

		#region State

		public void Cancel()
		{
			Tracer.WriteInfoLine("VersionControl Cancel");
			// The null-conditional makes Cancel a no-op before any StatefullCall has created a
			// source.
			CancellationTokenSource?.Cancel();
		}

		public async Task DisconnectAsync()
		{
			// No CheckState here, so disconnecting is allowed from any state, including while
			// another call is Working; that call is cancelled through the shared source.
			State = ClientState.Working;

			CancellationTokenSource?.Cancel();

			try
			{
				// CancellationToken.None keeps the disconnect itself from being stopped by Cancel,
				// which only signals the linked source.
				await DisconnectInternal(CancellationToken.None);
				State = ClientState.Disconnected;
			}
			catch (Exception e)
			{
				Tracer.WriteException(e);
				State = ClientState.Fault;
				throw;
			}
		}

		protected virtual async Task<T> StatefullCall<T>(Func<CancellationToken, Task<T>> func, CancellationToken cancellation, bool mustBeConnected = true)
		{
			// Passing BusyError makes a second call fail while one is Working; with
			// mustBeConnected false, Disconnected and Fault are accepted so connecting can start.
			CheckState(BusyError, mustBeConnected ? ConnectionMustBeOpenError : null);

			// Throwing here, before the state is touched, leaves a pre-cancelled call with no
			// effect on State or the token source.
			cancellation.ThrowIfCancellationRequested();

			var previousSource = CancellationTokenSource;
			// The new linked source is installed before the old one is disposed, so Cancel always
			// sees a live source; cancelling either the caller's token or this source stops the
			// hook.
			CancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellation);
			previousSource?.Dispose();
			State = ClientState.Working;

			T result = default(T);

			try
			{
				// Offload to background thread if running on UI thread
				if (((ISynchronizeInvoke)Devart.Shell.ServiceManager.SyncInvoke).InvokeRequired)
				{
					result = await func(CancellationTokenSource.Token);
				}
				else
				{
					result = await Task.Run(() => func(CancellationTokenSource.Token)).ConfigureAwait(false);
				}

				State = ClientState.Connected;
			}
			catch (OperationCanceledException e)
			{
				// Cancellation is not treated as a broken connection; State returns to Connected
				// only if it is still Working, leaving a state set elsewhere meanwhile in place.
				if (State == ClientState.Working)
					State = ClientState.Connected;
				Tracer.WriteException(e);
				throw;
			}
			catch (Exception e)
			{
				Tracer.WriteException(e);
				// Ping uses the caller's token rather than the linked one and never throws, so the
				// state always settles on Connected or Disconnected before rethrowing.
				State = await Ping(cancellation) ? ClientState.Connected : ClientState.Disconnected;

				cancellation.ThrowIfCancellationRequested();
				// Subclasses may throw a translated exception here; the base does nothing, so the
				// bare throw below rethrows the original with its stack trace.
				ThrowWrappedException(e);
				throw;
			}
			return result;
		}

		protected Task StatefullCall(Func<CancellationToken, Task> func, CancellationToken cancellation, bool mustBeConnected = true)
		{
			// Adapts a result-less hook to the generic path by returning a dummy int that callers
			// never see.
			return StatefullCall<int>(async (token) =>
				{
					await func(token);
					return default;
				}, cancellation, mustBeConnected);
		}

		internal async Task<bool> Ping(CancellationToken token)
		{
			try
			{
				// Every exception, cancellation included, is logged and reported as false, so
				// callers can use the result without a try block.
				return await Task.Run(() => PingInternal(token)).ConfigureAwait(false);
			}
			catch (Exception e)
			{
				Tracer.WriteException(e);
				return false;
			}
		}

		protected virtual void ThrowWrappedException(Exception e)
		{
			// nothing by default
		}

		public virtual bool IsSupported(IRepositoryInfo info)
		{
			return true;
		}

		protected virtual Task<bool> PingInternal(CancellationToken cancellation)
		{
			return Task.FromResult(true);
		}

		protected virtual Task TestConnectionInternal(CancellationToken cancellation)
		{
			return Task.CompletedTask;
		}

		protected virtual Task ConnectInternal(CancellationToken cancellation)
		{
			return Task.CompletedTask;
		}

		protected virtual Task DisconnectInternal(CancellationToken cancellation)
		{
			return Task.CompletedTask;
		}

		protected virtual Task InitializeInternal(CancellationToken cancellation)
		{
			return Task.CompletedTask;
		}

		protected virtual Task DescribeChangesetInternal(CancellationToken cancellation, IRevision revision)
		{
			return Task.CompletedTask;
		}

		protected virtual async Task<IRevision[]> GetHistoryInternal(CancellationToken cancellation, IEnumerable<string> fileNames)
		{
			// A null list, an empty list or a null first entry all fall back to one history
			// request with a null file name.
			if (fileNames?.FirstOrDefault() == null)
			{
				return await GetHistoryInternal(cancellation, (string)null);
			}

			IEnumerable<IRevision> history = Enumerable.Empty<IRevision>();

			// Each file is queried in turn; Concat defers enumeration, but every per-file array is
			// already awaited before the set is built.
			foreach (string fileName in fileNames)
			{
				IEnumerable<IRevision> currentAggregate = history;
				IRevision[] currentFileHistory = await GetHistoryInternal(cancellation, fileName);
				history = currentAggregate.Concat(currentFileHistory);
			}

			// The set removes only identical entries; per-file queries can still return distinct
			// objects with the same RevisionId. For example, files a and b changed in revision 7
			// and a also in 5 give three objects with two ids, so 2 != 3 and revision 7 is merged
			// below.
			var rawHistory = new HashSet<IRevision>(history);
			var revisionNumbers = rawHistory.Select(revision => revision.RevisionId).Distinct().ToList();

			if (revisionNumbers.Count() != rawHistory.Count)
			{
				foreach (string rev in revisionNumbers)
				{
					HashSet<IRevision> revisions = new HashSet<IRevision>(rawHistory.Where(candidate => candidate.RevisionId == rev));

					if (revisions.Count == 1)
						continue;

					// A revision without a changeset is kept alone and its duplicates dropped, so
					// DescribeChangesetAsync, which only loads null changesets, can fill it in
					// later.
					IRevision emptyRevision = revisions.FirstOrDefault(candidate => candidate.Changeset == null);

					if (emptyRevision != null)
					{
						rawHistory.RemoveWhere(revision => (revision != emptyRevision) && revisions.Contains(revision));
						continue;
					}

					List<IRevisionItem> items = new List<IRevisionItem>();

					foreach (IRevision revision in revisions)
					{
						// Without an empty revision, the items from all duplicates are joined,
						// e.g. a's and b's items for revision 7 become one changeset; the item
						// order depends on set enumeration.
						items.AddRange(revision.Changeset);
					}

					IRevision firstRevision = revisions.First();
					// Comment, date and user are taken from whichever duplicate the set enumerates
					// first.
					IRevision newRevision = new BasicRevision(firstRevision.RevisionId, items, firstRevision.Comment,
						firstRevision.DateTime, firstRevision.UserName);

					rawHistory.ExceptWith(revisions);
					rawHistory.Add(newRevision);
				}
			}

			return rawHistory.ToArray();
		}

		protected virtual Task<string[]> GetSubfoldersInternal(CancellationToken cancellation, string path)
		{
			throw new NotSupportedException();
		}

		protected virtual Task CreateFolderInternal(CancellationToken cancellation, string path, string name, string comment)
		{
			throw new NotSupportedException();
		}

		protected virtual Task<string[]> GetFileNamesInternal(CancellationToken cancellation, string path, string revisionId)
		{
			throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Method is not supported for {0}", RepositoryInfo));
		}

		protected virtual Task<IRevision[]> GetHistoryInternal(CancellationToken cancellationToken, string fileName)
		{
			throw new NotSupportedException();
		}

		protected virtual Task<string> GetFileTextInternal(CancellationToken cancellation, string path, string revisionId = null)
		{
			throw new NotSupportedException();
		}

		protected virtual Task DownloadFilesInternal(CancellationToken cancellation, string destinationPath,
			string revisionId)
		{
			throw new NotSupportedException();
		}

		protected virtual Task<string> DownloadFileInternal(CancellationToken cancellation, string destinationPath,
			string revisionId, string fileName)
		{
			// Convert.ToString yields an empty message when RepositoryInfo is null.
			throw new NotImplementedException(Convert.ToString(RepositoryInfo));
		}

		/// <summary>
		/// A null or empty message turns that check off; Connected always passes, and a state
		/// outside the enum throws NotImplementedException.
		/// </summary>
		protected void CheckState(string ifBusy = null, string ifDisconnected = null)
		{
			switch (State)
			{
				case ClientState.Connected:
					break;
				case ClientState.Working:
					if (!string.IsNullOrEmpty(ifBusy))
						throw new InvalidOperationException(ifBusy);
					break;
				case ClientState.Disconnected:
				case ClientState.Fault:
					if (!string.IsNullOrEmpty(ifDisconnected))
						throw new InvalidOperationException(ifDisconnected);
					break;
				default:
					throw new NotImplementedException(State.ToString());
			}
		}

		#endregion

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The finalizer path does nothing, so connection cleanup only happens on an explicit
			// Dispose.
			if (!disposing)
				return;

			if (State != ClientState.Disconnected)
			{
				try
				{
					// State is set before disconnecting, so a failed DisconnectInternal still
					// leaves the client Disconnected; its exception, wrapped by Wait, is logged
					// and swallowed.
					State = ClientState.Disconnected;
					// Runs the hook on the thread pool and blocks until it finishes, making
					// Dispose synchronous.
					Task.Run(() => DisconnectInternal(CancellationToken.None)).Wait();
				}
				catch (Exception e)
				{
					Tracer.WriteException(e);
				}
			}
			GC.SuppressFinalize(this);
		}

		#region Public API

		public async Task ConnectAsync(CancellationToken cancellationToken)
		{
			await StatefullCall(token => ConnectInternal(token), cancellationToken, false);
		}

		public async Task TestConnectionAsync(CancellationToken cancellationToken)
		{
			// Remembers whether to disconnect again afterwards, so a test never closes a
			// connection the caller opened.
			bool wasConnected = State == ClientState.Connected;

			if (!wasConnected)
				await ConnectAsync(cancellationToken);

			try
			{
				// Called directly rather than through StatefullCall, so State stays Connected
				// during the test and a failure skips the Ping-based state update.
				await TestConnectionInternal(cancellationToken);
			}
			finally
			{
				// Disconnects only a connection opened here that is still Connected; the finally
				// runs this even when the test throws.
				if (!wasConnected && State == ClientState.Connected)
					await DisconnectAsync();
			}
		}

		public async Task InitializeLocalRepositoryAsync(CancellationToken cancellationToken)
		{
			await StatefullCall(token => InitializeInternal(token), cancellationToken);
		}

		public async Task DownloadFilesAsync(CancellationToken cancellationToken, string destinationPath,
			string revisionId = null)
		{
			await StatefullCall((token) => DownloadFilesInternal(token, destinationPath, revisionId), cancellationToken);
		}

		public async Task<string> DownloadFileAsync(CancellationToken cancellationToken, string destinationPath,
			string revisionId, string fileName)
		{
			return await StatefullCall((token) => DownloadFileInternal(token, destinationPath, revisionId, fileName),
				cancellationToken);
		}

		public async Task<string[]> GetSubfoldersAsync(CancellationToken cancellationToken, string path)
		{
			return await StatefullCall((token) => GetSubfoldersInternal(token, path), cancellationToken);
		}

		public async Task<string[]> GetFileNamesAsync(CancellationToken cancellationToken, string path = null, string revisionId = null)
		{
			string[] fileNames = await StatefullCall((token) => GetFileNamesInternal(token, path, revisionId), cancellationToken);

			// In the Autotest feature, any null or empty file name from a subclass fails the call,
			// with the path and repository info in the message.
			if (Devart.Shell.ServiceManager.Features.IsAvailable("Autotest") &&
			    fileNames.Any(file => string.IsNullOrEmpty(file)))
			{
				throw new ArgumentException($"Empty file name for '{path}'{Environment.NewLine}Repository info:{Environment.NewLine}{RepositoryInfo}");
			}

			return fileNames;
		}

		public Task CreateFolderAsync(CancellationToken cancellationToken, string path, string name, string comment = "")
		{
			// Not async, so an empty name throws to the caller directly, before any state check,
			// instead of through the returned task.
			if (!string.IsNullOrEmpty(name))
			{
				return StatefullCall(token => CreateFolderInternal(token, path, name, comment), cancellationToken);
			}
			else
			{
				throw new VersionControlException(VersionControlSR.EmptyFolderName);
			}
		}

		public async Task<IRevision[]> GetHistoryAsync(CancellationToken cancellationToken,
			IEnumerable<string> fileNames = null)
		{
			IRevision[] history = await StatefullCall(token => GetHistoryInternal(token, fileNames), cancellationToken);

			// In the Autotest feature, every rename item must carry its old path; the first one
			// without it fails the whole history request.
			if (Devart.Shell.ServiceManager.Features.IsAvailable("Autotest") && history != null && history.Length != 0)
			{
				foreach (IRevision revision in history)
				{
					if (revision.Changeset != null)
					{
						foreach (IRevisionItem item in revision.Changeset)
						{
							if (item.ChangeType == ChangeType.Rename && string.IsNullOrEmpty(item.OldPath))
							{
								throw new InvalidOperationException($"Empty {nameof(IRevisionItem.OldPath)} for revision '{revision.RevisionId}', item {item.Path}");
							}
						}
					}
				}
			}

			return history;
		}

		public async Task<string[]> CheckOutAsync(CancellationToken cancellationToken,
			string fileName = null,
			IRevision revision = null)
		{
			return await StatefullCall((token) => CheckOutInternal(token, fileName, revision), cancellationToken);
		}

		public Task CheckInAsync(CancellationToken cancellationToken, IList<IRevisionItem> changeset, string comment)
		{
			// The null check runs before StatefullCall, so a bad argument leaves the state
			// unchanged.
			Argument.VerifyNotNull(changeset, nameof(changeset));
			return StatefullCall((token) => CheckInInternal(token, changeset, comment), cancellationToken);
		}

		public async Task RevertAsync(CancellationToken cancellationToken, IEnumerable<string> filesToRevert = null)
		{
			await StatefullCall((token) => RevertInternal(token, filesToRevert), cancellationToken);
		}

		public Task<string> GetFileTextAsync(CancellationToken cancellationToken, string path,
			string revisionId = null)
		{
			Guard.ArgumentNotNullOrEmpty(path, nameof(path));
			return StatefullCall((token) => GetFileTextInternal(token, path, revisionId), cancellationToken);
		}

		public Task DescribeChangesetAsync(CancellationToken cancellationToken, IRevision revision)
		{
			Argument.VerifyNotNull(revision, nameof(revision));

			// Revisions whose changeset is already loaded complete at once, without a state check
			// or a server call.
			if (revision.Changeset == null)
				return StatefullCall((token) => DescribeChangesetInternal(token, revision), cancellationToken);

			return Task.CompletedTask;
		}

		#endregion

		~VersionControlClientBase()
		{
			// Passing false makes Dispose return at once, so the finalizer never starts a
			// disconnect.
			Dispose(false);
		}

		/// <summary>
		/// Holds a merged history entry built in GetHistoryInternal; all setters are private, and
		/// since Equals is not overridden, sets compare instances by reference.
		/// </summary>
		private class BasicRevision : IRevision
		{
			private string revisionId;
			private IList<IRevisionItem> changeset;
			private string comment;
			private DateTime dateTime;
			private string userName;

			public BasicRevision(string revisionId, IList<IRevisionItem> changeset, string comment, DateTime dateTime, string userName)
			{
				RevisionId = revisionId;
				Changeset = changeset;
				Comment = comment;
				DateTime = dateTime;
				UserName = userName;
			}

			public string RevisionId
			{
				get
				{
					return revisionId;
				}
				private set
				{
					revisionId = value;
				}
			}

			public IList<IRevisionItem> Changeset
			{
				get
				{
					return changeset;
				}
				private set
				{
					changeset = value;
				}
			}

			public string Comment
			{
				get
				{
					return comment;
				}
				private set
				{
					comment = value;
				}
			}

			public DateTime DateTime
			{
				get
				{
					return dateTime;
				}
				private set
				{
					dateTime = value;
				}
			}

			public string UserName
			{
				get
				{
					return userName;
				}
				private set
				{
					userName = value;
				}
			}
		}
	}
}
