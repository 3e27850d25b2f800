/*
 * Version control client whose remote side is a plain folder (RemoteFolder), mirrored into
 * LocalFolder by copying files. Initialization and full checkout share CompareDirectories, which
 * walks both trees, copies new and changed files, deletes leftovers and reports each change as a
 * revision item with a path relative to the root. Check-in walks a changeset and copies, deletes
 * or renames files in the remote folder, with target paths built by the working-folder path
 * converter. History, revert and download throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl.PathConverters;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.VersionControl
{
	public class WorkingFolderClient : VersionControlClientBase
	{
		private WorkingFolderFilePathConverter pathConverter;

		private WorkingFolderRepositoryInfo repositoryInfo;
		#region Constructors

		public WorkingFolderClient(IRepositoryInfo repositoryInfo)
			: base(repositoryInfo)
		{
			this.pathConverter = new WorkingFolderFilePathConverter(repositoryInfo, this.LocalFolder);
			this.repositoryInfo = (WorkingFolderRepositoryInfo)repositoryInfo;
		}

		#endregion

		#region Properties
		/// <summary>
		/// A new list is built on every read, so a caller that changes it does not affect later
		/// calls. Folder names are matched against it case-insensitively.
		/// </summary>
		public static List<string> VersionControlFolders
		{
			get
			{
				return new List<string>{"$tf", ".svn", ".hg", ".git"};
			}
		}
		#endregion

		private WorkingFolderRepositoryInfo WorkingFolderRepositoryInfo
		{
			get { return repositoryInfo; }
			set { repositoryInfo = value; }
		}

		protected override async Task InitializeInternal(CancellationToken cancellation)
		{
			// The base step runs first. Then a full checkout (no file name) brings LocalFolder in
			// line with RemoteFolder.
			await base.InitializeInternal(cancellation);
			try
			{
				await CheckOutInternal(cancellation, null, null);
			}
			catch (IOException ex)
			{
				throw new VersionControlException(ex);
			}
		}

		public static List<IRevisionItem> CompareDirectories(string sourceDirName, string destDirName, bool ignoreVcsFolders, bool copy)
		{
			return CompareDirectories(sourceDirName, destDirName, ignoreVcsFolders, copy, null);
		}

		/// <summary>
		/// Works in four passes per level: changed files, files missing from the source, subfolders
		/// by recursion, and subfolders missing from the source. With copy false nothing is
		/// written, so it only reports. Example: source holds a.txt and b.txt, and the destination
		/// holds a different b.txt and a c.txt; the result is a.txt Add, b.txt Merge and c.txt
		/// Delete.
		/// </summary>
		private static List<IRevisionItem> CompareDirectories(string sourceDirName, string destDirName, bool ignoreVcsFolders, bool copy, string relativePath)
		{
			if (ignoreVcsFolders)
			{
				// Only the last segment after a backslash is tested, so a folder such as .git at
				// any depth is skipped together with everything inside it.
				string[] dirParts = sourceDirName.Split('\\');
				if (VersionControlFolders.Exists(item => string.Compare(item, dirParts[dirParts.Length - 1], System.StringComparison.InvariantCultureIgnoreCase) == 0))
				{
					return new List<IRevisionItem>();
				}
			}

			List<IRevisionItem> result = new List<IRevisionItem>();
			DirectoryInfo dir = new DirectoryInfo(sourceDirName);
			if (!dir.Exists)
				throw new DirectoryNotFoundException(sourceDirName);

			// The destination is listed before anything is copied, so files copied in this call
			// are not later taken as leftovers.
			string[] destFiles = null;
			string[] destSubDirs = null;
			if (Directory.Exists(destDirName))
			{
				destFiles = Directory.GetFiles(destDirName);
				destSubDirs = Directory.GetDirectories(destDirName);
			}
			else
			{
				// Without copy, a missing destination is not created and destFiles stays null.
				// Every source file below it is then reported as Add.
				if (copy)
				{
					Directory.CreateDirectory(destDirName);
				}
			}

			if (relativePath == null)
				relativePath = string.Empty;

			string[] files = Directory.GetFiles(sourceDirName);
			foreach (string file in files)
			{
				string destFile = Path.Combine(destDirName, Path.GetFileName(file));
				// A file is reported when it is missing in the destination or
				// FileUtils.AreFilesEqual finds it different. Equal files give no item.
				if (!File.Exists(destFile) || !FileUtils.AreFilesEqual(destFile, file))
				{
					bool destExisted = File.Exists(destFile);
					if (copy)
					{
						File.Copy(file, destFile, true);
					}

					// Existence is checked before any copy, so a newly added file is reported
					// as Add and an existing one as Merge.
					result.Add(new RevisionItem(
						RevisionItemType.File,
						destExisted ? ChangeType.Merge : ChangeType.Add,
						null,
						Path.Combine(relativePath, Path.GetFileName(file)),
						null
						));
				}
			}

			if (destFiles != null)
			{
				foreach (string destFile in ExtractOldItems(files, destFiles))
				{
					if (copy)
					{
						File.Delete(destFile);
					}

					result.Add(new RevisionItem(
						RevisionItemType.File,
						ChangeType.Delete,
						null,
						Path.Combine(relativePath, Path.GetFileName(destFile)),
						null));
				}
			}

			string[] subdirs = Directory.GetDirectories(sourceDirName);
			foreach (string subdir in subdirs)
			{				
				// Trailing backslashes are trimmed so GetFileName yields the folder name and not
				// an empty string.
				string name = Path.GetFileName(subdir.TrimEnd(new char[] { '\\' }));
				result.AddRange(CompareDirectories(subdir, Path.Combine(destDirName, name), ignoreVcsFolders, copy, Path.Combine(relativePath, name)));
			}

			if (destSubDirs != null)
			{
				foreach (string destSubDir in ExtractOldItems(subdirs, destSubDirs))
				{
					// A version control folder that exists only in the destination is kept and not
					// reported.
					if (ignoreVcsFolders && VersionControlFolders.Exists(item => string.Compare(item, Path.GetFileName(destSubDir.TrimEnd(new char[] { '\\' })), StringComparison.InvariantCultureIgnoreCase) == 0))
						continue;
					// Items are collected before the folder is deleted, because
					// ConvertSubdirToRevisionItems has to list its files first.
					result.AddRange(
						ConvertSubdirToRevisionItems(destSubDir, ChangeType.Delete, Path.Combine(relativePath, Path.GetFileName(destSubDir.TrimEnd(new char[] { '\\' })))));

					if (copy)
					{
						Directory.Delete(destSubDir, true);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the destination entries whose file name has no case-insensitive match among the
		/// source entries, which are the items to delete. Matching uses the current culture, unlike
		/// the invariant check for version control folders.
		/// </summary>
		private static List<string> ExtractOldItems(string[] sourceItems, string[] destinationItems)
		{
			 return new List<string>(Array.FindAll(destinationItems, 
				oldItem => !Array.Exists(sourceItems, 
				newItem => String.Compare(Path.GetFileName(oldItem), Path.GetFileName(newItem), StringComparison.CurrentCultureIgnoreCase) == 0)));
		}

		/// <summary>
		/// Lists every file under dir, recursively, as an item with the given change type. Folders
		/// get no item of their own, only their files, and paths are built from newName, not from
		/// dir.
		/// </summary>
		private static List<IRevisionItem> ConvertSubdirToRevisionItems(string dir, ChangeType changeType, string newName)
		{
			List<IRevisionItem> result = new List<IRevisionItem>();

			string[] destFiles = Directory.GetFiles(dir);

			foreach (string destFile in destFiles)
			{
				result.Add(new RevisionItem(
					RevisionItemType.File,
					changeType,
					null,
					Path.Combine(newName, Path.GetFileName(destFile)),
					null));
			}

			string[] destSubDirs = Directory.GetDirectories(dir);

			foreach (string destSubDir in destSubDirs)
			{
				result.AddRange(ConvertSubdirToRevisionItems(destSubDir, changeType, Path.Combine(newName, Path.GetFileName(destSubDir))));
			}
			return result;
		}

		protected override Task ConnectInternal(CancellationToken cancellation)
		{
			return Task.Run(async () =>
			{
				await base.ConnectInternal(cancellation);
				// Raised with a generic not-found message, so the folder path is not part of the
				// error.
				if (!Directory.Exists(WorkingFolderRepositoryInfo.RemoteFolder))
				{
					throw new VersionControlException(new DirectoryNotFoundException().Message);
				}
			}, cancellation);
		}

		protected override Task<string[]> GetSubfoldersInternal(CancellationToken cancellation, string path)
		{
			return Task.Run(() =>
			{
				try
				{
					// A null or empty path yields no subfolders rather than an error. Access,
					// path-length and other IO errors become VersionControlException.
					return string.IsNullOrEmpty(path) ? new string[0] : Directory.GetDirectories(path);
				}
				catch (System.UnauthorizedAccessException ex)
				{
					throw new VersionControlException(ex);
				}
				catch (System.IO.PathTooLongException ex)
				{
					throw new VersionControlException(ex);
				}
				catch (System.IO.IOException ex)
				{
					throw new VersionControlException(ex);
				}
			}, cancellation);
		}

		protected override Task CreateFolderInternal(CancellationToken cancellation, string path, string name, string comment)
		{
			return Task.Run(() =>
			{
				try
				{
					Directory.CreateDirectory(Path.Combine(path, name));
				}
				catch (ArgumentNullException)
				{
					throw;
				}
				catch(Exception ex)
				{
					throw new VersionControlException(ex);
				}
			}, cancellation);
		}

		protected override Task<IRevision[]> GetHistoryInternal(CancellationToken cancellation, string fileName)
		{
			throw new System.NotSupportedException();
		}

		protected override Task<string[]> CheckOutInternal(CancellationToken cancellation, string fileName, IRevision revision)
		{
			return Task.Run(() =>
				{
					try
					{
						cancellation.ThrowIfCancellationRequested();
						// A null file name means the whole tree: CompareDirectories copies and
						// deletes with version control folders ignored, and the relative paths of
						// all changes are returned.
						if (fileName == null)
						{
							// Update all project
							// find all added, changed and deleted files
							IList<IRevisionItem> changes = CompareDirectories(WorkingFolderRepositoryInfo.RemoteFolder, LocalFolder, true, true);
							return changes.Select(el => el.Path).ToArray();
						}
						else
						{
							// Update single file
							string sourcePath = Path.Combine(WorkingFolderRepositoryInfo.RemoteFolder, fileName);
							string dstPath = Path.Combine(LocalFolder, fileName);
							// A file gone from the remote folder is deleted locally, so the local
							// copy follows the remote one. Either way the single name is returned.
							if (!File.Exists(sourcePath))
							{
								File.Delete(dstPath);
							}
							else
							{
								File.Copy(sourcePath, dstPath, true);
							}
							return new string[] {fileName};
						}
					}
					catch (IOException ex)
					{
						throw new VersionControlException(ex);
					}
					catch (UnauthorizedAccessException ex)
					{
						throw new VersionControlException(ex);
					}					
				}, cancellation);
		}

		protected override Task RevertInternal(CancellationToken cancellation, IEnumerable<string> filesToRevert = null)
		{
			throw new System.NotSupportedException();
		}

		protected override Task CheckInInternal(CancellationToken cancellation, IList<IRevisionItem> changeset, string comment)
		{
			return Task.Run(() =>
				{
					try
					{
						foreach (var revisionItem in changeset)
						{
							cancellation.ThrowIfCancellationRequested();
							// The source is the item's working-copy path. The target is the remote
							// folder's segments followed by the item's segments, joined as a
							// remote path.
							string source = this.pathConverter.TranslatePath(revisionItem.Path, RepositoryPathType.WorkingCopy);
							IList<string> dst = this.pathConverter.SplitPath(this.repositoryInfo.RemoteFolder);
							dst.AddRange(this.pathConverter.SplitPath(revisionItem.Path).ToArray());
							string ret1 = this.pathConverter.CombinePaths(dst, RepositoryPathType.Remote);

							switch (revisionItem.ChangeType)
							{
								case ChangeType.Add:
									if (revisionItem.ItemType == RevisionItemType.Directory)
									{
										Directory.CreateDirectory(ret1);
									}
									else
									{
										string directoryName = Path.GetDirectoryName(ret1);
										if (!Directory.Exists(directoryName))
										{
											Directory.CreateDirectory(directoryName);
										}
										File.Copy(source, ret1, true);
									}
									break;
								case ChangeType.Delete:
									if (revisionItem.ItemType == RevisionItemType.Directory)
									{
										// Not recursive, so a directory delete works only when the
										// folder is already empty, for example after its files
										// were deleted earlier in the changeset.
										Directory.Delete(ret1);
									}
									else
									{
										File.Delete(ret1);
									}
									break;
								case ChangeType.Merge:
									File.Copy(source, ret1, true);
									break;
								case ChangeType.Rename:
									// delete old file
									File.Delete(Path.Combine(this.repositoryInfo.RemoteFolder, revisionItem.OldPath));
									File.Copy(source, ret1, true);
									break;
								default:
									// Any other change type is not wrapped and escapes as
									// NotImplementedException.
									throw new System.NotImplementedException(revisionItem.ChangeType.ToString());
							}
						}
					}
					catch (IOException ex)
					{
						throw new VersionControlException(ex);
					}
					catch (UnauthorizedAccessException ex)
					{
						throw new VersionControlException(ex);
					}
				});
		}

		protected override async Task<string> GetFileTextInternal(CancellationToken cancellation, string path, string revisionId = null)
		{
			// revisionId is not used; the current content at path is always returned.
			using (FileStream sourceStream = new FileStream(path,
				FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// The buffer holds the whole file and is decoded in one step with the encoding
				// FileUtils.GetEncoding picks from the stream.
				byte[] text = new byte[sourceStream.Length];
				System.Text.Encoding encoding = FileUtils.GetEncoding(sourceStream);
				int totalBytesRead = 0;
				// ReadAsync may return fewer bytes than asked for, so reading continues until the
				// buffer is full.
				while (totalBytesRead != text.Length)
				{
					int c = totalBytesRead;
					int bytesRead = await sourceStream.ReadAsync(text, totalBytesRead, text.Length - totalBytesRead, cancellation);
					totalBytesRead = c + bytesRead;
				}
					
				return encoding.GetString(text, 0, text.Length);
			}

		}

		protected override Task DownloadFilesInternal(CancellationToken cancellation, string destinationPath, string revisionId)
		{
			throw new System.NotSupportedException();
		}

		protected override async Task<bool> PingInternal(CancellationToken cancellation)
		{
			cancellation.ThrowIfCancellationRequested();
			// The folder can exist at this point but be empty so we need to try to get something from it
			await this.GetSubfoldersInternal(cancellation, WorkingFolderRepositoryInfo.RemoteFolder);
			// Any failure to list the folder propagates from GetSubfoldersInternal. Reaching this
			// line means the folder could be read.
			return true;

		}
	}
}
