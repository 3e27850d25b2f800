/*
 * Maps Subversion paths with the platform directory separator. Input paths have environment
 * variables expanded, forward slashes turned into that separator, and the repository's remote
 * folder and the local folder removed. Paths that start with a double backslash keep a leading
 * separator part so they can be rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.VersionControl
{
    internal class SubversionVersionControlPath : VersionControlPath
    {
        /// <summary>
        /// On Windows these are "\" and ":". On Unix both are "/".
        /// </summary>
        private static string m_directorySeparator = Convert.ToString(Path.DirectorySeparatorChar);
        private static string m_unixPathFirstPartPattern = Convert.ToString(Path.VolumeSeparatorChar);
	    private readonly IRepositoryInfo m_repositoryInfo;


        public SubversionVersionControlPath(IRepositoryInfo repositoryInfo, string localFolder) :
            base(localFolder)
        {
            m_repositoryInfo = repositoryInfo;
        }

        public override IList<string> SplitPath(string path)
        {
            var unixPath = false;
            if(!string.IsNullOrEmpty(path))
            {
                path = Environment.ExpandEnvironmentVariables(path);
                if(path.StartsWith(@"\\"))
                {
                    unixPath = true;
                }
            }

            var pathParts = SplitPath(path, m_repositoryInfo.RemoteFolder, LocalFolder, string.Empty, m_directorySeparator,  "/");
            if(unixPath)
            {
                pathParts = pathParts.ToList();
                // For "\\server\share\x" on Windows, the split gives ["server","share","x"], and
                // this makes it ["\","server","share","x"]. ToList copies the list before the
                // insert.
                pathParts.Insert(0, m_directorySeparator);
            }
            return pathParts;
        }

        public override string CombinePaths(IEnumerable<string> parts, RepositoryPathType type)
        {
			string result = CombinePaths(parts, m_repositoryInfo.RemoteFolder, LocalFolder, string.Empty, m_directorySeparator, type);
            
            // A result ending in the volume separator, such as "C:" on Windows, gets a separator
            // added ("C:\") so it names the drive root.
            if (!string.IsNullOrEmpty(result) && result.EndsWith(m_unixPathFirstPartPattern)) {
                return result + m_directorySeparator;
            }

			return result;
        }
    }
}
