/*
 * Converts Mercurial paths between component lists and joined strings through the shared
 * VersionControlPath helpers. Each call uses this repository's server URI and local folder, with
 * no root marker, and joins with "/". Depot output is produced as Client output.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.VersionControl
{
    internal class MercurialPath : VersionControlPath
    {
        #region Fields

        private MercurialRepositoryInfo repositoryInfo;

        #endregion Fields

        #region Constructors

        public MercurialPath(IRepositoryInfo repositoryInfo, string localFolder)
            : base(localFolder)
        {
            // The cast on the next line depends on this check that the info is a
            // MercurialRepositoryInfo.
            Guard.CheckObjectType<MercurialRepositoryInfo>(repositoryInfo);

            this.RepositoryInfo = (MercurialRepositoryInfo)repositoryInfo;
        }

        #endregion Constructors

        #region Properties

        private MercurialRepositoryInfo RepositoryInfo
        {
            get { return this.repositoryInfo; }
            set { this.repositoryInfo = value; }
        }

        #endregion Properties

        #region Methods

        public override IList<string> SplitPath(string path)
        {
            // Both "/" and "\\" are handed to the splitter, but only "/" is used when combining. A
            // "\\"-separated input therefore comes back "/"-joined after a split and combine.
            return VersionControlPath.SplitPath(path, this.RepositoryInfo.ServerUri, this.LocalFolder, string.Empty,
                                            "/",
                                            "\\");
        }

        public override string CombinePaths(IEnumerable<string> paths, RepositoryPathType pathType)
        {
            // Depot is mapped to Client before the call, so asking for a Depot path gives the same
            // string as asking for a Client path.
            return VersionControlPath.CombinePaths(paths, this.RepositoryInfo.ServerUri, this.LocalFolder, string.Empty,
                                        "/",
                                        pathType != RepositoryPathType.Depot ? pathType : RepositoryPathType.Client);
        }

        #endregion Methods
    }
}
