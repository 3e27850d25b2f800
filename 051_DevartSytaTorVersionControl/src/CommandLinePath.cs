using System;
using System.Collections.Generic;

using Devart;
using System.Collections;

namespace Devart.SytaTor.VersionControl
{
	/// <summary>
	/// Implements the path conversions for CommandLine repositories.
	/// </summary>
	internal class CommandLinePath : VersionControlPath
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLinePath"/> class.
		/// </summary>
		/// <param name="repositoryInfo">The repository info.</param>
		/// <param name="localFolder">The local folder.</param>
		public CommandLinePath(IRepositoryInfo repositoryInfo, string localFolder)
			: base(localFolder)
		{
			// Guard.CheckObjectType is called before the cast that follows.
			Guard.CheckObjectType<CommandLineRepositoryInfo>(repositoryInfo);
			CommandLineInfo = (CommandLineRepositoryInfo)repositoryInfo;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the CommandLine repository info.
		/// </summary>
		private CommandLineRepositoryInfo CommandLineInfo { get; set; }

		#endregion

		#region VersionControlPath Members

		/// <summary>
		/// Splits the path into segments.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <returns>The array that contains path segments.</returns>
		public override IList<string> SplitPath(string path)
		{
			// Paths are split on both "/" and "\\".
			return SplitPath(path, CommandLineInfo.LocalFolder, LocalFolder, String.Empty, "/", "\\");
		}

		/// <summary>
		/// Combines the paths.
		/// </summary>
		/// <param name="paths">The path segments to combine.</param>
		/// <param name="pathType">The type of the result path.</param>
		/// <returns>The combined path.</returns>
		public override string CombinePaths(IEnumerable<string> paths, RepositoryPathType pathType)
		{
			// MixedForwardSlash is mapped to BackSlash, so combined paths never keep forward
			// slashes for that type.
			return CombinePaths(paths, CommandLineInfo.LocalFolder, LocalFolder, String.Empty, "/", pathType == RepositoryPathType.MixedForwardSlash ? RepositoryPathType.BackSlash : pathType );
		}

		#endregion
	}
}
