/*
 * Maps Perforce paths, with "//depot/folder" as the server-relative form. Splitting removes the
 * server URI and local folder, splits on "/" after turning backslashes into "/", and then drops
 * any leading parts that match the repository prefix. The default prefix uses the depot and the
 * remote folder; callers can pass a client name and mapping instead through the public overloads.
 * Combining with ServerRelative puts the matching "//" prefix back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.VersionControl
{
    internal class PerforceVersionControlPath : VersionControlPath
    {
        private readonly PerforceRepositoryInfo m_repositoryInfo;

        public PerforceVersionControlPath(IRepositoryInfo versionControlRepositoryInfo, string localFolder) :
            base(localFolder)
        {
            Guard.CheckObjectType<PerforceRepositoryInfo>(versionControlRepositoryInfo);

            m_repositoryInfo = (PerforceRepositoryInfo)versionControlRepositoryInfo;
        }

        private List<string> GetRepositoryParts(string a_clientName, string a_pathRelativeToMapping)
        {
            // Builds the prefix "//client[/mapping]". For example, client "ws" and mapping "/proj"
            // give "//ws/proj" (the leading slash of the mapping is trimmed), which splits into
            // ["ws","proj"].
            string a_path = @"//" + a_clientName;
            if (!string.IsNullOrEmpty(a_pathRelativeToMapping))
            {
                a_path = a_path + @"/" + a_pathRelativeToMapping.TrimStart(new char[] { '/' });
            }

            return SplitPath(a_path, m_repositoryInfo.ServerUri, LocalFolder, string.Empty, "/", @"\");
        }

        public string TranslatePath(string path, string a_clientName, string a_pathRelativeToMapping, RepositoryPathType a_pathType)
        {
            var parts = SplitPath(path, a_clientName, a_pathRelativeToMapping);
            return CombinePaths(parts, a_clientName, a_pathRelativeToMapping, a_pathType);
        }

        public override string TranslatePath(string path, RepositoryPathType pathType)
        {
            if (pathType == RepositoryPathType.ServerRelative)
            {
                // A path that already starts with "//" is taken to be server-relative and is
                // returned unchanged.
                if (path.StartsWith("//", StringComparison.InvariantCultureIgnoreCase))
                return path;

                return CombinePaths(SplitPath(path), pathType);
            }
            else if (pathType == RepositoryPathType.RelativeForward)
            {
                // Splits with the depot prefix but joins with no prefix at all. RelativeForward
                // ignores the prefix arguments, so the result is just the remaining parts joined
                // by "/".
                return CombinePaths(SplitPath(path), string.Empty, string.Empty, pathType);
            }
            else
            {
                // With an empty client name the prefix "//" splits to no parts, so nothing is
                // trimmed from the path.
                var parts = SplitPath(path, string.Empty, string.Empty);
                return CombinePaths(parts, string.Empty, string.Empty, pathType);
            }
        }

        public override IList<string> SplitPath(string path)
        {
            // The depot and the repository's remote folder act as the client name and mapping, so
            // "//depot/main/a.sql" splits to ["a.sql"] when RemoteFolder is "main".
            return SplitPath(path, GetDepot(), m_repositoryInfo.RemoteFolder);
        }

        public IList<string> SplitPath(string path, string a_clientName, string a_pathRelativeToMapping)
        {
            var parts = SplitPath(path, m_repositoryInfo.ServerUri, LocalFolder, string.Empty, "/", @"\");
            // Prefix parts are removed only if all of them match, ignoring case. A path outside
            // the prefix keeps all of its parts.
            return TrimLocalPart(parts, GetRepositoryParts(a_clientName, a_pathRelativeToMapping));
        }

        public override string CombinePaths(IEnumerable<string> parts, RepositoryPathType type)
        {
            return CombinePaths(parts, GetDepot(), m_repositoryInfo.RemoteFolder, type);
        }

        public string CombinePaths(IEnumerable<string> parts, string a_clientName, string a_pathRelativeToMapping, RepositoryPathType type)
        {
			// The prefix is built only for ServerRelative. Other types pass null, which the base
			// method uses only for RelativeBackward.
			string repo = null;
            if (type == RepositoryPathType.ServerRelative)
            {
                // Example: depot "depot", mapping "main" and parts ["a","b.sql"] give
                // "//depot/main/a/b.sql".
                repo = @"//" + a_clientName;
                if (!string.IsNullOrEmpty(a_pathRelativeToMapping))
                {
                    repo = repo + @"/" + a_pathRelativeToMapping.TrimStart(new char[] { '/' });
                }
            }

            return CombinePaths(parts, m_repositoryInfo.ServerUri, LocalFolder, repo, "/", type);
        }

        private string GetDepot()
        {
            // A Depot value that is set takes priority over parsing Mapping.
            if (!string.IsNullOrEmpty(m_repositoryInfo.Depot))
                return m_repositoryInfo.Depot;

            var errorMessage = string.Format(CultureInfo.CurrentCulture, "Unable to get depot from mapping: '{0}'", m_repositoryInfo.Mapping);

            // Mapping must start with "//" to be parsed. For example, "//depot/main/..." gives
            // "depot". A mapping that is missing or has no "//" start throws
            // InvalidOperationException.
            if (string.IsNullOrEmpty(m_repositoryInfo.Mapping) || !m_repositoryInfo.Mapping.StartsWith("//"))
                throw new InvalidOperationException(errorMessage);
						
            string[] depot = m_repositoryInfo.Mapping.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);

            if (depot.Length == 0)
                throw new InvalidOperationException(errorMessage);

            return depot[0];
        }
    }
}
