/*
 * Splits and joins local file-system paths for a working folder through the shared
 * VersionControlPath helpers. It uses the repository's remote folder and the local folder, with no
 * version-control prefix. Splitting expands environment variables first and keeps a leading marker
 * for paths that start with two backslashes. Joining turns a bare drive result into a drive root.
 */
namespace Devart.SytaTor.VersionControl
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    // WorkingFolderPath is a representation of a path on the filesystem folder 
    // that holds local binding for repository 
    // (path never contains any prefix in version control system + optional local folder)
    internal class WorkingFolderPath : VersionControlPath
    {
        /// <summary>
        /// The platform directory separator, and below it the volume separator (":" on Windows)
        /// used to spot a bare drive result.
        /// </summary>
        private static string separator = Convert.ToString(Path.DirectorySeparatorChar);
        private static string separator2 = Convert.ToString(Path.VolumeSeparatorChar);

        private IRepositoryInfo repositoryInfo;

        public WorkingFolderPath(IRepositoryInfo repositoryInfo, string localFolder)
            : base(localFolder)
        {
            this.repositoryInfo = repositoryInfo;
        }

        public override IList<string> SplitPath(string path)
        {
            bool relative = false;
            if (!string.IsNullOrEmpty(path))
            {
                path = Environment.ExpandEnvironmentVariables(path);
                if (path.StartsWith("\\\\"))
                {
                    relative = true;
                }
            }

            var result = SplitPath(path, this.repositoryInfo.RemoteFolder, LocalFolder, string.Empty, separator, "/");
            if (relative)
            {
                // The result is copied to a list before the separator is put first, so the insert
                // works whatever list type the base helper returned.
                result = result.ToList();
                result.Insert(0, separator);
            }

            return result;
        }

        public override string CombinePaths(IEnumerable<string> paths, RepositoryPathType pathType)
        {
            string result = CombinePaths(paths, this.repositoryInfo.RemoteFolder, LocalFolder, string.Empty, separator, pathType);

            // Example: a result of "C:" becomes "C:\", since "C:" alone names the drive's current
            // directory rather than its root.
            if (!string.IsNullOrEmpty(result) && result.EndsWith(separator2))
            {
                return result + separator;
            }

            return result;
        }
    }
}
