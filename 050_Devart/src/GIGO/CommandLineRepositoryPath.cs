/*
 * Adapts the shared z2OQ path helpers to a command-line repository, using the repository's local
 * folder as the base when paths are split or combined.
 */
namespace GIGO
{
    internal class CommandLineRepositoryPath : z2OQ
    {
        public CommandLineRepositoryPath(Devart.SytaTor.VersionControl.IRepositoryInfo repositoryInfo, string localFolder) : base(localFolder)
        {
            // Rejects any repository info that is not a CommandLineRepositoryInfo before the cast
            // below, so the cast cannot fail here.
            Devart.Guard.CheckObjectType<Devart.SytaTor.VersionControl.CommandLineRepositoryInfo>(repositoryInfo);
            CommandLineInfo = (Devart.SytaTor.VersionControl.CommandLineRepositoryInfo) repositoryInfo;
        }

        private Devart.SytaTor.VersionControl.CommandLineRepositoryInfo CommandLineInfo { get; set; }

        public override System.Collections.Generic.IList<string> SplitPath(string path)
        {
            return z2OQ.e2Oj(path, CommandLineInfo.LocalFolder, h2OC(), "", "/", "\\");
        }

        public override string CombinePaths(System.Collections.Generic.IEnumerable<string> parts, Devart.SytaTor.VersionControl.RepositoryPathType pathType)
        {
            // A requested Server path type is passed on as Relative; every other type goes through
            // unchanged.
            return z2OQ.r2OJ(parts, CommandLineInfo.LocalFolder, h2OC(), "", "/", pathType != Devart.SytaTor.VersionControl.RepositoryPathType.Server ? pathType : Devart.SytaTor.VersionControl.RepositoryPathType.Relative);
        }
    }
}
