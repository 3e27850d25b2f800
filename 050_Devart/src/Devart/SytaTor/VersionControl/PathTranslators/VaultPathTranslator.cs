/*
 * Translates Vault paths under the "$" root, using Engine.DirectorySepatator and the server URI's
 * authority as the server part.
 */
using System.Collections.Generic;
using Devart.SytaTor.VersionControl.VaultProxy;

namespace Devart.SytaTor.VersionControl.PathTranslators
{
	class VaultPathTranslator : PathTranslator
	{
		private VaultRepositoryInfo repositoryInfo;

		public VaultPathTranslator(IRepositoryInfo repositoryInfo, string localFolder)
			: base(localFolder)
		{
			Guard.CheckObjectType<VaultRepositoryInfo>(repositoryInfo);
			this.repositoryInfo = (VaultRepositoryInfo)repositoryInfo;
		}

		public override IList<string> SplitPath(string path)
		{
			// Authority is the host plus any non-default port of the URI; without a URI an empty
			// string is passed in its place.
			return SplitPathForLocalFolder(path, repositoryInfo.ServerUri == null ? "" : repositoryInfo.ServerUri.Authority, LocalFolder, "$", Engine.DirectorySepatator, "\\");
		}

		public override string CombinePaths(IEnumerable<string> items, RepositoryPathType type)
		{
			return CombinePathsForLocalFolder(items, repositoryInfo.ServerUri == null ? "" : repositoryInfo.ServerUri.Authority, LocalFolder, "$", Engine.DirectorySepatator, type);
		}
	}
}
