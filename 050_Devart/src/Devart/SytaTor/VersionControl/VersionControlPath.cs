/*
 * Base for each system's path translator. A subclass implements SplitPath and CombinePaths by
 * calling the static helpers here with its own server prefix, repository root part and separator.
 * TranslatePath connects the two: it splits any accepted form of a path into neutral parts, then
 * builds the requested RepositoryPathType from them. LocalFolder is set once by the constructor
 * and used by the subclasses as the local prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Wintellect.PowerCollections;
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.VersionControl
{
    internal abstract class VersionControlPath : IVersionControlPath
    {
        protected static List<string> SplitPath(string path, Uri serverUri, string localFolder, string repositoryLocalFolder, string directorySeparator, string pathInputSeparators = null)
        {
            // A null Uri is treated as an empty server prefix, which means no server prefix is
            // removed.
            return SplitPath(path, serverUri == null ? string.Empty : serverUri.ToString(), localFolder, repositoryLocalFolder, directorySeparator, pathInputSeparators);
        }

        protected static List<string> SplitPath(string path, string serverUri, string localFolder, string repositoryLocalFolder, string directorySeparator, string pathInputSeparators = null)
        {
            var result = new List<string>();

            if (path == null || path.Length == 0)
                return result;

            if (!string.IsNullOrEmpty(serverUri) && !string.IsNullOrEmpty(directorySeparator) && serverUri.EndsWith(directorySeparator, StringComparison.InvariantCultureIgnoreCase))
                serverUri = serverUri.Remove(serverUri.Length - directorySeparator.Length);

            if (!string.IsNullOrEmpty(serverUri) && path.StartsWith(serverUri, StringComparison.InvariantCultureIgnoreCase))
                path = path.Substring(serverUri.Length);

            // Prefix matches ignore case, and at most one server prefix and one local folder
            // prefix are removed, in that order.
            if (!string.IsNullOrEmpty(localFolder) && path.StartsWith(localFolder, StringComparison.InvariantCultureIgnoreCase))
                path = path.Substring(localFolder.Length);

            if (!string.IsNullOrEmpty(pathInputSeparators))
                path = path.Replace(pathInputSeparators, directorySeparator);

            result.AddRange(path.Split(new string[] { directorySeparator }, StringSplitOptions.RemoveEmptyEntries));

            // Only the first part is checked against the root part, such as "$". Because empty
            // parts were already dropped, an empty root part never matches.
            if (result.Count > 0 && string.Equals(result[0], repositoryLocalFolder, StringComparison.CurrentCultureIgnoreCase))
                result.RemoveAt(0);

            // "." parts are removed; ".." parts are kept as they are. The example above ends as
            // ["a","b"].
            result.RemoveAll(pathPart => string.Compare(pathPart, ".", StringComparison.InvariantCultureIgnoreCase) == 0);

            return result;
        }

        protected static string CombinePaths(IEnumerable<string> parts, Uri serverUri, string localFolder, string repositoryLocalFolder, string directorySeparator, RepositoryPathType type)
        {
            return CombinePaths(parts, serverUri == null ? string.Empty : serverUri.ToString(), localFolder, repositoryLocalFolder, directorySeparator, type);
        }

        protected static string CombinePaths(IEnumerable<string> parts, string serverUri, string localFolder, string repositoryLocalFolder, string directorySeparator, RepositoryPathType type)
        {
            switch (type)
            {
                case RepositoryPathType.RelativeForward:
                    return string.Join(directorySeparator, parts);
                case RepositoryPathType.ServerRelative:
                case RepositoryPathType.RelativeBackward:
                    // With no parts the result is the root part alone. With parts, an empty root
                    // part gives a result that starts with the separator, for example "/a/b".
                    if (parts == null || parts.Count() == 0)
                        return repositoryLocalFolder;

                    return repositoryLocalFolder + directorySeparator + string.Join(directorySeparator, parts);
                case RepositoryPathType.FullServerPath:
                    string serverUriFixed = string.IsNullOrEmpty(serverUri) || string.IsNullOrEmpty(directorySeparator) || !serverUri.EndsWith(directorySeparator) ? serverUri : serverUri.Remove(serverUri.Length - directorySeparator.Length);

                    if (parts == null || parts.Count() == 0)
                        return serverUriFixed;

                    return serverUriFixed + directorySeparator + string.Join(directorySeparator, parts);

                case RepositoryPathType.Full:
                    {
                        Guard.ArgumentNotNullOrEmpty(localFolder, "localFolder");

                        // Full paths always use the platform separator, whatever the caller passed
                        // as directorySeparator. The local folder loses any trailing "\" or "/"
                        // characters, so "C:\w\" plus ["a","b"] gives "C:\w\a\b" on Windows.
                        string directorySeparatorFixed = Convert.ToString(System.IO.Path.DirectorySeparatorChar);
                        var localFolderFixed = string.IsNullOrEmpty(localFolder) ? localFolder :  localFolder.TrimEnd(new char[] { System.IO.Path.DirectorySeparatorChar, '/' });
                        if (parts == null || parts.Count() == 0)
                            return localFolderFixed;

                        return localFolderFixed + directorySeparatorFixed + string.Join(directorySeparatorFixed, parts);
                    }
            }

            // Any path type without a case above throws NotImplementedException.
            throw new NotImplementedException(type.ToString());
        }

        /// <summary>
        /// Removes parent from the start of local when every parent part matches, ignoring case.
        /// For example, ["ws","proj","a"] with ["ws","proj"] gives ["a"]. A non-matching or longer
        /// parent leaves a copy of local unchanged; empty or null local gives an empty list.
        /// </summary>
        protected static List<string> TrimLocalPart(IEnumerable<string> local, IEnumerable<string> parent)
        {
            if (local == null || local.Count() == 0)
                return new List<string>();

            var parts = local.ToList();

            if (parent == null || parent.Count() == 0 || local.Count() < parent.Count())
                return parts;

            if (Algorithms.EqualCollections(local.Take(parent.Count()), parent, (path1, path2) => string.Equals(path1, path2, StringComparison.CurrentCultureIgnoreCase)))
                parts.RemoveRange(0, parent.Count());

            return parts;
        }

        public VersionControlPath(string localFolder)
        {
            LocalFolder = localFolder;
        }

        protected string LocalFolder { get; private set; }

        public abstract IList<string> SplitPath(string path);
        public virtual string TranslatePath(string path, RepositoryPathType pathType)
        {
            // Both calls are virtual, so each subclass's own split and combine rules apply.
            return CombinePaths(SplitPath(path), pathType);
        }

        public abstract string CombinePaths(IEnumerable<string> parts, RepositoryPathType pathType);
    }
}
