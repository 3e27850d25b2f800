/*
 * Adapts the SharpSvn client to the version-control base class, running each blocking Subversion
 * call on a thread-pool task. Connect creates the one shared client, wires its cancel and
 * SSL-trust handlers, sets credentials and pings the server; Disconnect unhooks and disposes it;
 * every other operation uses that client, so connecting must come first. Relative paths are turned
 * into repository URLs, repository-relative paths or working-copy file paths through
 * RepositoryPathHelper. Each Subversion failure is rethrown as OperationCanceledException or as
 * VersionControlException carrying the outer and inner messages. History maps log entries to
 * Revision objects, and check-in applies adds, deletes and moves to the working copy before one
 * commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Devart.SytaTor.VersionControl;
using SharpSvn;
using System.IO;
using System.Collections.ObjectModel;
using System.Net;
using Devart.Shell.Common.Utils;
using System.Globalization;
using Devart.Shell;
using Devart.Shell.Common;
using System.Threading.Tasks;
using SharpSvn.Security;

namespace Devart.SytaTor.VersionControl.SVN
{
	/// <summary>
	/// Most operations dereference _client without a null check, so they rely on ConnectInternal
	/// having run first; only Ping and Disconnect treat a null client as not connected.
	/// </summary>
	internal class SvnClient : VersionControlClientBase
	{
		/// <summary>
		/// Created in Connect and disposed and set to null in Disconnect; null means no connection
		/// is open.
		/// </summary>
		private SharpSvn.SvnClient _client;
		/// <summary>
		/// Built from the configured repository info and LocalFolder; in this class its Local
		/// results are used as URLs, Remote results as repository-relative paths for comparison,
		/// and Absolute results as working-copy file paths.
		/// </summary>
		private readonly RepositoryPathHelper _pathHelper;
		/// <summary>
		/// Typed view of the info given to the constructor, used to read ServerUri, RemoteFolder
		/// and credentials.
		/// </summary>
		private SvnRepositoryInfo SvnRepositoryInfo { get; set; }
		/// <summary>
		/// URL of the configured repository folder, found by translating an empty relative path to
		/// the Local form; it is recomputed on every access.
		/// </summary>
		private Uri WorkingCopyRootUri
		{
			get
			{
				var localFilePath = this._pathHelper.TranslatePath(string.Empty, RepositoryPathType.Local);
				return new Uri(localFilePath);
			}
		}

		public SvnClient(IRepositoryInfo repositoryInfo)
			: base(repositoryInfo)
		{
			// The cast throws InvalidCastException if any other IRepositoryInfo implementation is
			// passed.
			this.SvnRepositoryInfo = (SvnRepositoryInfo)repositoryInfo;
			this._pathHelper = new RepositoryPathHelper(repositoryInfo, this.LocalFolder);
		}

		protected override Task<bool> PingInternal(CancellationToken token)
		{
			return Task.Run(this.Ping);
		}

		/// <summary>
		/// Returns false only when no client exists; otherwise PingServer either returns normally,
		/// giving true, or throws.
		/// </summary>
		private bool Ping()
		{
			if (this._client == null)
			{
				return false;
			}

			this.PingServer();
			return true;
		}

		/// <summary>
		/// A missing SharpSvn assembly surfaces as FileNotFoundException whose message names
		/// SharpSvn; only that case becomes the dedicated VersionControlException, any other error
		/// passes through.
		/// </summary>
		protected override async Task ConnectInternal(CancellationToken token)
		{
			try
			{
				await Task.Run(this.Connect);
			}
			catch (FileNotFoundException ex) when(ex.Message.Contains("SharpSvn"))
			{
				throw new VersionControlException(VersionControlSR.SharpSvnNotFound);
			}
		}

		/// <summary>
		/// Handlers and credentials are set before PingServer because its first request may need
		/// them to authenticate and to answer a certificate trust question.
		/// </summary>
		private void Connect()
		{
			this._client = new SharpSvn.SvnClient();
			this._client.Cancel += this.ClientOnCancel;
			this._client.Authentication.SslServerTrustHandlers += this.OnSslServerCertificateTrustRequired;
			// Credentials are set only when a user name is configured; otherwise SharpSvn's own
			// authentication providers are used.
			if (!string.IsNullOrEmpty(this.SvnRepositoryInfo.AuthenticationInfo.User))
			{
				this._client.Authentication.DefaultCredentials = new NetworkCredential(this.SvnRepositoryInfo.AuthenticationInfo.User,
					this.SvnRepositoryInfo.AuthenticationInfo.Password);
			}
			try
			{
				this.PingServer();
			}
			catch
			{
				// A failed ping disposes the new client so no half-connected client stays in
				// _client; the original exception is then rethrown unchanged.
				this.Disconnect();
				throw;
			}
		}

		protected override Task DisconnectInternal(CancellationToken token)
		{
			this.Disconnect();
			return base.DisconnectInternal(token);
		}


		/// <summary>
		/// Handlers are removed before disposal so the disposed client can no longer call back into
		/// this object; the null check makes a repeated disconnect do nothing.
		/// </summary>
		private void Disconnect()
		{
			if (this._client == null)
			{
				return;
			}

			try
			{
				this._client.Authentication.SslServerTrustHandlers -= this.OnSslServerCertificateTrustRequired;
				this._client.Cancel -= this.ClientOnCancel;
				this._client.Dispose();
				this._client = null;

			}
			catch (SvnException e)
			{
				// The outer and inner messages are joined with a new line, the same pattern used
				// by every catch block below.
				var message = e.Message;
				if (e.InnerException != null)
				{
					message += Environment.NewLine + e.InnerException.Message;
				}
				throw new VersionControlException(message, e);


			}
		}

		protected override Task InitializeInternal(CancellationToken token)
		{
			return Task.Run(this.ExecuteCheckout);
		}

		/// <summary>
		/// Checks out the configured repository folder into LocalFolder.
		/// </summary>
		private void ExecuteCheckout()
		{
			try
			{
				this._client.CheckOut(new SvnUriTarget(this.WorkingCopyRootUri), this.LocalFolder);
			}
			catch (SvnOperationCanceledException e)
			{
				throw new OperationCanceledException(e.Message, e);
			}
			catch (SvnException e)
			{
				var message = e.Message;
				if (e.InnerException != null)
				{
					message += Environment.NewLine + e.InnerException.Message;
				}

				throw new VersionControlException(message, e);
			}
		}

		/// <summary>
		/// Lists the folder's entries and keeps directories whose Path is non-empty; the entry with
		/// an empty Path is the listed folder itself.
		/// </summary>
		protected override Task<string[]> GetSubfoldersInternal(CancellationToken token, string folderPath)
		{
			return Task.Run(() =>
			{
				var repoPath = this._pathHelper.TranslatePath(folderPath, RepositoryPathType.Local);
				Collection<SvnListEventArgs> collection;
				try
				{
					this._client.GetList(new SvnUriTarget(repoPath), out collection);
				}
				catch (SvnOperationCanceledException e)
				{
					throw new OperationCanceledException(e.Message, e);
				}
				catch (SvnException e)
				{
					var message = e.Message;
					if (e.InnerException != null)
					{
						message += Environment.NewLine + e.InnerException.Message;
					}

					throw new VersionControlException(message, e);
				}

				var directories = new List<string>();
				foreach (var item in collection.Where(contentEntry => contentEntry.Entry.NodeKind == SvnNodeKind.Directory 
					&& !string.IsNullOrEmpty(contentEntry.Path)))
				{
					directories.Add(item.Path);
				}
				return directories.ToArray();
			});
		}

		/// <summary>
		/// Creates the directory directly in the repository as a commit with the given log message,
		/// without touching the working copy.
		/// </summary>
		protected override Task CreateFolderInternal(CancellationToken token, string repositoryFolder, string folderName, string message)
		{
			return Task.Run(() =>
			{
				var args = new SvnCreateDirectoryArgs
				{
					LogMessage = message
				};
				try
				{
					repositoryFolder = this._pathHelper.TranslatePath(repositoryFolder, RepositoryPathType.Local);
					// please get into your head - directory URI must be terminated by slash and URi can't be created if terminated by double slash
					if (!repositoryFolder.EndsWith("/"))
					{
						repositoryFolder += "/";
					}

					// Example: a translated folder of .../trunk gains a slash, and folderName new
					// then yields .../trunk/new.
					this._client.RemoteCreateDirectory(new Uri(repositoryFolder + folderName), args);
				}
				catch (SvnOperationCanceledException e)
				{
					throw new OperationCanceledException(e.Message, e);
				}
				catch (SvnException e)
				{
					var errorMessage = e.Message;
					if (e.InnerException != null)
					{
						errorMessage += Environment.NewLine + e.InnerException.Message;
					}

					throw new VersionControlException(errorMessage, e);
				}
			});
		}

		/// <summary>
		/// Reads the log of the configured folder or of the given subfolder and turns each entry
		/// with changed paths into a Revision whose items carry repository-relative paths.
		/// </summary>
		protected override Task<IRevision[]> GetHistoryInternal(CancellationToken token, string includeDirectory)
		{
			return Task.Run(() =>
			{
				var resultCollection = new List<IRevision>();
				Collection<SvnLogEventArgs> logEventArgsCollection;
				try
				{
					if (string.IsNullOrEmpty(includeDirectory))
					{
						this._client.GetLog(this.WorkingCopyRootUri, out logEventArgsCollection);
					}
					else
					{
						this._client.GetLog(new Uri(this._pathHelper.TranslatePath(includeDirectory, RepositoryPathType.Local)), out logEventArgsCollection);

						// change full path to repository-related path for compare
						includeDirectory = this._pathHelper.TranslatePath(includeDirectory, RepositoryPathType.Remote);
					}

					// An empty log returns early, before GetWorkingCopyPathHelper makes its
					// repository-root requests.
					if (logEventArgsCollection.Count == 0)
					{
						return resultCollection.ToArray();
					}
				}
				catch (SvnOperationCanceledException e)
				{
					throw new OperationCanceledException(e.Message, e);
				}
				catch (SvnException e)
				{
					var message = e.Message;
					if (e.InnerException != null)
					{
						message += Environment.NewLine + e.InnerException.Message;
					}

					throw new VersionControlException(message, e);
				}

				// Changed paths in the log are relative to the repository root rather than the
				// configured folder, so a helper rooted at the actual repository root is used to
				// translate them.
				var workingCopyPathHelper = this.GetWorkingCopyPathHelper();
				foreach (var revision in logEventArgsCollection)
				{
					var paths = ((SvnLogEventArgs)revision).ChangedPaths;
					// Entries without changed paths are skipped and produce no Revision at all.
					if (paths == null)
					{
						continue;
					}
					var items = new List<RevisionItem>();
					foreach (var item in paths)
					{
						var itemPath = workingCopyPathHelper.TranslatePath(item.Path, RepositoryPathType.Remote);
						// When a directory filter is set, only changes whose path matches the
						// filter, translated to a repository-relative path, or lies below it are kept.
						if (!string.IsNullOrEmpty(includeDirectory) && !Equals(itemPath, includeDirectory)
							&& (itemPath == null || !itemPath.StartsWith(includeDirectory.TrimEnd('/') + "/", StringComparison.Ordinal)))
						{
							// Example: with a filter of trunk/a, the paths trunk/a and
							// trunk/a/x.cs pass, while trunk/ab is skipped because the prefix
							// check appends a slash.
							continue;
						}

						// Defaults apply when a node kind or action is not recognised: such items
						// stay Directory and Modify after the error is traced.
						var type = RevisionItemType.Directory;
						var itemType = ChangeType.Modify;
						var itemActionName = item.Action.ToString();
						string oldItemPath = null;

						switch (item.NodeKind)
						{
							case SvnNodeKind.Directory:
								// proceed folder content
								type = RevisionItemType.Directory;
								// The log names only a deleted directory, not its contents, so the
								// contents are listed at the revision of the next log entry, where
								// the directory still existed in the default newest-first log
								// order, and each is added as a Delete item; the last entry has no
								// next one and is skipped.
								if (item.Action == SvnChangeAction.Delete && revision != logEventArgsCollection.Last())
								{
									this._client.GetList(
										new SvnUriTarget(workingCopyPathHelper.TranslatePath(item.Path, RepositoryPathType.Local), ((SvnLoggingEventArgs)logEventArgsCollection[logEventArgsCollection.IndexOf(revision) + 1]).Revision),
										new SvnListArgs
										{
											Depth = SvnDepth.Infinity,
											Revision = ((SvnLoggingEventArgs)logEventArgsCollection[logEventArgsCollection.IndexOf(revision) + 1]).Revision
										},
										out var contentEntries);
									// Keeps files and directories with a non-empty relative path,
									// which excludes the deleted directory itself; it gets its own
									// item below. Each path is the directory path plus a slash
									// plus the entry's relative path.
									var items1 = contentEntries.Where(contentEntry => (contentEntry.Entry.NodeKind == SvnNodeKind.File || contentEntry.Entry.NodeKind == SvnNodeKind.Directory)
										&& !string.IsNullOrEmpty(contentEntry.Path)).Select(args =>
										new RevisionItem(args.Entry.NodeKind == SvnNodeKind.Directory ? RevisionItemType.Directory : RevisionItemType.Blob, ChangeType.Delete, item.Action.ToString(), workingCopyPathHelper.TranslatePath(item.Path + "/" + args.Path, RepositoryPathType.Remote), null)); 
									items.AddRange(items1);
								}

								break;
							case SvnNodeKind.File:
								type = RevisionItemType.Blob;
								break;
							case SvnNodeKind.None:
							case SvnNodeKind.Unknown:
								Tracer.WriteErrorLine("Unable to convert svn node kind '{0}'", item.NodeKind);
								break;
						}
						// An Add with a copy source is reported as Rename, a Replace as Add, and
						// None is traced and keeps Modify.
						switch (item.Action)
						{
							case SvnChangeAction.Add:
								if (string.IsNullOrEmpty(item.CopyFromPath))
								{
									itemType = ChangeType.Add;
								}
								else
								{
									itemType = ChangeType.Rename;
								}

								break;
							case SvnChangeAction.Replace:
								itemType = ChangeType.Add;
								break;
							case SvnChangeAction.Delete:
								itemType = ChangeType.Delete;
								break;
							case SvnChangeAction.Modify:
								itemType = ChangeType.Modify;
								break;
							case SvnChangeAction.None:
								Tracer.WriteErrorLine("Unable to convert svn action '{0}'", item.Action);
								break;
						}

						// only if we are renaming a file, only in this case old path is not null
						if (!string.IsNullOrEmpty(item.CopyFromPath))
						{
							// Any Add or Replace with a copy source gets that source as its old
							// path, translated the same way as the new one.
							oldItemPath = workingCopyPathHelper.TranslatePath(item.CopyFromPath, RepositoryPathType.Remote);
						}

						items.Add(new RevisionItem(type, itemType, itemActionName, itemPath, oldItemPath));
					}

					// The revision number becomes the id string and the commit time is converted
					// to local time.
					resultCollection.Add(new Revision(revision.Revision.ToString(), items.ConvertAll(item => (IRevisionItem)item), revision.LogMessage, revision.Time.ToLocalTime(), revision.Author));
				}

				return resultCollection.ToArray();
			});
		}

		/// <summary>
		/// Finds the real repository root, first from the working copy and then from the server
		/// URI. When it differs from ServerUri's path, ignoring case and trailing slashes, a cloned
		/// info is rooted there. Example: folder URL path /repo/proj/trunk with root /repo gives
		/// RemoteFolder /proj/trunk. Otherwise the existing helper is returned.
		/// </summary>
		private RepositoryPathHelper GetWorkingCopyPathHelper()
		{
			Uri repositoryRoot = null;
			try
			{
				if (!string.IsNullOrEmpty(this.LocalFolder))
				{
					repositoryRoot = this._client.GetRepositoryRoot(this.LocalFolder);
				}

				if (repositoryRoot == null)
				{
					repositoryRoot = this._client.GetRepositoryRoot(this.SvnRepositoryInfo.ServerUri);
				}
			}
			catch (SvnOperationCanceledException e)
			{
				throw new OperationCanceledException(e.Message, e);
			}
			catch (SvnException e)
			{
				var message = e.Message;
				if (e.InnerException != null)
				{
					message += Environment.NewLine + e.InnerException.Message;
				}

				throw new VersionControlException(message, e);
			}

			if (repositoryRoot == null)
			{
				this.PingServer();
			}

			var pathHelper = this._pathHelper;
			if (!string.Equals(this.SvnRepositoryInfo.ServerUri.AbsolutePath.TrimEnd('/'), repositoryRoot.AbsolutePath.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
			{
				var repositoryInfo = (SvnRepositoryInfo)this.SvnRepositoryInfo.Clone();
				repositoryInfo.RemoteFolder = this.WorkingCopyRootUri.AbsolutePath.Substring(repositoryRoot.AbsolutePath.Length);
				repositoryInfo.ServerUri = repositoryRoot;
				pathHelper = new RepositoryPathHelper(repositoryInfo, this.LocalFolder);
			}

			return pathHelper;
		}

		/// <summary>
		/// Schedules unversioned working-copy items for addition when they match the absolute path
		/// of an Add item or are a folder above one, so that a new file inside a new folder can be
		/// committed. Paths are compared case-insensitively with either separator, and the added
		/// paths are returned for the commit list.
		/// </summary>
		private IEnumerable<string> GetVersionControlledItemPaths(IList<IRevisionItem> items)
		{
			var addedPaths = new List<string>();
			Collection<SvnStatusEventArgs> statuses;
			// The status of the whole working copy is read once and then matched against the added
			// items.
			this._client.GetStatus(this.LocalFolder, out statuses);
			var newItemPaths = items
				.Where(item => item.ChangeType == ChangeType.Add)
				.Select(item => this._pathHelper.TranslatePath(item.Path, RepositoryPathType.Absolute));
			foreach (var status in statuses)
			{
				if (status.LocalContentStatus == SvnStatus.NotVersioned
					&& newItemPaths.Any(path => path.Equals(status.FullPath, StringComparison.InvariantCultureIgnoreCase)
						|| path.StartsWith(status.FullPath + Path.DirectorySeparatorChar, StringComparison.InvariantCultureIgnoreCase)
						|| path.StartsWith(status.FullPath + Path.AltDirectorySeparatorChar, StringComparison.InvariantCultureIgnoreCase)))
				{
					this._client.Add(status.FullPath);
					addedPaths.Add(status.FullPath);
				}
			}

			return addedPaths;
		}

		/// <summary>
		/// Updates the given path, or the whole working copy when path is null, to the requested
		/// revision or to SharpSvn's default. It returns the ResultMap keys whose results carry a
		/// revision.
		/// </summary>
		private string[] Checkout(IRevision revision, string path)
		{
			var updateArgs = new SvnUpdateArgs();
			if (revision != null)
			{
				// A non-numeric revision id throws ArgumentException from ConvertToSvnRevision
				// before any request is made.
				updateArgs.Revision = new SvnRevision(ConvertToSvnRevision(revision.RevisionId));
			}

			SvnUpdateResult updateResult;
			try
			{
				this._client.Update(path ?? this.LocalFolder, updateArgs, out updateResult);
			}
			catch (SvnOperationCanceledException e)
			{
				throw new OperationCanceledException(e.Message, e);
			}
			catch (SvnException e)
			{
				var message = e.Message;
				if (e.InnerException != null)
				{
					message += Environment.NewLine + e.InnerException.Message;
				}

				throw new VersionControlException(message, e);
			}

			var updatedItems = new List<string>();
			foreach (var item in updateResult.ResultMap)
			{
				if (item.Value.HasRevision)
				{
					updatedItems.Add(item.Key);
				}
			}

			return updatedItems.ToArray();
		}

		protected override Task<string[]> CheckOutInternal(CancellationToken token, string destinationPath, IRevision revision)
		{
			return Task.Run(() => this.Checkout(revision, destinationPath));
		}

		protected override Task RevertInternal(CancellationToken token, IEnumerable<string> paths = null)
		{
			return Task.Run(() =>
			{
				// Null paths revert the whole working copy; infinite depth also reverts everything
				// inside any listed folder.
				if (paths == null)
				{
					paths = new List<string> { this.LocalFolder };
				}

				var args = new SvnRevertArgs();
				args.Depth = SvnDepth.Infinity;

				try
				{
					this._client.Revert(paths.ToList(), args);
				}
				catch (SvnOperationCanceledException e)
				{
					throw new OperationCanceledException(e.Message, e);
				}
				catch (SvnException e)
				{
					var message = e.Message;
					if (e.InnerException != null)
					{
						message += Environment.NewLine + e.InnerException.Message;
					}

					throw new VersionControlException(message, e);
				}

			});
		}

		/// <summary>
		/// Order matters: unversioned items are added first, then deletes and moves are applied to
		/// the working copy, then one commit covers every collected path. Add items are skipped in
		/// the loop because GetVersionControlledItemPaths already handled them.
		/// </summary>
		protected override Task CheckInInternal(CancellationToken token, IList<IRevisionItem> items, string message)
		{
			return Task.Run(() =>
			{
				var commitArgs = new SvnCommitArgs { LogMessage = message };
				var listOfPathsToCommit = new List<string>();
				try
				{
					if (items.Any(item => item.ChangeType == ChangeType.Add))
					{
						listOfPathsToCommit.AddRange(this.GetVersionControlledItemPaths(items));
					}

					foreach (var item in items)
					{
						var path = string.Empty;

						switch (item.ChangeType)
						{
							case ChangeType.Delete:
								path = this._pathHelper.TranslatePath(item.Path, RepositoryPathType.Absolute);
								this._client.Delete(path);
								break;
							case ChangeType.Rename:
								path = this._pathHelper.TranslatePath(item.Path, RepositoryPathType.Absolute);
								var oldPath = this._pathHelper.TranslatePath(item.OldPath, RepositoryPathType.Absolute);
								this._client.Move(oldPath, path);
								// Both ends of the move are committed so the removal at the old
								// path and the addition at the new one land in the same revision.
								listOfPathsToCommit.Add(oldPath);
								break;
							case ChangeType.Modify:
								path = this._pathHelper.TranslatePath(item.Path, RepositoryPathType.Absolute);
								break;
							case ChangeType.Add:
								continue;
							default:
								Tracer.WriteErrorLine("Change type '{0}' is not supported", item.ChangeType);
								break;
						}

						listOfPathsToCommit.Add(path);
					}

					// The thrown VersionControlException is not an SvnException, so it passes
					// through the catch blocks below unchanged.
					if (listOfPathsToCommit.Count == 0)
					{
						throw new VersionControlException(VersionControlSR.NothingToCommit);
					}

					this._client.Commit(listOfPathsToCommit, commitArgs);
				}
				catch (SvnOperationCanceledException e)
				{
					throw new OperationCanceledException(e.Message, e);
				}
				catch (SvnException e)
				{
					var errorMessage = e.Message;
					if (e.InnerException != null)
					{
						errorMessage += Environment.NewLine + e.InnerException.Message;
					}

					throw new VersionControlException(errorMessage, e);
				}
			});
		}

		/// <summary>
		/// Streams the file at the requested revision into memory and decodes it as text. It uses
		/// the repository-root helper, so filePath is resolved the same way as the item paths
		/// returned by history.
		/// </summary>
		protected override Task<string> GetFileTextInternal(CancellationToken token, string filePath, string revisionId = null)
		{
			return Task.Run(() =>
			{
				SvnRevision revision;
				if (revisionId != null)
				{
					revision = new SvnRevision(ConvertToSvnRevision(revisionId));
				}
				else
				{
					revision = new SvnRevision();
				}
				var target = new SvnUriTarget(this.GetWorkingCopyPathHelper().TranslatePath(filePath, RepositoryPathType.Local), revision);
				var memoryStream = new MemoryStream();
				try
				{
					this._client.Write(target, memoryStream);
				}
				catch (SvnOperationCanceledException e)
				{
					throw new OperationCanceledException(e.Message, e);
				}
				catch (SvnFileSystemException e)
				{
					// SharpSvn's file-system error is reported as a missing item, naming the path,
					// the requested id and the revision actually used.
					throw new RevisionItemNotFoundException(string.Format(CultureInfo.CurrentCulture, "Cannot find item '{0}' in revision '{1}'({2})", filePath, revisionId ?? "null", revision), e);
				}
				catch (SvnException e)
				{
					var message = e.Message;
					if (e.InnerException != null)
					{
						message += Environment.NewLine + e.InnerException.Message;
					}

					throw new VersionControlException(message, e);
				}

				// Write leaves the stream at its end, so it is rewound before reading.
				memoryStream.Position = 0;
				var streamReader = new StreamReader(memoryStream);
				return streamReader.ReadToEnd();
			});
		}

		protected override Task DownloadFilesInternal(CancellationToken token, string destinationFolderPath, string revisionId)
		{
			return Task.Run((Action)(() => this.ExportAll(token, destinationFolderPath, revisionId, null)));
		}

		protected override async Task<string> DownloadFileInternal(CancellationToken token, string destinationPath, string revisionId, string fileName)
		{
			await Task.Run(() => this.ExportAll(token, destinationPath, revisionId, MiscUtils.Collect(fileName)));
			// Returns the expected local path of the exported file, or null when no file name was
			// given.
			return string.IsNullOrEmpty(fileName) ? null : System.IO.Path.Combine(destinationPath, fileName);
		}

		/// <summary>
		/// Exports with overwriting enabled: with no paths the whole configured folder goes to
		/// destinationPath, otherwise each path is exported separately into the same destination.
		/// </summary>
		private void ExportAll(CancellationToken token, string destinationPath, string revisionId, IEnumerable<string> paths)
		{
			var exportArgs = new SvnExportArgs { Overwrite = true };
			if (!string.IsNullOrEmpty(revisionId))
			{
				exportArgs.Revision = new SvnRevision(ConvertToSvnRevision(revisionId));
			}

			try
			{
				if (paths == null || !paths.Any())
				{
					this._client.Export(new SvnUriTarget(this.WorkingCopyRootUri), destinationPath, exportArgs);
				}
				else
				{
					foreach (var path in paths)
					{
						var itemPath = this._pathHelper.TranslatePath(path, RepositoryPathType.Local);
						// The revision is passed both as the target's peg revision and in the
						// arguments, so the item is looked up and exported at that revision.
						this._client.Export(new SvnUriTarget(itemPath, exportArgs.Revision), destinationPath, exportArgs);
					}
				}
			}
			catch (SvnOperationCanceledException e)
			{
				throw new OperationCanceledException(e.Message, e);
			}
			catch (SvnException e)
			{
				var message = e.Message;
				if (e.InnerException != null)
				{
					message += Environment.NewLine + e.InnerException.Message;
				}

				throw new VersionControlException(message, e);
			}
		}

		/// <summary>
		/// Returns only the names, not paths, of file entries in the folder. Retrieving only the
		/// node kind is enough for this filter.
		/// </summary>
		protected override Task<string[]> GetFileNamesInternal(CancellationToken token, string folderPath, string revisionId)
		{
			return Task.Run(() =>
			{
				var listArgs = new SvnListArgs();
				listArgs.RetrieveEntries = SvnDirEntryItems.Kind;

				if (!string.IsNullOrEmpty(revisionId))
				{
					listArgs.Revision = new SvnRevision(ConvertToSvnRevision(revisionId));
				}

				var target = new SvnUriTarget(this._pathHelper.TranslatePath(folderPath, RepositoryPathType.Local), listArgs.Revision);
				Collection<SvnListEventArgs> collection;
				try
				{
					this._client.GetList(target, listArgs, out collection);
				}
				catch (SvnOperationCanceledException e)
				{
					throw new OperationCanceledException(e.Message, e);
				}
				catch (SvnException e)
				{
					var message = e.Message;
					if (e.InnerException != null)
					{
						message += Environment.NewLine + e.InnerException.Message;
					}

					throw new VersionControlException(message, e);
				}
				return collection
					.Where(contentEntry => contentEntry.Entry.NodeKind == SvnNodeKind.File)
					.Select(contentEntry => contentEntry.Name)
					.ToArray();
			});
		}

		/// <summary>
		/// Two requests are made, one for the server URI and one for the configured folder. Errors
		/// thrown directly are converted at once, while errors reported through the SvnError event
		/// are stored and rethrown after the handler is removed in the finally block.
		/// </summary>
		private void PingServer()
		{
			// Cleared so that an error stored by an earlier ping is not rethrown.
			this.errorOccurred = null;
			this._client.SvnError += this.HandleClientErrorEventArgs;
			var serverSvnTarget = new SvnUriTarget(this.SvnRepositoryInfo.ServerUri);
			var localSvnTarget = new SvnUriTarget(this._pathHelper.TranslatePath(string.Empty, RepositoryPathType.Local));

			//In one request we could not distinguish between unknown project name and server not available.
			//That's why we make two  requests : for uri and for local folder
			try
			{
				SvnInfoEventArgs infoEventArgs;
				this._client.GetInfo(serverSvnTarget, out infoEventArgs);
				this._client.GetInfo(localSvnTarget, out infoEventArgs);
			}
			catch (SvnException ex)
			{
				this.HandleClientError(ex);
			}
			finally
			{
				this._client.SvnError -= this.HandleClientErrorEventArgs;
			}

			if (this.errorOccurred != null)
			{
				this.HandleClientError(this.errorOccurred);
			}
		}
		/// <summary>
		/// Never returns: cancellation becomes OperationCanceledException and every other error
		/// becomes VersionControlException.
		/// </summary>
		private void HandleClientError(SvnException e)
		{
			if (e is SvnOperationCanceledException)
			{
				throw new OperationCanceledException(e.Message, e);
			}

			var message = e.Message;
			if (e.InnerException != null)
			{
				message += Environment.NewLine + e.InnerException.Message;
			}

			throw new VersionControlException(message, e);
		}
		/// <summary>
		/// Set only by the SvnError handler while PingServer is running.
		/// </summary>
		private SvnException errorOccurred;

		private void HandleClientErrorEventArgs(object sender, SvnErrorEventArgs e)
		{
			this.errorOccurred = e.Exception;
			// Setting Cancel stops SharpSvn from throwing the error itself; PingServer rethrows
			// the stored exception instead.
			e.Cancel = true;
		}

		private void ClientOnCancel(object sender, SvnCancelEventArgs e)
		{
			// The or-assignment keeps an earlier cancel request. Cancellation comes from the base
			// class's token source, not from the per-call tokens.
			e.Cancel |= this.CancellationTokenSource.Token.IsCancellationRequested;
		}

		/// <summary>
		/// During autotest runs every certificate failure is accepted and saved without asking.
		/// Otherwise a registered interaction handler asks the user, and with no handler no failure
		/// is accepted.
		/// </summary>
		private void OnSslServerCertificateTrustRequired(object sender, SvnSslServerTrustEventArgs e)
		{
			if (ServiceManager.Features.IsAvailable("Autotest") && ServiceManager.Container.Resolve<IRunnable>("AutoTest").IsRunning)
			{
				e.AcceptedFailures = e.Failures;
				e.Save = true;
				return;
			}
			if (ServiceManager.Container.IsRegistered<IUserInteractionHandler>())
			{
				var service = ServiceManager.Container.Resolve<IUserInteractionHandler>();
				var handlerArgs = new InteractionHandlerArgs<bool>(string.Format(CultureInfo.CurrentCulture, VersionControlSR.SslCertificateAcceptMessage, e.Realm, e.CommonName, e.Fingerprint, e.Issuer, e.ValidFrom, e.ValidUntil), null, null, e.MaySave, true);
				service.Ask(handlerArgs);

				// A yes accepts all reported failures; Remember sets Save independently of the
				// answer.
				if (handlerArgs.Response)
				{
					e.AcceptedFailures = e.Failures;
				}
				if (handlerArgs.Remember)
				{
					e.Save = true;
				}
			}
		}

		/// <summary>
		/// Parses the id as a long: 1234 gives 1234, while r1234 or null throws ArgumentException
		/// with the offending value in the message.
		/// </summary>
		private long ConvertToSvnRevision(string revisionId)
		{
			long result;
			var success = long.TryParse(revisionId, out result);
			if (!success)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The value of parameter 'revisionId' ({0}) has invalid format.", revisionId ?? "null"));
			}

			return result;
		}
	}
}
