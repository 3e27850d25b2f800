using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Devart;

namespace Devart.SytaTor.VersionControl
{
	/// <summary>
	/// The client that implements work with Working Folder repositories.
	/// </summary>
	public class WorkingFolderClient : VersionControlClientBase
	{
		#region Fields

		private WorkingFolderPath path;
		
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="WorkingFolderClient"/> class.
		/// </summary>
		/// <param name="repositoryInfo">The repository info.</param>
		public WorkingFolderClient(IRepositoryInfo repositoryInfo)
			: base(repositoryInfo)
		{
			// The path helper is built before the cast below, so it is given the untyped
			// repository info.
			path = new WorkingFolderPath(repositoryInfo, LocalFolder);
			WorkingFolderInfo = (WorkingFolderRepositoryInfo)repositoryInfo;
		}
		
		#endregion

		#region Properties

		public static List<string> VersionControlFolders
		{
			get
			{
				// A new list is built on every read, so callers may modify it without affecting
				// later reads.
				return new List<string> { "$tf", ".svn", ".hg", ".git" };
			}
		}

		/// <summary>
		/// Gets the repository info.
		/// </summary>
		private WorkingFolderRepositoryInfo WorkingFolderInfo { get; set; }
		
		#endregion

		#region VersionControlClientBase Members

		/// <summary>
		/// Initializes the client.
		/// </summary>
		protected override void InitializeInternal()
		{
			base.InitializeInternal();
			try
			{
				CheckOutInternal(null, null);
			}
			catch (IOException ex)
			{
				throw new VersionControlException(ex);
			}
		}

		/// <summary>
		/// Compares directories
		/// </summary>
		/// <param name="sourceDirName">sourse directory</param>
		/// <param name="destDirName">destination directory</param>
		/// <param name="ignoreVcsFolders">If set to true Version Control folders</param>
		/// <param name="copy">If set to true copy files to destination directory</param>
		/// <returns>Returns changelist</returns>
		public static List<IRevisionItem> CompareDirectories(string sourceDirName, string destDirName, bool ignoreVcsFolders, bool copy)
		{
			return CompareDirectories(sourceDirName, destDirName, ignoreVcsFolders, copy, null);
		}

		/// <summary>
		/// Recursive worker. relativeFolderPath is null only on the top-level call and becomes the
		/// prefix for every reported item path.
		/// </summary>
		private static List<IRevisionItem> CompareDirectories(string sourceDirName, string destDirName, bool ignoreVcsFolders,
				bool copy, string relativeFolderPath)
		{
			if (ignoreVcsFolders)
			{
				// Only the last path segment is checked, so a VCS folder name is skipped wherever
				// it appears in the tree, including as the root itself.
				string[] splitedPath = sourceDirName.Split('\\');
				// Matching is case-insensitive: ".GIT" and ".git" are both skipped.
				if (VersionControlFolders.Exists(item => String.Compare(item, splitedPath[splitedPath.Length - 1], StringComparison.InvariantCultureIgnoreCase) == 0))
					return new List<IRevisionItem>();
			}
			List<IRevisionItem> changelist = new List<IRevisionItem>();
			DirectoryInfo sourceDir = new DirectoryInfo(sourceDirName);
			if (!sourceDir.Exists)
			{
				throw new DirectoryNotFoundException(sourceDirName);
			}
			// These stay null when the destination does not exist, so no deletions are reported
			// for it and every source file is reported as Added.
			FileInfo[] destFiles = null;
			DirectoryInfo[] destDirs = null;
			DirectoryInfo destDir = new DirectoryInfo(destDirName);
			if (destDir.Exists)
			{
				destFiles = destDir.GetFiles();
				destDirs = destDir.GetDirectories();
			}
			else if (copy)
			{
				// When copy is false the destination is not created, and the comparison proceeds
				// as a dry run against an empty destination.
				destDir.Create();
			}
			if (relativeFolderPath == null)
				relativeFolderPath = String.Empty;
			FileInfo[] sourceFiles = sourceDir.GetFiles();
			foreach (FileInfo sourceFile in sourceFiles)
			{
				FileInfo fi = new FileInfo(Path.Combine(destDirName, sourceFile.Name));

				if (fi.Exists)
				{
					// A size mismatch alone marks the file Modified, which avoids reading both
					// files in full.
					if (fi.Length != sourceFile.Length)
					{
						if (copy)
							sourceFile.CopyTo(fi.FullName, true);
						changelist.Add(new RevisionItem(RevisionItemType.File, ChangeType.Modified, null, Path.Combine(relativeFolderPath, sourceFile.Name)));
						continue;
					}
					else
					{
						// Equal sizes fall back to a full byte comparison, which loads both files
						// entirely into memory.
						if (!File.ReadAllBytes(fi.FullName).SequenceEqual(File.ReadAllBytes(sourceFile.FullName)))
						{
							if (copy)
								sourceFile.CopyTo(fi.FullName, true);
							changelist.Add(new RevisionItem(RevisionItemType.File, ChangeType.Modified, null, Path.Combine(relativeFolderPath, sourceFile.Name)));
						}
					}
				}
				else
				{
					if (copy)
						sourceFile.CopyTo(fi.FullName, true);
					changelist.Add(new RevisionItem(RevisionItemType.File, ChangeType.Added, null, Path.Combine(relativeFolderPath, sourceFile.Name)));
				}
			}
			// check deleted files
			if (destFiles != null)
			{
				// A destination file counts as deleted when no source file has the same name,
				// ignoring case under the current culture.
				List<FileInfo> deletedFiles = new List<FileInfo>(Array.FindAll(destFiles,
								oldItem => !Array.Exists(sourceFiles, newItem => String.Compare(oldItem.Name, newItem.Name, StringComparison.CurrentCultureIgnoreCase) == 0)));
				foreach (FileInfo fileInfo in deletedFiles)
				{
					if (copy)
						fileInfo.Delete();
					changelist.Add(new RevisionItem(RevisionItemType.File, ChangeType.Deleted, null, Path.Combine(relativeFolderPath, fileInfo.Name)));
				}
			}
			DirectoryInfo[] sourceDirs = sourceDir.GetDirectories();
			foreach (DirectoryInfo sourceDirectory in sourceDirs)
			{
				// Subfolders are compared after files, so a folder's own file changes come before
				// its children's in the changelist.
				changelist.AddRange(CompareDirectories(sourceDirectory.FullName, Path.Combine(destDirName, sourceDirectory.Name),
					ignoreVcsFolders, copy, Path.Combine(relativeFolderPath, sourceDirectory.Name)));
			}
			// check deleted directories
			if (destDirs != null)
			{
				List<DirectoryInfo> deletedDirs = new List<DirectoryInfo>(Array.FindAll(destDirs,
								oldItem => !Array.Exists(sourceDirs, newItem => String.Compare(oldItem.Name, newItem.Name, StringComparison.CurrentCultureIgnoreCase) == 0)));
				foreach (DirectoryInfo directoryInfo in deletedDirs)
				{
					if (ignoreVcsFolders && VersionControlFolders.Exists(item => String.Compare(item, directoryInfo.Name, StringComparison.InvariantCultureIgnoreCase) == 0))
						continue;
					// The deleted folder's contents are listed before it is removed, because
					// nothing can be enumerated after the recursive delete.
					changelist.AddRange(GetChangeList(directoryInfo, ChangeType.Deleted, Path.Combine(relativeFolderPath, directoryInfo.Name)));
					if (copy)
						directoryInfo.Delete(true);
				}
			}
			
			return changelist;
		}

