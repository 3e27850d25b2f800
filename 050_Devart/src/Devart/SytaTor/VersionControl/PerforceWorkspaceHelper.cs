/*
 * Manages Perforce client workspaces through a Perforce.P4 Repository, listing, reading, creating
 * and selecting them and rethrowing P4Exception as VersionControlException. A server client
 * becomes a PerforceWorkspace whose depot, remote folder and local folder come from one of its
 * view mappings. SetWorkspace and AutocreateWorkspace change repository.Connection.Client, the
 * state later calls on that connection use. RestoreMapping and CloneForConnection are static and
 * need no server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;

using Devart;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.PathTranslators;
using Devart.Shell;
using Devart.Shell.Common;

using Perforce.P4;

using DepotObj = Perforce.P4.Depot;
using DepotType = Perforce.P4.DepotType;
using MapType = Perforce.P4.MapType;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>Represents a helper for Perforce server workspace manipulation</summary>
  public class PerforceWorkspaceHelper
	{
    #region Fields
    /// <summary>
    /// Connected repository whose connection carries the current client; every instance method goes
    /// through it.
    /// </summary>
    private Repository repository;
    #endregion Fields

    #region .ctor

    internal PerforceWorkspaceHelper(Repository repository)
		{
      this.repository = repository;
		}

		#endregion

		#region Methods
    /// <summary>Gets a <see cref="PerforceViewMapping">mapping</see> restored from a string.</summary>
    /// <param name="savedMapping">The string representation of the mapping.</param>
    /// <returns>The restored <see cref="PerforceViewMapping">mapping</see>.</returns>
    public static PerforceViewMapping RestoreMapping(string savedMapping)
    {
      // The saved form is "<depotPath> <clientPath>", split at the space before the client path's
      // "//", or at the first space when there is none. A space at the start or end, or no space
      // at all, throws.
      int i = savedMapping.IndexOf(" //", StringComparison.Ordinal);
      if (i < 0)
        i = savedMapping.IndexOf(' ');
      if (i < 1 || i == (savedMapping.Length - 1))
        throw new VersionControlException("Cannot restore mapping: " + savedMapping);

      // For "//main/proj/... //ws1/..." the split is at the space before "//ws1", giving depot
      // path "//main/proj/..." and client path "//ws1/..."; the space itself belongs to neither.
      return new PerforceViewMapping(savedMapping.Substring(0, i), savedMapping.Substring(i + 1));
    }

    /// <summary>Clones the repository.</summary>
    /// <param name="repositoryInfo">The repository to be cloned.</param>
    /// <returns>Cloned repository.</returns>
    public static PerforceRepositoryInfo CloneForConnection(PerforceRepositoryInfo repositoryInfo)
    {
      // Works on a clone so the caller's object keeps its depot, workspace, mapping and folders,
      // which are blanked only on the copy.
      var retval = (PerforceRepositoryInfo)repositoryInfo.Clone();

      retval.RemoteFolder = string.Empty;
      retval.Depot = string.Empty;
      retval.Workspace = string.Empty;
      retval.LocalFolder = string.Empty;
      retval.Mapping = string.Empty;

      return retval;
    }

    /// <summary>Gets the list of workspaces for P4 server.</summary>
    /// <param name="namesAndRootOnly">Indicates if only names and roots should be got; otherwise each workspace is described fully.</param>
    /// <returns>List of workspaces.</returns>
    public IList<PerforceWorkspace> GetWorkspaces(bool namesAndRootOnly = true)
    {
      List<PerforceWorkspace> retval = new List<PerforceWorkspace>();
      IList<Client> clients;
      try
      {
        // Default options are passed; any P4Exception is rethrown wrapped in
        // VersionControlException.
        clients = this.repository.GetClients(new Options());
      }
      catch (P4Exception ex)
      {
        throw new VersionControlException(ex);
      }

      if (clients == null)
        return retval;

      foreach (Client client in clients)
      {
        if (namesAndRootOnly)
        {
          PerforceWorkspace ws = new PerforceWorkspace();
          ws.Name = client.Name;

          // In the light form the local folder is the client root as the server reports it, and no
          // depot, remote folder or mappings are set here.
          ws.LocalFolder = client.Root;

          retval.Add(ws);
        }
        else
        {
          // The full form costs one more server request per client, and the whole listing fails if
          // any client has no view map or only exclude mappings.
          retval.Add(GetWorkspace(client.Name, true));
        }
      }
      return retval;
    }

    public void AutocreateWorkspace(IRepositoryInfo repositoryInfo, string localFolder)
    {
      // Only editions that report the "Autotest" feature may run this; others get
      // NotSupportedException.
      if (!ServiceManager.Features.IsAvailable("Autotest"))
        throw new NotSupportedException("This method is not supported in current edition.");

      var workspace = FindWorkspaceByLocalFolder(localFolder);
      if (workspace == null)
      {
        // The settings are cloned so the caller's Workspace is not overwritten by the generated
        // GUID name; the cast needs a PerforceRepositoryInfo that implements ICloneable.
        var clonedRepositoryInfo = (PerforceRepositoryInfo)((ICloneable)repositoryInfo).Clone();
        clonedRepositoryInfo.Workspace = Guid.NewGuid().ToString();
        var c = (Client)CreateWorkspace(clonedRepositoryInfo, localFolder);

        // The new client becomes current for the connection; a workspace already found for the
        // folder is selected by name instead.
        repository.Connection.Client = c;
      }
      else
      {
        SetWorkspace(workspace.Name);
      }
    }
    /// <summary>Creates the new workspace.</summary>
    /// <param name="repositoryInfo">Settings to create workspace for.</param>
    /// <param name="localFolder">A specified local folder.</param>
    /// <returns>Workspace object.</returns>
    public object CreateWorkspace(PerforceRepositoryInfo repositoryInfo, string localFolder)
    {
      Devart.ComponentModel.Argument.VerifyNotNull(repositoryInfo, "repositoryInfo");
      // The depot must be set because it forms the left side of the view and is looked up on the
      // server.
      Devart.Guard.ArgumentNotNullOrEmpty(repositoryInfo.Depot, "depot");

      try
      {
        DepotObj depot = GetDepotById(repositoryInfo.Depot);
        if (depot == null)
          throw new VersionControlException(string.Format(CultureInfo.CurrentCulture, VersionControlSR.DepotNotExists, repositoryInfo.Depot));

        if(depot.Type == DepotType.Stream)
        {
          throw new VersionControlException(VersionControlSR.WorkspaceOnStreamDepotNotSupported);
        }

        Client cl = new Client();
        cl.Name = repositoryInfo.Workspace;
        cl.Root = localFolder;
        // Files are writable, line endings follow the local platform, and unchanged files are
        // reverted on submit.
        cl.Options = ClientOption.AllWrite;
        cl.LineEnd = LineEnd.Local;
        cl.SubmitOptions = new ClientSubmitOptions(false, SubmitType.RevertUnchanged);
        var pathTranslator = new PerforcePathTranslator(repositoryInfo, localFolder);
        IList<string> splitedPath = pathTranslator.SplitPath(repositoryInfo.RemoteFolder);
        splitedPath.Add("...");
        string leftPath = pathTranslator.CombinePaths(splitedPath, repositoryInfo.Depot, string.Empty, RepositoryPathType.Vfs);
        // The left side takes the "//<depot>" prefix; the right side passes the workspace name in
        // the depot slot so its prefix is "//<workspace>", the form of a client-side path.
        string rightPath = pathTranslator.CombinePaths(new[] { "..." }, cl.Name, string.Empty, RepositoryPathType.Vfs);
        cl.ViewMap = new ViewMap();
        cl.ViewMap.Add(leftPath, rightPath, MapType.Overlay);
        cl = repository.CreateClient(cl);

        if (cl == null) throw new VersionControlException("Cannot create new workspace");
        return cl;
      }
      catch (P4Exception ex)
      {
        throw new VersionControlException(ex);
      }
    }

    PerforceWorkspace FindWorkspaceByLocalFolder(string localFolder)
    {
      foreach (PerforceWorkspace ws in GetWorkspaces())
      {
        // Folders match only as whole strings, ignoring case with the current culture and without
        // normalizing, so a trailing separator or another spelling of the same path does not
        // match; the first match wins.
        if (string.Compare(ws.LocalFolder, localFolder, StringComparison.CurrentCultureIgnoreCase) == 0)
          return ws;
      }
      return null;
    }

    /// <summary>Sets the P4 server client workspace.</summary>
    /// <param name="workspaceName">Name of the workspace.</param>
    public void SetWorkspace(string workspaceName)
    {
      try
      {
        Client cl = repository.GetClient(workspaceName);
        // Later operations on this connection act in the chosen workspace; a P4Exception surfaces
        // as VersionControlException.
        repository.Connection.Client = cl;
      }
      catch (P4Exception ex)
      {
        throw new VersionControlException(ex);
      }
    }

    /// <summary>Gets the P4 server client workspace.</summary>
    /// <param name="workspaceName">Name of the workspace.</param>
    /// <param name="describe">If false, the lightweight interface will be used to get settings, else the lightweight interface with additional request will be used.</param>
    /// <param name="selectMapping">Selected mapping</param>
    /// <returns>Worspace object.</returns>
    public PerforceWorkspace GetWorkspace(string workspaceName, bool describe, string selectMapping = null)
    {
      Client client;
      if (!describe)
      {
        if (!string.IsNullOrWhiteSpace(selectMapping))
        {
          throw new ArgumentException();
        }
        foreach (PerforceWorkspace workspace in GetWorkspaces())
        {
          // Names are compared ignoring case with the invariant culture; an unknown name throws
          // with the WorkspaceNotExists message.
          if (string.Compare(workspace.Name, workspaceName, StringComparison.InvariantCultureIgnoreCase) == 0)
            return workspace;
        }
        throw new VersionControlException(string.Format(CultureInfo.CurrentCulture, VersionControlSR.WorkspaceNotExists, workspaceName));
      }
      try
      {
        client = repository.GetClient(workspaceName);
      }
      catch (P4Exception ex)
      {
        throw new VersionControlException(ex);
      }

      PerforceWorkspace retval = new PerforceWorkspace();
      retval.Name = workspaceName;
      // Without a view map the workspace cannot be described, and the method ends in
      // InvalidOperationException.
      if (client.ViewMap != null)
      {
        retval.Mappings.Clear();
        if (client.ViewMap.Count > 0)
        {
          for (int j = 0; j < client.ViewMap.Count; j++)
          {
            // Exclude lines are skipped; if no other line remains the workspace is rejected.
            if (client.ViewMap[j].Type != MapType.Exclude)
            {
              PerforceViewMapping mapping = new PerforceViewMapping(client.ViewMap[j].Left.Path, client.ViewMap[j].Right.Path);
              retval.Mappings.Add(mapping);
            }
          }
        }
        if (retval.Mappings.Count == 0) throw new VersionControlException("Cannot obtain mappings");

        var mappingForCurrentWorkspace = default(PerforceViewMapping);
        foreach (var mapping in retval.Mappings)
        {
          // The first mapping that Equals selectMapping is used; when none matches, the first
          // mapping is taken.
          if (mapping.Equals(selectMapping))
          {
            mappingForCurrentWorkspace = mapping;
            break;
          }
        }
        if (mappingForCurrentWorkspace == default(PerforceViewMapping))
        {
          mappingForCurrentWorkspace = retval.Mappings[0];
        }

        string localFolder = client.Root;
        string depot, remoteFolder;
        // The chosen mapping's depot side gives depot and remote folder; its client side extends
        // the client root into the local folder.
        SplitMappingPath(mappingForCurrentWorkspace.DepotPath, mappingForCurrentWorkspace.ClientPath, out depot, out remoteFolder, ref localFolder);
        retval.Depot = depot;
        retval.RemoteFolder = remoteFolder;
        retval.LocalFolder = localFolder;

        return retval;
      }
      else
        throw new InvalidOperationException();
    }

    private static void SplitMappingPath(string depotPath, string localPath, out string depot, out string remoteFolder, ref string localFolder)
    {
      Tracer.WriteInfoLine("Parsing. left: {0}, right: {1}, localFolder: {2}", depotPath, localPath, localFolder);
      // For "//main/proj/src/..." leading slashes and trailing dots and slashes are trimmed to
      // "main/proj/src", so depot is "main" and remote folder "/proj/src", keeping its leading
      // slash; with no inner slash the whole text is the depot.
      string left = depotPath.TrimStart(new char[] { '/' }).TrimEnd(new char[] { '.', '/' });
      var k = left.IndexOf('/');
      if (k > 0)
      {
        depot = left.Substring(0, k);
        remoteFolder = left.Substring(k);
      }
      else
      {
        depot = left;
        remoteFolder = string.Empty;
      }
      string right = localPath.TrimStart(new char[] { '/' }).TrimEnd(new char[] { '.', '/' });
      var r = right.IndexOf('/');
      // For client path "//ws1/sub/..." and root "C:\work\" the local folder becomes
      // "C:\work\sub"; a client path naming only the workspace leaves the root as it is.
      if (r > 0)
        localFolder = localFolder.TrimEnd(new char[] { '/', '\\' }) + right.Substring(r).Replace('/', '\\');
      Tracer.WriteInfoLine("Parsing. depot: {0}, remoteFolder: {1}, localFolder: {2}", depot, remoteFolder, localFolder);
    }

    private DepotObj GetDepotById(string depot)
    {
      // Depot ids are matched ignoring case with the invariant culture; null means no such depot.
      foreach (DepotObj d in repository.GetDepots())
        if (string.Compare(d.Id, depot, StringComparison.InvariantCultureIgnoreCase) == 0)
          return d;
      return null;
    }

    #endregion Methods
  }
}
