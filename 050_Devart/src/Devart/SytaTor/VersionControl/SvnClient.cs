/*
 * Connects the program's version-control layer to a Subversion repository through SharpSvn.
 * ConnectInternal creates the SharpSvn client, hooks its cancel and SSL-trust events, sets
 * credentials and checks that both the server URI and the configured remote folder answer.
 * DisconnectInternal releases that client. Each operation turns its path arguments into remote
 * URLs, local paths or file-system paths with a TransformRepositoryPath, calls SharpSvn, and
 * rethrows SharpSvn failures as OperationCanceledException or VersionControlException. History and
 * file-text lookups use a resolver based on the repository root, because Subversion reports log
 * paths relative to that root. Every operation other than connecting needs the client created by
 * ConnectInternal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Devart.Shell.Common;
using SharpSvn;

namespace Devart.SytaTor.VersionControl
{
	internal class SvnClient : VersionControlClientBase, IDisposable
	{
		/// <summary>
		/// Null until ConnectInternal runs and again after ReleaseClient; every operation
		/// dereferences it without a check.
		/// </summary>
		private global::SharpSvn.SvnClient svnClient;

		/// <summary>
		/// Converts the caller's repository-relative paths into Remote URLs, Local form or
		/// FileSystem paths, relative to the configured remote folder.
		/// </summary>
		private TransformRepositoryPath pathResolver;

		private SvnRepositoryInfo svnRepositoryInfo;

		/// <summary>
		/// Written only by OnSvnError while CheckConnection has it attached, and cleared at the
		/// start of each check.
		/// </summary>
		private SvnException lastError;

		public SvnClient(IRepositoryInfo repositoryInfo)
			: base(repositoryInfo)
		{
			// Throws InvalidCastException for any repository info that is not SvnRepositoryInfo.
			SvnInfo = (SvnRepositoryInfo)repositoryInfo;
			pathResolver = new TransformRepositoryPath(repositoryInfo, LocalFolder);
		}

		private SvnRepositoryInfo SvnInfo
		{
			get
			{
				return svnRepositoryInfo;
			}
			set
			{
				svnRepositoryInfo = value;
			}
		}

		/// <summary>
		/// Translating an empty path yields the URL of the configured remote folder itself. A new
		/// Uri is built on each read, and the constructor throws if that string is not an absolute
		/// URI.
		/// </summary>
		private global::System.Uri RemoteUri
		{
			get
			{
				return new global::System.Uri(pathResolver.TranslatePath(string.Empty, RepositoryPathType.Remote));
			}
		}

		/// <summary>
		/// CheckConnection throws on any failure, so this returns true only when both info requests
		/// succeed and never returns false.
		/// </summary>
		protected override bool PingInternal()
		{
			CheckConnection();
			return true;
		}

		protected override void ConnectInternal()
		{
			base.ConnectInternal();
			svnClient = new global::SharpSvn . SvnClient ();
			svnClient.Cancel += new global::System.EventHandler<global::SharpSvn.SvnCancelEventArgs>(OnCancel);
			svnClient.Authentication.SslServerTrustHandlers += new global::System.EventHandler < global::SharpSvn.Security.SvnSslServerTrustEventArgs > (OnSslServerTrust);
			// With no user name, DefaultCredentials is left as SharpSvn set it.
			if (!string.IsNullOrEmpty(SvnInfo.AuthenticationInfo.User))
			{
				svnClient.Authentication.DefaultCredentials = new global::System.Net.NetworkCredential(SvnInfo.AuthenticationInfo.User, SvnInfo.AuthenticationInfo.Password);
			}
			// A failed check releases the client, so a failed connect leaves svnClient null with
			// no handlers attached before the exception propagates.
			try
			{
				CheckConnection();
			}
			catch
			{
				ReleaseClient();
				throw;
			}
		}

		protected override void DisconnectInternal()
		{
			base.DisconnectInternal();
			ReleaseClient();
		}

		protected override void InitializeInternal()
		{
			base.InitializeInternal();
			try
			{
				// Creates the working copy of the remote folder in LocalFolder.
				svnClient.CheckOut(RemoteUri, LocalFolder);
			}
			catch (global::SharpSvn.SvnOperationCanceledException ex)
			{
				throw new OperationCanceledException(ex.Message, ex);
			}
			catch (global::SharpSvn.SvnException ex2)
			{
				// The inner exception's text is appended on a new line so the caller sees both the
				// SharpSvn message and its cause; the same wrapping recurs in every catch below.
				string message = ex2.Message;
				if (ex2.InnerException != null)
				{
					message = message + global::System.Environment.NewLine + ex2.InnerException.Message;
				}
				throw new global::Devart . SytaTor . VersionControl . VersionControlException(message, ex2);
			}
		}

		protected override string[] GetSubfoldersInternal(string folderName)
		{
			// The relative folder name is replaced by its full remote URL before listing.
			folderName = pathResolver.TranslatePath(folderName, RepositoryPathType.Remote);
			Collection<SvnListEventArgs> list;
			try
			{
				svnClient.GetList(new global::SharpSvn . SvnUriTarget ( folderName ), out list);
			}
			catch (global::SharpSvn.SvnOperationCanceledException ex)
			{
				throw new OperationCanceledException(ex.Message, ex);
			}
			catch (global::SharpSvn.SvnException ex2)
			{
				string message = ex2.Message;
				if (ex2.InnerException != null)
				{
					message = message + global::System.Environment.NewLine + ex2.InnerException.Message;
				}
				throw new global::Devart . SytaTor . VersionControl . VersionControlException(message, ex2);
			}
			List<string> list2 = new List<string>();
			foreach (SvnListEventArgs item in list)
			{
				// Listing a folder also returns an entry for that folder with an empty Path, so
				// the empty-path check keeps only subdirectories.
				if (item.Entry.NodeKind == global::SharpSvn . SvnNodeKind . Directory && !string.IsNullOrEmpty(item.Path))
				{
					list2.Add(item.Path);
				}
			}
			return list2.ToArray();
		}

		protected override void CreateFolderInternal(string parentFolderName, string folderName, string logMessage)
		{
			SvnCreateDirectoryArgs svnCreateDirectoryArgs = new global::SharpSvn.SvnCreateDirectoryArgs();
			svnCreateDirectoryArgs.LogMessage = logMessage;
			parentFolderName = pathResolver.TranslatePath(parentFolderName, RepositoryPathType.Remote);
			if (!parentFolderName.EndsWith("/"))
			{
				parentFolderName += "/";
			}
			try
			{
				// Creates the directory directly in the repository as a commit carrying
				// logMessage; the working copy is not touched.
				svnClient.RemoteCreateDirectory(new global::System.Uri (parentFolderName + folderName), svnCreateDirectoryArgs);
			}
			catch (global::SharpSvn.SvnOperationCanceledException ex)
			{
				throw new OperationCanceledException(ex.Message, ex);
			}
			catch (global::SharpSvn.SvnException ex2)
			{
				string message = ex2.Message;
				if (ex2.InnerException != null)
				{
					message = message + global::System.Environment.NewLine + ex2.InnerException.Message;
				}
				throw new global::Devart . SytaTor . VersionControl . VersionControlException(message, ex2);
			}
		}

		protected override IRevision[] GetHistoryInternal(string path)
		{
			List<global::Devart . SytaTor . VersionControl . Revision> revisionsList = new List<global::Devart . SytaTor . VersionControl . Revision>();
			Collection<global::SharpSvn . SvnLogEventArgs> logCollection;
			try
			{
				// An empty path asks for the log of the whole remote folder and disables the
				// per-item filter below.
				if (string.IsNullOrEmpty(path))
				{
					svnClient.GetLog(RemoteUri, out logCollection);
				}
				else
				{
					svnClient.GetLog(new global::System.Uri (pathResolver.TranslatePath(path, RepositoryPathType.Remote)), out logCollection);
					// path is rewritten into Local form so it can be compared with the changed
					// paths, which are converted to the same form further down.
					path = pathResolver.TranslatePath(path, RepositoryPathType.Local);
				}
				// An empty log returns early and skips the server calls made by
				// GetRootPathResolver.
				if (logCollection.Count == 0)
				{
					return revisionsList.ToArray();
				}
			}
			catch (global::SharpSvn.SvnOperationCanceledException ex)
			{
				throw new OperationCanceledException(ex.Message, ex);
			}
			catch (global::SharpSvn.SvnException ex2)
			{
				string message = ex2.Message;
				if (ex2.InnerException != null)
				{
					message = message + global::System.Environment.NewLine + ex2.InnerException.Message;
				}
				throw new global::Devart . SytaTor . VersionControl . VersionControlException(message, ex2);
			}
			// Changed paths in log entries are relative to the repository root, so they need a
			// resolver based on that root rather than on the configured remote folder.
			TransformRepositoryPath tempPathResolver = GetRootPathResolver();
			foreach (SvnLogEventArgs logEntry in logCollection)
			{
				// Log entries that have no changed-path list produce no revision at all.
				if (logEntry.ChangedPaths == null)
				{
					continue;
				}
				List<RevisionItem> list = new List<RevisionItem>();
				foreach (SvnChangeItem changedPath in logEntry.ChangedPaths)
				{
					string text = tempPathResolver.TranslatePath(changedPath.Path, RepositoryPathType.Local);
					// When a path was given, only exact, case-sensitive matches are kept. A
					// revision whose items are all filtered out is still added, with an empty item
					// list.
					if (!string.IsNullOrEmpty(path) && !object.Equals(text, path))
					{
						continue;
					}
					// Folder is the fallback, so None and Unknown node kinds are logged and
					// reported as folders.
					RevisionItemType revisionItemType = RevisionItemType.Folder;
					switch (changedPath.NodeKind)
					{
					case global::SharpSvn . SvnNodeKind . Directory:
						revisionItemType = RevisionItemType.Folder;
						break;
					case global::SharpSvn . SvnNodeKind . File:
						revisionItemType = RevisionItemType.File;
						break;
					case global::SharpSvn . SvnNodeKind . None:
					case global::SharpSvn . SvnNodeKind . Unknown:
						Tracer.WriteErrorLine("Unable to convert svn node kind '{0}'", changedPath.NodeKind);
						break;
					}
					// An Add with a copy source becomes Copy, Replace is reported as Add, and a
					// None action is logged and stays Edit.
					ChangeType changeType = ChangeType.Edit;
					switch (changedPath.Action)
					{
					case global::SharpSvn . SvnChangeAction.Add:
						if (string.IsNullOrEmpty(changedPath.CopyFromPath))
						{
							changeType = ChangeType.Add;
						}
						else
						{
							changeType = ChangeType.Copy;
						}
						break;
					case global::SharpSvn . SvnChangeAction.Replace:
						changeType = ChangeType.Add;
						break;
					case global::SharpSvn . SvnChangeAction.Delete:
						changeType = ChangeType.Delete;
						break;
					case global::SharpSvn . SvnChangeAction.Modify:
						changeType = ChangeType.Edit;
						break;
					case global::SharpSvn . SvnChangeAction.None:
						Tracer.WriteErrorLine("Unable to convert svn action '{0}'", changedPath.Action);
						break;
					}
					string oldPath = null;
					if (!string.IsNullOrEmpty(changedPath.CopyFromPath))
					{
						oldPath = tempPathResolver.TranslatePath(changedPath.CopyFromPath, RepositoryPathType.Local);
					}
					// The item keeps the root-relative path exactly as the log gives it, while
					// oldPath is converted to Local form.
					list.Add(new RevisionItem(revisionItemType, changeType, changedPath.Action.ToString(), changedPath.Path, oldPath));
				}
				// The revision id is the decimal revision number, which ParseRevision reads back
				// later. Log times are converted to local time.
				revisionsList.Add(new global::Devart . SytaTor . VersionControl . Revision(logEntry.Revision.ToString(), list.ConvertAll<IRevisionItem>((RevisionItem item) => item), logEntry.LogMessage, logEntry.Time.ToLocalTime(), logEntry.Author));
			}
			return revisionsList.ToArray();
		}

		protected override string[] CheckOutInternal(string localFolderName, IRevision revision)
		{
			SvnUpdateArgs svnUpdateArgs = new global::SharpSvn.SvnUpdateArgs();
			// Without a revision the update args keep their default target revision.
			if (revision != null)
			{
				svnUpdateArgs.Revision = new global::SharpSvn . SvnRevision (ParseRevision(revision.RevisionId));
			}
			SvnUpdateResult result;
			try
			{
				// A null folder name means the whole working copy in LocalFolder.
				svnClient.Update ( localFolderName ?? LocalFolder , svnUpdateArgs , out result );
			}
			catch (global::SharpSvn.SvnOperationCanceledException ex)
			{
				throw new OperationCanceledException(ex.Message, ex);
			}
			catch (global::SharpSvn.SvnException ex2)
			{
				string message = ex2.Message;
				if (ex2.InnerException != null)
				{
					message = message + global::System.Environment.NewLine + ex2.InnerException.Message;
				}
				throw new global::Devart . SytaTor . VersionControl . VersionControlException(message, ex2);
			}
			List<string> list = new List<string>();
			// Only the paths whose update result carries a revision are returned.
			foreach (KeyValuePair<string, SvnUpdateResult> item in result.ResultMap)
			{
				if (item.Value.HasRevision)
				{
					list.Add(item.Key);
				}
			}
			return list.ToArray();
		}

		protected override void RevertInternal(IEnumerable<string> filesOrFolders = null)
		{
			// A null argument reverts the entire working copy; Infinity depth makes the revert
			// recursive for every folder given.
			if (filesOrFolders == null)
			{
				filesOrFolders = new List<string> { LocalFolder };
			}
			SvnRevertArgs svnRevertArgs = new global::SharpSvn.SvnRevertArgs();
			svnRevertArgs.Depth = global::SharpSvn . SvnDepth . Infinity;
			try
			{
				svnClient.Revert ( filesOrFolders . ToList ( ), svnRevertArgs );
			}
			catch (global::SharpSvn.SvnOperationCanceledException ex)
			{
				throw new OperationCanceledException(ex.Message, ex);
			}
			catch (global::SharpSvn.SvnException ex2)
			{
				string message = ex2.Message;
				if (ex2.InnerException != null)
				{
					message = message + global::System.Environment.NewLine + ex2.InnerException.Message;
				}
				throw new global::Devart . SytaTor . VersionControl . VersionControlException(message, ex2);
			}
		}

		protected override void CheckInInternal(IList<IRevisionItem> items, string logMessage)
		{
			SvnCommitArgs svnCommitArgs = new global::SharpSvn.SvnCommitArgs();
			svnCommitArgs.LogMessage = logMessage;
			List<string> list = new List<string>();
			try
			{
				// Add items are scheduled first so that they and their unversioned parent folders
				// are in the commit list before the other changes are processed.
				if (items.Any((IRevisionItem item) => item.ChangeType == ChangeType.Add))
				{
					list.AddRange(AddUnversionedItems(items));
				}
				foreach (IRevisionItem revisionItem in items)
				{
					string text = string.Empty;
					switch (revisionItem.ChangeType)
					{
					// Schedules the deletion in the working copy; the path is then committed like
					// any other change.
					case ChangeType.Delete:
						text = pathResolver.TranslatePath(revisionItem.Path, RepositoryPathType.FileSystem);
						svnClient.Delete(text);
						break;
					// Copy is applied as a working-copy move from OldPath to Path. Both the
					// removed source and the new destination go into the commit list.
					case ChangeType.Copy:
					{
						text = pathResolver.TranslatePath(revisionItem.Path, RepositoryPathType.FileSystem);
						string text2 = pathResolver.TranslatePath(revisionItem.OldPath, RepositoryPathType.FileSystem);
						svnClient.Move(text2, text);
						list.Add(text2);
						break;
					}
					// Edits need no working-copy call; only the path is listed for commit.
					case ChangeType.Edit:
						text = pathResolver.TranslatePath(revisionItem.Path, RepositoryPathType.FileSystem);
						break;
					default:
						Tracer.WriteErrorLine("Change type '{0}' is not supported", revisionItem.ChangeType);
						break;
					// Add items were already handled by AddUnversionedItems.
					case ChangeType.Add:
						continue;
					}
					list.Add(text);
				}
				// Thrown when no path was collected. It is not a SvnException, so it passes
				// through the catches below unchanged.
				if (list.Count == 0)
				{
					throw new global::Devart . SytaTor . VersionControl . VersionControlException(global::Devart . SytaTor . VersionControlSR . NothingToCommit);
				}
				svnClient.Commit(list, svnCommitArgs);
			}
			catch (global::SharpSvn.SvnOperationCanceledException ex)
			{
				throw new OperationCanceledException(ex.Message, ex);
			}
			catch (global::SharpSvn.SvnException ex2)
			{
				string message = ex2.Message;
				if (ex2.InnerException != null)
				{
					message = message + global::System.Environment.NewLine + ex2.InnerException.Message;
				}
				throw new global::Devart . SytaTor . VersionControl . VersionControlException(message, ex2);
			}
		}

		/// <summary>
		/// Without a revisionId a default-constructed SvnRevision is used. A non-numeric id makes
		/// ParseRevision throw ArgumentException before any server call.
		/// </summary>
		protected override string GetFileTextInternal(string fileName, string revisionId = null)
		{
			SvnRevision result;
			if (revisionId != null)
			{
				result = new global::SharpSvn . SvnRevision (ParseRevision(revisionId));
			}
			else
			{
				result = new global::SharpSvn . SvnRevision ();
			}
			// fileName is resolved against the repository root, like the paths GetHistoryInternal
			// returns, and building that resolver contacts the server each time.
			SvnUriTarget target = new global::SharpSvn . SvnUriTarget (GetRootPathResolver (). TranslatePath ( fileName , RepositoryPathType . Remote ) , result );
			global::System.IO.MemoryStream destination = new global::System . IO . MemoryStream ();
			try
			{
				svnClient.Write(target, destination);
			}
			catch (global::SharpSvn.SvnOperationCanceledException ex)
			{
				throw new OperationCanceledException(ex.Message, ex);
			}
			catch (global::SharpSvn.SvnFileSystemException ex2)
			{
				throw new global::Devart . SytaTor . VersionControl . RevisionItemNotFoundException(string.Format(global::System . Globalization . CultureInfo . CurrentCulture, "Cannot find item '{0}' in revision '{1}'({2})", fileName, revisionId ?? "null", result), ex2);
			}
			catch (global::SharpSvn.SvnException ex3)
			{
				string message = ex3.Message;
				if (ex3.InnerException != null)
				{
					message = message + global::System.Environment.NewLine + ex3.InnerException.Message;
				}
				throw new global::Devart . SytaTor . VersionControl . VersionControlException(message, ex3);
			}
			// Write leaves the stream at its end, so it is rewound before the content is read back
			// as text.
			destination.Position = 0L;
			return new global::System.IO . StreamReader ( destination ) . ReadToEnd ( ) ;
		}

		protected override void DownloadFilesInternal(string localFolderName, string revisionId, IEnumerable<string> filesFullName)
		{
			SvnExportArgs svnExportArgs = new global::SharpSvn.SvnExportArgs();
			// Files already in localFolderName are replaced instead of causing the export to fail.
			svnExportArgs.Overwrite = true;
			if (!string.IsNullOrEmpty(revisionId))
			{
				svnExportArgs.Revision = new global::SharpSvn . SvnRevision (ParseRevision(revisionId));
			}
			try
			{
				// No names, or an empty list, exports the whole remote folder. Otherwise each file
				// is exported separately, its URL pinned to the requested revision, into the same
				// local folder.
				if (filesFullName == null || filesFullName.Count() == 0)
				{
					svnClient.Export ( new global::SharpSvn . SvnUriTarget ( RemoteUri ) , localFolderName , svnExportArgs );
				}
				else
				{
					foreach (string item in filesFullName)
					{
						string path = pathResolver.TranslatePath(item, RepositoryPathType.Remote);
						svnClient.Export ( new global::SharpSvn . SvnUriTarget ( path , svnExportArgs.Revision ) , localFolderName , svnExportArgs );
					}
				}
			}
			catch (global::SharpSvn.SvnOperationCanceledException ex)
			{
				throw new OperationCanceledException(ex.Message, ex);
			}
			catch (global::SharpSvn.SvnException ex2)
			{
				string message = ex2.Message;
				if (ex2.InnerException != null)
				{
					message = message + global::System.Environment.NewLine + ex2.InnerException.Message;
				}
				throw new global::Devart . SytaTor . VersionControl . VersionControlException(message, ex2);
			}
		}

		protected override string[] GetFileNamesInternal(string folderName, string revisionId)
		{
			SvnListArgs svnListArgs = new global::SharpSvn.SvnListArgs();
			// Requesting the Kind field makes NodeKind available for the file filter below; only
			// plain file names are returned, and subfolders are omitted.
			svnListArgs.RetrieveEntries = global::SharpSvn . SvnDirEntryItems . Kind;
			if (!string.IsNullOrEmpty(revisionId))
			{
				svnListArgs.Revision = new global::SharpSvn . SvnRevision (ParseRevision(revisionId));
			}
			SvnUriTarget svnUriTarget = new global::SharpSvn . SvnUriTarget (pathResolver.TranslatePath(folderName, RepositoryPathType.Remote), svnListArgs.Revision);
			Collection<SvnListEventArgs> list;
			try
			{
				svnClient.GetList(svnUriTarget, svnListArgs, out list);
			}
			catch (global::SharpSvn.SvnOperationCanceledException ex)
			{
				throw new OperationCanceledException(ex.Message, ex);
			}
			catch (global::SharpSvn.SvnException ex2)
			{
				string message = ex2.Message;
				if (ex2.InnerException != null)
				{
					message = message + global::System.Environment.NewLine + ex2.InnerException.Message;
				}
				throw new global::Devart . SytaTor . VersionControl . VersionControlException(message, ex2);
			}
			return (from contentEntry in list
				where contentEntry.Entry.NodeKind == global::SharpSvn . SvnNodeKind . File
				select contentEntry.Name).ToArray();
		}

		/// <summary>
		/// Accepts only numeric ids: "1234" gives 1234, while "r1234" or null throws
		/// ArgumentException.
		/// </summary>
		private long ParseRevision(string revisionId)
		{
			if (long.TryParse(revisionId, out var result))
			{
				return result;
			}
			throw new ArgumentException($"The value of parameter 'revisionId' ({revisionId ?? "null"}) has invalid format.");
		}

		/// <summary>
		/// Returns pathResolver when the configured server URI already is the repository root.
		/// Otherwise it returns a resolver rebased on the root. The root is read from the working
		/// copy when LocalFolder is set, and from the server otherwise.
		/// </summary>
		private TransformRepositoryPath GetRootPathResolver()
		{
			global::System.Uri uri = null;
			TransformRepositoryPath result;
			try
			{
				if (!string.IsNullOrEmpty(LocalFolder))
				{
					uri = svnClient.GetRepositoryRoot(LocalFolder);
				}
				if (uri == null)
				{
					uri = svnClient.GetRepositoryRoot(SvnInfo.ServerUri);
				}
			}
			catch (global::SharpSvn.SvnOperationCanceledException ex)
			{
				throw new OperationCanceledException(ex.Message, ex);
			}
			catch (global::SharpSvn.SvnException ex2)
			{
				string message = ex2.Message;
				if (ex2.InnerException != null)
				{
					message = message + global::System.Environment.NewLine + ex2.InnerException.Message;
				}
				throw new global::Devart . SytaTor . VersionControl . VersionControlException(message, ex2);
			}
			if (uri == null)
			{
				CheckConnection();
			}
			result = pathResolver;
			// Paths are compared without trailing slashes and ignoring case. For example, server
			// path "/svn/repo" differs from root path "/svn", so a rebased resolver is built.
			if (!string.Equals(SvnInfo.ServerUri.AbsolutePath.TrimEnd('/'), uri.AbsolutePath.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
			{
				// The clone keeps SvnInfo unchanged. For RemoteUri path "/svn/repo/trunk" and root
				// path "/svn", RemoteFolder becomes "/repo/trunk" and ServerUri becomes the root.
				SvnRepositoryInfo svnRepositoryInfo = (SvnRepositoryInfo)SvnInfo.Clone();
				svnRepositoryInfo.RemoteFolder = RemoteUri.AbsolutePath.Substring(uri.AbsolutePath.Length);
				svnRepositoryInfo.ServerUri = uri;
				result = new TransformRepositoryPath(svnRepositoryInfo, LocalFolder);
			}
			return result;
		}

		/// <summary>
		/// Adds every unversioned status entry that is a requested Add path or one of its parent
		/// folders, ignoring case. This puts unversioned parent folders under version control along with the
		/// files inside them.
		/// </summary>
		private IEnumerable<string> AddUnversionedItems(IList<IRevisionItem> items)
		{
			List<string> list = new List<string>();
			Collection<SvnStatusEventArgs> collection = new Collection<global::SharpSvn.SvnStatusEventArgs>();
			// Status of the whole working copy, which includes the unversioned entries this method
			// looks for.
			svnClient.GetStatus(LocalFolder, out collection);
			// This query is lazy, so the Add paths are translated again for every status entry
			// tested.
			IEnumerable<string> itemsForCommitPath = items.Where((IRevisionItem item) => item.ChangeType == ChangeType.Add).Select(ToFileSystemPath);
			foreach (SvnStatusEventArgs status in collection)
			{
				// The separator after the status path prevents false prefixes. With an Add item
				// "C:\wc\new\a.txt", the unversioned folder "C:\wc\new" matches, but "C:\wc\ne"
				// does not; both separator kinds are accepted.
				if (status.LocalContentStatus == global::SharpSvn . SvnStatus . NotVersioned && itemsForCommitPath.Any((string itemPath) => itemPath.Equals(status.FullPath, StringComparison.InvariantCultureIgnoreCase) || itemPath.StartsWith(status.FullPath + global::System.IO.Path.DirectorySeparatorChar, StringComparison.InvariantCultureIgnoreCase) || itemPath.StartsWith(status.FullPath + global::System.IO.Path.AltDirectorySeparatorChar, StringComparison.InvariantCultureIgnoreCase)))
				{
					svnClient.Add(status.FullPath);
					list.Add(status.FullPath);
				}
			}
			return list;
		}

		/// <summary>
		/// Does nothing when no client exists. Handlers are detached before disposal, and svnClient
		/// becomes null only if disposal succeeds.
		/// </summary>
		private void ReleaseClient()
		{
			if (svnClient == null)
			{
				return;
			}
			try
			{
				svnClient.Authentication.SslServerTrustHandlers -= new global::System.EventHandler<global::SharpSvn.Security.SvnSslServerTrustEventArgs>(OnSslServerTrust);
				svnClient.Cancel -= new global::System.EventHandler<global::SharpSvn.SvnCancelEventArgs>(OnCancel);
				svnClient.Dispose();
				svnClient = null;
			}
			catch (global::SharpSvn.SvnException ex)
			{
				string message = ex.Message;
				if (ex.InnerException != null)
				{
					message = message + global::System.Environment.NewLine + ex.InnerException.Message;
				}
				throw new global::Devart . SytaTor . VersionControl . VersionControlException(message, ex);
			}
		}

		/// <summary>
		/// Checks the server URI first and then the configured remote folder. Errors can arrive
		/// either as a thrown exception or through the SvnError event, so both are turned into the
		/// same exceptions. The event handler is attached only for the duration of the two
		/// requests.
		/// </summary>
		private void CheckConnection()
		{
			lastError = null;
			svnClient.SvnError += new global::System.EventHandler<global::SharpSvn.SvnErrorEventArgs>(OnSvnError);
			global::SharpSvn . SvnUriTarget target = new global::SharpSvn . SvnUriTarget ( SvnInfo . ServerUri );
			global::SharpSvn . SvnUriTarget target2 = new global::SharpSvn . SvnUriTarget ( pathResolver . TranslatePath ( string . Empty , RepositoryPathType . Remote ) );
			try
			{
				svnClient.GetInfo(target, out var _);
				svnClient.GetInfo(target2, out var _);
			}
			catch (global::SharpSvn.SvnException ex)
			{
				ThrowVersionControlException(ex);
			}
			finally
			{
				svnClient.SvnError -= new global::System.EventHandler<global::SharpSvn.SvnErrorEventArgs>(OnSvnError);
			}
			// Reached only when nothing was thrown; an error recorded by the event is reported
			// here, after the handler has been detached.
			if (lastError != null)
			{
				ThrowVersionControlException(lastError);
			}
		}

		/// <summary>
		/// Always throws: cancellation becomes OperationCanceledException and everything else
		/// becomes VersionControlException.
		/// </summary>
		private void ThrowVersionControlException(global::SharpSvn.SvnException exception)
		{
			if (exception is global::SharpSvn.SvnOperationCanceledException)
			{
				throw new OperationCanceledException(exception.Message, exception);
			}
			string message = exception.Message;
			if (exception.InnerException != null)
			{
				message = message + global::System.Environment.NewLine + exception.InnerException.Message;
			}
			throw new global::Devart . SytaTor . VersionControl . VersionControlException(message, exception);
		}

		private void OnSvnError(object sender, global::SharpSvn.SvnErrorEventArgs e)
		{
			lastError = e.Exception;
			// Records the error and sets Cancel on the event, so CheckConnection can report it
			// after both requests; a later error overwrites an earlier one.
			e.Cancel = true;
		}

		private void OnCancel(object sender, global::SharpSvn.SvnCancelEventArgs e)
		{
			// Keeps any cancel already requested and adds the base class's CancelRequested flag,
			// so a user cancel ends the running SharpSvn operation.
			e.Cancel = e.Cancel || CancelRequested;
		}

		private void OnSslServerTrust(object sender, global::SharpSvn.Security.SvnSslServerTrustEventArgs e)
		{
			// While the automated test runner is active, every certificate failure is accepted and
			// saved without asking.
			if (global::Devart . Shell . ServiceManager . Features . IsAvailable ( "Autotest" ) && global::Devart . Shell . ServiceManager . Container . Resolve < global::Devart . Shell . IRunnable > ( "AutoTest" ) . IsRunning )
			{
				e.AcceptedFailures = e.Failures;
				e.Save = true;
				return;
			}
			// The user decides. A positive response accepts every reported failure, and Remember
			// asks SharpSvn to save the choice. With no handler registered, nothing is accepted.
			global::Devart . SytaTor . VersionControl . IUserInteractionHandler userInteractionHandler = global::Devart . Shell . IocContainerExtentions . Resolve < global::Devart . SytaTor . VersionControl . IUserInteractionHandler > ( global::Devart . Shell . ServiceManager . Container );
			if (userInteractionHandler != null)
			{
				global::Devart . SytaTor . VersionControl . InteractionHandlerArgs < bool > interactionHandlerArgs = new global::Devart . SytaTor . VersionControl . InteractionHandlerArgs < bool > ( string . Format ( global::System . Globalization . CultureInfo . CurrentCulture , global::Devart . SytaTor . VersionControlSR . SslCertificateAcceptMessage , e . Realm , e . CommonName , e . Fingerprint , e . Issuer , e . ValidFrom , e . ValidUntil ) , null , null , e . MaySave , true );
				userInteractionHandler.Ask<bool>(interactionHandlerArgs);
				if (interactionHandlerArgs.Response)
				{
					e.AcceptedFailures = e.Failures;
				}
				if (interactionHandlerArgs.Remember)
				{
					e.Save = true;
				}
			}
		}

		/// <summary>
		/// Used as a method group by AddUnversionedItems to compare Add items with status paths.
		/// </summary>
		private string ToFileSystemPath(IRevisionItem item)
		{
			return pathResolver.TranslatePath(item.Path, RepositoryPathType.FileSystem);
		}
	}
}
