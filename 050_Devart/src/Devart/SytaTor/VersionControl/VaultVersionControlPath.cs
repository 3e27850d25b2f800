/*
 * Maps Vault paths. The server part is the host and port (Authority) of ServerUri, or empty when
 * ServerUri is null. The repository root part is "$", and the separator comes from Engine. A
 * leading "$" part is dropped on split and added back for server-relative and backward-relative
 * results.
 */
using System.Collections.Generic;

using Devart.SytaTor.VersionControl.VaultProxy;

namespace Devart.SytaTor.VersionControl
{
    internal class VaultVersionControlPath : VersionControlPath
    {
        private readonly VaultRepositoryInfo m_repositoryInfo;

        public VaultVersionControlPath(IRepositoryInfo versionControlRepositoryInfo, string localFolder) :
            base(localFolder)
        {
            Guard.CheckObjectType<VaultRepositoryInfo>(versionControlRepositoryInfo);

            m_repositoryInfo = (VaultRepositoryInfo)versionControlRepositoryInfo;
        }

        public override IList<string> SplitPath(string path)
        {
            return SplitPath(path, m_repositoryInfo.ServerUri == null ? "" : m_repositoryInfo.ServerUri.Authority, LocalFolder, "$", Engine.DirectorySepatator, @"\");
        }

        public override string CombinePaths(IEnumerable<string> parts, RepositoryPathType type)
        {
            return CombinePaths(parts, m_repositoryInfo.ServerUri == null ? "" : m_repositoryInfo.ServerUri.Authority, LocalFolder, "$", Engine.DirectorySepatator, type);
        }
    }
}
