/*
 * Maps Subversion paths rooted at "$" to and from component lists, relative to the repository's
 * remote folder. SplitPath removes the remote folder's components from the front of a split path.
 * CombinePaths reinserts them for Server and Depot output, so a split followed by a combine of
 * either type rebuilds the full path. Client output is combined without them.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.VersionControl
{
    internal class SvnPath : VersionControlPath
    {
        #region Fields

        private SvnRepositoryInfo repositoryInfo;

        #endregion Fields

        #region Constructors

        public SvnPath(IRepositoryInfo repositoryInfo, string localFolder)
            : base(localFolder)
        {
            // The cast below depends on the info being an SvnRepositoryInfo, which Guard checks
            // first.
            Guard.CheckObjectType<SvnRepositoryInfo>(repositoryInfo);

            this.RepositoryInfo = (SvnRepositoryInfo)repositoryInfo;
        }

        #endregion Constructors

        #region Properties

        private SvnRepositoryInfo RepositoryInfo
        {
            get { return this.repositoryInfo; }
            set { this.repositoryInfo = value; }
        }

        #endregion Properties

        #region Methods

        private List<string> GetRemoteFolderRange()
        {
            // The remote folder is split with the same "$" root and separators as paths, so its
            // components line up with those that TrimStartPaths compares against.
            return VersionControlPath.SplitPath(this.RepositoryInfo.RemoteFolder, this.RepositoryInfo.ServerUri, this.LocalFolder, "$", "/", "\\");
        }

        public override IList<string> SplitPath(string path)
        {
            return VersionControlPath.TrimStartPaths(VersionControlPath.SplitPath(path, this.RepositoryInfo.ServerUri, this.LocalFolder, "$", "/", "\\"), this.GetRemoteFolderRange());
        }

        public override string CombinePaths(IEnumerable<string> paths, RepositoryPathType pathType)
        {
            // A null sequence becomes an empty list. Copying to a new list lets the remote-folder
            // components be inserted without changing the caller's sequence.
            List<string> pathList = paths == null ? new List<string>() : paths.ToList();

            if (pathType == RepositoryPathType.Server || pathType == RepositoryPathType.Depot)
            {
                // The remote-folder components go in front of the relative components; Client
                // output is left relative.
                pathList.InsertRange(0, this.GetRemoteFolderRange());
            }

            return VersionControlPath.CombinePaths(pathList, this.RepositoryInfo.ServerUri, this.LocalFolder, "$", "/", pathType);
        }

        #endregion Methods
    }
}
