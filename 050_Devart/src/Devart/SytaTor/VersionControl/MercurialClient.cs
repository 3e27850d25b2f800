/*
 * Implements a Mercurial version control client on top of the Mercurial library's Repository and
 * command objects. Most operations run against one working repository object, created lazily by
 * InitRepository and reused by later calls until DisconnectInternal disposes it. History and file
 * reads go through PullRepository, which clones from the server into the local folder, or into a
 * temporary clone directory when there is none, and otherwise pulls. Server-only queries use a
 * separate empty repository in another temporary directory. Check-in commits with add/remove and
 * then pushes; if the push would create a new remote head, the local commit is stripped. Mercurial
 * errors are converted by HandleExceptions before callers rethrow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using Devart.Shell.Common.Utils;
using Mercurial;
using Wintellect.PowerCollections;
using System.Globalization;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl
{
	public class MercurialClient : VersionControlClientBase
	{
		#region static
		/// <summary>
		/// Shared by every instance, so ConnectInternal's setup runs one client at a time.
		/// </summary>
		private static readonly object lockObject = new object();
		static MercurialClient()
		{
			// Applies to every Mercurial command. The English locale keeps the message-text checks
			// below ("push creates new remote head", "no such file") matching.
			CommandDefaults.DefaultEncoding = new UTF8Encoding(false);
			CommandDefaults.DefaultLanguage = "en_US.UTF-8";
		}
		#endregion

		public MercurialClient(IRepositoryInfo repositoryInfo)
			: base(repositoryInfo)
		{
			// When false, Pull and Push are skipped, and commits and updates stay local.
			this.WorkingOnline = true;
		}

		private MercurialRepositoryInfo MercurialRepositoryInfo
		{
			get { return (MercurialRepositoryInfo)this.RepositoryInfo; }
		}

		public static bool HasHgInstallied
		{
			get { return ClientExecutable.CouldLocateClient; }
		}

		/// <summary>
		/// Working repository bound to the local folder or to cloneDirectory. It stays null until
		/// InitRepository or PullRepository creates it.
		/// </summary>
		Repository repository;

		Repository targetRepository;
		/// <summary>
		/// Lazily creates an empty, initialised repository in a fresh temp directory, so commands
		/// such as identify can target the server URI without a local clone. DisconnectInternal
		/// deletes that directory.
		/// </summary>
		Repository RemoteRepository
		{
			get
			{
				if (this.targetRepository == null)
				{
					this.tempDirectory = VersionControlUtils.GetTempDirectory();
					this.targetRepository = new Repository(this.tempDirectory);
					this.targetRepository.Init(null);
				}
				return this.targetRepository;
			}
		}

		string tempDirectory;

		/// <summary>
		/// Set only when PullRepository must clone without a LocalFolder; it is deleted recursively
		/// on disconnect.
		/// </summary>
		string cloneDirectory;

		bool HasLocalRepository
		{
			get
			{
				return !string.IsNullOrEmpty(this.LocalFolder) && Directory.Exists(Path.Combine(this.LocalFolder, ".hg"));
			}
		}

		bool workingOnline;
		public bool WorkingOnline
		{
			get { return this.workingOnline; }
			set { this.workingOnline = value; }
		}

		#region VersionControlClientBase Members

		protected override async Task TestConnectionInternal(CancellationToken token)
		{
			// Runs identify against the server, or against the local default path. The returned
			// revision is ignored: the test passes if the call does not throw.
			this.GetRevisionState();
			await base.TestConnectionInternal(token);
		}

		protected override async Task ConnectInternal(CancellationToken token)
		{
			lock (lockObject)
			{
				// Without a server URI this only opens the local repository. With one, it creates
				// and disposes a Repository on a temp directory, then deletes it non-recursively,
				// which throws if anything is left in it.
				if (string.IsNullOrEmpty(this.MercurialRepositoryInfo.ServerUri))
					this.InitRepository(this.MercurialRepositoryInfo.LocalFolder);
				else
				{
					string tempDir = VersionControlUtils.GetTempDirectory();
					try
					{
						new Repository(tempDir).Dispose();
					}
					finally
					{
						Directory.Delete(tempDir);
					}
				}
			}
			await base.ConnectInternal(token);
		}

		protected override Task InitializeInternal(CancellationToken token)
		{
			return Task.Run(() =>
			{
				this.InitRepository();
				try
				{
					if (!string.IsNullOrEmpty(this.MercurialRepositoryInfo.ServerUri))
						this.repository.Clone(this.MercurialRepositoryInfo.ServerUri, new CloneCommand().WithTimeout(0));
				}
				catch (Exception e)
				{
					// Throws a VersionControlException for Mercurial errors. For any other error
					// it returns, and the bare throw rethrows the original.
					HandleExceptions(e);
					throw;
				}
			});
		}

		protected override Task<string[]> CheckOutInternal(CancellationToken token, string fileName, IRevision revision)
		{
			return Task.Run(() =>
			{
				this.InitRepository();
				try
				{
					// Force lets the pull proceed even if the remote is unrelated to the local
					// repository.
					if (this.WorkingOnline)
						this.repository.Pull(new PullCommand().WithForce(true));
					try
					{
						// With several heads, Update has no single target, so this is reported
						// before updating. A MercurialExecutionException with an empty message is
						// swallowed and the update still runs.
						if (this.repository.Heads().Count() > 1)
							throw new VersionControlException("multiple heads");
					}
					catch (MercurialExecutionException e)
					{
						if (!string.IsNullOrEmpty(e.Message))
							// command throws an exception when merge is needed (but anacestors are null)
							throw;
					}
					this.repository.Update();
				}
				catch (Exception e)
				{
					HandleExceptions(e);
					throw;
				}

				return null;
			});
		}

		protected override Task RevertInternal(CancellationToken token, IEnumerable<string> filesToRevert = null)
		{
			return Task.Run(() =>
			{
				this.InitRepository();
				try
				{
					// A null list means discard everything with a clean update. Otherwise only the
					// named files are reverted, without .orig backups.
					if (filesToRevert == null)
						this.repository.Update(new UpdateCommand().WithClean(true));
					else
					{
						var revertCommand = new RevertCommand().WithSaveBackup(false);
						bool hasChanges = false;
						foreach (string file in filesToRevert)
						{
							// Only files with changes are named; if no file qualifies the revert
							// command is not run.
							if (!this.repository.Status(new StatusCommand().WithAdditionalArgument(file)).All(fs => fs.State == FileState.Clean))
							{
								revertCommand.WithName(file);
								hasChanges = true;
							}
						}
						if (hasChanges)
							this.repository.Revert(revertCommand);
					}
				}
				catch (Exception e)
				{
					HandleExceptions(e);
					throw;
				}
			});
		}

		protected override Task CheckInInternal(CancellationToken token, IList<IRevisionItem> changeset, string comment)
		{
			return Task.Run(() =>
			{
				this.InitRepository();
				RevSpec revisionState = null;
				try
				{
					// Skipped when the Autotest feature is available. Any incoming changeset
					// aborts before anything is committed.
					if (!ServiceManager.Features.IsAvailable("Autotest") && this.repository.Incoming().Count() > 0)
						throw new VersionControlException("Concurrent changes were detected during synchronization. Try to refresh.");
					// The pre-commit tip is recorded so that a failure can clean-update back to
					// it.
					revisionState = this.repository.Tip().Revision;
					if (changeset != null)
					{
						foreach (var item in changeset)
						{
							// Only renames need an explicit step. Record-only marks an already
							// moved file as renamed so history follows it; adds, edits and deletes
							// are picked up by the add/remove commit.
							switch (item.ChangeType)
							{
								case ChangeType.Add:
									break;
								case ChangeType.Edit:
									break;
								case ChangeType.Delete:
									break;
								case ChangeType.Rename:
									this.repository.Rename(new RenameCommand().WithSource(item.OldPath).WithDestination(item.Path).WithRecordOnly(true));
									break;
								case ChangeType.Merge:
									break;
								case ChangeType.Branch:
									break;
								case ChangeType.Source:
									break;
								case ChangeType.Undelete:
									break;
								case ChangeType.Lock:
									break;
								case ChangeType.Property:
									break;
							}
						}
					}
					token.ThrowIfCancellationRequested();
					this.repository.Commit(comment, new CommitCommand().WithAddRemove(true));
				}
				catch (Exception e)
				{
					// A null revisionState means the failure came before the tip was read, so
					// there is nothing to restore. If the restore fails, both errors are reported
					// together.
					if (revisionState != null)
					{
						try
						{
							this.repository.Update(new UpdateCommand().WithClean(true).WithRevision(revisionState));
						}
						catch (Exception e2)
						{
							HandleExceptions(e, e2);
						}
					}
					HandleExceptions(e);
					throw;
				}
				RevSpec currentState = this.repository.Tip().Revision;
				token.ThrowIfCancellationRequested();
				try
				{
					if (this.WorkingOnline)
						this.repository.Push();
				}
				catch (Exception pushException)
				{
					// The local commit already exists, so it is stripped to keep local and remote
					// in step before reporting the conflict.
					if (pushException.Message.Contains("push creates new remote head"))
					{
						try
						{
							this.repository.Execute(new RollbackTransactionCommand());
						}
						catch (Exception rollbackException)
						{
							HandleExceptions(pushException, rollbackException);
						}
						throw new VersionControlException("Concurrent changes were detected during synchronization. Try to refresh.");
					}
					else
					{
						HandleExceptions(pushException);
						throw;
					}
				}
			});
		}

		/// <summary>
		/// Runs "hg strip tip". It enables the strip extension on clients newer than 2.8, and mq on
		/// older ones, which supply strip through mq.
		/// </summary>
		class RollbackTransactionCommand : MercurialCommandBase<RollbackTransactionCommand>
		{
			public RollbackTransactionCommand() : base("strip")
			{
				string ext = (ClientExecutable.CurrentVersion > new Version(2, 8)) ? "strip" : "mq";
				this.WithConfigurationOverride("extensions", ext, "");
				this.WithAdditionalArgument("tip");
			}
		}

		protected override Task<IRevision[]> GetHistoryInternal(CancellationToken token, string fileName)
		{
			return Task.Run(() =>
			{
				try
				{
					token.ThrowIfCancellationRequested();
					PullRepository();
					LogCommand command = new LogCommand();

					if (!string.IsNullOrEmpty(fileName))
					{
						// A directory is matched by include pattern and a file by path; anything
						// else fails. Following renames lets history continue past moves.
						string fullPath = Path.Combine(this.repository.Path, fileName);
						if (Directory.Exists(fullPath))
							command = command.WithIncludePattern(fileName);
						else if (File.Exists(fullPath))
							command.WithPath(fileName);
						else throw new VersionControlException("Unknown object: " + fileName);

						command.WithFollowRenamesAndMoves(true);
					}
					// Overrides the UTF-8 default for this command only.
					command.Encoding = Encoding.Default;
					token.ThrowIfCancellationRequested();
					// Passed by ref so ToRevision can switch it to a file's earlier name as the
					// log walks back past a rename.
					string path = command.Path;
					return Algorithms.Convert(this.repository.Log(command), (changeset) => ToRevision(changeset, ref path)).ToArray();
				}
				catch (Exception e)
				{
					HandleExceptions(e);
					throw;
				}
			});
		}
		private RevSpec GetRevisionState()
		{
			try
			{
				IdentifyCommand command = new IdentifyCommand();

				if (string.IsNullOrEmpty(this.MercurialRepositoryInfo.ServerUri))
				{
					this.InitRepository(this.MercurialRepositoryInfo.LocalFolder);
					return this.repository.Identify(command.WithAdditionalArgument("default"));
				}
				else
				{
					// Uses the working repository if one exists; otherwise it uses the temporary
					// remote repository.
					return (this.repository ?? this.RemoteRepository).Identify(command.WithAdditionalArgument(this.MercurialRepositoryInfo.ServerUri));
				}
			}
			catch (Exception e)
			{
				HandleExceptions(e);
				throw;
			}
		}

		private void PullRepository()
		{
			// Opens an existing local repository. With a server and still no repository, it clones
			// without updating and returns, because the fresh clone is already current.
			if (this.HasLocalRepository)
				this.InitRepository();
			if (!string.IsNullOrEmpty(this.MercurialRepositoryInfo.ServerUri) && this.repository == null)
			{
				this.cloneDirectory = this.LocalFolder == null ? VersionControlUtils.GetTempDirectory() : null;
				this.repository = new Repository(this.LocalFolder ?? this.cloneDirectory);
				this.repository.Clone(new CloneCommand().WithSource(this.MercurialRepositoryInfo.ServerUri).WithUpdate(false).WithTimeout(0));
				return;
			}
			if (this.WorkingOnline)
				this.repository.Pull(new PullCommand().WithForce(true));
		}

		/// <summary>
		/// Builds a Revision from a changeset. With no fileName, every path action is included;
		/// otherwise only actions on that path. Rename pairs collapse into one item: for a.txt
		/// moved to b.txt, the actions "add b.txt from a.txt" and "delete a.txt" give one Rename
		/// item. Because fileName changes to a.txt mid-loop, the delete matches too, and it is then
		/// dropped because a.txt is a rename source.
		/// </summary>
		private IRevision ToRevision(Changeset changeset, ref string fileName)
		{
			Revision revision = new Revision(changeset.Hash, new List<IRevisionItem>(),
				changeset.CommitMessage, changeset.Timestamp, changeset.AuthorName);

			HashSet<string> sources = new HashSet<string>();
			foreach (var action in changeset.PathActions)
			{
				if (string.IsNullOrEmpty(fileName) || string.Equals(fileName, action.Path, StringComparison.OrdinalIgnoreCase))
				{
					// Actions that are neither add, delete nor rename stay as Edit.
					ChangeType changeType = ChangeType.Edit;
					if (!string.IsNullOrEmpty(action.Source))
					{
						changeType = ChangeType.Rename;
						sources.Add(action.Source);
						if (!string.IsNullOrEmpty(fileName))
							fileName = action.Source;
					}
					else
					{
						switch (action.Action)
						{
							case ChangesetPathActionType.Add: changeType = ChangeType.Add; break;
							case ChangesetPathActionType.Delete: changeType = ChangeType.Delete; break;
						}
					}

					revision.Changeset.Add(new RevisionItem(RevisionItemType.File, changeType, null, action.Path, action.Source));

					// Runs after each addition, so a delete is dropped whether it comes before or
					// after its rename.
					for (int i = revision.Changeset.Count - 1; i >= 0; i--)
					{
						var item = revision.Changeset[i];
						if (item.ChangeType == ChangeType.Delete && sources.Contains(item.Path))
							revision.Changeset.RemoveAt(i);
					}
				}
			}
			return revision;
		}

		/// <summary>
		/// Throws only if every exception is a MercurialException: one wrapped exception, or an
		/// aggregate when there are several. If any one is of another type, it returns without
		/// throwing. For example, (MercurialException, IOException) returns.
		/// </summary>
		static void HandleExceptions(Exception ex, params Exception[] others)
		{
			VersionControlException[] exceptions = new VersionControlException[others.Length + 1];
			int curException = 0;
			foreach (Exception exception in new Exception[] { ex }.Concat(others))
			{
				if (exception is MercurialException)
				{
					exceptions[curException++] = new VersionControlException(exception);
				}
				else
				{
					return;
				}
			}

			if (exceptions.Length == 1)
				throw exceptions[0];
			else
				throw new VersionControlAggregateException(exceptions);
		}

		/// <summary>
		/// Turns rooted paths into paths relative to LocalFolder, with forward slashes.
		/// </summary>
		private string GetRepositoryPath(string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				if (Path.IsPathRooted(path))
					path = FileUtils.EvaluateRelativePath(this.LocalFolder, path);
				path = path.Replace('\\', '/');
			}
			return path;
		}

		/// <summary>
		/// Does nothing once a repository exists, so the argument matters only on the first call.
		/// The folder is the trimmed argument, else the trimmed LocalFolder, and it is created if
		/// missing.
		/// </summary>
		private void InitRepository(string localFolder = null)
		{
			if (this.repository == null)
			{
				string folder = localFolder?.Trim();
				if (string.IsNullOrEmpty(folder))
					folder = this.LocalFolder?.Trim();
				if (string.IsNullOrEmpty(folder))
					throw new VersionControlException("Operation requires local folder");
				if (!FileUtils.IsPathValid(folder))
					throw new VersionControlException(string.Format(CultureInfo.CurrentCulture, ErrorsRes.InvalidFolderName, FileUtils.GetInvalidCharsString(true)));
				if (!Directory.Exists(folder))
					Directory.CreateDirectory(folder);
				if (!Directory.Exists(folder))
					throw new VersionControlException("Cannot create folder");
				this.repository = new Repository(folder);
			}
		}

		protected override Task DownloadFilesInternal(CancellationToken token, string destinationPath, string revisionId)
		{
			return Task.Run(() =>
			{
				try
				{
					// With no server, the local repository is opened. Otherwise the existing
					// working repository is used, or else the temporary remote one.
					if (string.IsNullOrEmpty(this.MercurialRepositoryInfo.ServerUri) && !string.IsNullOrEmpty(this.LocalFolder))
					{
						this.InitRepository(this.LocalFolder);
					}
					token.ThrowIfCancellationRequested();
					var repositoy = this.repository ?? this.targetRepository;
					if (repositoy != null)
					{
						// The temporary repository has no default path, so the server is passed
						// explicitly.
						if (repositoy == this.targetRepository)
							repositoy.Pull(new PullCommand().WithSource(this.MercurialRepositoryInfo.ServerUri));
						else
							repositoy.Pull();

						// Exports plain files at the requested revision, which defaults to tip.
						ArchiveCommand command = new ArchiveCommand().WithArchiveType(ArchiveType.dirs).WithDestination(destinationPath);
						if (string.IsNullOrEmpty(revisionId))
							revisionId = "tip";
						command.WithRevision(revisionId);
						token.ThrowIfCancellationRequested();
						repositoy.Archive(command);
					}
					else
					{
						// With no repository at all, it clones straight into the destination,
						// optionally updated to the revision.
						repositoy = new Repository(destinationPath);
						CloneCommand command = new CloneCommand().WithSource(this.MercurialRepositoryInfo.ServerUri);
						command.Timeout = 0;
						if (!string.IsNullOrEmpty(revisionId))
						{
							command.WithUpdateToRevision(new RevSpec(revisionId));
						}
						token.ThrowIfCancellationRequested();
						repositoy.Clone(command);
					}
				}
				catch (Exception e)
				{
					HandleExceptions(e);
					throw;
				}
			});
		}

		protected override Task DisconnectInternal(CancellationToken cancellationToken)
		{
			try
			{
				if (this.repository != null)
				{
					this.repository.Dispose();
					this.repository = null;
				}
				if (this.cloneDirectory != null)
				{
					Directory.Delete(this.cloneDirectory, true);
					this.cloneDirectory = null;
				}
				if (this.targetRepository != null)
				{
					this.targetRepository.Dispose();
					this.targetRepository = null;
					// Deleted only after Dispose has released the repository.
					Directory.Delete(this.tempDirectory, true);
				}
			}
			catch (Exception e)
			{
				HandleExceptions(e);
				throw;
			}
			return base.DisconnectInternal(cancellationToken);
		}

		protected override async Task<string> GetFileTextInternal(CancellationToken token, string path, string revisionId = null)
		{
			// The cat output is written into this temp file through the output-format pattern,
			// read back, and deleted in finally.
			string tempFile = Path.GetTempFileName();
			try
			{
				await Task.Run(() => PullRepository());
				CatCommand command = new CatCommand().WithFile(path);
				if (!string.IsNullOrEmpty(revisionId))
					command.WithRevision(new RevSpec(revisionId));
				command.Encoding = Encoding.Default;
				command.WithOutputFormat(tempFile);
				await Task.Factory.FromAsync(this.repository.BeginExecute(command, null), this.repository.EndExecute);
				string result = null;
				using (var stream = File.OpenText(tempFile))
					result = await stream.ReadToEndAsync();
				return result;
			}
			catch (Exception e)
			{
				// A missing file becomes RevisionItemNotFoundException instead of a generic
				// version control error.
				if (e is MercurialExecutionException && e.Message.Contains("no such file"))
					throw new RevisionItemNotFoundException(e.Message, e);
				HandleExceptions(e);
				throw;
			}
			finally
			{
				if (File.Exists(tempFile))
					File.Delete(tempFile);
			}
		}

		#endregion
	}
}
