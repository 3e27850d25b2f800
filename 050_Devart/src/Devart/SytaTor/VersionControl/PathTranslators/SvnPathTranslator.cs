/*
 * Translates Subversion paths under the "$" root, with the repository's remote folder as the root
 * that split paths drop and that combined server paths regain.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.VersionControl.PathTranslators
{
	class SvnPathTranslator : PathTranslator
	{
		#region Fields

		SvnRepositoryInfo repositoryInfo = null;

		#endregion Fields

		#region .ctor

		public SvnPathTranslator(IRepositoryInfo repositoryInfo, string localFolder)
			: base(localFolder)
		{
			Guard.CheckObjectType<SvnRepositoryInfo>(repositoryInfo);
			this.repositoryInfo = (SvnRepositoryInfo)repositoryInfo;
		}

		#endregion .ctor

		#region Methods

		List<string> GetServerRootPathParts()
		{
			// Splits the remote folder with the same arguments as SplitPath so the parts line up
			// for RemoveRootParts.
			return SplitServerPath(this.repositoryInfo.RemoteFolder, this.repositoryInfo.ServerUri, this.LocalFolder, "$", "/", "\\");
		}

		#endregion Methods

		#region PathTranslator Members

		public override IList<string> SplitPath(string path)
		{
			return RemoveRootParts(SplitServerPath(path, this.repositoryInfo.ServerUri, this.LocalFolder, "$", "/", "\\"), GetServerRootPathParts());
		}

		public override string CombinePaths(IEnumerable<string> items, RepositoryPathType type)
		{
			// Items are copied so inserting the root parts never changes the caller's sequence;
			// null counts as an empty path.
			List<string> path = items == null ? new List<string>() : items.ToList();
			// Only ServerLocal and Vfs results get the remote-folder parts back; other types are
			// combined from the items alone.
			if (type == RepositoryPathType.ServerLocal || type == RepositoryPathType.Vfs)
			{
				path.InsertRange(0, GetServerRootPathParts());
			}
			return CombineServerPaths(path, this.repositoryInfo.ServerUri, this.LocalFolder, "$", "/", type);
		}

		#endregion
	}
}
