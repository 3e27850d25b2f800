/*
 * Adapts the shared z2OQ path helpers to a Mercurial repository, passing the repository's server
 * URI as the base for splitting and combining paths.
 */
namespace GIGO
{
    internal class MercurialRepositoryPath : z2OQ
    {
        public MercurialRepositoryPath(Devart.SytaTor.VersionControl.IRepositoryInfo repositoryInfo, string localFolder) : base(localFolder)
        {
            // Guards the cast below: only MercurialRepositoryInfo is accepted.
            Devart.Guard.CheckObjectType<Devart.SytaTor.VersionControl.MercurialRepositoryInfo>(repositoryInfo);
            MercurialInfo = (Devart.SytaTor.VersionControl.MercurialRepositoryInfo) repositoryInfo;
        }

        private Devart.SytaTor.VersionControl.MercurialRepositoryInfo MercurialInfo { get; set; }

        public override System.Collections.Generic.IList<string> SplitPath(string path)
        {
            return z2OQ.e2Oj(path, MercurialInfo.ServerUri, h2OC(), "", "/", "\\");
        }

        public override string CombinePaths(System.Collections.Generic.IEnumerable<string> parts, Devart.SytaTor.VersionControl.RepositoryPathType pathType)
        {
            // Server is mapped to Relative and other path types are forwarded as given, so callers
            // asking for Server get the same result as for Relative.
            return z2OQ.r2OJ(parts, MercurialInfo.ServerUri, h2OC(), "", "/", pathType != Devart.SytaTor.VersionControl.RepositoryPathType.Server ? pathType : Devart.SytaTor.VersionControl.RepositoryPathType.Relative);
        }
    }
}
