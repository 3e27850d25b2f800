/*
 * Defines the common state machine that wraps every repository operation of a client. Each
 * state-checked public call checks State through ValidateStateConditions, marks the client Busy,
 * clears CancelRequested and calls the matching Internal hook supplied by a subclass. On success
 * the state becomes Connected, or Disconnected after Disconnect. In most operations an
 * OperationCanceledException leaves the client Connected, while any other failure is traced and
 * Ping decides between Connected and Disconnected before the exception is rethrown. Dispose and
 * the finalizer close the connection through DisconnectInternal when the client is not already
 * Disconnected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Remoting;
using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl
{
	/// <summary>
	/// Is a base abstraction class for any repository client.
	/// </summary>
	public abstract class VersionControlClientBase : IVersionControlClient, IDisposable
	{
		/// <summary>
		/// Inidicates timeout of the initial execution.
		/// </summary>
		protected static readonly TimeSpan ExecuteTimeout = new TimeSpan(0, 0, 30);

		/// <summary>
		/// Passed as the busy message to every state check, so any state-checked operation started
		/// while the client is Busy throws InvalidOperationException with this text.
		/// </summary>
		private const string InvalidBusyMessage = "Is busy";

		#region Connection abstract

		/// <summary>
		/// Must return true when the server answers; it may throw, since Ping turns exceptions into
		/// false.
		/// </summary>
		protected abstract bool PingInternal();

		#endregion

		#region VersionControlClientBase abstract

		protected abstract string[] GetSubfoldersInternal(string path);

		protected abstract void CreateFolderInternal(string path, string name, string comment);

		protected abstract IRevision[] GetHistoryInternal(string fileName);

		protected abstract string[] CheckOutInternal(string fileName, IRevision revision);

		protected abstract void RevertInternal(IEnumerable<string> filesToRevert = null);

		protected abstract void CheckInInternal(IList<IRevisionItem> changeset, string comment);

		protected abstract string GetFileTextInternal(string path, string revisionId = null);

		#endregion

		#region Constructors

		/// <summary>
		/// A new client starts Disconnected, so Connect is the only state-checked operation it
		/// accepts first.
		/// </summary>
		protected VersionControlClientBase(IRepositoryInfo repositoryInfo)
		{
			RepositoryInfo = repositoryInfo;
			State = ClientState.Disconnected;
		}

		#endregion

		#region Info

		/// <summary>
		/// RepositoryInfo is connection info about the repository.
		/// </summary>
		public IRepositoryInfo RepositoryInfo { get; private set; }

		/// <summary>
		/// State is the current state of the client.
		/// </summary>
		public ClientState State { get; private set; }

		/// <summary>
		/// Set by Cancel and cleared at the start of every state-checked operation; this class only
		/// writes it, so honoring it is up to overriding code.
		/// </summary>
		protected virtual bool CancelRequested { get; set; }

		protected string LocalFolder
		{
			get { return RepositoryInfo.LocalFolder; }
		}

		#endregion

		#region Flow

		/// <summary>
		/// Does not check State, so it is accepted while an operation is Busy; it only raises the
		/// flag.
		/// </summary>
		public void Cancel()
		{
			Tracer.WriteInfoLine("VersionControl Cancel");
			CancelRequested = true;
		}

		#region Connection

		/// <summary>
		/// Allowed only from Disconnected: Busy and Connected both throw. A failed connect always
		/// returns to Disconnected, without calling Ping.
		/// </summary>
		public void Connect()
		{
			ValidateStateConditions(InvalidBusyMessage, "Reconnect attempt", null);

			State = ClientState.Busy;
			CancelRequested = false;

			try
			{
				ConnectInternal();
				State = ClientState.Connected;
			}
			catch (Exception ex)
			{
				State = ClientState.Disconnected;
				Tracer.WriteException(ex);
				throw;
			}
		}

		/// <summary>
		/// Allowed only from Connected. If DisconnectInternal fails, Ping decides whether the
		/// client is still Connected.
		/// </summary>
		public void Disconnect()
		{
			ValidateStateConditions(InvalidBusyMessage, null, "Already closed");
			State = ClientState.Busy;
			CancelRequested = false;

			try
			{
				DisconnectInternal();
				State = ClientState.Disconnected;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				State = Ping() ? ClientState.Connected : ClientState.Disconnected;
				throw;
			}
		}

		#endregion

		/// <summary>
		/// Runs the subclass's InitializeInternal under the usual Connected-only check.
		/// </summary>
		public void InitializeLocalRepository()
		{
			ValidateStateConditions(InvalidBusyMessage, null, "Connection must be open");
			State = ClientState.Busy;
			CancelRequested = false;

			try
			{
				InitializeInternal();
				State = ClientState.Connected;
			}
			catch (OperationCanceledException ex)
			{
				State = ClientState.Connected;
				Tracer.WriteException(ex);
				throw;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				State = Ping() ? ClientState.Connected : ClientState.Disconnected;
				throw;
			}
		}

		public string[] GetSubfolders(string path)
		{
			ValidateStateConditions(InvalidBusyMessage, null, "Connection must be open");
			State = ClientState.Busy;
			CancelRequested = false;
			try
			{
				string[] sfs = GetSubfoldersInternal(path);
				// A null from the subclass is turned into an empty array, so callers get an array
				// on success.
				if (sfs == null)
				{
					sfs = new string[0];
				}
				State = ClientState.Connected;
				return sfs;
			}
			catch (OperationCanceledException ex)
			{
				State = ClientState.Connected;
				Tracer.WriteException(ex);
				throw;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				State = Ping() ? ClientState.Connected : ClientState.Disconnected;
				throw;
			}
		}

		public string[] GetFileNames(string path = null, string revisionId = null)
		{
			ValidateStateConditions(InvalidBusyMessage, null, "Connection must be open");
			State = ClientState.Busy;
			CancelRequested = false;
			try
			{
				// The base GetFileNamesInternal throws NotImplementedException, which lands in the
				// general catch, so a client without an override also triggers a Ping.
				string[] names = GetFileNamesInternal(path, revisionId);
				if (names == null)
				{
					names = new string[0];
				}
				State = ClientState.Connected;
				return names;
			}
			catch (OperationCanceledException ex)
			{
				State = ClientState.Connected;
				Tracer.WriteException(ex);
				throw;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				State = Ping() ? ClientState.Connected : ClientState.Disconnected;
				throw;
			}
		}


		public void CreateFolder(string path, string name, string comment = "")
		{
			ValidateStateConditions(InvalidBusyMessage, null, "Connection must be open");
			// The name is validated after the state check but before Busy is set, so an empty name
			// throws VersionControlException and leaves State unchanged.
			if (string.IsNullOrEmpty(name))
			{
				throw new VersionControlException(VersionControlSR.EmptyFolderName);
			}
			State = ClientState.Busy;
			CancelRequested = false;
			try
			{
				CreateFolderInternal(path, name, comment);
				State = ClientState.Connected;
			}
			catch (OperationCanceledException ex)
			{
				State = ClientState.Connected;
				Tracer.WriteException(ex);
				throw;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				State = Ping() ? ClientState.Connected : ClientState.Disconnected;
				throw;
			}
		}

		public IRevision[] GetHistory(string fileName = null)
		{
			ValidateStateConditions(InvalidBusyMessage, null, "Connection must be open");
			State = ClientState.Busy;
			CancelRequested = false;

			try
			{
				var proivder = GetHistoryInternal(fileName);
				State = ClientState.Connected;
				return proivder;
			}
			catch (OperationCanceledException ex)
			{
				State = ClientState.Connected;
				Tracer.WriteException(ex);
				throw;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				State = Ping() ? ClientState.Connected : ClientState.Disconnected;
				throw;
			}
		}

		public void DescribeChangeset(IRevision revision)
		{
			Guard.ArgumentNotNull(revision, "revision");
			// Revisions that are already described return at once, with no state check and no
			// server call; a null revision is rejected by the guard first.
			if (revision.Changeset != null)
			{
				return;
			}

			ValidateStateConditions(InvalidBusyMessage, null, "Connection must be open");
			State = ClientState.Busy;
			CancelRequested = false;

			try
			{
				DescribeChangesetInternal(revision);
				State = ClientState.Connected;
			}
			catch (OperationCanceledException)
			{
				State = ClientState.Connected;
				throw;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				State = Ping() ? ClientState.Connected : ClientState.Disconnected;
				throw;
			}

			// Checked after State is back to Connected. Since the base DescribeChangesetInternal
			// does nothing, a client that does not fill Changeset ends here with
			// NotImplementedException naming the revision and the version control type.
			if (revision.Changeset == null)
			{
				throw new NotImplementedException(
					string.Format(CultureInfo.CurrentCulture, "Changeset is not described. Revision '{0}' ({1})",
						revision.RevisionId, RepositoryInfo == null ? "null" : RepositoryInfo.VersionControl.ToString())
					);
			}
		}

		public string[] CheckOut(string fileName = null, IRevision revision = null)
		{
			ValidateStateConditions(InvalidBusyMessage, null, "Connection must be open");
			State = ClientState.Busy;
			CancelRequested = false;

			try
			{
				var res = CheckOutInternal(fileName, revision);
				State = ClientState.Connected;
				return res;
			}
			catch (OperationCanceledException ex)
			{
				Tracer.WriteException(ex);
				State = ClientState.Connected;
				throw;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				State = Ping() ? ClientState.Connected : ClientState.Disconnected;
				throw;
			}
		}

		public void CheckIn(IList<IRevisionItem> changeset, string comment)
		{
			ValidateStateConditions(InvalidBusyMessage, null, "Connection must be open");
			// The changeset null check runs after the state check, so a Busy client reports busy
			// first.
			Guard.ArgumentNotNull(changeset, "changeset");
			State = ClientState.Busy;
			CancelRequested = false;

			try
			{
				CheckInInternal(changeset, comment);
				State = ClientState.Connected;
			}
			catch (OperationCanceledException ex)
			{
				Tracer.WriteException(ex);
				State = ClientState.Connected;
				throw;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				State = Ping() ? ClientState.Connected : ClientState.Disconnected;
				throw;
			}
		}

		public void Revert(IEnumerable<string> filesToRevert = null)
		{
			ValidateStateConditions(InvalidBusyMessage, null, "Connection must be open");
			State = ClientState.Busy;
			CancelRequested = false;

			try
			{
				RevertInternal(filesToRevert);
				State = ClientState.Connected;
			}
			catch (OperationCanceledException ex)
			{
				Tracer.WriteException(ex);
				State = ClientState.Connected;
				throw;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				State = Ping() ? ClientState.Connected : ClientState.Disconnected;
				throw;
			}
		}

		public string GetFileText(string path, string revisionId = null)
		{
			ValidateStateConditions(InvalidBusyMessage, null, "Connection must be open");
			// An empty path throws InvalidOperationException before Busy is set, so State is
			// unchanged.
			if (string.IsNullOrEmpty(path))
			{
				throw new InvalidOperationException(VersionControlSR.EmptyFileName);
			}
			State = ClientState.Busy;
			CancelRequested = false;

			try
			{
				var test = GetFileTextInternal(path, revisionId);
				State = ClientState.Connected;
				return test;
			}
			catch (OperationCanceledException ex)
			{
				Tracer.WriteException(ex);
				State = ClientState.Connected;
				throw;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				State = Ping() ? ClientState.Connected : ClientState.Disconnected;
				throw;
			}
		}

		public void DownloadFiles(string destinationPath, string revisionId = null, IEnumerable<string> fileNames = null)
		{
			// Unlike the other operations, the argument is checked before the state, so an empty
			// destination throws even when the client is Busy.
			Guard.ArgumentNotNullOrEmpty(destinationPath, "destinationPath");
			ValidateStateConditions(InvalidBusyMessage, null, "Connection must be open");
			State = ClientState.Busy;
			CancelRequested = false;

			try
			{
				// Without a file list the two-argument overload runs; a subclass can override it
				// to download everything, while the base version forwards to the three-argument
				// one with null.
				if (fileNames == null)
				{
					DownloadFilesInternal(destinationPath, revisionId);
				}
				else
				{
					DownloadFilesInternal(destinationPath, revisionId, fileNames);
				}
				State = ClientState.Connected;
			}
			catch (OperationCanceledException ex)
			{
				State = ClientState.Connected;
				Tracer.WriteException(ex);
				throw;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				State = Ping() ? ClientState.Connected : ClientState.Disconnected;
				throw;
			}
		}

		#region TestConnetion

		/// <summary>
		/// Opens its own connection, so the client must be Disconnected. TestConnectionInternal
		/// runs while State is Connected, not Busy. The finally block disconnects only when State
		/// is still Connected.
		/// </summary>
		public void TestConnection()
		{
			Connect();
			try
			{
				TestConnectionInternal();
			}
			finally
			{
				if (State == ClientState.Connected)
				{
					Disconnect();
				}
			}
		}

		#endregion

		/// <summary>
		/// Never throws and does not change State: any exception from PingInternal is traced and
		/// counts as false. The catch blocks above use it to pick the state after a failure.
		/// </summary>
		internal bool Ping()
		{
			try
			{
				return PingInternal();
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				return false;
			}
		}


		#endregion


		#region Client operations

		#region Connection Internal

		/// <summary>
		/// The default hooks do nothing, so subclasses override only the stages they need.
		/// TestConnectionInternal runs between Connect and Disconnect inside TestConnection.
		/// </summary>
		protected virtual void TestConnectionInternal()
		{

		}

		protected virtual void ConnectInternal()
		{
		}

		protected virtual void DisconnectInternal()
		{
		}

		protected virtual void InitializeInternal()
		{
		}

		/// <summary>
		/// Leaving this empty makes DescribeChangeset throw for any revision whose changeset is
		/// still null.
		/// </summary>
		protected virtual void DescribeChangesetInternal(IRevision revision)
		{
		}

		#endregion

		#region VersionControlClientBase Internal

		/// <summary>
		/// The default refuses the call and names the repository info in the message.
		/// </summary>
		protected virtual string[] GetFileNamesInternal(string path, string revisionId)
		{
			throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Method is not supported for {0}", RepositoryInfo));
		}

		#endregion

		/// <summary>
		/// Two-argument overload used for a full download. The base version forwards a null file
		/// list to the three-argument overload, which throws unless it is overridden.
		/// </summary>
		protected virtual void DownloadFilesInternal(string destinationPath, string revisionId)
		{
			DownloadFilesInternal(destinationPath, revisionId, null);
		}

		protected virtual void DownloadFilesInternal(string destinationPath, string revisionId, IEnumerable<string> fileNames)
		{
			throw new NotImplementedException(Convert.ToString(RepositoryInfo));
		}

		#endregion

		#region Support methods

		/// <summary>
		/// A null or empty message means the current state is allowed; a non-empty one is thrown as
		/// InvalidOperationException. For Connect the messages are ("Is busy", "Reconnect attempt",
		/// null), so Busy and Connected throw while Disconnected passes. An undefined State value
		/// throws NotImplementedException.
		/// </summary>
		private void ValidateStateConditions(string busyMessage = null,
			string connectedMessage = null,
			string disconnectedMessage = null)
		{
			switch (State)
			{
				case ClientState.Busy:
					if (!string.IsNullOrEmpty(busyMessage))
					{
						throw new InvalidOperationException(busyMessage);
					}
					break;
				case ClientState.Connected:
					if (!string.IsNullOrEmpty(connectedMessage))
					{
						throw new InvalidOperationException(connectedMessage);
					}
					break;
				case ClientState.Disconnected:
					if (!string.IsNullOrEmpty(disconnectedMessage))
					{
						throw new InvalidOperationException(disconnectedMessage);
					}
					break;
				default:
					throw new NotImplementedException(State.ToString());
			}
		}
		#endregion

		#region Dispose

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Calls DisconnectInternal directly, skipping the state checks of Disconnect, and only
		/// traces its exceptions so they do not escape disposal. State is not updated and the
		/// disposing flag is not consulted, so the finalizer path does the same work.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (State != ClientState.Disconnected)
			{
				try
				{
					DisconnectInternal();
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
				}
			}
		}

		/// <summary>
		/// Runs Dispose(false) only when Dispose was never called, since Dispose suppresses
		/// finalization.
		/// </summary>
		~VersionControlClientBase()
		{
			Dispose(false);
		}
		#endregion
	}
}
