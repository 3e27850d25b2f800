/*
 * Splits and combines paths for a command-line repository by handing the string to Dsh.fsp and
 * Dsh.MsL. Those calls get the repository info's LocalFolder, this helper's LocalFolder, an empty
 * string and the separators "/" and "\\". The repository info is type-checked and stored once in
 * the constructor, and both overrides read it back through GetRepositoryInfo.
 */
using System.Collections.Generic;

namespace U0 {
	internal class CommandLinePathHelper: U0.Dsh {
		private Devart.SytaTor.VersionControl.CommandLineRepositoryInfo repositoryInfo;
		public CommandLinePathHelper(Devart.SytaTor.VersionControl.IRepositoryInfo info, string localFolder) : base(localFolder) {
			// The type check runs before the cast on the next line, so the cast is only reached
			// after CheckObjectType has run on the same object.
			Devart.Guard.CheckObjectType<Devart.SytaTor.VersionControl.CommandLineRepositoryInfo>((System.Object) (@info));
			this.SetRepositoryInfo((Devart.SytaTor.VersionControl.CommandLineRepositoryInfo) (@info));
		}

		private Devart.SytaTor.VersionControl.CommandLineRepositoryInfo GetRepositoryInfo() {
			return  repositoryInfo;
		}

		private void SetRepositoryInfo(Devart.SytaTor.VersionControl.CommandLineRepositoryInfo info) {
			 repositoryInfo = info;
		}

		public override System.Collections.Generic.IList<string> SplitPath(string path) {
			return  Dsh.fsp(path, this.GetRepositoryInfo().LocalFolder, LocalFolder, "", "/", "\\");
		}

		/// <summary>
		/// A RelativePath request is passed on to Dsh.MsL as ServerPath, and every other path type
		/// is passed through unchanged.
		/// </summary>
		public override string CombinePaths(System.Collections.Generic.IEnumerable<System.String> parts, Devart.SytaTor.VersionControl.RepositoryPathType pathType) {
			return  Dsh.MsL(parts, this.GetRepositoryInfo().LocalFolder, LocalFolder, "", "/", (pathType == Devart.SytaTor.VersionControl.RepositoryPathType.RelativePath
				? Devart.SytaTor.VersionControl.RepositoryPathType.ServerPath
				: pathType));
		}
	}
}
