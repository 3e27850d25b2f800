/*
 * Adapts a Git repository in a local folder to the version-control client base class by turning
 * each internal operation into calls on a Repository object. The repository is created in
 * ValidateAndInit, and ConnectInternal runs that before the base connect, so every other operation
 * expects a connect to have happened first. A check-in stages, commits and pushes, and on failure
 * it resets the local state before rethrowing. Repository errors leave as VersionControlException,
 * and the FileNotFound error code raised while reading or downloading becomes
 * RevisionItemNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using System.Threading;
using System.IO;

namespace Devart.SytaTor.VersionControl.Clients.Git
{
    public class GitClient : VersionControlClientBase, IBranchSupportedClient
    {
        /// <summary>
        /// Null until ValidateAndInit runs, so any member that reads it, GetBranchAsync included,
        /// throws NullReferenceException before that.
        /// </summary>
        Repository repository;
        readonly GitRepositoryInfo info;

        public GitClient(IRepositoryInfo repositoryInfo)
            : base(repositoryInfo)
        {
            // The cast throws InvalidCastException for any other IRepositoryInfo, so only Git
            // repository settings can build this client.
            info = (GitRepositoryInfo)repositoryInfo;
        }

        public async Task<string> GetBranchAsync(CancellationToken cancellation)
        {
            // Only RepositoryException is wrapped as VersionControlException; any other exception
            // passes through unchanged.
            try
            {
                return await repository.GetBranch(cancellation);
            }
            catch (Exception e) when (e is RepositoryException)
            {
                throw new VersionControlException(e);
            }
        }

        public static bool IsGitFound => Util.IsGitFound();

        public override bool IsSupported(IRepositoryInfo info)
        {
            var gitInfo = (GitRepositoryInfo)info;
            // A Git client also needs a non-empty LocalFolder; for non-Git info the cast above
            // throws rather than returning false.
            return base.IsSupported(gitInfo) && !(string.IsNullOrEmpty(gitInfo.LocalFolder));
        }

        public void ValidateAndInit()
        {
            // Checked first so that a missing folder reports its own message instead of whatever
            // the Repository constructor would raise.
            if (!Directory.Exists(info.LocalFolder))
                throw new VersionControlException(SourceControlSR.ErrorGitLocationNotFound);

            try
            {
                repository = new Repository(info.LocalFolder);
            }
            catch (Exception e) when (e is RepositoryException)
            {
                throw new VersionControlException(e);
            }
        }

        protected override async Task ConnectInternal(CancellationToken cancellation)
        {
            // Order matters: a missing or invalid folder fails here, before base.ConnectInternal
            // runs.
            ValidateAndInit();
            await base.ConnectInternal(cancellation);
        }

        protected override async Task CheckInInternal(CancellationToken token, IList<IRevisionItem> changeset, string comment)
        {
            // Tells the rollback how far back to reset, because once the commit has succeeded a
            // later push failure must also undo that commit.
            bool commited = false;
            try
            {
                // With items, only file entries are staged, each by its path and, for renames, by
                // its old path as well; a null or empty changeset stages everything through the
                // "**" pattern.
                if (changeset?.Count > 0)
                {
                    var files = from item in changeset
                                where item.ItemType == RevisionItemType.File
                                from path in GetPaths(item)
                                select path;

                    await repository.Add(token, files);
                }
                else
                {
                    await repository.Add(token, "**");
                }

                await repository.Commit(token, comment);
                commited = true;

                await repository.Push(token);
            }
            catch (Exception e)
            {
                // Non-null only when the failure came from the repository, in which case callers
                // see the wrapped form.
                VersionControlException commitException = null;

                if (e is RepositoryException)
                    commitException = new VersionControlException(e);

                try
                {
                    // Example: the push fails after the commit, so commited is true and the reset
                    // targets head~1, dropping the new local commit; a failure in Add or Commit
                    // resets to head.
                    await repository.Reset(token, true, true, commited ? "head~1" : "head");
                }
                catch (Exception resetException)
                {
                    if (resetException is RepositoryException)
                        resetException = new VersionControlException(resetException);

                    // If the rollback also fails, both errors surface together, with the original
                    // first and wrapped when it was a repository error.
                    throw new AggregateException(commitException ?? e, resetException);
                }
                if (commitException != null)
                    throw commitException;

                // A non-repository failure is rethrown with its original stack once the rollback
                // has succeeded.
                throw;
            }
        }

        /// <summary>
        /// Yields one path, or two for a rename, so that both the old and the new location are
        /// staged.
        /// </summary>
        static IEnumerable<string> GetPaths(IRevisionItem item)
        {
            yield return item.Path;
            if (item.ChangeType == ChangeType.Rename)
                yield return item.OldPath;
        }

        protected override async Task<string[]> CheckOutInternal(CancellationToken token, string fileName, IRevision revision)
        {
            // Only a full update of the working copy is supported; asking for a single file or a
            // specific revision throws.
            if (fileName != null || revision != null)
                throw new NotSupportedException();

            // The head is read before Fetch, so Pull receives the position the local branch had
            // before the update; the returned array is whatever Pull reports.
            var oldHead = await repository.GetHead(token);

            await repository.Fetch(token);
            var pulled = await repository.Pull(token, oldHead, null);
            return pulled;
        }

        protected override async Task<string> GetFileTextInternal(CancellationToken token, string path, string revisionId = null)
        {
            // Only the FileNotFound code is mapped to RevisionItemNotFoundException; other
            // repository errors propagate unchanged from here.
            try
            {
                return await repository.GetFileText(token, path, revisionId);
            }
            catch (RepositoryException e) when (e.GetErrorCode() == GitErrorCode.FileNotFound)
            {
                throw new RevisionItemNotFoundException(e.Message, e);
            }
        }

        protected override async Task DownloadFilesInternal(CancellationToken cancellation, string destinationPath, string revisionId)
        {
            try
            {
                // Fetch runs only when no revision id is given; with an id, Save works from what
                // is already local.
                if (string.IsNullOrEmpty(revisionId))
                    await repository.Fetch(cancellation);

                await repository.Save(cancellation, revisionId, destinationPath, null);
            }
            catch (RepositoryException e) when (e.GetErrorCode() == GitErrorCode.FileNotFound)
            {
                throw new RevisionItemNotFoundException(e.Message, e);
            }
        }

        protected override async Task<string> DownloadFileInternal(CancellationToken cancellation, string destinationPath, string revisionId, string fileName)
        {
            await repository.Save(cancellation, revisionId, destinationPath, fileName);
            return string.IsNullOrEmpty(fileName) ? null : Path.Combine(destinationPath, fileName);
        }

        protected override async Task<string[]> GetFileNamesInternal(CancellationToken token, string path, string revisionId)
        {
            // Unlike DownloadFilesInternal, only null triggers a fetch; an empty string goes to Ls
            // without fetching.
            if (revisionId == null)
                await repository.Fetch(token);

            var files = await repository.Ls(token, path, revisionId);
            return files;
        }

        protected override async Task<IRevision[]> GetHistoryInternal(CancellationToken token, IEnumerable<string> fileNames)
        {
            // Fetches on every call before reading the log for the given file names.
            await repository.Fetch(token);

            var changes = await repository.Log(token, 0, 200, fileNames);
            var revisions = changes.ToArray();
            return revisions;
        }

        protected override async Task DescribeChangesetInternal(CancellationToken token, IRevision revision)
        {
            // The cast accepts only the Revision type, and the passed object itself is filled with
            // the changeset and comment returned by Log.
            var revisionProxy = (Revision)revision;
            var changeset = await repository.Log(token, revision.RevisionId);
            revisionProxy.Changeset = changeset.Changeset;
            revisionProxy.Comment = changeset.Comment;
        }

        protected override Task RevertInternal(CancellationToken token, IEnumerable<string> filesToRevert)
        {
            // filesToRevert is not passed on; the reset uses the same flags as the check-in
            // rollback, with a null target.
            return repository.Reset(token, true, true, null);
        }

        protected override void ThrowWrappedException(Exception e)
        {
            // Repository errors become VersionControlException; everything else goes to the base
            // handling.
            if (e is RepositoryException)
                throw new VersionControlException(e);

            base.ThrowWrappedException(e);
        }
    }
}
