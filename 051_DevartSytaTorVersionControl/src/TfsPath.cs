/*
 * Maps TFS paths rooted at "$" to and from component lists relative to the repository's remote
 * folder. SplitPath trims the remote folder's components off the front, and CombinePaths puts them
 * back for Server and Depot output. An empty Depot request yields the bare root "$/". Every call
 * passes the server URI and local folder through to the shared VersionControlPath helpers.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.VersionControl
{
    internal class TfsPath : VersionControlPath
    {
        #region Fields

        private TfsRepositoryInfo repositoryInfo;

        #endregion

        #region Constructors

        public TfsPath(IRepositoryInfo repositoryInfo, string localFolder)
            : base(localFolder)
        {
            // The cast below is only valid for a TfsRepositoryInfo, which Guard checks first.
            Guard.CheckObjectType<TfsRepositoryInfo>(repositoryInfo);

            this.RepositoryInfo = (TfsRepositoryInfo)repositoryInfo;
        }

        #endregion

        #region Properties

        private TfsRepositoryInfo RepositoryInfo
        {
            get { return this.repositoryInfo; }
            set { this.repositoryInfo = value; }
        }

        #endregion

        #region Methods

        private List<string> GetRemoteFolderRange()
        {
            // Reads the backing field directly, which holds the same object as the RepositoryInfo
            // property. Splitting with "$" and both separators makes these components comparable
            // with those of split paths.
            return VersionControlPath.SplitPath(this.repositoryInfo.RemoteFolder, this.RepositoryInfo.ServerUri, this.LocalFolder, "$", "/", "\\");
        }

        public override IList<string> SplitPath(string path)
        {
            // The remote-folder components are removed from the front, so the returned list is
            // relative to the remote folder.
            return VersionControlPath.TrimStartPaths(VersionControlPath.SplitPath(path, this.RepositoryInfo.ServerUri, this.LocalFolder, "$", "/", "\\"), this.GetRemoteFolderRange());
        }

        public override string CombinePaths(IEnumerable<string> paths, RepositoryPathType pathType)
        {
            // A null input is treated as no components; the copy keeps the caller's sequence
            // unmodified by the insertion below.
            List<string> pathList = (paths == null) ? new List<string>() : paths.ToList();

            if (pathType == RepositoryPathType.Server || pathType == RepositoryPathType.Depot)
            {
                pathList.InsertRange(0, this.GetRemoteFolderRange());
            }

            // When both the paths and the remote-folder range are empty, a Depot request returns
            // the root "$/" directly instead of delegating.
            if (pathList.Count == 0 && pathType == RepositoryPathType.Depot)
            {
                return "$/";
            }

            return VersionControlPath.CombinePaths(pathList, this.RepositoryInfo.ServerUri, this.LocalFolder, "$", "/", pathType);
        }

        #endregion
    }
}
