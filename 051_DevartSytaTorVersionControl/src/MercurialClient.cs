/*
 * Runs version-control operations against Mercurial through the Mercurial.Net library, on top of
 * the workflow that VersionControlClientBase drives through its *Internal overrides. Most
 * operations share one working repository object, _cloneRepository. EnsureLocalRepositoryExists
 * opens it over the local folder, or EnumerateChangesets clones it into LocalFolder or a temp
 * folder when a server URI is set. A second, empty repository in its own temp folder lets Identify
 * and DownloadFilesInternal reach a remote when no working repository exists yet. While
 * WorkingOnline is set, check-out and history or file reads pull first and check-in pushes
 * afterwards. Library failures go through HandleMercurialException, and DisconnectInternal
 * disposes both repositories and deletes their temp folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Mercurial;

using Path = System.IO.Path;
using Wintellect.PowerCollections;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.VersionControl
{
    using Repository = Mercurial.Repository;
    public class MercurialClient: VersionControlClientBase
    {
        #region Constructor

        /// <summary>
        /// Sets library-wide command defaults once, before any instance runs a command: UTF-8
        /// without a byte-order mark, and an English locale. The English locale keeps hg's messages
        /// in a fixed language, which matters because CheckInInternal and GetFileTextInternal match
        /// message text.
        /// </summary>
        static MercurialClient()
        {
            global::Mercurial.CommandDefaults.DefaultEncoding = new UTF8Encoding(false);
            global::Mercurial.CommandDefaults.DefaultLanguage = "en_US.UTF-8";
        }
        
        public MercurialClient(IRepositoryInfo repositoryInfo)
            : base(repositoryInfo)
        {
            // Online by default, so pulls and pushes happen unless the caller turns this off.
            WorkingOnline = true;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Static, so callers can check whether the hg executable was located before creating a
        /// client.
        /// </summary>
        public static bool HasHgInstallied
        {
            get
            {
                return ClientExecutable.CouldLocateClient;
            }
        }

        public bool WorkingOnline {get; set;}

        #endregion Properties

        #region Private members

        /// <summary>
        /// The cast throws InvalidCastException if the base class holds any other IRepositoryInfo
        /// type.
        /// </summary>
        private MercurialRepositoryInfo RepoInfo
        {
            get
            {
                return (MercurialRepositoryInfo)RepositoryInfo;
            }
        }

        /// <summary>
        /// The working repository most operations use. It stays null until
        /// EnsureLocalRepositoryExists or EnumerateChangesets assigns it, and DisconnectInternal
        /// resets it to null.
        /// </summary>
        private Repository _cloneRepository = null;
        /// <summary>
        /// An empty repository initialised in a temp folder, so commands that need a repository
        /// context can target a remote URI before any clone exists.
        /// </summary>
        private Repository _initRepository = null;
        private string _initTempFolder;
        /// <summary>
        /// Set only when EnumerateChangesets clones without a LocalFolder. DisconnectInternal
        /// deletes this folder when it is non-null.
        /// </summary>
        private string _cloneTempFolder;
        /// <summary>
        /// Creates the temp folder and runs hg init only on the first call; later calls return the
        /// same instance until DisconnectInternal clears it.
        /// </summary>
        private Repository CreateInitRepository()
        {
            if (_initRepository == null)
            {
                _initTempFolder = VersionControlUtils.GetTempDirectory();
                _initRepository = new Repository(_initTempFolder);
                _initRepository.Init();
            }
            return _initRepository;
        }

        /// <summary>
        /// True only when LocalFolder is set and already contains a .hg subfolder, i.e. an existing
        /// Mercurial working copy.
        /// </summary>
        private bool HasLocalRepository
        {
            get
            {
                return !string.IsNullOrEmpty(LocalFolder)
                        && Directory.Exists(Path.Combine(LocalFolder, ".hg"));
            }
        }

        #endregion Private members

        #region Test connection

        protected override void TestConnectionInternal()
        {
            // Identify runs first so that an unreachable server, or a missing local folder, raises
            // an exception before the base test runs.
            Identify();
            base.TestConnectionInternal();
        }

        #endregion Test connection

        #region Connect (User uses existing repository)

        protected override void ConnectInternal()
        {
			// With no server URI the local folder is the repository itself, so it is opened, and
			// its directory created, here.
			if (string.IsNullOrEmpty(RepoInfo.ServerUri))
			{
				//if it is a local repo
				EnsureLocalRepositoryExists(RepoInfo.LocalFolder);
			}
			base.ConnectInternal();
        }

        #endregion Connect

        #region Initialize (User create a new database in the repository)

        protected override void InitializeInternal()
        {
            // Throws when no local folder is configured; otherwise _cloneRepository points at that
            // folder before the clone fills it.
            EnsureLocalRepositoryExists();
            try
            {
                if (!string.IsNullOrEmpty(RepoInfo.ServerUri))
                {
                    _cloneRepository.Clone(RepoInfo.ServerUri, new CloneCommand().WithTimeout(0));
                }
            }
            catch (Exception ex)
            {
                // For Mercurial errors HandleMercurialException throws a VersionControlException
                // itself; the bare throw below runs only for other exception types.
                HandleMercurialException(ex);
                throw;
            }

            base.InitializeInternal();
        }


        #endregion Initialize

        #region Check Out

        /// <summary>
        /// Pulls when online, refuses to continue while the repository has more than one head, then
        /// updates the working directory. The fileName and revision arguments are not used, and the
        /// result is always null.
        /// </summary>
        protected override string[] CheckOutInternal(string fileName, IRevision revision)
        {
            EnsureLocalRepositoryExists();

            try
            {
                if (WorkingOnline)
                {
                    _cloneRepository.Pull(new PullCommand().WithForce(true));
                }

                // A MercurialExecutionException with an empty message is swallowed, so the check
                // is skipped and the update still runs; any exception with a message is rethrown.
                try
                {
                    //ensure repo has only one head
                    if (_cloneRepository.Heads().Count() > 1)
                    {
                        throw new VersionControlException("multiple heads");
                    }
                }
                catch (MercurialExecutionException e)
                {
                    //if it is no heads related exception - rethrow
                    if (!String.IsNullOrEmpty(e.Message))
                    {
                        throw;
                    }
                }
                // With no revision given, the working directory moves to the newest revision of
                // its branch.
                _cloneRepository.Update();
            }
            catch (Exception ex)
            {
                HandleMercurialException(ex);
                throw;
            }
            return null;
        }

        #endregion Check Out

        #region Revert
        /// <summary>
        /// Runs "hg strip tip", enabling the extension that provides strip through a configuration
        /// override for this command only. Clients newer than 2.8 get the strip extension, older
        /// ones get mq.
        /// </summary>
        private class StripTipCommand : MercurialCommandBase<StripTipCommand>
        {
            public StripTipCommand()
                : base("strip")
            {
                // Get the name of extension currently enabled on the client computer
                string ext = ClientExecutable.CurrentVersion > new Version(2, 8) ? "strip" : "mq";
                this.WithConfigurationOverride("extensions", ext, "");
                this.WithAdditionalArgument("tip");
            }
        }

        /// <summary>
        /// A null list discards every local change with a clean update. Otherwise each listed path
        /// is checked with hg status, and the remaining paths are reverted in one command without
        /// .orig backups.
        /// </summary>
        protected override void RevertInternal(IEnumerable<string> filesToRevert = null)
        {
            EnsureLocalRepositoryExists();
            try
            {
                if (filesToRevert == null)
                {
                    _cloneRepository.Update(new UpdateCommand().WithClean(true));
                }
                else
                {
                    var revertCommand = new RevertCommand().WithSaveBackup(false);
                    bool hasNames = false;
                    foreach (var fileToRevert in filesToRevert)
                    {
                        // "hg revert --all" reverts untracked files only in MODIFIED state, while added, renamed, removed etc. files are left unchanged, "hg revert" works the same.
                        // The bug does not appear in the console, so apparently it is a bug in the Mercurial.net library.
                        // So don't ask Mercurial.net to do revert on untracked files, let do it ourselves.
                        var statuses = _cloneRepository.Status(new StatusCommand().WithAdditionalArgument(fileToRevert));
                        // Skip if the file is added, or direrctory/file doesn't exist.
                        if (statuses.All(fs => fs.State == FileState.Added))
                        {
                            // All returns true for an empty status list, so paths hg reports
                            // nothing for are skipped too, whether they are unchanged or missing,
                            // along with added files.
                            continue;
                        }
                        revertCommand.WithName(fileToRevert);
                        hasNames = true;
                    }
                    // No revert command runs when every path was skipped.
                    if (hasNames)
                        _cloneRepository.Revert(revertCommand);
                }
            }
            catch (Exception ex)
            {
                HandleMercurialException(ex);
                throw;
            }
        } 
        
        #endregion //Revert

        #region Check In

        /// <summary>
        /// Refuses to commit while the remote has incoming changes, records renames, and commits
        /// with addremove. A failed commit is rolled back to the previous tip with a clean update.
        /// After a successful commit it pushes when online, and a push that would create a new
        /// remote head strips the new commit.
        /// </summary>
        protected override void CheckInInternal(IList<IRevisionItem> changeset, string comment)
        {
            EnsureLocalRepositoryExists();
            RevSpec parentRevision = null;
            try
            {
                if (_cloneRepository.Incoming().Count() > 0)
                {
                    throw new VersionControlException("Concurrent changes were detected during synchronization. Try to refresh.");
                }
                // Set only after the incoming check, so the rollback below runs only once the
                // local repository may already have changed.
                parentRevision = _cloneRepository.Tip().Revision;
                if (changeset != null)
                {
                    foreach (var ri in changeset)
                    {
                        if (ri.ChangeType == ChangeType.Renamed)
                        {
                            // Record-only marks a rename whose file has already been moved on
                            // disk, so hg keeps the history link instead of seeing a delete plus
                            // an add.
                            _cloneRepository.Rename(new RenameCommand().WithSource(ri.OldPath).WithDestination(ri.Path).WithRecordOnly(true));
                        }
                    }
                }
                // Addremove makes the commit pick up new files and drop missing ones without
                // separate add or remove calls.
                _cloneRepository.Commit(comment, new CommitCommand().WithAddRemove(true));
            }
            catch (Exception e)
            {
                if (parentRevision != null)
                {
                    try
                    {
                        // Returning to the remembered tip with a clean update discards the renames
                        // recorded above and any partial changes.
                        _cloneRepository.Update(new UpdateCommand().WithClean(true).WithRevision(parentRevision));
                    }
                    catch (Exception inner)
                    {
                        // If the rollback also fails and both errors are Mercurial errors, they
                        // are thrown together as an aggregate.
                        HandleMercurialException(e, inner);
                    }
                }
                HandleMercurialException(e);
                throw;
            }
            var newTip = _cloneRepository.Tip().Revision;
            try
            {
                if (WorkingOnline)
                {
                    _cloneRepository.Push();
                }
            }
            catch (Exception ex)
            {
                // The remote gained a commit after the incoming check. Stripping the local tip
                // removes the commit just made, so local and remote history agree again.
                if (ex.Message.Contains("push creates new remote head"))
                {
                    try
                    {
                        _cloneRepository.Execute(new StripTipCommand());
                    }
                    catch (Exception e)
                    {
                        HandleMercurialException(ex, e);
                    }
                    throw new VersionControlException("Concurrent changes were detected during synchronization. Try to refresh.");
                }
                else
                {
                    HandleMercurialException(ex);
                    throw;
                }
            }
        }

        #endregion Check In

        #region History

        /// <summary>
        /// Makes sure a working repository exists and is current, then logs all changesets or only
        /// those touching one path, following renames. Directories are matched by include pattern
        /// and files by path; any other name throws.
        /// </summary>
        protected override IRevision[] GetHistoryInternal(string fileName)
        {
            try
            {
                EnumerateChangesets();
                var log = new LogCommand();
                
                if(!string.IsNullOrEmpty(fileName))
                {
                    var fullFileName = Path.Combine(_cloneRepository.Path, fileName);
                    if (Directory.Exists(fullFileName))
                    {
                        log = log.WithIncludePattern(fileName);
                    }
                    else if (File.Exists(fullFileName))
                    {
                        log.WithPath(fileName);
                    }
                    else
                    {
                        throw new VersionControlException("Unknown object: " + fileName);
                    }
                    log.WithFollowRenamesAndMoves(true);
                }
                
                log.Encoding = Encoding.Default; //fix for commit messages, now they are correctly readed from ouput in Mercurial.Net
                // Null or empty for directories and for no fileName, which turns off path
                // filtering in ConvertChangeset. For a file it starts as that path and is updated
                // to rename sources as log entries are converted, newest first. Example: with
                // b.txt renamed from a.txt in one changeset, that changeset's entry switches the
                // filter to a.txt, so older changesets match a.txt.
                var filterFollowParam = log.Path;
                return Algorithms.Convert<Changeset, IRevision>(_cloneRepository.Log(log), c =>
                {
                    return ConvertChangeset(c, ref filterFollowParam);
                }).ToArray();

            }
            catch (Exception exception)
            {
                HandleMercurialException(exception);
                throw;
            }
        }

        #endregion History

        #region Identify  (get/update revision of currently installed database)

        /// <summary>
        /// Returns the revision that hg identify reports for the remote. Without a server URI the
        /// local repository is opened and its "default" path is queried. With a server URI, the URI
        /// is queried through the clone, or through the init repository when no clone exists.
        /// </summary>
        private RevSpec Identify()
        {
            try
            {
                var identifyCommand = new IdentifyCommand();
                if (string.IsNullOrEmpty(RepoInfo.ServerUri))
                {
                    EnsureLocalRepositoryExists(RepoInfo.LocalFolder);
                    identifyCommand.WithAdditionalArgument("default");
                    return _cloneRepository.Identify(identifyCommand);
                }
                else
                {
                    identifyCommand.WithAdditionalArgument(RepoInfo.ServerUri);
                    return (_cloneRepository ?? CreateInitRepository()).Identify(identifyCommand);
                }
            }
            catch (Exception ex)
            {
                HandleMercurialException(ex);
                throw;
            }
        }

        #endregion Identify

        #region Service

        /// <summary>
        /// Reuses the local working copy when it has a .hg folder. When a server URI is set and no
        /// repository is open yet, it clones into LocalFolder or a new temp folder. Otherwise it
        /// pulls while online.
        /// </summary>
        private void EnumerateChangesets()
        {
            if (HasLocalRepository)
            {
                EnsureLocalRepositoryExists();
            }
            if (!string.IsNullOrEmpty(RepoInfo.ServerUri) && _cloneRepository == null)
            {
                _cloneTempFolder = LocalFolder == null ? VersionControlUtils.GetTempDirectory() : null;
                _cloneRepository = new Repository(LocalFolder ?? _cloneTempFolder);
                // Clones history without checking out files, which is enough for log and cat.
                _cloneRepository.Clone(new CloneCommand().WithSource(RepoInfo.ServerUri).WithUpdate(false));
            }
            else if (WorkingOnline)
            {
                _cloneRepository.Pull(new PullCommand().WithForce(true));
            }
        }

        /// <summary>
        /// Turns a changeset into a Revision with one file item per matching path action: Renamed
        /// when the action has a source, Added for an add, Deleted for a remove, and Modified for
        /// anything else. When a filter is active, a rename moves the filter to the rename source.
        /// </summary>
        private IRevision ConvertChangeset(Changeset changeset, ref string filterFollowPath)
        {
            var revision = new Revision(changeset.Hash, new List<IRevisionItem>(), changeset.CommitMessage, changeset.Timestamp, changeset.AuthorName);
            var srcPaths = new HashSet<string>();
            foreach (var pa in changeset.PathActions)
            {
                if (string.IsNullOrEmpty(filterFollowPath) || string.Equals(filterFollowPath, pa.Path, StringComparison.OrdinalIgnoreCase))
                {
                    ChangeType changeType = ChangeType.Modified;
                    if (!string.IsNullOrEmpty(pa.Source))
                    {
                        changeType = ChangeType.Renamed;
                        srcPaths.Add(pa.Source);
                        if (!string.IsNullOrEmpty(filterFollowPath))
                        {
                            filterFollowPath = pa.Source;
                        }
                    }
                    else if (pa.Action == ChangesetPathActionType.Add)
                    {
                        changeType = ChangeType.Added;
                    }
                    else if (pa.Action == ChangesetPathActionType.Remove)
                    {
                        changeType = ChangeType.Deleted;
                    }
                    revision.Changeset.Add(new RevisionItem( RevisionItemType.File, changeType, null, pa.Path, pa.Source ));
                    //removing source items, which are left in the revision actions when file moved
                    //outside of followed folder, in the next iteration
                    for (int i = revision.Changeset.Count - 1; i >= 0; --i)
                    {
                        if (revision.Changeset[i].ChangeType == ChangeType.Deleted
                             && srcPaths.Contains(revision.Changeset[i].Path))
                        {
                            revision.Changeset.RemoveAt(i);
                        }
                    }
                }
            }
            return revision;
        }

        /// <summary>
        /// Folder creation and listing are not offered by this client.
        /// </summary>
        protected override void CreateFolderInternal(string path, string name, string comment)
        {
            throw new NotSupportedException();
        }

        protected override string[] GetSubfoldersInternal(string path)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Exports a revision into destinationPath. With an open repository it pulls and archives
        /// that revision as a plain folder, defaulting to tip. With no repository it clones the
        /// server into the destination, updating to the revision when one is given.
        /// </summary>
        protected override void DownloadFilesInternal(string destinationPath, string revisionId)
        {
            try
            {
                if (string.IsNullOrEmpty(RepoInfo.ServerUri) && !string.IsNullOrEmpty(LocalFolder))
                {
                    EnsureLocalRepositoryExists(LocalFolder);
                }

                var repo = _cloneRepository ?? _initRepository;

                if (repo != null)
                {
                    // The init repository was created empty with hg init, so its pull names the
                    // server URI explicitly; the working repository pulls from its default path.
                    if (repo == _initRepository) repo.Pull(new PullCommand().WithSource(RepoInfo.ServerUri));
                    else repo.Pull();
                    var get = new ArchiveCommand().WithArchiveType(ArchiveType.Folder).WithDestination(destinationPath);
                    if (string.IsNullOrEmpty(revisionId)) revisionId = "tip";
                    get.WithRevision(revisionId);
                    repo.Archive(get);
                }
                else
                {
                    repo = new Repository(destinationPath);
                    var cloneCommand = new CloneCommand().WithSource(RepoInfo.ServerUri);
                    if (!string.IsNullOrEmpty(revisionId))
                    {
                        cloneCommand.WithUpdateToRevision(new RevSpec(revisionId));
                    }
                    repo.Clone(cloneCommand);
                }
            }
            catch (Exception e)
            {
                HandleMercurialException(e);
                throw;
            }
        }

        /// <summary>
        /// Each repository is disposed before its folder is deleted. The fields are cleared so a
        /// later call, or a reconnect, starts fresh.
        /// </summary>
        protected override void DisconnectInternal()
        {
            try
            {
                if (_cloneRepository != null)
                {
                    _cloneRepository.Dispose();
                    _cloneRepository = null;
                }
                if (_cloneTempFolder != null)
                {
                    Directory.Delete(_cloneTempFolder, true);
                    _cloneTempFolder = null;
                }
                if (_initRepository != null)
                {
                    _initRepository.Dispose();
                    _initRepository = null;
                    Directory.Delete(_initTempFolder, true);
                }
            }
            catch (Exception e)
            {
                HandleMercurialException(e);
                throw;
            }

            base.DisconnectInternal();
        }

        /// <summary>
        /// Writes hg cat output for path, at revisionId or the working parent, into a temp file and
        /// returns that file's text. The finally block removes the temp file on success and on
        /// failure.
        /// </summary>
        protected override string GetFileTextInternal(string path, string revisionId = null)
        {
            string tmpFile = Path.GetTempFileName();
            try
            {
                EnumerateChangesets();
                var cat = new CatCommand().WithFile(path);

                if (!String.IsNullOrEmpty(revisionId))
                {
                    cat.WithRevision(new RevSpec(revisionId));
                }

                cat.Encoding = Encoding.Default; //fix for file containing non-ASCII character, now they are correctly readed from ouput in Mercurial.Net
                cat.WithOutputFormat(tmpFile);
                _cloneRepository.Cat(cat);
                return File.ReadAllText(tmpFile);
            }
            catch (Exception e)
            {
                // A missing path becomes RevisionItemNotFoundException so callers can tell it
                // apart from other failures; this check must come before the generic conversion.
                if (e is MercurialExecutionException && e.Message.Contains("no such file"))
                {
                    throw new RevisionItemNotFoundException(e.Message, e);
                }
                HandleMercurialException(e);
                throw;
            }
            finally
            {
                if(File.Exists(tmpFile))
                {
                    File.Delete(tmpFile);
                }
            }
        }

        /// <summary>
        /// Always reports the server as reachable, without contacting it.
        /// </summary>
        protected override bool PingInternal()
        {
            return true;
        }

        /// <summary>
        /// Throws only when every given exception is a MercurialException: one becomes a
        /// VersionControlException, several become a VersionControlAggregateException. If any
        /// exception is of another type it returns without throwing, so the caller's bare throw
        /// rethrows the original. Example: a MercurialException followed by an IOException returns
        /// at the second one.
        /// </summary>
        private static void HandleMercurialException(Exception exception, params Exception[] others)
        {
            var collection = new VersionControlException[others.Length + 1];
            var i = 0;
            foreach (var exc in new Exception[] { exception }.Concat(others))
            {
                if (exc is MercurialException)
                {
                    collection[i++] = new VersionControlException(exc);
                }
                else
                {
                    return;
                }
            }
            if (collection.Length == 1)
            {
                throw collection[0];
            }
            throw new VersionControlAggregateException(collection, null);
        }

        private string GetHgPath(string path)
        {
            if (!String.IsNullOrEmpty(path))
            {
                if (Path.IsPathRooted(path))
                {
                    path = FileUtils.EvaluateRelativePath(LocalFolder, path); 
                }
                path = path.Replace('\\', '/');
            }
            return path;
        }

        /// <summary>
        /// Does nothing once _cloneRepository exists, even if a different path is passed. Otherwise
        /// it uses path, falling back to LocalFolder, creates the directory if needed and points
        /// the working repository at it.
        /// </summary>
        private void EnsureLocalRepositoryExists(string path = null)
        {
            if (_cloneRepository == null)
            {
                var dir = path;
                if (string.IsNullOrEmpty(dir))
                {
                    dir = LocalFolder;
                }
                if (string.IsNullOrEmpty(dir))
                {
                    throw new VersionControlException("Operation requires local folder");
                }
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // Checked again so a directory that still does not exist fails with a clear
                // message instead of a later hg error.
                if (!Directory.Exists(dir))
                {
                    throw new VersionControlException("Cannot create folder");
                }
                _cloneRepository = new Repository(dir);
            }

        }
        #endregion Service
    }
}
