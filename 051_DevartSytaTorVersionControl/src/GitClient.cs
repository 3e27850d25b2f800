/*
 * Implements a Git version-control client on NGit for the repository described by a
 * GitRepositoryInfo. It works against a local folder, a remote ServerUri, or both. A working
 * repository is opened lazily into _repository and reused across calls. A scratch repository in a
 * temporary folder serves remote-only queries such as ls-remote when no working repository is
 * open. Reads and history first fetch, then resolve the upstream commit from the current branch's
 * merge setting among the fetched advertised refs, and compare commit trees. Every public path
 * routes NGit, SSH and web failures through handle_git_error, which rewraps them as
 * VersionControlException, and DisconnectInternal closes both repositories and deletes the
 * temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Devart.SytaTor.VersionControl.Internals;
using Devart.Shell.Common.Utils;
using NGit;
using NGit.Api;
using NGit.Api.Errors;
using NGit.Diff;
using NGit.Dircache;
using NGit.Merge;
using NGit.Revwalk;
using NGit.Storage.File;
using NGit.Transport;
using NGit.Treewalk;
using Sharpen;
using JSchException = NSch.JSchException;

namespace Devart.SytaTor.VersionControl
{
    using Repository = NGit.Repository;
    /// <summary>
    /// Supplies the *Internal hooks of VersionControlClientBase; every hook that reads or writes
    /// files depends on open_repository, a clone or an init having set _repository first.
    /// </summary>
    public class GitClient : VersionControlClientBase
    {
        /// <summary>
        /// When false, CheckInInternal still stages and commits locally but skips the push, so
        /// nothing reaches the remote and no push rollback can occur.
        /// </summary>
        public bool WorkingOnline { get; set; }

        public GitClient(IRepositoryInfo repositoryInfo)
            : base(repositoryInfo)
        {
            WorkingOnline = true;
        }

        /// <summary>
        /// Null until open_repository, a clone, an init or the temporary fallback sets it; Reset
        /// and DisconnectInternal close it and set it back to null.
        /// </summary>
        private Repository _repository;

        /// <summary>
        /// A plain cast, so a RepositoryInfo of any other non-null type throws InvalidCastException
        /// on first use.
        /// </summary>
        private GitRepositoryInfo Info
        {
            get { return (GitRepositoryInfo)RepositoryInfo; }
        }

        /// <summary>
        /// Folder and repository created by ensure_temp_repository only to run commands when no
        /// working repository is open; DisconnectInternal closes the repository and deletes the
        /// folder recursively.
        /// </summary>
        private string _tempFolder = null;
        private Repository _bareRepoForFiles = null;

        /// <summary>
        /// Runs Git.Init in a fresh temporary directory on the first call and returns the same
        /// instance on every later call until DisconnectInternal clears it.
        /// </summary>
        private Repository ensure_temp_repository()
        {
            if (_bareRepoForFiles == null)
            {
                _tempFolder = VersionControlUtils.GetTempDirectory();
                var git = Git.Init()
                            .SetDirectory(new FilePath(_tempFolder))
                            .Call();
                _bareRepoForFiles = git.GetRepository();
            }
            return _bareRepoForFiles;
        }

        ///<summary>
        /// Extract security type from git url
        ///</summary>
        public static GitSecurityType ExtractSecurityProtocol(string url)
        {
            try
            {
                // A URL without a scheme gives an empty string here and so GitSecurityType.None;
                // the check uses Contains, so a scheme such as "git+ssh" counts as Ssh and "https"
                // counts as Http, with ssh tested first.
                var scheme = (new URIish(url).GetScheme() ?? "").ToLowerInvariant();
                if (scheme.Contains("ssh"))
                    return GitSecurityType.Ssh;
                if (scheme.Contains("http"))
                    return GitSecurityType.Http;

                return GitSecurityType.None;
            }
            catch
            {
                // Any parse failure from URIish is turned into Invalid instead of propagating.
                return GitSecurityType.Invalid;
            }
        }

        ///<summary>
        /// Return available user name and user email from repository,
        /// Also it return branch and server uri, when working local
        ///</summary>
        public void GetAvailableInfo(GitRepositoryInfo infoToFill)
        {
            // Only a local-only setup (no ServerUri) opens the working folder; with a ServerUri
            // and nothing open, values come from the scratch repository's configuration.
            if (Info.ServerUri == null && _repository == null && Info.LocalFolder != null)
                open_repository(Info.LocalFolder);

            var repository = _repository ?? ensure_temp_repository();
            var config = repository.GetConfig();
            // GetString returns null for an absent key, so missing user settings leave UserName or
            // Mail null.
            infoToFill.UserName = config.GetString("user", null, "name");
            infoToFill.Mail = config.GetString("user", null, "email");
            // Branch and ServerUri are filled only from a real working repository: remote.<r>.url
            // is read where r is branch.<branch>.remote, e.g. branch "master" with remote "origin"
            // reads remote.origin.url.
            if (_repository != null)
            {
                infoToFill.Branch = repository.GetBranch();
                var remote = repository.GetConfig().GetString("branch", infoToFill.Branch, "remote");
                if (!String.IsNullOrEmpty(remote))
                    infoToFill.ServerUri = repository.GetConfig().GetString("remote", remote, "url");
            }
        }

        /// <summary>
        /// Compares the open repository's Directory string with Info.LocalFolder using a
        /// case-sensitive culture comparison, closes it when they differ, then calls
        /// open_repository, which opens again only if _repository is now null.
        /// </summary>
        public void Reset()
        {
            if (_repository != null)
            {
                var dir = _repository.Directory.ToString();
                var requiredDir = Info.LocalFolder ?? "";
                if (String.Compare(dir, requiredDir) != 0)
                {
                    _repository.Close();
                    _repository = null;
                }

            }
            open_repository(Info.LocalFolder);
        }

        ///<summary>
        /// Get remote heads
        ///</summary>
        ///<returns>filled list of actual branch names</returns>
        ///<exception cref="VersionControlException"></exception>
        public List<string> GetRemoteHeads()
        {
            try
            {
                // With a ServerUri the heads come from ls-remote on the server; without one they
                // come from the branch sections of the local configuration.
                if (!String.IsNullOrEmpty(Info.ServerUri))
                {
                    ICollection<Ref> all_heads;
                    // The certificate handler scope is disposed right after the network call it
                    // wraps; the same pattern guards every fetch, clone, push and ls-remote below.
                    using (new UserInteractionHelper.CertificateAcceptHandler())
                        all_heads = Git.Wrap(_repository ?? ensure_temp_repository())
                                        .LsRemote()
                                        .Authenticate(Info)
                                        .SetRemote(Info.ServerUri)
                                        .SetTags(false)
                                        .SetHeads(true)
                                        .Call();

                    var remoteHeads = new List<string>();
                    foreach (var branch in all_heads)
                    {
                        // Keeps only the last path segment, so "refs/heads/feature/x" is reported
                        // as "x".
                        var arr = branch.GetName().Split('/');
                        remoteHeads.Add(arr[arr.Length - 1]);
                    }
                    return remoteHeads;
                }

                open_repository(Info.LocalFolder);
                var infoToFill = new List<string>();
                // Only branches with a [branch "name"] section in the config are listed, so a
                // local branch without tracking settings is absent.
                infoToFill.AddRange(_repository.GetConfig().GetSubsections("branch"));
                return infoToFill;
            }
            catch (Exception e)
            {
                // handle_git_error throws a VersionControlException for recognised Git, SSH and
                // web errors; for any other type it returns and the bare throw rethrows the
                // original exception.
                handle_git_error(e);
                throw;
            }
        }

        protected override void TestConnectionInternal()
        {
            // A connection test succeeds when listing heads succeeds; with no ServerUri this only
            // opens the local repository.
            this.GetRemoteHeads();
            base.TestConnectionInternal();
        }

        protected override void ConnectInternal()
        {
            // A remote configuration touches no disk on connect; the working folder is opened here
            // only for local-only setups.
            if (String.IsNullOrEmpty(Info.ServerUri))
                open_repository(Info.LocalFolder);
            base.ConnectInternal();
        }

        protected override void InitializeInternal()
        {
            try
            {
                // A remote configuration with nothing open falls through to cloning ServerUri into
                // LocalFolder below.
                if (_repository == null && String.IsNullOrEmpty(Info.ServerUri))
                    open_repository(Info.LocalFolder);
                Git git;
                using (new UserInteractionHelper.CertificateAcceptHandler())
                    git = _repository != null
                            ? Git.Wrap(_repository)
                            : Git.CloneRepository()
                                .Authenticate(Info)
                                .SetURI(Info.ServerUri)
                                .SetDirectory((FilePath)LocalFolder)
                                .Call();

                _repository = git.GetRepository();

                // if no remote, do seed
                if (!String.IsNullOrEmpty(Info.ServerUri) && GetRemoteHeads().Count == 0)
                    update_repository_configuration(false, true);

                // The branch comparison is case-insensitive, so "Master" against a current
                // "master" causes no checkout.
                if (!String.IsNullOrEmpty(Info.Branch) // if we should switch to other branch
                    && !Info.Branch.Equals(_repository.GetBranch(), StringComparison.InvariantCultureIgnoreCase)) // and it is not current
                {
                    var exists = false;

                    // A branch counts as existing when its name matches Info.Branch either bare or
                    // with the "refs/heads/" prefix, ignoring case.
                    foreach (var branch in git.BranchList().Call())
                        if (branch.GetName().Equals(Info.Branch, StringComparison.InvariantCultureIgnoreCase)
                            || branch.GetName().Equals("refs/heads/" + Info.Branch, StringComparison.InvariantCultureIgnoreCase))
                        {
                            exists = true;
                            break;
                        }
                    // The start point origin/<Branch> and TRACK upstream mode only matter when the
                    // branch is created; an existing branch is simply checked out.
                    var checkout = git
                        .Checkout()
                        .SetName(Info.Branch)
                        .SetUpstreamMode(CreateBranchCommand.SetupUpstreamMode.TRACK)
                        .SetStartPoint("origin/" + Info.Branch);
                    if (!exists)
                        checkout.SetCreateBranch(true);
                    checkout.Call();
                    // A newly created branch gets branch.<Branch>.remote = origin and merge =
                    // refs/heads/<Branch>, without rewriting the remote URL and without a commit.
                    if (!exists)
                        // if new branch, update config
                        update_repository_configuration(false, false);
                }

            }
            catch (Exception e)
            {
                handle_git_error(e);
                throw;
            }
            // Runs only when switching succeeded, because every caught exception is rethrown
            // above.
            base.InitializeInternal();
        }

        /// <summary>
        /// Pulls the upstream state into the working repository and returns the paths that changed
        /// between the HEAD trees before and after the merge.
        /// </summary>
        protected override string[] CheckOutInternal(string fileName, IRevision revision)
        {
            open_repository(null);
            try
            {
                var git = Git.Wrap(_repository);
                git.Status().Call();
                // Resolve gives null when HEAD has no commit yet; get_diff_between_trees treats
                // null as an empty tree, so every merged file is then reported.
                AnyObjectId prevTree = _repository.Resolve("HEAD^{tree}");

                FetchResult res;
                using (new UserInteractionHelper.CertificateAcceptHandler())
                    res = git.Fetch().Authenticate(Info).Call();

                git
                    .Merge()
                    .SetStrategy(MergeStrategy.THEIRS)
                    .Include(get_upstream_head(res))
                    .Call();

                AnyObjectId newTree = _repository.Resolve("HEAD^{tree}");
                var changedFiles = new List<string>();

                // The new path is reported for each entry, and the old path for deleted files,
                // whose new path is /dev/null rather than a real file name.
                foreach (var diff in get_diff_between_trees(prevTree, newTree))
                    changedFiles.Add(diff.GetChangeType() == DiffEntry.ChangeType.DELETE ? diff.GetOldPath() : diff.GetNewPath());

                return changedFiles.ToArray();
            }
            catch (Exception e)
            {
                handle_git_error(e);
                throw;
            }
        }

        /// <summary>
        /// Null means discard everything with a hard reset to HEAD; a list of paths is first
        /// unstaged by a path-limited reset and then overwritten from HEAD by a forced checkout, in
        /// that order, so both index and working file end at HEAD.
        /// </summary>
        protected override void RevertInternal(IEnumerable<string> filesToRevert = null)
        {
            Git git = null;
            try
            {
                open_repository(null);
                git = Git.Wrap(_repository);

                if (filesToRevert == null)
                    git
                        .Reset()
                        .SetRef("HEAD")
                        .SetMode(ResetCommand.ResetType.HARD)
                        .Call();
                else
                {
                    var resetCommand = git
                        .Reset()
                        .SetRef("HEAD");
                    var checkoutCommand = git
                        .Checkout()
                        .SetStartPoint("HEAD")
                        .SetForce(true);

                    foreach (var t in filesToRevert)
                    {
                        resetCommand.AddPath(t);
                        checkoutCommand.AddPath(t);
                    }

                    resetCommand.Call();
                    checkoutCommand.Call();
                }
            }
            catch (Exception e)
            {
                handle_git_error(e);
                throw;
            }
        }

        /// <summary>
        /// Derives from GitAPIException so a failed push both triggers the rollback in
        /// CheckInInternal and is rewrapped by handle_git_error like any other Git error.
        /// </summary>
        private class GitCommitError : GitAPIException
        {
            public GitCommitError(string _message)
                : base(_message)
            {
            }
        }

        /// <summary>
        /// Stages added files, commits every tracked change, pushes when online, and on any failure
        /// undoes the local commit or staging before reporting the error.
        /// </summary>
        protected override void CheckInInternal(IList<IRevisionItem> changeset, string comment)
        {
            DirCache added_results = null;
            RevCommit commited_result = null;
            Git git = null;
            try
            {
                open_repository(null);
                git = Git.Wrap(_repository);

                if (changeset != null)
                {
                    // Only File items marked Added are staged explicitly; edits and deletions of
                    // tracked files are picked up by SetAll(true) at commit time.
                    foreach (var item in changeset)
                        if (item.ItemType == RevisionItemType.File && item.ChangeType == ChangeType.Added)
                            added_results = git.Add()
                                .AddFilepattern(process_application_file_path(item.Path))
                                .Call() ?? added_results;
                }

                var commit = git.Commit();
                // Author and committer are set only when both name and mail are present; otherwise
                // NGit fills them from the repository configuration.
                if (!String.IsNullOrEmpty(Info.UserName) && !String.IsNullOrEmpty(Info.Mail))
                    commit.SetAuthor(Info.UserName, Info.Mail)
                        .SetCommitter(Info.UserName, Info.Mail);

                commited_result = commit
                    .SetAll(true)
                    .SetMessage(comment)
                    .Call();

                using (new UserInteractionHelper.CertificateAcceptHandler())
                    if (WorkingOnline)
                    {
                        var push_results = git.Push().Authenticate(Info).Call();
                        // Every ref update of every push result must report OK; any other status
                        // raises GitCommitError and sends control to the rollback.
                        foreach (var push_result in push_results)
                            foreach (var remote_ref_update in push_result.GetRemoteUpdates())
                                if (remote_ref_update.GetStatus() != RemoteRefUpdate.Status.OK)
                                    throw new GitCommitError("Push to the remote repository failed. Rolling back commit. Try to refresh");
                    }
            }
            catch (Exception e)
            {
                // Rollback: a mixed reset to HEAD~1 drops the local commit when one was made. When
                // only files were staged, a reset to HEAD unstages them. The working copy keeps
                // its changes. Both the commit and the add are undone when the push fails.
                try
                {
                    if (added_results != null || commited_result != null)
                        git.Reset()
                            .SetRef(commited_result == null ? "HEAD" : "HEAD~1")
                            .SetMode(ResetCommand.ResetType.MIXED)
                            .Call();
                }
                catch (Exception e1)
                {
                    // When the rollback itself fails, both the original and the rollback errors
                    // are passed on, giving a VersionControlAggregateException if both are
                    // recognised types.
                    handle_git_error(e, e1);
                    throw;
                }
                handle_git_error(e);
                throw;
            }
        }

        /// <summary>
        /// Lists the server's tags by ls-remote and wraps each as a Revision carrying only its last
        /// name segment, e.g. "refs/tags/v1.0" becomes "v1.0", with null items, message and author
        /// and DateTime.MinValue as date.
        /// </summary>
        private IRevision[] any_heads_revisions()
        {
            var result = new List<IRevision>();

            try
            {
                using (new UserInteractionHelper.CertificateAcceptHandler())
                    foreach (var tag in Git.Wrap(_repository ?? ensure_temp_repository())
                        .LsRemote()
                        .Authenticate(Info)
                        .SetRemote(Info.ServerUri)
                        .SetHeads(false)
                        .SetTags(true)
                        .Call())
                        result.Add(new Revision(tag.GetName().Split('/').Last(), null, null, DateTime.MinValue, null));
            }
            catch (Exception e)
            {
                handle_git_error(e);
                throw;
            }

            return result.ToArray();
        }

        /// <summary>
        /// Fetches, walks the log from the upstream head, and keeps each commit that touched
        /// fileName, following the name back through renames.
        /// </summary>
        protected override IRevision[] GetHistoryInternal(string fileName)
        {
            try
            {
                var fetchResult = ensure_valid_local_repository_with_remote_state();

                var git = Git.Wrap(_repository);
                fileName = process_application_file_path(fileName);
                var resultEnumerator = git.Log()
                                .Add(get_upstream_head(fetchResult))
                                .Call();

                var results = resultEnumerator.ToArray();

                var revisions = new List<IRevision>();

                for (int i = 0; i < results.Length; i++)
                {
                    // The log lists newest first, so each commit is compared with the next older
                    // entry; for C3, C2, C1 the diffs are C2→C3, C1→C2 and empty→C1, making every
                    // file of the oldest commit appear added.
                    var diff = get_diff_between_trees(i < results.Length - 1 ? results[i + 1].Tree : null, results[i].Tree);

                    // Pairs matching delete and add entries into RENAME entries, which
                    // filter_by_file_path needs to follow a renamed file.
                    var detector = new RenameDetector(_repository);
                    detector.AddAll(diff);
                    diff = detector.Compute();

                    var items = new List<IRevisionItem>();

                    foreach (var change in diff)
                        if (filter_by_file_path(change, ref fileName))
                            items.Add(create_revision_item_from_diff(change));
                    if (items.Count > 0)
                        revisions.Add(new Revision(results[i].Id.Name, items, results[i].GetFullMessage(), results[i].GetAuthorIdent().GetWhen().AddMinutes(results[i].GetAuthorIdent().GetTimeZoneOffset()), results[i].GetAuthorIdent().GetName()));
                }

                return revisions.ToArray();
            }
            catch (Exception e)
            {
                handle_git_error(e);
                throw;
            }
        }

        protected override void CreateFolderInternal(string path, string name, string comment)
        {
            // Git has no separately created folders in this client.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Listing subfolders is not offered by this client.
        /// </summary>
        protected override string[] GetSubfoldersInternal(string path)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes a revision's files into destinationPath, either exported from an existing
        /// repository or by turning the destination into a new repository that fetches and checks
        /// out.
        /// </summary>
        protected override void DownloadFilesInternal(string destinationPath, string revisionId)
        {
            if (!Directory.Exists(destinationPath))
                Directory.CreateDirectory(destinationPath);
            if (!Directory.Exists(destinationPath))
                throw new System.IO.DirectoryNotFoundException(destinationPath);
            try
            {
                // A local-only setup opens LocalFolder lazily here; with a ServerUri and nothing
                // open, the init branch below is taken.
                if (String.IsNullOrEmpty(Info.ServerUri)
                    && !String.IsNullOrEmpty(LocalFolder)
                    && this._repository == null)
                    open_repository(LocalFolder);
                if (_repository != null)
                {
                    using (new UserInteractionHelper.CertificateAcceptHandler())
                        Git.Wrap(_repository)
                            .Fetch()
                            .Authenticate(Info)
                            .Call();

                    // The default revision is "remotes/<remote>/<last merge segment>", e.g. branch
                    // master with remote origin and merge refs/heads/master gives
                    // "remotes/origin/master"; missing settings fall back to "origin" and the
                    // current branch name.
                    if (String.IsNullOrEmpty(revisionId))
                    {
                        var config = _repository.GetConfig();
                        var rbranch = config.GetString("branch", _repository.GetBranch(), "remote") ?? "origin";
                        var lastBranchNode = (config.GetString("branch", _repository.GetBranch(), "merge") ?? _repository.GetBranch()).Split('/').Last();
                        revisionId = "remotes" + "/" + rbranch + "/" + lastBranchNode;
                    }

                    // Exports plain files from the revision's tree; the destination does not
                    // become a checkout of this repository.
                    export_revision_to_path(revisionId, destinationPath);
                    return;
                }
                // With no repository, the destination itself becomes a new repository whose origin
                // points at ServerUri, and _repository keeps referring to it afterwards.
                _repository = Git.Init()
                    .SetDirectory((FilePath)destinationPath)
                    .Call().GetRepository();

                update_repository_configuration(true, false);
                using (new UserInteractionHelper.CertificateAcceptHandler())
                {
                    Git.Wrap(_repository)
                        .Fetch()
                        .Authenticate(Info)
                        .Call();

                    // A forced checkout creates Info.Branch, or "master", at revisionId or, when
                    // none is given, at FETCH_HEAD written by the preceding fetch.
                    Git.Wrap(_repository)
                        .Checkout()
                        .SetForce(true)
                        .SetStartPoint(revisionId ?? "FETCH_HEAD")
                        .SetName(Info.Branch ?? "master")
                        .SetCreateBranch(true)
                        .Call();
                }
            }
            catch (Exception e)
            {
                handle_git_error(e);
                throw;
            }
        }

        /// <summary>
        /// Closes the working and scratch repositories and deletes the scratch folder;
        /// base.DisconnectInternal runs only when that succeeded.
        /// </summary>
        protected override void DisconnectInternal()
        {
            try
            {
                if (_repository != null)
                {
                    _repository.Close();
                    _repository = null;
                }
                if (_bareRepoForFiles != null)
                {
                    _bareRepoForFiles.Close();
                    _bareRepoForFiles = null;
                    Directory.Delete(_tempFolder, true);
                }
            }
            catch (Exception e)
            {
                handle_git_error(e);
                throw;
            }
            base.DisconnectInternal();
        }

        /// <summary>
        /// Returns the text of one file as stored in a given revision, or in the freshly fetched
        /// upstream head when revisionId is null.
        /// </summary>
        protected override string GetFileTextInternal(string path, string revisionId)
        {
            try
            {
                var store_data = ensure_valid_local_repository_with_remote_state();
                // process filename
                path = process_application_file_path(path);

                // Resolve accepts any revision expression, such as a commit id or a ref name; a
                // null revisionId uses the upstream head from the fetch just done.
                AnyObjectId db_store_data = revisionId != null ? _repository.Resolve(revisionId) : get_upstream_head(store_data);
                var revWalk = new RevWalk(_repository);
                using (revWalk)
                {
                    var tree = revWalk.ParseCommit(db_store_data).Tree;
                    // ForPath gives null when the path is absent from that tree, which is reported
                    // as a missing item.
                    var wlk = TreeWalk.ForPath(_repository, path, tree);
                    if (wlk == null)
                        throw new RevisionItemNotFoundException(string.Format(CultureInfo.CurrentCulture, "Cannot find item '{0}' in revision '{1}'", path, revisionId));
                    var objId = wlk.GetObjectId(0);
                    // StreamReader decodes as UTF-8 unless a byte order mark indicates another
                    // encoding.
                    return new StreamReader(new MemoryStream(_repository.Open(objId).GetBytes())).ReadToEnd();
                }
            }
            catch (Exception e)
            {
                handle_git_error(e);
                throw;
            }
        }

        protected override bool PingInternal()
        {
            // Always reports success without contacting the repository or server.
            return true;
        }

        // temp repository control
        private FetchResult ensure_valid_local_repository_with_remote_state()
        {
            try
            {
                open_repository(String.IsNullOrEmpty(Info.ServerUri) ? LocalFolder : null);
            }
            catch (VersionControlException)
            {
                // A local-only setup has no remote to fall back to, so failing to open the folder
                // is fatal.
                if (String.IsNullOrEmpty(Info.ServerUri))
                    throw;
                // try to initiate temp repository, if necessary
                if (_repository == null && !String.IsNullOrEmpty(Info.ServerUri))
                {
                    var tempGit = Git.Init()
                        .SetDirectory((FilePath)VersionControlUtils.GetTempDirectory())
                        .Call();
                    _repository = tempGit.GetRepository();
                    // The temporary repository gets origin set to ServerUri so the fetch below has
                    // a remote to read.
                    update_repository_configuration(true, false);
                }
            }

            var git = Git.Wrap(_repository);
            using (new UserInteractionHelper.CertificateAcceptHandler())
                return git.Fetch().Authenticate(Info).Call();

        }

        /// <summary>
        /// Writes the origin remote when asked, always writes branch tracking settings and saves
        /// them; with doCommit it also creates and force-pushes an "Initialization" commit.
        /// </summary>
        private void update_repository_configuration(bool withRemote, bool doCommit)
        {
            var git = Git.Wrap(_repository);
            var repositoryConfig = _repository.GetConfig();

            // Tracking is written for Info.Branch or else the current branch, but merge names
            // Info.Branch or "master", e.g. current branch "dev" with no Info.Branch gives
            // branch.dev.merge = refs/heads/master.
            var branch = Info.Branch ?? _repository.GetBranch();
            if (withRemote)
            {
                repositoryConfig.SetString("remote", "origin", "url", Info.ServerUri);
                repositoryConfig.SetString("remote", "origin", "fetch", "+refs/heads/*:refs/remotes/origin/*");
            }

            repositoryConfig.SetString("branch", branch, "remote", "origin");
            repositoryConfig.SetString("branch", branch, "merge", "refs/heads/" + (Info.Branch ?? "master"));

            // Saving persists the settings to the config file before any fetch, push or
            // get_upstream_head reads them.
            repositoryConfig.Save();

            if (doCommit)
            {
                // The placeholder file in LocalFolder gives the initial commit content, and the
                // forced push of all branches seeds the empty remote.
                File.WriteAllText(Path.Combine(LocalFolder, "dummy.tmp"), "dummy");
                git.Add().AddFilepattern("dummy.tmp").Call();
                var commit = git.Commit();
                if (!String.IsNullOrEmpty(Info.UserName) && !String.IsNullOrEmpty(Info.Mail))
                    commit.SetAuthor(Info.UserName, Info.Mail);
                commit.SetAll(true)
                    .SetMessage("Initialization")
                    .Call();

                git
                    .Push()
                    .SetRemote("origin")
                    .Authenticate(Info)
                    .SetForce(true)
                    .SetPushAll()
                    .Call();
            }
        }

        /// <summary>
        /// Writes every blob of a revision's tree below path, creating directories for trees and
        /// submodule links.
        /// </summary>
        private void export_revision_to_path(string revisionId, string path)
        {
            // let's print out all recursively
            var tw = new TreeWalk(_repository);
            var rw = new RevWalk(tw.ObjectReader);
            try
            {
                var id = new MutableObjectId();
                var reader = tw.ObjectReader;
                // The "^{tree}" suffix peels a commit or tag expression down to its tree.
                var fixUrlRevisionId = _repository.Resolve(revisionId + "^{tree}");
                tw.Reset(rw.ParseTree(fixUrlRevisionId));
                while (tw.Next())
                {
                    var currentFile = tw.PathString;
                    var currentFileMode = tw.GetFileMode(0);
                    if (tw.IsSubtree)
                        tw.EnterSubtree();
                    if (currentFileMode == NGit.FileMode.GITLINK)
                        currentFileMode = NGit.FileMode.TREE;
                    if (currentFileMode == NGit.FileMode.TREE)
                    {
                        if (!Directory.Exists(Path.Combine(path, currentFile)))
                            Directory.CreateDirectory(Path.Combine(path, currentFile));
                        continue;
                    }
                    tw.GetObjectId(id, 0);
                    var loader = reader.Open(id);
                    // Only content is written; file mode bits from the tree are not applied.
                    File.WriteAllBytes(Path.Combine(path, currentFile), loader.GetBytes());
                }
            }
            finally
            {
                rw.Release();
                tw.Release();
            }
        }

        /// <summary>
        /// Reads branch.&lt;current&gt;.merge and finds it among the refs advertised by the fetch,
        /// first as written and then with "refs/heads/" prepended, so both "refs/heads/master" and
        /// "master" resolve.
        /// </summary>
        private AnyObjectId get_upstream_head(FetchResult fetchResult)
        {
            var mergeBranchName = _repository.GetConfig().GetString(ConfigConstants.CONFIG_BRANCH_SECTION, _repository.GetBranch(), ConfigConstants.CONFIG_KEY_MERGE);
            if (String.IsNullOrEmpty(mergeBranchName))
                throw new VersionControlException("No upstream branch for: " + _repository.GetBranch());
            var advertisedRef = fetchResult.GetAdvertisedRef(mergeBranchName)
                      ?? fetchResult.GetAdvertisedRef(Constants.R_HEADS + mergeBranchName);

            if (advertisedRef == null)
                throw new VersionControlException("Could not resolve ref: " + mergeBranchName);

            return advertisedRef.GetObjectId();
        }

        /// <summary>
        /// Wraps each exception in a VersionControlException whose message joins its own and all
        /// inner messages line by line; if any exception is not a recognised type it returns
        /// without throwing, leaving the caller's rethrow to pass the original on.
        /// </summary>
        private static void handle_git_error(Exception e, params Exception[] others)
        {
            var exceptions_array = new VersionControlException[others.Length + 1];
            var i = 0;
            foreach (var ex1 in new[] { e }.Concat(others))
                if (ex1 is GitAPIException
                    || ex1 is GitException
                    || ex1 is JSchException
                    || ex1 is JGitInternalException
                    || ex1 is RuntimeException
                    || ex1 is WebException
                    )
                    exceptions_array[i++] = new VersionControlException(collect_exception_messages(ex1).Aggregate((result, message) => result + Environment.NewLine + message), ex1);
                else
                    return;

            // A single recognised error is thrown as is; several, as in the commit rollback, are
            // thrown together as an aggregate.
            if (exceptions_array.Length == 1)
                throw exceptions_array[0];
            throw new VersionControlAggregateException(exceptions_array, null);
        }

        /// <summary>
        /// Recursively lists messages from outer to inner, e.g. an exception "push failed" with
        /// inner "auth denied" yields both in that order.
        /// </summary>
        private static IEnumerable<string> collect_exception_messages(Exception e)
        {
            if (e == null)
                return new string[0];
            return new[] { e.Message }.Concat(collect_exception_messages(e.InnerException));
        }

        // file and revision routines
        private IList<DiffEntry> get_diff_between_trees(AnyObjectId prevTree, AnyObjectId newTree)
        {
            var reader = _repository.NewObjectReader();
            try
            {
                AbstractTreeIterator prevTreeIter;
                if (prevTree != null)
                {
                    var parser = new CanonicalTreeParser();
                    parser.Reset(reader, prevTree);
                    prevTreeIter = parser;
                }
                else
                    prevTreeIter = new EmptyTreeIterator();
                AbstractTreeIterator newTreeIter;
                if (newTree != null)
                {
                    var parser = new CanonicalTreeParser();
                    parser.Reset(reader, newTree);
                    newTreeIter = parser;
                }
                else
                    newTreeIter = new EmptyTreeIterator();
                // Passing both trees makes the diff compare the two commits rather than the index
                // or working folder; the reader is released only after Call has finished.
                return new Git(_repository).Diff().SetNewTree(newTreeIter).SetOldTree(prevTreeIter).Call();
            }
            finally
            {
                reader.Release();
            }
        }

        /// <summary>
        /// Turns an application path into the repository-relative, forward-slash form used in
        /// trees, e.g. "src\\a.sql" becomes "src/a.sql" and "./x" becomes "x"; null or empty is
        /// returned unchanged.
        /// </summary>
        private string process_application_file_path(string fileName)
        {
            if (!String.IsNullOrEmpty(fileName))
            {
                // if path is rooted, we need to convert to relative path, as well, as unix style
                if (Path.IsPathRooted(fileName))
                    fileName = FileUtils.EvaluateRelativePath(_repository.Directory.GetAbsolutePath(), fileName);
                fileName = fileName.Replace('\\', '/');
                // remove leading dot
                if (fileName.StartsWith("./"))
                    fileName = fileName.Substring(2);
            }
            return fileName;
        }

        /// <summary>
        /// Matches when the new path starts with fileName ignoring case; an empty filter matches
        /// everything, and deletions, whose new path is /dev/null, do not match a non-empty filter.
        /// </summary>
        private bool filter_by_file_path(DiffEntry diff, ref string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
                return true;

            // The lowered name is written back through ref, so later calls compare against the
            // lowercase form.
            fileName = fileName.ToLowerInvariant();
            if (diff.GetNewPath().ToLowerInvariant().StartsWith(fileName))
            {
                // Only a rename whose new path equals the filter exactly switches the filter to
                // the old path for older commits.
                if (diff.GetChangeType() == DiffEntry.ChangeType.RENAME
                    && diff.GetNewPath().ToLowerInvariant() == fileName)
                    fileName = diff.GetOldPath().ToLowerInvariant();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps NGit change types to the client's types, counting a copy as Added and treating any
        /// unlisted type as Edited.
        /// </summary>
        private IRevisionItem create_revision_item_from_diff(DiffEntry diff)
        {
            var changeType = ChangeType.Edited;
            var gitChangeType = diff.GetChangeType();
            switch (gitChangeType)
            {
                case DiffEntry.ChangeType.ADD:
                case DiffEntry.ChangeType.COPY:
                    changeType = ChangeType.Added;
                    break;
                case DiffEntry.ChangeType.DELETE:
                    changeType = ChangeType.Deleted;
                    break;
                case DiffEntry.ChangeType.MODIFY:
                    changeType = ChangeType.Edited;
                    break;
                case DiffEntry.ChangeType.RENAME:
                    changeType = ChangeType.Renamed;
                    break;
            }

            // The reported path is the old path for deletions and the new path otherwise, and the
            // old path is always passed as well.
            return new RevisionItem(RevisionItemType.File, changeType, gitChangeType.ToString(), changeType == ChangeType.Deleted ? diff.GetOldPath() : diff.GetNewPath(), diff.GetOldPath());
        }

        //connection stub
        private void open_repository(string var_path = null)
        {
            var path = var_path;
            if (String.IsNullOrEmpty(path))
                path = LocalFolder;
            if (String.IsNullOrEmpty(path))
                throw new VersionControlException("Operation requires local folder");
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            if (!Directory.Exists(path))
                throw new VersionControlException("Cannot create folder");

            try
            {
                if (_repository == null)
                {
                    _repository = new FileRepositoryBuilder()
                        .FindGitDir((FilePath)path)
                        .ReadEnvironment()
                        .Build();
                }
            }
            catch
            {
                // Any failure while building the repository becomes a VersionControlException,
                // which lets ensure_valid_local_repository_with_remote_state fall back to a
                // temporary repository.
                throw new VersionControlException("Cannot open local repository");
            }
        }
    }
}
