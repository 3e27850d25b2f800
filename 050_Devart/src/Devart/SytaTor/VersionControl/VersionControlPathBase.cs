/*
 * Converts version-control item paths between textual forms. Subclasses supply SplitPath and
 * CombinePaths, and TranslatePath chains them, so any path is first broken into segments and then
 * rebuilt in the requested RepositoryPathType. The static helpers share one idea of a path.
 * Splitting strips the server URI, the project path, a leading project name and "." segments.
 * Combining prepends the project name, server URI or local folder again. RemoveProjectPathParts
 * trims a project prefix from segment lists that were split without one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.VersionControl {
    internal abstract class VersionControlPathBase : IVersionControlPath {
        private string localFolder;
        public abstract IList<string> SplitPath(string serverItem);
        public abstract string CombinePaths(IEnumerable<string> splittedPaths, RepositoryPathType pathType);

        public VersionControlPathBase(string localFolder) {
            LocalFolder = localFolder;
        }

        protected string LocalFolder {
            get { return localFolder; }
            private set { localFolder = value; }
        }
        /// <summary>
        /// Round-trips the item through the subclass's own split and combine, so the two methods
        /// must agree on segment order and separator.
        /// </summary>
        public virtual string TranslatePath(string serverItem, RepositoryPathType pathType) {
            return CombinePaths(SplitPath(serverItem), pathType);
        }
        /// <summary>
        /// A null server URI becomes an empty string, which makes SplitPathParts skip the
        /// URI-prefix step entirely.
        /// </summary>
        protected static List<string> SplitUriPath(string path, Uri serverUri, string projectPath, string projectName, string pathSeparator, string invalidationUrlPartSubstring = null) {
            return SplitPathParts(path, serverUri == null ? String.Empty : serverUri.ToString(), projectPath, projectName, pathSeparator, invalidationUrlPartSubstring);
        }
        protected static List<string> SplitPathParts(string path, string serverUri, string projectPath, string projectName, string pathSeparator, string invalidationUrlPartSubstring = null) {
            List<string> pathParts = new List<string>();

            if (String.IsNullOrEmpty(path)) {
                return pathParts;
            }
            if (!String.IsNullOrEmpty(serverUri) && !String.IsNullOrEmpty(pathSeparator) && serverUri.EndsWith(pathSeparator, StringComparison.InvariantCultureIgnoreCase)) {
                serverUri = serverUri.Remove(serverUri.Length - pathSeparator.Length);
            }
            if (!String.IsNullOrEmpty(serverUri) && path.StartsWith(serverUri, StringComparison.InvariantCultureIgnoreCase)) {
                path = path.Substring(serverUri.Length);
            }
            if (!String.IsNullOrEmpty(projectPath) && path.StartsWith(projectPath, StringComparison.InvariantCultureIgnoreCase)) {
                path = path.Substring(projectPath.Length);
            }
            // Turning this substring into the separator makes it a split boundary, so it never
            // survives inside a segment.
            if (!String.IsNullOrEmpty(invalidationUrlPartSubstring)) {
                path = path.Replace(invalidationUrlPartSubstring, pathSeparator);
            }

            // RemoveEmptyEntries discards the empty segments produced by leading, trailing or
            // doubled separators.
            pathParts.AddRange(path.Split(new string[] { pathSeparator }, StringSplitOptions.RemoveEmptyEntries));
            // Only the first segment is checked against the project name, and this check uses
            // current-culture comparison, unlike the invariant checks above; "/p/a/./b" with
            // project "p" yields ["a","b"].
            if (pathParts.Count > 0 && String.Equals(pathParts[0], projectName, StringComparison.CurrentCultureIgnoreCase)) {
                pathParts.RemoveAt(0);
            }

            //remove from the path special item '.' - current directory
            pathParts.RemoveAll(delegate(string pathPart) {
                return String.Compare(pathPart, ".", StringComparison.InvariantCultureIgnoreCase) == 0;
            });

            return pathParts;
        }

        protected static String CombineUriPath(IEnumerable<string> path, Uri serverUri, string projectPath, string projectName, string pathSeparator, RepositoryPathType pathType) {
            return CombinePathParts(path, serverUri == null ? String.Empty : serverUri.ToString(), projectPath, projectName, pathSeparator, pathType);
        }
        protected static String CombinePathParts(IEnumerable<string> path, string serverUri, string projectPath, string projectName, string pathSeparator, RepositoryPathType pathType) {
            switch (pathType) {
                case Devart.SytaTor.VersionControl.RepositoryPathType.Relative:
                    return String.Join(pathSeparator, path);
                case Devart.SytaTor.VersionControl.RepositoryPathType.Absolute:
                case Devart.SytaTor.VersionControl.RepositoryPathType.AbsoluteWithProject:
                    // Both absolute kinds give the same result: ["a","b"] with project "p" and "/"
                    // gives "p/a/b", and no segments give just "p".
                    if (path == null || path.Count() == 0) return projectName; else return projectName + pathSeparator + String.Join(pathSeparator, path);
                case Devart.SytaTor.VersionControl.RepositoryPathType.URI:
                    string invPart = String.IsNullOrEmpty(serverUri) || String.IsNullOrEmpty(pathSeparator) || !serverUri.EndsWith(pathSeparator) ? serverUri : serverUri.Remove(serverUri.Length - pathSeparator.Length);
                    if (path == null || path.Count() == 0) return invPart; else return invPart + pathSeparator + String.Join(pathSeparator, path);
                case Devart.SytaTor.VersionControl.RepositoryPathType.Local:
                    // The local folder arrives in projectPath, and is checked under the name
                    // localFolder. Trailing '\' or '/' is trimmed and segments are joined with the
                    // OS separator; on Windows "C:\w\" plus ["a","b"] gives "C:\w\a\b".
                    Guard.ArgumentNotNullOrEmpty(projectPath, "localFolder");

                    string localSeparator = Path.DirectorySeparatorChar.ToString();
                    string localFolderPart = String.IsNullOrEmpty(projectPath) ? projectPath : projectPath.TrimEnd(new char[] { Path.DirectorySeparatorChar, '/' });

                    if (path == null || path.Count() == 0)
                        return localFolderPart;
                    else
                        return localFolderPart + localSeparator + String.Join(localSeparator, path);
                // Any path type not listed above is rejected with NotImplementedException, naming
                // the type.
                default:
                    throw new NotImplementedException(pathType.ToString());
            }
        }
        /// <summary>
        /// Removes project's path parts for full names.
        /// </summary>
        /// <param name="absolutePath">Full path in version control repository.</param>
        /// <param name="projectPathParts">Project relative path parts.</param>
        /// <returns>Path parts that build relative path.</returns>
        protected static List<string> RemoveProjectPathParts(IEnumerable<string> absolutePath, IEnumerable<string> projectPathParts) {
            // Null or empty input gives a fresh empty list. Other input is copied, so the caller's
            // sequence is never modified.
            if (absolutePath == null || absolutePath.Count() == 0) return new List<string>();
            List<string> relativePath = absolutePath.ToList();
            // With no prefix, or a prefix longer than the path, the copy comes back unchanged.
            if (projectPathParts == null || projectPathParts.Count() == 0 || absolutePath.Count() < projectPathParts.Count()) return relativePath;

            // The prefix is removed only if every leading segment matches, ignoring case:
            // ["p","src","a.cs"] with ["p","src"] gives ["a.cs"], while ["p","lib","a.cs"] is kept
            // whole.
            if (Algorithms.EqualCollections(absolutePath.Take(projectPathParts.Count()), projectPathParts, (path1, path2) => String.Equals(path1, path2, StringComparison.CurrentCultureIgnoreCase))) {
                relativePath.RemoveRange(0, projectPathParts.Count());
            }

            return relativePath;
        }
    }
}
