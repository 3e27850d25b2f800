/*
 * Translates Team Foundation paths under the "$" root in the same way as the Subversion
 * translator: remote-folder parts are stripped on split and restored when combining ServerLocal
 * and Vfs paths.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.VersionControl.PathTranslators
{
	class TfsPathTranslator : PathTranslator
	{
		#region Fields

		TfsRepositoryInfo repositoryInfo = null;

		#endregion Fields

		#region .ctor

		public TfsPathTranslator(IRepositoryInfo repositoryInfo, string localFolder)
			: base(localFolder)
		{
			Devart.Guard.CheckObjectType<TfsRepositoryInfo>(repositoryInfo);
			this.repositoryInfo = (TfsRepositoryInfo)repositoryInfo;
		}

		#endregion .ctor

		#region Methods

		List<string> GetServerRootPathParts()
		{
			// Split with the same arguments as SplitPath so RemoveRootParts can match the leading
			// parts.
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
			List<string> path = items == null ? new List<string>() : items.ToList();
			if (type == RepositoryPathType.ServerLocal || type == RepositoryPathType.Vfs)
			{
				path.InsertRange(0, GetServerRootPathParts());
			}
			// The count is zero only when there were no items and the remote folder gave no parts;
			// the Vfs result is then the bare server root "$/".
			if (path.Count == 0 && type == RepositoryPathType.Vfs)
			{
				return "$/";
			}
			return CombineServerPaths(path, this.repositoryInfo.ServerUri, this.LocalFolder, "$", "/", type);
		}
		#endregion
	}
}
