namespace Devart.SytaTor.VersionControl
{
    using System.Collections.Generic;

    using Devart.SytaTor.VersionControl.VaultProxy;

    // VaultPath is a representation of a path in the Vault version control system 
    // (path with repository specific prefix + optional local folder)
    internal class VaultPath : VersionControlPath
    {
        private VaultRepositoryInfo repositoryInfo;

        public VaultPath(IRepositoryInfo repositoryInfo, string localFolder)
            : base(localFolder)
        {
            // The cast below relies on this check; any other IRepositoryInfo implementation is
            // rejected here.
            Guard.CheckObjectType<VaultRepositoryInfo>(repositoryInfo);
            this.repositoryInfo = (VaultRepositoryInfo)repositoryInfo;
        }

        // The function supports paths with or without the leading '$'.
        // Example: '$/localhost@db3/Users/testproject/RClient/addinAutotest' 
        // ->  ["localhost@db3", "Users", "testproject", "RClient", "addinAutotest"]
        public override IList<string> SplitPath(string path)
        {
            // A null ServerUri is passed as an empty authority, so paths still split when no
            // server is set.
            string serverAuthority = this.repositoryInfo.ServerUri == null ? "" : this.repositoryInfo.ServerUri.Authority;
            return SplitPath(path, serverAuthority, LocalFolder, "$", Engine.DirectorySepatator, "\\");
        }

        public override string CombinePaths(IEnumerable<string> paths, RepositoryPathType pathType)
        {
            // Same null rule as SplitPath, so splitting and combining use the same authority and
            // stay symmetric.
            string serverAuthority = this.repositoryInfo.ServerUri == null ? "" : this.repositoryInfo.ServerUri.Authority;
            return CombinePaths(paths, serverAuthority, LocalFolder, "$", Engine.DirectorySepatator, pathType);
        }
    }
}
