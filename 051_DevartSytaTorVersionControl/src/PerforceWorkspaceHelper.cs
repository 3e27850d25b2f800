/*
 * Manages Perforce client workspaces through a P4 repository object: listing them, creating one
 * bound to a depot folder, making one current on the connection, and describing one by turning its
 * view mapping into depot, remote folder and local folder values. Describing reads the client's
 * non-exclude view lines, picks the line that matches a saved mapping or else the first one, and
 * splits its two sides in ProcessPaths. Static helpers restore a saved mapping string and blank
 * the workspace fields on a copied repository info. P4 failures are rethrown as
 * VersionControlException.
 */
namespace Devart.SytaTor.VersionControl
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using Devart.Shell.Common;
    using Perforce.P4;

    public class PerforceWorkspaceHelper
    {
        /// <summary>
        /// Shared by every instance method; SetWorkspace changes the client held by its connection.
        /// </summary>
        private Repository repository;

        internal PerforceWorkspaceHelper(Repository repository)
        {
            this.repository = repository;
        }

        public static PerforceViewMapping RestoreMapping(string savedMapping)
        {
            // Savaed mapping is a pair of clientNamePrefix, depotPath, separated by space
            int index = savedMapping.IndexOf(" //", StringComparison.Ordinal);
            if (index < 0)
            {
                index = savedMapping.IndexOf(' ');
            }

            // Rejects text with no separator, a separator at the start (empty first part), or a
            // separator as the last character (empty second part).
            if (index < 1 || index == savedMapping.Length - 1)
            {
                throw new VersionControlException("Cannot restore mapping: " + savedMapping);
            }

            return new PerforceViewMapping(savedMapping.Substring(0, index), savedMapping.Substring(index + 1));
        }

        public static PerforceRepositoryInfo CloneForConnection(PerforceRepositoryInfo repositoryInfo)
        {
            // Only the workspace-related fields are blanked; the other settings stay as Clone
            // produced them.
            var result = (PerforceRepositoryInfo)repositoryInfo.Clone();
            result.RemoteFolder = string.Empty;
            result.Depot = string.Empty;
            result.Workspace = string.Empty;
            result.LocalFolder = string.Empty;
            result.Mapping = string.Empty;
            return result;
        }

        // Returns workspaces. If namesAndRootOnly is true, Name amd LocalFolder only will be returned so
        // the function just queries the server in a single request.
        // Otherwise, the function loops over each client 
        // in repository and makes a request for viewMapping and other data
        public IList<PerforceWorkspace> GetWorkspaces(bool namesAndRootOnly = true)
        {
            var workspaces = new List<PerforceWorkspace>();

            // This is a single GetClients request. In full mode each client then costs one more
            // GetWorkspace request, which also throws if that client has no usable mapping.
            foreach (var client in this.repository.GetClients(new Options()))
            {
                if (namesAndRootOnly)
                {
                    PerforceWorkspace w = new PerforceWorkspace();
                    w.Name = client.Name;
                    w.LocalFolder = client.Root;
                    workspaces.Add(w);
                }
                else
                {
                    workspaces.Add(GetWorkspace(client.Name, true));
                }
            }

            return workspaces;
        }

        public void CreateWorkspace(PerforceRepositoryInfo repositoryInfo, string localFolder)
        {
            Guard.ArgumentNotNull(repositoryInfo, "repositoryInfo");
            Guard.ArgumentNotNullOrEmpty(repositoryInfo.Depot, "depot");
            try
            {
                // Depot lookup is case-insensitive and scans the full depot list. A missing depot
                // and a stream depot both end in VersionControlException before any client is
                // built.
                Depot depot = FindDepot(repositoryInfo.Depot);
                if (depot == null)
                {
                    throw new VersionControlException(string.Format(CultureInfo.CurrentCulture, VersionControlSR.DepotNotExists, repositoryInfo.Depot));
                }

                if (depot.Type == DepotType.Stream)
                {
                    throw new VersionControlException(VersionControlSR.WorkspaceOnStreamDepotNotSupported);
                }

                Client client = new Client();
                client.Name = repositoryInfo.Workspace;
                client.Root = localFolder;
                // The new client has all files writable and uses local line endings, and on submit
                // it reverts files that were not changed.
                client.Options = ClientOption.AllWrite;
                client.LineEnd = LineEnd.Local;
                client.SubmitOptions = new ClientSubmitOptions(false, SubmitType.RevertUnchanged);
                PerforcePath pathHelper = new PerforcePath(repositoryInfo, localFolder);
                // The view maps the remote folder's segments plus the ... wildcard under the depot
                // to ... under the client name, so everything below that folder lands at the
                // client root.
                var leftPathSegments = pathHelper.SplitPath(repositoryInfo.RemoteFolder);
                leftPathSegments.Add("...");
                var left = pathHelper.CombinePaths(leftPathSegments, repositoryInfo.Depot, string.Empty, RepositoryPathType.ServerSide);
                var right = pathHelper.CombinePaths(new[] { "..." }, client.Name, string.Empty, RepositoryPathType.ServerSide);
                client.ViewMap = new ViewMap();
                client.ViewMap.Add(left, right, MapType.Include);
                // A null result is treated as failure; a P4Exception raised here or by the lookups
                // is wrapped in VersionControlException.
                client = this.repository.CreateClient(client);
                if (client == null)
                {
                    throw new VersionControlException("Cannot create new workspace");
                }
            }
            catch (P4Exception ex)
            {
                throw new VersionControlException(ex);
            }
        }

        public void SetWorkspace(string workspaceName)
        {
            try
            {
                // The fetched client becomes the connection's current client; P4 errors surface as
                // VersionControlException.
                Client newClient = this.repository.GetClient(workspaceName);
                this.repository.Connection.Client = newClient;
            }
            catch (P4Exception ex)
            {
                throw new VersionControlException(ex);
            }
        }

        public PerforceWorkspace GetWorkspace(string workspaceName, bool describe, string selectMapping = null)
        {
            // Without describe, the name-only listing is searched case-insensitively and the match
            // is returned as is, so its mapping, depot and remote folder fields are not filled.
            // Passing a non-blank selectMapping in this mode throws ArgumentException.
            if (!describe)
            {
                if (!string.IsNullOrWhiteSpace(selectMapping))
                {
                    throw new ArgumentException();
                }

                // Does not make a redundant request

                foreach (PerforceWorkspace w in this.GetWorkspaces())
                {
                    if (string.Compare(w.Name, workspaceName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return w;
                    }
                }

                throw new VersionControlException(string.Format(CultureInfo.CurrentCulture, VersionControlSR.WorkspaceNotExists, workspaceName));
            }

            Client client = this.repository.GetClient(workspaceName);

            PerforceWorkspace result = new PerforceWorkspace();
            result.Name = workspaceName;

            // Taken only when the client has a view map; otherwise the InvalidOperationException
            // at the end is thrown.
            if (client.ViewMap != null)
            {
                result.Mappings.Clear();

                if (client.ViewMap.Count > 0)
                {
                    for (int i = 0; i < client.ViewMap.Count; i++)
                    {
                        // Exclude lines are skipped, so a view made only of excludes ends in
                        // "Cannot obtain mappings".
                        if (client.ViewMap[i].Type != MapType.Exclude)
                        {
                            PerforceViewMapping mapping = new PerforceViewMapping(client.ViewMap[i].Left.Path, client.ViewMap[i].Right.Path);
                            result.Mappings.Add(mapping);
                        }
                    }
                }

                if (result.Mappings.Count == 0)
                {
                    throw new VersionControlException("Cannot obtain mappings");
                }

                // mapping param is the one that is currently selected for repository

                PerforceViewMapping saved = null;
                foreach (var mapping in result.Mappings)
                {
                    // The first mapping whose Equals accepts selectMapping wins; if none matches,
                    // the first included line is used.
                    if (mapping.Equals(selectMapping))
                    {
                        saved = mapping;
                        break;
                    }
                }

                if (saved == null)
                {
                    saved = result.Mappings[0];
                }

                string depotPath;
                string remoteFolderPath;
                var localFolder = client.Root;

                // localFolder starts as the client root and may be extended by ProcessPaths from
                // the client side of the chosen line.
                ProcessPaths(saved.DepotPath,
                             saved.ClientPath,
                             out depotPath,
                             out remoteFolderPath,
                             ref localFolder);

                result.Depot = depotPath;
                result.RemoteFolder = remoteFolderPath;
                result.LocalFolder = localFolder;

                return result;
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        private static void ProcessPaths(string leftPath, string rightPath, out string depot, out string remoteFolder, ref string localFolder)
        {
            Tracer.WriteInfoLine(
                "Parsing. left: {0}, right: {1}, localFolder: {2}", leftPath, rightPath, localFolder);

            // Leading slashes and trailing dots and slashes are stripped, then the text splits at
            // the first slash. Example: "//depot/a/b/..." becomes "depot/a/b", giving depot
            // "depot" and remote folder "/a/b"; "//depot/..." gives depot "depot" and an empty
            // remote folder.
            string left = leftPath.TrimStart('/').TrimEnd('.', '/');
            int slash = left.IndexOf('/');
            if (slash > 0)
            {
                depot = left.Substring(0, slash);
                remoteFolder = left.Substring(slash);
            }
            else
            {
                depot = left;
                remoteFolder = string.Empty;
            }

            // Local side can now differ from remote side. 
            // Example: //depot/a/b/c/d ///ClientName/2/5/1,5/d/...

            // If local has additional segments, we can set localFolder = root + localFolder + Extra segments

            var right = rightPath.TrimStart('/').TrimEnd('.', '/');
            slash = right.IndexOf('/');
            // Segments after the client name are appended to the root with backslashes. Example:
            // right "//ws/x/y/..." with root "C:\work\" gives "C:\work\x\y"; "//ws/..." leaves the
            // root unchanged.
            if (slash > 0)
            {
                localFolder = localFolder.TrimEnd('/', '\\') + right.Substring(slash).Replace('/', '\\');
            }

            Tracer.WriteInfoLine(
                "Parsing. depot: {0}, remoteFolder: {1}, localFolder: {2}", depot, remoteFolder, localFolder);
        }

        private Depot FindDepot(string id)
        {
            // Fetches the depot list on every call and compares IDs case-insensitively; null means
            // no depot matched.
            foreach (var depot in this.repository.GetDepots())
            {
                if (string.Compare(depot.Id, id, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return depot;
                }
            }

            return null;
        }
    }
}
