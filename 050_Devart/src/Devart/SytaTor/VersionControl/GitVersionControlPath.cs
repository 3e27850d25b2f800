/*
 * Maps Git paths to and from lists of parts. The local folder is removed first, backslashes become
 * "/", and there is no server prefix or repository root part. For example, with LocalFolder
 * "C:\repo", "C:\repo\src\a.sql" becomes ["src","a.sql"].
 */
using System.Collections.Generic;

using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.VersionControl
{
    internal class GitVersionControlPath : VersionControlPath
    {
        private readonly GitRepositoryInfo m_repositoryInfo;

        public GitVersionControlPath(IRepositoryInfo versionControlRepositoryInfo, string localFolder) :
            base(localFolder)
        {
            Guard.CheckObjectType<GitRepositoryInfo>(versionControlRepositoryInfo);

            m_repositoryInfo = (GitRepositoryInfo)versionControlRepositoryInfo;
        }

        public override IList<string> SplitPath(string path)
        {
            return SplitPath(path, string.Empty, LocalFolder, string.Empty, "/", @"\");
        }

        public override string CombinePaths(IEnumerable<string> parts, RepositoryPathType type)
        {
            // A server-relative request is built as RelativeForward, so Git gets "src/a.sql" with
            // no leading separator.
            return CombinePaths(parts, string.Empty, LocalFolder, string.Empty, "/", type == RepositoryPathType.ServerRelative ? RepositoryPathType.RelativeForward : type);
        }
    }
}
