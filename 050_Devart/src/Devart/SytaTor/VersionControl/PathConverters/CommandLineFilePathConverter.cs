/*
 * Translates paths for command-line repositories by feeding the repository's local folder and this
 * converter's own local folder into the shared split and combine helpers of FilePathConverter.
 */
using System.Collections.Generic;
using Devart;
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.VersionControl.PathConverters
{
	internal class CommandLineFilePathConverter : FilePathConverter
	{
		private CommandLineRepositoryInfo clriCommandLine;

		public CommandLineFilePathConverter(IRepositoryInfo repositoryInfo, string localPath)
			: base(localPath)
		{
			Guard.CheckObjectType<CommandLineRepositoryInfo>(repositoryInfo);
			this.CommandLineRepositoryInfo = (CommandLineRepositoryInfo)repositoryInfo;
		}

		private CommandLineRepositoryInfo CommandLineRepositoryInfo
		{
			get { return this.clriCommandLine; }
			set { this.clriCommandLine = value; }
		}

		public override IList<string> SplitPath(string path)
		{
			return SplitPathCore(path, this.CommandLineRepositoryInfo.LocalFolder, this.LocalFolder, "", "/", @"\");
		}

		public override string CombinePaths(IEnumerable<string> paths, RepositoryPathType pathType)
		{
			// Relative is mapped to Local before combining, so relative and local requests give
			// the same kind of result here.
			return CombinePathsCore(paths, this.CommandLineRepositoryInfo.LocalFolder, this.LocalFolder, "", "/", pathType == RepositoryPathType.Relative ? RepositoryPathType.Local : pathType);
		}
	}
}
