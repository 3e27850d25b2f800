/*
 * Maps Perforce paths between depot form ("//depot/remote folder/..."), other forms and component
 * lists. Splitting strips the depot and remote-folder components from the front of the result, and
 * combining a Depot path adds them back as a prefix. TranslatePath chains a split and a combine to
 * move a path from one form to another. When the repository info has no depot,
 * EnsureDepotIsNotNull takes it from the first segment of a mapping that begins with "//". If that
 * is impossible it throws InvalidOperationException.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Devart.SytaTor.VersionControl
{
    using System;
    internal class PerforcePath : VersionControlPath
    {
        #region Fields

        PerforceRepositoryInfo repositoryInfo;

        #endregion Fields

        #region Constructors

        public PerforcePath(IRepositoryInfo repositoryInfo, string localFolder)
            : base(localFolder)
        {
            Guard.CheckObjectType<PerforceRepositoryInfo>(repositoryInfo);

            this.RepositoryInfo = (PerforceRepositoryInfo)repositoryInfo;
        }

        #endregion Constructors

        #region Properties

        private PerforceRepositoryInfo RepositoryInfo
        {
            get { return this.repositoryInfo; }
            set { this.repositoryInfo = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Builds "//" plus the depot, then "/" and the remote folder with its leading slashes
        /// removed, and splits the result. For example, depot "main" and remote folder "/proj" give
        /// "//main/proj". These are the components trimmed from the front of split paths.
        /// </summary>
        private List<string> GetRemoteFolderRange(string depot, string remoteFolder)
        {
            string remoteFolderRange = "//" + depot;

            if (!string.IsNullOrEmpty(remoteFolder))
            {
                remoteFolderRange += "/" + remoteFolder.TrimStart('/');
            }

            return VersionControlPath.SplitPath(remoteFolderRange, this.RepositoryInfo.ServerUri, this.LocalFolder, string.Empty, "/", "\\");
        }

        /// <summary>
        /// Both steps use the explicit depot and remote folder, so those values decide both what is
        /// stripped and what prefix is added back.
        /// </summary>
        public string TranslatePath(string path, string depot, string remoteFolder, RepositoryPathType pathType)
        {
            return this.CombinePaths(this.SplitPath(path, depot, remoteFolder), depot, remoteFolder, pathType);
        }

        public override string TranslatePath(string path, RepositoryPathType pathType)
        {
            if (pathType == RepositoryPathType.Depot)
            {
                // A path that already starts with "//" is treated as a depot path and returned
                // untouched. Anything else is split and recombined using the repository's own
                // depot.
                if (path.StartsWith("//", StringComparison.InvariantCultureIgnoreCase))
                    return path;
                else
                    return this.CombinePaths(this.SplitPath(path), pathType);
            }
            else if (pathType == RepositoryPathType.Client)
            {
                // The path is split against the repository depot but combined with empty values.
                // CombinePaths only builds a prefix for Depot, so the depot arguments have no
                // effect for Client.
                return this.CombinePaths(this.SplitPath(path), string.Empty, string.Empty, pathType);
            }

            // Any other type splits with an empty depot and remote folder, so the range trimmed is
            // built from "//" alone.
            IList<string> pathParts = this.SplitPath(path, string.Empty, string.Empty);

            return this.CombinePaths(pathParts, string.Empty, string.Empty, pathType);
        }

        public override IList<string> SplitPath(string path)
        {
            // EnsureDepotIsNotNull can throw InvalidOperationException here when neither a depot
            // nor a usable mapping is configured.
            return SplitPath(path, this.EnsureDepotIsNotNull(), this.RepositoryInfo.RemoteFolder);
        }

        public IList<string> SplitPath(string path, string depot, string remoteFolder)
        {
            // TrimStartPaths receives the depot range as the leading components to remove from the
            // split path.
            return
                VersionControlPath.TrimStartPaths(
                    VersionControlPath.SplitPath(path, this.RepositoryInfo.ServerUri, this.LocalFolder, string.Empty,
                                            "/", "\\"), this.GetRemoteFolderRange(depot, remoteFolder));
        }

        public override string CombinePaths(IEnumerable<string> paths, RepositoryPathType pathType)
        {
            return this.CombinePaths(paths, this.EnsureDepotIsNotNull(), this.RepositoryInfo.RemoteFolder, pathType);
        }

        public string CombinePaths(IEnumerable<string> paths, string depot, string remoteFolder, RepositoryPathType pathType)
        {
            string prefix = null;
            // Only Depot output gets the "//depot[/remote folder]" prefix; for every other type
            // the prefix stays null.
            if (pathType == RepositoryPathType.Depot)
            {
                prefix = "//" + depot;
                if (!string.IsNullOrEmpty(remoteFolder))
                {
                    prefix += "/" + remoteFolder.TrimStart('/');
                }
            }
            return VersionControlPath.CombinePaths(paths, this.RepositoryInfo.ServerUri, this.LocalFolder, prefix, "/", pathType);
        }

        /// <summary>
        /// Returns the configured depot, or else derives it from the mapping. For example, mapping
        /// "//main/proj/..." splits on '/' and '\\' with empty entries removed into "main", "proj",
        /// "...", and "main" is returned.
        /// </summary>
        private string EnsureDepotIsNotNull()
        {
            if (!string.IsNullOrEmpty(this.RepositoryInfo.Depot))
            {
                return this.RepositoryInfo.Depot;
            }

            const string errorMessage = "Unable to get depot from mapping: '{0}'";
            // The message is formatted up front because both failure branches throw it. One branch
            // covers an empty mapping or one without a leading "//"; the other covers a mapping
            // such as "//" that has no non-empty segment.
            string message = string.Format(CultureInfo.CurrentCulture, errorMessage, this.RepositoryInfo.Mapping);
            if (string.IsNullOrEmpty(this.RepositoryInfo.Mapping) || !this.RepositoryInfo.Mapping.StartsWith("//"))
                throw new InvalidOperationException(message);

            string[] split = this.RepositoryInfo.Mapping.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length == 0)
                throw new InvalidOperationException(message);

            return split[0];
        }

        #endregion Methods
    }
}
