/*
 * Translates between local paths and Perforce depot paths of the form "//depot/remoteFolder/...".
 * Splitting strips the server root parts built from the depot and remote folder. Combining adds
 * "//depot[/remoteFolder]" as a prefix only for Vfs paths. The depot comes from the repository's
 * Depot or, when that is empty, from its mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.VersionControl.PathTranslators
{
	class PerforcePathTranslator : PathTranslator
	{
		private PerforceRepositoryInfo repositoryInfo;

		public PerforcePathTranslator(IRepositoryInfo repositoryInfo, string localFolder)
			: base(localFolder)
		{
			Guard.CheckObjectType<PerforceRepositoryInfo>(repositoryInfo);
			this.repositoryInfo = (PerforceRepositoryInfo)repositoryInfo;
		}

		private List<string> GetServerRootPathParts(string depot, string remoteFolder)
		{
			// For depot "main" and remote folder "/proj" this builds "//main/proj"; a blank remote
			// folder leaves "//main".
			string depotRemoteFolder = "//" + depot;
			if (!string.IsNullOrEmpty(remoteFolder))
			{
				depotRemoteFolder = depotRemoteFolder + "/" + remoteFolder.TrimStart(new char[] { '/' });
			}
			return SplitPathForLocalFolder(depotRemoteFolder, repositoryInfo.ServerUri, LocalFolder, string.Empty, "/", "\\");
		}

		public string TranslatePath(string path, string depot, string remoteFolder, RepositoryPathType type)
		{
			return CombinePaths(SplitPath(path, depot, remoteFolder), depot, remoteFolder, type);
		}

		public override string TranslatePath(string path, RepositoryPathType type)
		{
			if (type == RepositoryPathType.Vfs)
			{
				// A Vfs path already starting with "//" is taken as a full depot path and returned
				// unchanged.
				if (path.StartsWith("//", StringComparison.InvariantCultureIgnoreCase))
				{
					return path;
				}
				return CombinePaths(SplitPath(path), type);
			}
			else if (type == RepositoryPathType.FsLoc)
			{
				// Depot and remote folder only affect combining when the type is Vfs, so the empty
				// values here give a result without a depot prefix.
				return CombinePaths(SplitPath(path), string.Empty, string.Empty, type);
			}
			IList<string> list = SplitPath(path, string.Empty, string.Empty);
			return CombinePaths(list, string.Empty, string.Empty, type);
		}

		public override IList<string> SplitPath(string path)
		{
			return SplitPath(path, GetDepotNameByMapping(), repositoryInfo.RemoteFolder);
		}

		public IList<string> SplitPath(string path, string depot, string remoteFolder)
		{
			// The path is split with the same arguments as the root path, so RemoveRootParts can
			// match and drop the leading depot and remote-folder parts.
			return RemoveRootParts(SplitPathForLocalFolder(path, repositoryInfo.ServerUri, LocalFolder, string.Empty, "/", "\\"), GetServerRootPathParts(depot, remoteFolder));
		}

		public override string CombinePaths(IEnumerable<string> items, RepositoryPathType type)
		{
			return CombinePaths(items, GetDepotNameByMapping(), repositoryInfo.RemoteFolder, type);
		}

		public string CombinePaths(IEnumerable<string> items, string depot, string remoteFolder, RepositoryPathType type)
		{
			string p4Prefix = null;
			if (type == RepositoryPathType.Vfs)
			{
				p4Prefix = "//" + depot;
				if (!string.IsNullOrEmpty(remoteFolder))
				{
					p4Prefix = p4Prefix + "/" + remoteFolder.TrimStart(new char[] { '/' });
				}
			}
			return CombinePathsForLocalFolder(items, repositoryInfo.ServerUri, LocalFolder, p4Prefix, "/", type);
		}

		private string GetDepotNameByMapping()
		{
			if (!string.IsNullOrEmpty(repositoryInfo.Depot))
			{
				return repositoryInfo.Depot;
			}
			string errMsg = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Unable to get depot from mapping: '{0}'", repositoryInfo.Mapping);
			if (string.IsNullOrEmpty(repositoryInfo.Mapping) || !repositoryInfo.Mapping.StartsWith("//"))
			{
				throw new InvalidOperationException(errMsg);
			}
			// For mapping "//main/proj/..." the first non-empty segment, "main", is the depot; a
			// mapping of just "//" leaves no segments and throws.
			string[] splitedByMapping = repositoryInfo.Mapping.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
			if (splitedByMapping.Length == 0)
			{
				throw new InvalidOperationException(errMsg);
			}
			return splitedByMapping[0];
		}
	}
}
