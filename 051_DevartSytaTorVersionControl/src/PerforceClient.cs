/*
 * Connects this version-control client to a Perforce server through the P4API.NET
 * Repository/Connection objects and maps its commands onto the base class's operations: sync,
 * revert, submit, history, changeset description, file text and bulk download. ConnectRemote
 * builds the connection, handles the SSL host-key trust prompt, logs in and records the ticket.
 * DisconnectInternal logs out only when no other client instance still shares that ticket, which
 * it tracks through a static per-ticket counter. Path strings are translated between local, client
 * and depot form by a PerforcePath helper. Every P4Exception is routed through HandleP4Exception,
 * which may drop the connection and always rethrows it as a VersionControlException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Perforce.P4;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Credential = Perforce.P4.Credential;
using File = Perforce.P4.File;

namespace Devart.SytaTor.VersionControl
{
    using Repository = Perforce.P4.Repository;
    /// <summary>
    /// Represents a client to a Perforce repository.
    /// </summary>
    public class PerforceClient : VersionControlClientBase
    {
        /// <summary>
        /// Perforce wildcard that matches all files below a folder, at any depth; it is appended as
        /// the last path segment to make recursive depot or local specs.
        /// </summary>
        internal const string AllRecursiveAlias = "...";
        /// <summary>
        /// Perforce wildcard that matches one level only; GetSubfoldersInternal appends it so that
        /// GetDepotDirs lists the direct children of a folder.
        /// </summary>
        internal const string CurrentDirectoryMask = "*";

        /// <summary>
        /// Shared by every instance and keyed by login ticket, compared case-insensitively; it
        /// counts how many open clients use each ticket so that only the last one to disconnect
        /// logs out. Every read and write happens inside lock (connectionsCount).
        /// </summary>
        private static readonly Dictionary<string, int> connectionsCount = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// Backing field of the Connection property; assign through the property so that the cached
        /// workspace helper is reset.
        /// </summary>
        private Repository repository;
        /// <summary>
        /// Ticket returned by the last successful login; it is the key into connectionsCount when
        /// disconnecting. An empty ticket is never counted.
        /// </summary>
        private string ticket;
        /// <summary>
        /// Translates paths against the client's LocalFolder; DownloadFilesInternal builds a second
        /// instance rooted at its destination folder instead.
        /// </summary>
        private PerforcePath path;

        /// <summary>
        /// Created lazily for the current repository and cleared whenever Connection is reassigned.
        /// </summary>
        private PerforceWorkspaceHelper workspaceHelper;

        #region def errors

        /// <summary>
        /// Error codes that end the session (password mismatch, missing entry, expired session, no
        /// ticket). HandleP4Exception drops the connection when one of these arrives at E_FAILED
        /// severity, so the next connect starts fresh instead of reusing a dead login.
        /// </summary>
        private static readonly int[] serverClosingConnectionErrorCodes = new[]
        {
            P4ClientError.MsgServer_Login032, // Password {0} doesn't match expected
            P4ClientError.MsgServer_Login042, // User {0} password file {1} contains no entry
            P4ClientError.MsgServer_Login072, // Password's not the same.
            P4ClientError.MsgServer_LoginExpired, // Your session has expired,
            P4ClientError.MsgServer_LoginNoTicket, // Perforce password (P4PASSWD) invalid or unset.
        };

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PerforceClient" /> class.
        /// </summary>
        /// <param name="repositoryInfo">The repository info.</param>
        public PerforceClient(IRepositoryInfo repositoryInfo)
            : base(repositoryInfo)
        {
            // The path helper is built from the base class's LocalFolder, so the base constructor
            // must have set it by this point.
            path = new PerforcePath(repositoryInfo, LocalFolder);
            // The cast throws InvalidCastException for any repository info that is not a
            // PerforceRepositoryInfo.
            RepositoryInfo = (PerforceRepositoryInfo)repositoryInfo;
        }

        #endregion constructors

        private PerforceRepositoryInfo RepositoryInfo { get; set; }

        /// <summary>
        /// Gets the connection
        /// </summary>
        private new Repository Connection
        {
            get { return repository; }
            set
            {
                // Hides the base Connection with the P4 Repository type. Setting a new value
                // discards the cached helper, because it was built for the previous repository.
                repository = value;
                workspaceHelper = null;
            }
        }

        /// <summary>
        /// Gets the workspace helper of the current connection.
        /// </summary>
        public PerforceWorkspaceHelper WorkspaceHelper
        {
            get
            {
                // Built on first use and then reused until Connection changes.
                if (workspaceHelper == null)
                {
                    // Without an open repository there is nothing to build the helper from, so
                    // callers must connect first.
                    if (Connection == null)
                        throw new InvalidOperationException();

                    workspaceHelper = new PerforceWorkspaceHelper(repository);
                }
                return workspaceHelper;
            }
        }

        /// <summary>
        /// Tests the connection with repository.
        /// </summary>
        protected override void TestConnectionInternal()
        {
            base.TestConnectionInternal();
            // Setting the configured workspace makes the test also fail when the workspace itself
            // cannot be used, not only when the server is unreachable.
            WorkspaceHelper.SetWorkspace(RepositoryInfo.Workspace);
        }

        /// <summary>
        /// Connects to the repository.
        /// </summary>
        /// <exception cref="InvalidOperationException"><b>Open</b> is called when this instance is open.</exception>
        protected override void ConnectInternal()
        {
            // Opening twice would leak the current repository and add a second count for its
            // ticket, so the connection must be closed first.
            if (Connection != null)
                throw new InvalidOperationException("Connection must be closed before open");

            base.ConnectInternal();

            try
            {
                // ConnectRemote does the server work; a P4Exception is converted by
                // HandleP4Exception, which always throws.
                ConnectRemote();
            }
            catch (P4Exception ex)
            {
                HandleP4Exception(ex);
            }
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        protected override void DisconnectInternal()
        {
            if (Connection != null)
            {
                var connection = Connection.Connection;
                if (connection != null)
                {
                    // The same lock as ConnectRemote, so the ticket count cannot change between
                    // deciding whether this is the last use and logging out.
                    lock (connectionsCount)
                    {
                        // With no ticket there is nothing shared to protect, so lastUse stays true
                        // and the session is logged out.
                        bool lastUse = true;
                        if (!string.IsNullOrEmpty(ticket))
                        {
                            // Example: two clients logged in with the same ticket hold a count of
                            // 2. The first to disconnect lowers it to 1 and skips Logout; the
                            // second removes the entry and logs out.
                            if (connectionsCount[ticket] == 1)
                                connectionsCount.Remove(ticket);
                            else
                            {
                                connectionsCount[ticket]--;
                                lastUse = false;
                            }
                        }

                        // A failed logout is only traced, so the disconnect and disposal below
                        // still run.
                        try
                        {
                            if (lastUse)
                                connection.Logout(null);
                        }
                        catch (Exception ex)
                        {
                            Tracer.WriteException(ex);
                        }

                        connection.Disconnect();
                    }
                }

                // Disposal runs whether or not the underlying Connection existed; assigning null
                // through the property also clears the workspace helper.
                Connection.Dispose();
                Connection = null;
            }

            base.DisconnectInternal();
        }

        /// <summary>
        /// Pings the repository, returns false if there is no open connection.
        /// </summary>
        protected override bool PingInternal()
        {
            // A missing repository or a disconnected status counts as a failed ping without any
            // server call.
            if (Connection == null || Connection.Connection.Status == ConnectionStatus.Disconnected)
                return false;
            
            // The metadata request is a real round trip; if it fails, its exception reaches the
            // caller instead of a false result.
            Connection.GetServerMetaData(null);
            return true;
        }

        /// <summary>
        /// Gets the subfolders of the repository path.
        /// </summary>
        protected override string[] GetSubfoldersInternal(string path)
        {
            try
            {
                var workspace = GetActualWorkspace();

                // The requested path is split into segments, the single-level wildcard is
                // appended, and the result is rebuilt as a depot path under the workspace's depot
                // and remote folder.
                var combinationList = this.path.SplitPath(path);
                combinationList.Add( CurrentDirectoryMask );
                path = this.path.CombinePaths(combinationList, workspace.Depot, workspace.RemoteFolder, RepositoryPathType.Remote);

                GetDepotDirsCmdOptions options = new GetDepotDirsCmdOptions(GetDepotDirsCmdFlags.None, null);
                IList<string> paths = new List<string>();
                paths.Add(path);

                // GetDepotDirs returns full depot paths of the child folders; the list is cleared
                // afterwards and reused for the short names.
                var dirs = Connection.GetDepotDirs(paths, options);
                paths.Clear();

                foreach (var pathItem in dirs)
                {
                    // Returned paths are expected to have no trailing slash; one that has it is
                    // rejected rather than producing an empty name.
                    if (pathItem.EndsWith("/", StringComparison.Ordinal))
                        throw new NotImplementedException("Last slash in path.");

                    // Only the last segment is kept, for example "//depot/a/b" becomes "b"; a path
                    // with no slash is kept whole.
                    int lastSlashPos = pathItem.LastIndexOf('/');
                    if (lastSlashPos == -1)
                        paths.Add(pathItem);
                    else
                        paths.Add(pathItem.Substring(lastSlashPos + 1));
                }
                return paths.ToArray();
            }
            catch (P4Exception ex)
            {
                HandleP4Exception(ex);
                throw;
            }
        }

        /// <summary>
        /// Creates the folder.
        /// </summary>
        protected override void CreateFolderInternal(string path, string name, string comment)
        {
            // Perforce has no separate folder objects, so this operation always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the history.
        /// </summary>
        protected override IRevision[] GetHistoryInternal(string fileName = null)
        {
            try
            {
                // A file name selects that file's own revisions; without one, the parameterless
                // overload lists changelists under the mapped folder.
                if (!string.IsNullOrEmpty(fileName))
                {
                    return GetFileHistoryInternal(fileName);
                }
                
                return GetHistoryInternal();
            }
            catch (P4Exception ex)
            {
                HandleP4Exception(ex);
                throw;
            }
        }
        /// <summary>
        /// Initializes a new <see cref="IVersionControlClient"/>
        /// </summary>
        protected override void InitializeInternal()
        {
            // After the base setup, the whole workspace is synced to the head revision; P4
            // failures become VersionControlException.
            base.InitializeInternal();
            try
            {
                CheckOutInternal();
            }
            catch (P4Exception ex)
            {
                HandleP4Exception(ex);
            }            
        }
        /// <summary>
        /// Updates a folder or file from repository.
        /// </summary>
        protected override string[] CheckOutInternal(string fileName = null, IRevision revision = null)
        {
            try
            {
                // Without a revision the head is synced; otherwise RevisionId must be a plain
                // changelist number. NumberStyles.None accepts "1234" but throws FormatException
                // for "-5", " 12" or "1,234".
                VersionSpec versionSpec = null;
                if (revision == null)
                {
                    versionSpec = new Perforce.P4.HeadRevision();
                }
                else
                {
                    versionSpec =
                        new Perforce.P4.ChangelistIdVersion(int.Parse(revision.RevisionId, NumberStyles.None));
                }

                FileSpec fileSpec = null;
                // An empty client path stands for the whole workspace when no file name is given.
                if (!string.IsNullOrEmpty(fileName))
                {
                    fileSpec = new FileSpec(new ClientPath(fileName), versionSpec);
                }
                else
                {
                    fileSpec = new FileSpec(new ClientPath(""), versionSpec);
                }

                // Force makes the server rewrite files even when it believes they are already
                // current.
                IList<FileSpec> results = Connection.Connection.Client.SyncFiles(new SyncFilesCmdOptions(SyncFilesCmdFlags.Force, 0), fileSpec);
                // A null result is taken as a failed sync. Reverting every open file and trying
                // once more clears pending opens that can block it; a second null yields an empty
                // array.
                if(results == null)
                {
                    RevertInternal(null);
                    results = Connection.Connection.Client.SyncFiles(new SyncFilesCmdOptions(SyncFilesCmdFlags.Force, 0), fileSpec);
                }
                if (results == null)
                {
                    return new string[]{};
                }

                // Returns the client paths of the synced files as reported by the server.
                return results.Select(fileSpec1 => fileSpec1.ClientPath.Path).ToArray();
            }
            catch (P4Exception ex)
            {
                HandleP4Exception(ex);
                throw;
            }
        }

        /// <summary>
        /// Reverts the changes of the files.
        /// </summary>
        protected override void RevertInternal(IEnumerable<string> filesToRevert = null)
        {
            try
            {
                var clientSide = Connection.Connection.Client;
                var options = new Options();
                // With no list, a single recursive local spec ("..." under the client's local
                // folder) reverts every open file in the workspace.
                if (filesToRevert == null)
                {
                    FileSpec fileSpec = new File();

                    fileSpec.LocalPath = new LocalPath(path.CombinePaths(new[] { AllRecursiveAlias }, RepositoryPathType.Local));
                    clientSide.RevertFiles(options, fileSpec);
                }
                else
                {
                    // Each given file is translated to a local path and reverted in one call.
                    clientSide.RevertFiles(options, filesToRevert.Select(file => this.GetLocalFileSpec(file)).ToArray());
                }
            }
            catch (P4Exception ex)
            {
                // HandleP4Exception always throws, so a failed revert still reaches the caller as
                // VersionControlException.
                HandleP4Exception(ex);
            }
        }

        /// <summary>
        /// Commits all changes to the repository.
        /// </summary>
        protected override void CheckInInternal(IList<IRevisionItem> changeset, string comment)
        {
            // The lists are declared outside the try block so that the catch can trace their
            // counts.
            List<FileSpec> modifiedFiles = new List<FileSpec>();
            List<FileSpec> added = new List<FileSpec>();
            List<FileSpec> deleted = new List<FileSpec>();
            List<KeyValuePair<FileSpec, FileSpec>> renamed = new List<KeyValuePair<FileSpec, FileSpec>>();

            try
            {
                // Each item is sorted by its change type; any type other than Added, Deleted or
                // Renamed is opened for edit.
                foreach (IRevisionItem item in changeset)
                {
                    string p = path.TranslatePath(item.Path, RepositoryPathType.Local);
                    FileSpec file = new File();

                    // A rename is kept as a source and target pair: OldPath becomes the source
                    // spec and Path the target.
                    if (item.ChangeType == ChangeType.Renamed)
                    {
                        file.LocalPath = new LocalPath(path.TranslatePath(item.OldPath, RepositoryPathType.Local));

                        FileSpec fileTarget = new File();
                        fileTarget.LocalPath = new LocalPath(p);

                        renamed.Add(new KeyValuePair<FileSpec, FileSpec>(file, fileTarget));
                        continue;
                    }
                    
                    file.LocalPath = new LocalPath(p);

                    if (item.ChangeType == ChangeType.Added)
                    {
                        added.Add(file);
                    }
                    else if (item.ChangeType == ChangeType.Deleted)
                    {
                        deleted.Add(file);
                    }
                    else
                    {
                        modifiedFiles.Add(file);
                    }
                }

                Client client = Connection.Connection.Client;
                var opts = new Options();

                // Adds, deletes and edits are each opened in a single call and skipped when empty;
                // renames are handled one by one afterwards.
                if (added.Count > 0)
                    client.AddFiles(added, opts);

                if (deleted.Count > 0)
                    client.DeleteFiles(deleted, opts);

                if (modifiedFiles.Count > 0)
                    client.EditFiles(modifiedFiles, opts);

                foreach (var keyValuePair in renamed)
                {
                    string from = keyValuePair.Key.LocalPath.ToString();
                    string to = keyValuePair.Value.LocalPath.ToString();
                    // A rename already done on disk leaves the target present and the source
                    // missing. The file is moved back temporarily so that Perforce can open the
                    // source for edit and then move it.
                    bool replaced = System.IO.File.Exists(to) && !System.IO.File.Exists(from);
                    if (replaced)
                    {
                        System.IO.File.Move(to, from);
                    }

                    try {
                        // The source must be open for edit before MoveFiles will accept it; the
                        // move then opens both the deleted source and the added target.
                        client.EditFiles(opts, keyValuePair.Key);
                        client.MoveFiles(keyValuePair.Key, keyValuePair.Value, opts);// move now changes and adds it at once
                    }
                    finally
                    {
                        // The on-disk move is undone in finally, so the user's renamed file is
                        // restored even when the edit or move fails.
                        if (replaced && System.IO.File.Exists(from))
                        {
                            System.IO.File.Move(from, to);
                        }
                    }
                }

                var submitOpts = new Options();
                // An empty description is replaced by "Submit", since the submit needs one.
                if (string.IsNullOrEmpty(comment))
                {
                    comment = "Submit";
                }
                submitOpts.Add("-d", comment);

                // Submits the default changelist, which holds every file opened above, using the
                // description passed with -d.
                client.SubmitFiles(submitOpts, null);
            }
            catch (P4Exception ex)
            {
                // The counts are traced before conversion so that the failed batch can be
                // diagnosed from the log.
                Tracer.WriteInfoLine("Modified: {0}, Added: {1}, Removed: {2}, Renamed: {3}", modifiedFiles.Count, added.Count, deleted.Count, renamed.Count);
                HandleP4Exception(ex);
            }
        }

        private FileSpec GetLocalFileSpec(string file)
        {
            // Translates a repository path to a local one and wraps it in a file spec for revert.
            string p = path.TranslatePath(file, RepositoryPathType.Local);
            return new File() { LocalPath = new LocalPath(p) };
        }

        /// <summary>
        /// Gets the text of the file in the given revision.
        /// </summary>
        protected override string GetFileTextInternal(string path, string revisionId = null)
        {
            try
            {
                var workspace = GetActualWorkspace();

                FileSpec localFile = new File();
                // The path is resolved against the actual workspace's depot and remote folder into
                // a depot path.
                localFile.DepotPath = new DepotPath(this.path.TranslatePath(path, workspace.Depot, workspace.RemoteFolder, RepositoryPathType.Remote));
                string tmp = FileUtils.GetUniqueTempFileName();
                // The contents are written into a fresh temporary file instead of being returned
                // in memory; Suppress omits the header line from the output.
                var options = new GetFileContentsCmdOptions(GetFileContentsCmdFlags.Suppress, tmp);

                // Null, empty or whitespace means the head revision; otherwise revisionId must be
                // a plain changelist number, parsed as in CheckOutInternal.
                if (string.IsNullOrWhiteSpace(revisionId))
                {
                    localFile.Version = new Perforce.P4.HeadRevision();
                }
                else
                {
                    localFile.Version =
                        new Perforce.P4.ChangelistIdVersion(int.Parse(revisionId, NumberStyles.None));
                }

                Connection.GetFileContentsEx(options, localFile);

                // When no temp file was written, the file is not present at that revision, and
                // this is reported as not found.
                if (!System.IO.File.Exists(tmp))
                {
                    throw new RevisionItemNotFoundException();
                }

                try
                {
                    return System.IO.File.ReadAllText(tmp);
                }
                finally
                {
                    try
                    {
                        // Attributes are reset first because a read-only file could fail to
                        // delete; a cleanup failure is only traced so that the text is still
                        // returned.
                        System.IO.File.SetAttributes(tmp, FileAttributes.Normal);
                        System.IO.File.Delete(tmp);
                    }
                    catch (Exception ex)
                    {
                        Tracer.WriteException(ex);
                    }
                }
            }
            catch (P4Exception ex)
            {
                HandleP4Exception(ex);
                throw;
            }
        }

        /// <summary>
        /// Downloads the files of the revision to the destination path.
        /// </summary>
        protected override void DownloadFilesInternal(string destinationPath, string revisionId)
        {
            try
            {
                var workspace = GetActualWorkspace();
                // The remote folder is split, the recursive wildcard is appended and the path is
                // rebuilt under the depot, so the query covers the whole mapped tree.
                IList<string> combinationList = path.SplitPath(workspace.RemoteFolder, string.Empty, string.Empty);
                combinationList.Add(AllRecursiveAlias);
                string restorePath = path.CombinePaths(combinationList, workspace.Depot, string.Empty, RepositoryPathType.Remote);

                FileSpec fileSpec = null;
                if (string.IsNullOrEmpty(revisionId))
                {
                    fileSpec = new FileSpec(
                        new DepotPath(restorePath),
                        new Perforce.P4.HeadRevision());
                }
                else
                {
                    Perforce.P4.ChangelistIdVersion version = new Perforce.P4.ChangelistIdVersion(int.Parse(revisionId, NumberStyles.None));
                    fileSpec = new FileSpec(
                                new DepotPath(restorePath),
                                version);
                }


                // Deleted files are left out of the listing so that only files that exist at that
                // revision are written.
                GetDepotFilesCmdOptions opts =
                    new GetDepotFilesCmdOptions(GetDepotFilesCmdFlags.NotDeleted, 0);

                // A second path helper rooted at the destination maps each depot path to a place
                // below destinationPath instead of the workspace folder.
                PerforcePath repositoryPath = new PerforcePath(RepositoryInfo, destinationPath);
                IList<File> files = Connection.GetFiles(opts, fileSpec);
                if (files != null)
                {
                    foreach (File file in files)
                    {
                        string localPath = repositoryPath.TranslatePath(file.DepotPath.Path, workspace.Depot, workspace.RemoteFolder, RepositoryPathType.Local);

                        GetFileContentsCmdOptions getFileContentsOptions = new GetFileContentsCmdOptions(
                            GetFileContentsCmdFlags.Suppress, localPath);

                        // Each file is written straight to its mapped local path; a path that is
                        // still missing afterwards aborts the download with the depot path in the
                        // message.
                        Connection.GetFileContentsEx(getFileContentsOptions, file);

                        if (!System.IO.File.Exists(localPath))
                            throw new VersionControlException(string.Format(CultureInfo.CurrentCulture, "Cannot get contents of file: '{0}'", file.DepotPath.Path));
                    }
                }
            }
            catch (P4Exception ex)
            {
                HandleP4Exception(ex);
            }
        }

        /// <summary>
        /// Describes the changeset.
        /// </summary>
        protected override void DescribeChangesetInternal(IRevision revision)
        {
            // The base call runs first, and the file list is then filled from the server's
            // changelist.
            base.DescribeChangesetInternal(revision);

            try
            {
                GetFilesChangeset(revision);
            }
            catch (P4Exception ex)
            {
                HandleP4Exception(ex);
            }
        }

        private FileSpec GetFileSpecLocal(FileSpec path)
        {
            // Takes the first client mapping returned for the spec; an empty result throws instead
            // of returning null.
            return Connection.Connection.Client.GetClientFileMappings(path)[0];
        }

        private IRevision[] GetFileHistoryInternal(string path, int revision = 0)
        {
            File localFile = new File();
            // The path is translated to a depot path without a workspace, unlike
            // GetFileTextInternal.
            localFile.DepotPath = new DepotPath(this.path.TranslatePath(path, RepositoryPathType.Remote));

            // With revision 0 the history is unlimited; a nonzero changelist limits it to one
            // entry. GetFilesChangeset relies on this for its single-entry check.
            GetFileHistoryCmdOptions options = new GetFileHistoryCmdOptions(
                GetFileHistoryCmdFlags.Time, revision, revision == 0 ? 0 : 1);
            IList<FileHistory> filesHistory = Connection.GetFileHistory(options, localFile);
            if (filesHistory == null)
            {
                throw new RevisionItemNotFoundException();
            }

            var revisions = new List<Revision>(filesHistory.Count);
            for (int i = 0; i < filesHistory.Count; i++)
            {
                var fileHistory = filesHistory[i];
                // The added half of a move is reported as a rename, using the first integration
                // summary as the old path. Without a summary it falls through and is treated like
                // any other action.
                if (fileHistory.Action == FileAction.MoveAdd)
                {
                    var summaries = fileHistory.IntegrationSummaries;
                    if (summaries != null && summaries.Count > 0)
                    {
                        var summary = summaries[0];
                        var item = new RevisionItem(RevisionItemType.File, ChangeType.Renamed, null, fileHistory.DepotPath.Path,
                            summary.FromFile.DepotPath.Path);
                        var singleRevision = new Revision(fileHistory.ChangelistId.ToString(CultureInfo.InvariantCulture),
                            new IRevisionItem[] { item }, fileHistory.Description, fileHistory.Date, fileHistory.UserName);
                        revisions.Add(singleRevision);
                        continue;
                    }
                    else
                    {
                        Tracer.WriteInfoLine("File integrations " + (summaries != null ? summaries.Count.ToString() : "0"));
                    }
                }
                // Passing true maps every action except None to a change type, so an unlisted
                // action such as MoveAdd without a summary becomes Modified.
                var changeActionType = GetActionType(fileHistory.Action, true);
                var revisionItem = new RevisionItem(RevisionItemType.File, changeActionType.Value.Value,
                    changeActionType.Key.ToString(), fileHistory.DepotPath.Path, null);
                // The changelist number is formatted with the current culture here, but with the
                // invariant culture in the rename branch above.
                var singleRevision1 = new Revision(fileHistory.ChangelistId.ToString(),
                    new IRevisionItem[] { revisionItem }, fileHistory.Description, fileHistory.Date, fileHistory.UserName);
                revisions.Add( singleRevision1 );
            }

            return revisions.ToArray();
        }

        private PerforceWorkspace GetActualWorkspace()
        {
            PerforceWorkspace workspace = null;
            // With no depot configured, the depot, remote and local folders come from the named
            // workspace and mapping on the server; otherwise they are built locally from the
            // repository info without a server call.
            if (string.IsNullOrEmpty(RepositoryInfo.Depot))
            {
                workspace = WorkspaceHelper.GetWorkspace(RepositoryInfo.Workspace, true, RepositoryInfo.Mapping);
            }
            else
            {
                workspace = new PerforceWorkspace();
                workspace.Depot = RepositoryInfo.Depot;
                workspace.RemoteFolder = RepositoryInfo.RemoteFolder;
                workspace.LocalFolder = LocalFolder;
            }
            Tracer.WriteInfoLine("Actual info. Depot: {0}, Remote {1}, Local {2}", workspace.Depot, workspace.RemoteFolder, workspace.LocalFolder);
            return workspace;
        }

        private IRevision[] GetHistoryInternal()
        {
            var workspace = GetActualWorkspace();
            // Builds the depot path of the whole mapped tree, as in DownloadFilesInternal.
            IList<string> combinationList = path.SplitPath(workspace.RemoteFolder, string.Empty, string.Empty);
            combinationList.Add(AllRecursiveAlias);
            string restorePath = path.CombinePaths(combinationList, workspace.Depot, string.Empty, RepositoryPathType.Remote);

            File localFile = new File();
            localFile.DepotPath = new DepotPath(restorePath);

            // FullDescription requests complete changelist descriptions rather than shortened
            // ones.
            ChangesCmdOptions options = new ChangesCmdOptions(
                ChangesCmdFlags.FullDescription, null, 0, ChangeListStatus.None, null);
            IList<Changelist> changelists = Connection.GetChangelists(options, localFile);
            if (changelists == null)
            {
                throw new VersionControlException(
                    string.Format(CultureInfo.CurrentCulture, "No history found in folder '{0}'", restorePath));
            }

            var revisions = new List<Revision>();
            foreach (Changelist changelist in changelists)
            {
                // Changesets are left null here; DescribeChangesetInternal fills them later for
                // one revision at a time.
                revisions.Add(new Revision(changelist.Id.ToString(CultureInfo.InvariantCulture), null, changelist.Description, changelist.ModifiedDate, changelist.OwnerName));
            }
            return revisions.ToArray();
        }

        private void GetFilesChangeset(IRevision rev)
        {
            var currentWorkspace = Connection.Connection.Client;

            // RevisionId must be an integer changelist number; the invariant culture keeps parsing
            // the same on every machine.
            Changelist changelist = Connection.GetChangelist(int.Parse(rev.RevisionId, CultureInfo.InvariantCulture));
            List<string> addedFiles = null;
            List<string> renamedFiles = null;

            var items = new List<IRevisionItem>();
            foreach (FileMetaData fileDescription in changelist.Files)
            {
                // A move appears in a changelist as two entries. MoveDelete carries the old path
                // and goes to addedFiles; MoveAdd carries the new path and goes to renamedFiles.
                if (fileDescription.Action == FileAction.MoveDelete)
                {
                    if (addedFiles == null)
                    {
                        addedFiles = new List<string>();
                    }
                    addedFiles.Add(fileDescription.DepotPath.Path);
                }
                else if (fileDescription.Action == FileAction.MoveAdd)
                {
                    if (renamedFiles == null)
                    {
                        renamedFiles = new List<string>();
                    }
                    renamedFiles.Add(fileDescription.DepotPath.Path);
                }
                else
                {
                    // Passing false leaves unlisted actions without a change type, so such files
                    // are left out of the changeset instead of being shown as modified.
                    var changeActionType = GetActionType(fileDescription.Action, false);
                    if (changeActionType.Value.HasValue)
                    {
                        var item = new RevisionItem(RevisionItemType.File,
                                                    changeActionType.Value.Value,
                                                    changeActionType.Key.ToString(), fileDescription.DepotPath.Path, null);
                        items.Add(item);
                    }
                }
            }

            if (renamedFiles != null && addedFiles != null)
            {
                // A single pair can only match itself, so the new and old paths are joined
                // directly.
                if (renamedFiles.Count == 1 && addedFiles.Count == 1)
                {
                    var item = new RevisionItem(RevisionItemType.File, ChangeType.Renamed, null, renamedFiles[0], addedFiles[0]);
                    items.Add(item);
                }
                else
                {
                    // With several moves, each new path's history at this changelist is queried.
                    // It is used only when exactly one entry is returned and that entry is a
                    // rename of the same path, compared case-insensitively.
                    foreach (string addedFile in renamedFiles)
                    {
                        var revisions = GetFileHistoryInternal(addedFile, changelist.Id);
                        if (revisions != null && revisions.Length == 1 && revisions[0].Changeset.Count == 1)
                        {
                            var changeItem = revisions[0].Changeset[0];
                            if (changeItem.ChangeType == ChangeType.Renamed && string.Compare(changeItem.Path, addedFile, StringComparison.CurrentCultureIgnoreCase) == 0)
                            {
                                var item = new RevisionItem(RevisionItemType.File, ChangeType.Renamed, null, changeItem.Path, changeItem.OldPath);
                                items.Add(item);
                            }
                        }
                    }
                }
            }

            ((Revision)rev).Changeset = items;
        }

        /// <summary>
        /// The whole connect and login sequence runs under the counter lock so that the ticket
        /// increment stays consistent with DisconnectInternal.
        /// </summary>
        private void ConnectRemote()
        {
            Connection connection = CreateConnection();
            lock (connectionsCount)
            {
                var options = new Options();
                Credential credential;
                try
                {
                    try
                    {
                        // A false result without an exception is also treated as a failed connect.
                        if (!connection.Connect(options))
                            throw new VersionControlException(string.Format(VersionControlSR.CannotConnectTo, VersionControlType.Perforce));
                    }
                    catch (P4Exception ex)
                    {
                        // we should handle error when p4 connect automatically on SSL. There are two cases:
                        // First time and the change fingerprint.

                        if (RepositoryInfo.ServerUri.StartsWith("ssl:", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Only an unknown or changed host key on an ssl: address gets special
                            // handling; every other failure is rethrown unchanged.
                            if (ex.ErrorCode == P4ClientError.MsgRpc_HostKeyUnknown || ex.ErrorCode == P4ClientError.MsgRpc_HostKeyMismatch)
                            {
                                Tracer.WriteInfoLine("Seems to be SSL");
                                // The fingerprint is taken from the server's error text; if it
                                // cannot be found, the original exception is rethrown.
                                var fingerPrint = TryParceFingerprint(ex.Message);
                                if (string.IsNullOrEmpty(fingerPrint))
                                {
                                    throw;
                                }
                                // The user sees the server's message and must confirm trust;
                                // cancelling ends the connect with OperationCanceledException.
                                if (!UserInteractionHelper.AskUser<bool>(ex.Message, VersionControlSR.TrustFingerprintBtnText, GlossaryRes.CancelButtonText, false, false))
                                {
                                    throw new OperationCanceledException();
                                }
                                // Trust is recorded on a fresh connection with TrustAndConnect -i
                                // and the fingerprint. That connection is then dropped and a third
                                // one is opened for the real session.
                                DisconnectRemote();
                                connection = CreateConnection();
                                Tracer.WriteInfoLine("TrustAndConnect");
                                connection.TrustAndConnect(options, "-i", fingerPrint);
                                DisconnectRemote();
                                connection = CreateConnection();
                                if (!connection.Connect(options))
                                    throw new VersionControlException(string.Format(VersionControlSR.CannotConnectTo, VersionControlType.Perforce));
                            }
                            else
                            {
                                throw;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure in connecting, including the user's cancel, releases the
                    // half-open repository before rethrowing.
                    DisconnectRemote();
                    throw;
                }

                try
                {
                    // Login uses the stored password; its credential supplies the ticket that is
                    // counted below.
                    credential = connection.Login(RepositoryInfo.AuthenticationInfo.Password, false);
                }
                catch (P4Exception)
                {
                    DisconnectRemote();
                    Tracer.WriteInfoLine("Login failed");
                    throw;
                }

                ticket = credential.Ticket;
                // An empty ticket is not counted, so DisconnectInternal will log out regardless of
                // other clients.
                if (!string.IsNullOrEmpty(ticket))
                {
                    if (!connectionsCount.ContainsKey(ticket))
                    {
                        connectionsCount.Add(ticket, 1);
                    }
                    else
                    {
                        connectionsCount[ticket]++;
                    }
                }
            }
        }

        private void DisconnectRemote()
        {
            try
            {
                // Tears down whatever repository is current and ignores failures, which are only
                // traced, so it can be called from error paths without hiding the original
                // exception.
                if (Connection != null)
                {
                    if (Connection.Connection != null)
                    {
                        Connection.Connection.Disconnect();
                    }
                    Connection.Dispose();
                    Connection = null;
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
        }

        private Connection CreateConnection()
        {
            Server server = new Server(new ServerAddress(RepositoryInfo.ServerUri));
            // Assigning the Connection property replaces the repository and resets the workspace
            // helper.
            Connection = new Repository(server);
            Connection connection = Connection.Connection;
            connection.UserName = RepositoryInfo.AuthenticationInfo.User;

            // The command timeout is set through reflection on the non-public _commandTimeout
            // field so that P4 commands use ExecuteTimeout.
            typeof(Connection).GetField("_commandTimeout", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(connection, ExecuteTimeout);

            // A client spec is attached only when a workspace name is configured; commands on
            // Connection.Connection.Client depend on it.
            if (!string.IsNullOrEmpty(RepositoryInfo.Workspace))
            {
                connection.Client = new Client();
                connection.Client.Name = RepositoryInfo.Workspace;
            }
            return connection;
        }

        private void HandleP4Exception(P4Exception ex)
        {
            // Fatal errors, and failures whose codes mean the session has ended, drop the
            // connection so that the client reconnects next time.
            if (ex.ErrorLevel == ErrorSeverity.E_FATAL || (ex.ErrorLevel == ErrorSeverity.E_FAILED && serverClosingConnectionErrorCodes.Contains(ex.ErrorCode)))
                DisconnectRemote();

            // Always throws, wrapping the original exception, so no caller continues after this
            // call.
            throw new VersionControlException(ex);
        }

        private static string TryParceFingerprint(string text)
        {
            // Matches twenty two-digit hexadecimal pairs joined by colons, in any letter case.
            const string fingerPrintPattern = @"\b(([A-F0-9]{2})(:[A-F0-9]{2}){19})\b"; // Sha-1
            var matches = Regex.Matches(text, fingerPrintPattern, RegexOptions.IgnoreCase);
            // Zero or several matches return null, so an unclear message is never trusted.
            if (matches.Count == 1) {
                return matches[0].Value;
            }
            return null;
        }

        private static KeyValuePair<FileAction, ChangeType?> GetActionType(FileAction serverAction, bool irrelevantAction)
        {
            // Returns the original action together with its change type; null means the action has
            // no change type.
            switch (serverAction)
            {
                case FileAction.Add:
                case FileAction.Branch:
                case FileAction.Added:
                case FileAction.Import:
                    return new KeyValuePair<FileAction, ChangeType?>(serverAction, ChangeType.Added);// was added
                case FileAction.Delete:
                case FileAction.Abandoned:
                    return new KeyValuePair<FileAction, ChangeType?>(serverAction, ChangeType.Deleted);// was deleted
                case FileAction.Edit:
                case FileAction.Integrate:
                case FileAction.Updated:
                    return new KeyValuePair<FileAction, ChangeType?>(serverAction, ChangeType.Modified);// was modified
                case FileAction.Move:
                    return new KeyValuePair<FileAction, ChangeType?>(serverAction, ChangeType.Renamed);

                // None is never mapped, even when irrelevantAction is true.
                case FileAction.None:
                    break;

                default:
                    // Unlisted actions count as Modified only when irrelevantAction is true; for
                    // example MoveDelete gives Modified with true and null with false.
                    if (irrelevantAction)
                    {
                        return new KeyValuePair<FileAction, ChangeType?>(serverAction, ChangeType.Modified);
                    }
                    break;
            }
            return new KeyValuePair<FileAction, ChangeType?>(serverAction, null);
        }
    }
}