		/// <summary>
		/// Reports every file under dir, at any depth, with the same change type. Folders
		/// themselves get no entries.
		/// </summary>
		private static List<IRevisionItem> GetChangeList(DirectoryInfo dir, ChangeType changeType, string relativeFolderPath)
		{
			List<IRevisionItem> changelist = new List<IRevisionItem>();
			foreach (FileInfo fileInfo in dir.GetFiles())
			{
				changelist.Add(new RevisionItem(RevisionItemType.File, changeType, null, Path.Combine(relativeFolderPath, fileInfo.Name)));
			}
			foreach (DirectoryInfo dirInfo in dir.GetDirectories())
			{
				changelist.AddRange(GetChangeList(dirInfo, changeType, Path.Combine(relativeFolderPath, dirInfo.Name)));
			}
			return changelist;
		}

		/// <summary>
		/// Connects the client to the Working Folder repository.
		/// </summary>
		/// <exception cref="VersionControlException">If the connection failed.</exception>
		protected override void ConnectInternal()
		{
			base.ConnectInternal();
			// Only the existence of the remote folder is checked; no access rights are tested
			// here.
			if (!Directory.Exists(WorkingFolderInfo.RemoteFolder))
				throw new VersionControlException(new DirectoryNotFoundException().Message);
		}

		/// <summary>
		/// Gets the subfolders.
		/// </summary>
		/// <param name="path">The parent folder.</param>
		/// <returns>Subfolders of the parent folder.</returns>
		protected override string[] GetSubfoldersInternal(string path)
		{
			try
			{
				// A null or empty path yields an empty array rather than an exception.
				if (string.IsNullOrEmpty(path))
					return new string[0];
				return Directory.GetDirectories(path);
			}
			catch (UnauthorizedAccessException ex)
			{
				throw new VersionControlException(ex);
			}
			catch (PathTooLongException ex)
			{
				throw new VersionControlException(ex);
			}
			catch (IOException ex)
			{
				throw new VersionControlException(ex);
			}
		}

		/// <summary>
		/// Creates the folder.
		/// </summary>
		/// <param name="path">The parent folder.</param>
		/// <param name="name">The folder name.</param>
		/// <param name="comment">The comment.</param>
		protected override void CreateFolderInternal(string path, string name, string comment)
		{
			try
			{
				Directory.CreateDirectory(Path.Combine(path, name));
			}
			catch (ArgumentNullException)
			{
				// An ArgumentNullException is rethrown as is, while every other failure is wrapped
				// in VersionControlException.
				throw;
			}
			catch (Exception ex)
			{
				throw new VersionControlException(ex);
			}
		}

