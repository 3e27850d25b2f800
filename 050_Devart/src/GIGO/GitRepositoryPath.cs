/*
 * Adapts the shared z2OQ path helpers to a Git repository; unlike the command-line and Mercurial
 * variants, it passes an empty base to them.
 */
namespace GIGO
{
    internal class GitRepositoryPath : z2OQ
    {
        public GitRepositoryPath(Devart.SytaTor.VersionControl.IRepositoryInfo repositoryInfo, string localFolder) : base(localFolder)
        {
            // Checks that the info is a GitRepositoryInfo before it is cast.
            Devart.Guard.CheckObjectType<Devart.SytaTor.VersionControl.GitRepositoryInfo>(repositoryInfo);
            GitInfo = (Devart.SytaTor.VersionControl.GitRepositoryInfo) repositoryInfo;
        }

        private Devart.SytaTor.VersionControl.GitRepositoryInfo GitInfo { get; set; }

        public override System.Collections.Generic.IList<string> SplitPath(string path)
        {
            return z2OQ.e2Oj(path, string.Empty, h2OC(), "", "/", "\\");
        }

        public override string CombinePaths(System.Collections.Generic.IEnumerable<string> parts, Devart.SytaTor.VersionControl.RepositoryPathType pathType)
        {
            // A requested Server path type becomes Relative before the parts are combined.
            return z2OQ.r2OJ(parts, string.Empty, h2OC(), "", "/", pathType != Devart.SytaTor.VersionControl.RepositoryPathType.Server ? pathType : Devart.SytaTor.VersionControl.RepositoryPathType.Relative);
        }
    }
}
