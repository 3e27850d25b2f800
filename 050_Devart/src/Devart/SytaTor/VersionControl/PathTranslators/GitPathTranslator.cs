/*
 * Maps paths for a Git repository against the local folder alone, passing an empty remote root and
 * no prefix to the shared base helpers.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.VersionControl.PathTranslators
{
	class GitPathTranslator : PathTranslator
	{
		private GitRepositoryInfo repositoryInfo;

		public GitPathTranslator(IRepositoryInfo repositoryInfo, string localPath)
			: base(localPath)
		{
			Guard.CheckObjectType<GitRepositoryInfo>(repositoryInfo);
			this.repositoryInfo = (GitRepositoryInfo)repositoryInfo;
		}

		public override IList<string> SplitPath(string path)
		{
			return SplitPathForLocalFolder(path, string.Empty, LocalFolder, "", "/", "\\");
		}

		public override string CombinePaths(IEnumerable<string> items, RepositoryPathType type)
		{
			// Vfs requests are combined as FsLoc, so a Git repository has no separate virtual-path
			// form; every other type passes through unchanged.
			return CombinePathsForLocalFolder(items, string.Empty, LocalFolder, "", "/", type != RepositoryPathType.Vfs ? type : RepositoryPathType.FsLoc);
		}
	}
}