		/// <summary>
		/// Gets the file history.
		/// </summary>
		/// <param name="fileName">The name of file.</param>
		/// <returns>The file history.</returns>
		/// <exception cref="NotSupportedException">Workind Folder does not support revision history.</exception>
		protected override IRevision[] GetHistoryInternal(string fileName)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Checks out the file.
		/// </summary>
		/// <param name="fileName">The name of file to check out.</param>
		/// <param name="revision">The revision.</param>
		/// <returns>The checked out file.</returns>
		protected override string[] CheckOutInternal(string fileName, IRevision revision)
		{
			try
			{
				if (fileName == null) // Check out all files
				{
					// Remote is the source and local the destination, so local files not present
					// remotely are deleted, and VCS folders on both sides are left alone.
					List<IRevisionItem> changelist = CompareDirectories(WorkingFolderInfo.RemoteFolder, LocalFolder, true, true);
					string[] objects = new string[changelist.Count];
					for (int i = 0; i < changelist.Count; i++)
					{
						objects[i] = changelist[i].Path;
					}
					return objects;
				}
				else
				{
					string remoteFile = Path.Combine(WorkingFolderInfo.RemoteFolder, fileName);
					string localFile = Path.Combine(LocalFolder, fileName);
					// A file missing remotely is removed locally, so a checkout also mirrors
					// remote deletions.
					if (!File.Exists(remoteFile))
					{
						File.Delete(localFile);
					}
					else
					{
						File.Copy(remoteFile, localFile, true);
					}
					return new string[] { fileName };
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
		}

		/// <exception cref="NotSupportedException"><see cref="WorkingFolderClient"/> does not support reverting local files.</exception>
		protected override void RevertInternal(IEnumerable<string> filesToRevert = null)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Checks in the specified files.
		/// </summary>
		/// <param name="changeset">The changeset to check in.</param>
		/// <param name="comment">The comment.</param>
		protected override void CheckInInternal(IList<IRevisionItem> changeset, string comment)
		{
			try
			{
				foreach (IRevisionItem item in changeset)
				{
					string localFile = path.TranslatePath(item.Path, RepositoryPathType.Local);
					// SplitPath is called again for each item, so the remote prefix list is
					// rebuilt every time before the item segments are appended.
					IList<string> remotePathArray = path.SplitPath(WorkingFolderInfo.RemoteFolder);
					((List<string>)remotePathArray).AddRange(path.SplitPath(item.Path));
					string remoteFile = path.CombinePaths(remotePathArray, RepositoryPathType.Repository);
					switch (item.ChangeType)
					{
						case ChangeType.Added:
							if (item.ItemType == RevisionItemType.Folder)
							{
								Directory.CreateDirectory(remoteFile);
							}
							else
							{
								string dirName = Path.GetDirectoryName(remoteFile);
								if (!Directory.Exists(dirName))
								{
									Directory.CreateDirectory(dirName);
								}
								// There is no overwrite here, so an Added file that already exists
								// remotely makes the check-in fail with an IOException.
								File.Copy(localFile, remoteFile);
							}
							break;
						case ChangeType.Deleted:
							if (item.ItemType == RevisionItemType.Folder)
							{
								// Only an empty remote folder can be deleted this way; one that
								// still holds files makes it throw.
								Directory.Delete(remoteFile);
							}
							else
							{
								File.Delete(remoteFile);
							}
							break;
						case ChangeType.Modified:
							File.Copy(localFile, remoteFile, true);
							break;
						case ChangeType.Renamed:
							// The old path is joined directly to the remote root, without the path
							// translation used for remoteFile.
							File.Delete(Path.Combine(WorkingFolderInfo.RemoteFolder, item.OldPath));
							File.Copy(localFile, remoteFile, true);
							break;
						default:
							// The throw stops the loop part way, so items handled earlier stay
							// applied on the remote side.
							throw new NotImplementedException(item.ChangeType.ToString());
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
		}

		/// <summary>
		/// Gets the content of the the text file.
		/// </summary>
		/// <param name="path">The name of file.</param>
		/// <param name="revisionId">The revision ID.</param>
		/// <returns>The text of the file.</returns>
		protected override string GetFileTextInternal(string path, string revisionId = null)
		{
			return File.ReadAllText(path);
		}

		/// <summary>
		/// Downloads the specified files from repository to the specified folder.
		/// </summary>
		/// <param name="destinationPath">The folder to download the files to.</param>
		/// <param name="revisionId">The revision ID.</param>
		/// <exception cref="NotSupportedException"><see cref="WorkingFolderClient"/> does not support retrieving previous revisions.</exception>
		protected override void DownloadFilesInternal(string destinationPath, string revisionId)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Perform actions to check connection. Called after connection to check execution.
		/// </summary>
		/// <returns>Value indicating whether the pint succeeded.</returns>
		protected override bool PingInternal()
		{
			GetSubfoldersInternal(WorkingFolderInfo.RemoteFolder);
			return true;
		}

		#endregion
	}
}
