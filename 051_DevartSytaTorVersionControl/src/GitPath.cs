/*
 * Converts Git paths between component lists and joined strings by delegating to the shared
 * VersionControlPath helpers. Each call passes this repository's server URI, the local folder, an
 * empty root marker and "/" as the joining separator. A Depot request is combined exactly as a
 * Client one.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.VersionControl
{
    internal class GitPath : VersionControlPath
    {
        #region Fields

        private GitRepositoryInfo repositoryInfo;

        #endregion Fields

        #region Constructors

        public GitPath(IRepositoryInfo repositoryInfo, string localFolder)
            : base(localFolder)
        {
            // Guard checks the concrete type before the cast below, which relies on the argument
            // being a GitRepositoryInfo.
            Guard.CheckObjectType<GitRepositoryInfo>(repositoryInfo);

            this.RepositoryInfo = (GitRepositoryInfo)repositoryInfo;
        }

        #endregion Constructors

        #region Properties

        private GitRepositoryInfo RepositoryInfo
        {
            get { return this.repositoryInfo; }
            set { this.repositoryInfo = value; }
        }

        #endregion Properties

        #region Methods

        public override IList<string> SplitPath(string path)
        {
            // Splitting is given both "/" and "\\", while CombinePaths below is given only "/".
            // The empty string is the root marker; Svn and Tfs pass "$" here instead.
            return VersionControlPath.SplitPath(path, this.RepositoryInfo.ServerUri, this.LocalFolder, string.Empty,
                                            "/",
                                            "\\");
        }

        public override string CombinePaths(IEnumerable<string> paths, RepositoryPathType pathType)
        {
            // The path type is remapped before delegation: Depot becomes Client, while Client and
            // Server pass through unchanged.
            return VersionControlPath.CombinePaths(paths, this.RepositoryInfo.ServerUri, this.LocalFolder, string.Empty,
                                        "/",
                                        pathType != RepositoryPathType.Depot ? pathType : RepositoryPathType.Client);
        }

        #endregion Methods
    }
}
