/*
 * Splits and combines paths for a Mercurial repository by handing the string to Dsh.fsp and
 * Dsh.MsL. Those calls get the repository's ServerUri as the first location, this helper's
 * LocalFolder, an empty string and "/". The constructor type-checks the repository info and stores
 * it, and both overrides read it back through GetRepositoryInfo.
 */
using System.Collections.Generic;

namespace U0 {
	internal class MercurialPathHelper: U0.Dsh {
		private Devart.SytaTor.VersionControl.MercurialRepositoryInfo repositoryInfo;
		public MercurialPathHelper(Devart.SytaTor.VersionControl.IRepositoryInfo info, string localFolder) : base(localFolder) {
			// CheckObjectType runs on the same object before the cast that follows, so a
			// MercurialRepositoryInfo is stored for SplitPath and CombinePaths to use.
			Devart.Guard.CheckObjectType<Devart.SytaTor.VersionControl.MercurialRepositoryInfo>((System.Object) (@info));
			SetRepositoryInfo((Devart.SytaTor.VersionControl.MercurialRepositoryInfo) (@info));
		}

		private Devart.SytaTor.VersionControl.MercurialRepositoryInfo GetRepositoryInfo() {
			return  repositoryInfo;
		}

		private void SetRepositoryInfo(Devart.SytaTor.VersionControl.MercurialRepositoryInfo info) {
			 repositoryInfo = info;
		}

		public override System.Collections.Generic.IList<string> SplitPath(string path) {
			return  Dsh.fsp(path, GetRepositoryInfo().ServerUri, LocalFolder, "", "/", "\\");
		}

		/// <summary>
		/// As in SplitPath, ServerUri is used here where the command-line helper uses LocalFolder,
		/// and RelativePath is turned into ServerPath before the call.
		/// </summary>
		public override string CombinePaths(System.Collections.Generic.IEnumerable<System.String> parts, Devart.SytaTor.VersionControl.RepositoryPathType pathType) {
			return  Dsh.MsL(parts, GetRepositoryInfo().ServerUri, LocalFolder, "", "/", (pathType == Devart.SytaTor.VersionControl.RepositoryPathType.RelativePath
				? Devart.SytaTor.VersionControl.RepositoryPathType.ServerPath
				: pathType));
		}
	}
}
