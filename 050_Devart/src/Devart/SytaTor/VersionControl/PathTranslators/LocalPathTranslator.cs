/*
 * Splits and joins local file-system paths rooted at the repository's remote folder with the
 * platform directory separator, and adds UNC and drive-root handling on top of the shared base
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Devart.SytaTor.VersionControl.PathTranslators
{
	class LocalPathTranslator : PathTranslator
	{
		private static string DirectorySeparator = Convert.ToString(Path.DirectorySeparatorChar);
		private static string VolumeSeparator = Convert.ToString(Path.VolumeSeparatorChar);
		private IRepositoryInfo repositoryInfo;

		public LocalPathTranslator(IRepositoryInfo repositoryInfo, string localFolder) : base(localFolder)
		{
			this.repositoryInfo = repositoryInfo;
		}

		public override IList<string> SplitPath(string path)
		{
			bool path_isUNC = false;
			if (!string.IsNullOrEmpty(path))
			{
				// Variables are expanded first, so one that expands to a \\server path is also
				// treated as UNC.
				path = Environment.ExpandEnvironmentVariables(path);
				if (path.StartsWith("\\\\"))
				{
					path_isUNC = true;
				}
			}
			List<string> list = SplitPathForLocalFolder(path, repositoryInfo.RemoteFolder, LocalFolder, string.Empty, DirectorySeparator, "/");
			if (path_isUNC)
			{
				// The leading separator, added to a copy of the split list, marks the UNC root.
				list = list.ToList();
				list.Insert(0, DirectorySeparator);
			}
			return list;
		}

		public override string CombinePaths(IEnumerable<string> items, RepositoryPathType type)
		{
			string s = CombinePathsForLocalFolder(items, repositoryInfo.RemoteFolder, LocalFolder, string.Empty, DirectorySeparator, type);
			// On Windows a result of "C:" becomes "C:\", the drive root rather than the drive's
			// current directory.
			if (!string.IsNullOrEmpty(s) && s.EndsWith(VolumeSeparator))
			{
				return s + DirectorySeparator;
			}
			return s;
		}
	}
}
