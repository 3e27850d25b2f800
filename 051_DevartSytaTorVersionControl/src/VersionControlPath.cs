/*
 * Translates paths between the server and local forms of a repository. TranslatePath runs the
 * subclass's SplitPath to break a path into segments, then its CombinePaths to rebuild them for
 * the requested path type. The protected static helpers do the work. Splitting strips the server
 * address, the local folder, a leading marker segment and "." segments; combining adds the prefix
 * each path type needs. TrimStartPaths drops a matching leading run of segments, and LocalFolder
 * is set once by the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.VersionControl
{
    internal abstract class VersionControlPath : IVersionControlPath
    {   
        public abstract IList<string> SplitPath(string path);

        public abstract string CombinePaths(IEnumerable<string> paths, RepositoryPathType pathType);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VersionControlPath(string localFolder)
            => LocalFolder = localFolder;

        protected string LocalFolder { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string TranslatePath(string path, RepositoryPathType pathType)
            => CombinePaths(SplitPath(path), pathType);

        /// <summary>
        /// Turns the Uri into text, with null becoming empty, so the string overload skips
        /// stripping the server prefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static List<string> SplitPath(string path, Uri serverUri, string localFolder,string specificCharacter, string pathSeparator, string invalidPathSeparator = null)
            => SplitPath(path, serverUri == null ? string.Empty : serverUri.ToString(), localFolder, specificCharacter, pathSeparator, invalidPathSeparator);

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static List<string> SplitPath(string path, string serverUri, string localFolder, string specificCharacter, string pathSeparator, string invalidPathSeparator = null)
        {
            List<string> splitPath = new List<string>();
            // Null or empty input yields an empty list rather than an error.
            if (string.IsNullOrEmpty(path))
            {
                return splitPath;
            }

            // A trailing separator is dropped from the server address so that a path equal to the
            // bare address still matches. Example: with server "srv/r/" and separator "/", the
            // path "srv/r" becomes "" and splits to no segments.
            if (!string.IsNullOrEmpty(serverUri) && !string.IsNullOrEmpty(pathSeparator) && serverUri.EndsWith(pathSeparator, StringComparison.InvariantCultureIgnoreCase))
            {
                serverUri = serverUri.Remove(serverUri.Length - pathSeparator.Length);
            }
            if (!string.IsNullOrEmpty(serverUri) && path.StartsWith(serverUri, StringComparison.InvariantCultureIgnoreCase))
            {
                path = path.Substring(serverUri.Length);
            }
            // Prefix matches ignore case, and a path that starts with neither prefix is kept
            // whole.
            if (!string.IsNullOrEmpty(localFolder) && path.StartsWith(localFolder, StringComparison.InvariantCultureIgnoreCase))
            {
                path = path.Substring(localFolder.Length);
            }
            // Other separators become pathSeparator before splitting. For example, "a\b" with "\"
            // as the invalid separator and "/" as the valid one splits to ["a","b"].
            if (!string.IsNullOrEmpty(invalidPathSeparator))
            {
                path = path.Replace(invalidPathSeparator, pathSeparator);
            }

            // RemoveEmptyEntries drops the blanks left by leading, trailing or doubled separators:
            // "/a//b/" gives ["a","b"].
            splitPath.AddRange(path.Split(new[] { pathSeparator }, StringSplitOptions.RemoveEmptyEntries));
            // Only the first segment is checked against specificCharacter; if it were "$", then
            // "$/a/b" gives ["a","b"].
            if (splitPath.Count > 0 && string.Equals(splitPath[0], specificCharacter, StringComparison.CurrentCultureIgnoreCase))
            {
                splitPath.RemoveAt(0);
            }
            // "." segments are removed at any position, while ".." segments stay.
            splitPath.RemoveAll(pathPart => string.Compare(pathPart, ".", StringComparison.InvariantCultureIgnoreCase) == 0);

            return splitPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static string CombinePaths(IEnumerable<string> paths, Uri serverUri, string localFolder, string specificCharacter, string pathsSeparator, RepositoryPathType pathType)
            => CombinePaths(paths, (serverUri == null ? string.Empty : serverUri.ToString()), localFolder, specificCharacter, pathsSeparator, pathType);

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static string CombinePaths(IEnumerable<string> paths, string serverUri, string localFolder, string specificCharacter, string pathsSeparator, RepositoryPathType pathType)
        {
            // Server joins the bare segments, the two marker types put specificCharacter first,
            // and ServerAbsolute puts the server address first. Local uses the OS directory
            // separator instead of pathsSeparator, and any other value throws
            // NotImplementedException naming that value.
            switch (pathType)
            {
                case RepositoryPathType.Server: return string.Join(pathsSeparator, paths);
                case RepositoryPathType.ServerDevart:
                case RepositoryPathType.ServerSpecificCharacter:
                    {
                        // With "$" and "/", no segments give "$", and ["a","b"] gives "$/a/b".
                        if (paths == null || paths.Count() == 0)
                        {
                            return specificCharacter;
                        }
                        else
                        {
                            return specificCharacter + pathsSeparator + string.Join(pathsSeparator, paths);
                        }
                    }
                case RepositoryPathType.ServerAbsolute:
                    {
                        // A trailing separator is cut so that joining does not double it. For
                        // example, "srv/r/" with ["a"] gives "srv/r/a", and no segments give
                        // "srv/r".
                        var serverUriStr = string.IsNullOrEmpty(serverUri) || string.IsNullOrEmpty(pathsSeparator)
                            || !serverUri.EndsWith(pathsSeparator) ? serverUri : serverUri.Remove(serverUri.Length - pathsSeparator.Length);

                        if (paths == null || paths.Count() == 0)
                        {
                            return serverUriStr;
                        }
                        else
                        {
                            return serverUriStr + pathsSeparator + string.Join(pathsSeparator, paths);
                        }
                    }
                case RepositoryPathType.Local:
                    {
                        Guard.ArgumentNotNullOrEmpty(localFolder, "localFolder");
                        string directorySeparatorStr = Path.DirectorySeparatorChar.ToString();
                        // Trailing OS separators and forward slashes are trimmed first; on
                        // Windows, "C:\w\" with ["a","b"] gives "C:\w\a\b".
                        string localFolderEnsured = (string.IsNullOrEmpty(localFolder) ? localFolder : localFolder.TrimEnd(new[] { Path.DirectorySeparatorChar, '/' }));

                        if (paths != null && paths.Count() > 0)
                        {
                            return localFolderEnsured + directorySeparatorStr + string.Join(directorySeparatorStr, paths);
                        }
                        else
                        {
                            return localFolderEnsured;
                        }
                    }
                default: throw new System.NotImplementedException(pathType.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static List<string> TrimStartPaths(IEnumerable<string> paths, IEnumerable<string> pathsToRemove)
        {
            // Null or empty paths give a new empty list. A missing or empty pathsToRemove, or one
            // longer than paths, returns an unchanged copy.
            if (paths == null || paths.Count() == 0)
            {
                return new List<string>();
            }
            var listPaths = paths.ToList();
            if (pathsToRemove == null || pathsToRemove.Count() == 0 || paths.Count() < pathsToRemove.Count())
            {
                return listPaths;
            }
            // The prefix is removed only when every segment matches in order, ignoring case.
            // ["Proj","a"] minus ["proj"] gives ["a"], while minus ["proj","x"] it stays whole.
            if (Algorithms.EqualCollections(paths.Take(pathsToRemove.Count()), pathsToRemove, (path1,path2) => string.Equals(path1,path2, StringComparison.CurrentCultureIgnoreCase)))
            {
                listPaths.RemoveRange(0, pathsToRemove.Count());
            }
            return listPaths;
        }
    }
}
