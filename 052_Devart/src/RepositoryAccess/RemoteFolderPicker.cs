/*
 * Keeps a list of remote folders and, for the selected folder, the users recorded for it, both
 * taken from a UserFolderMap loaded per version-control type. LoadFolders fills the map and the
 * folder list, and must run before SetSelectedFolder or AddFolderForUser, which read the map.
 * Selecting a folder refills the user list. AddFolderForUser merges the entries keyed by the bare
 * server URL into a new entry for the given folder, saves the map and selects that folder.
 */
namespace RepositoryAccess
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using Devart.SytaTor.VersionControl;
  using Devart.Shell;
  using VersionControlModels;

  internal class RemoteFolderPicker
  {
    private IIocContainer envContainer;
    private IList<string> folders;
    private IList<string> users;
    private string selectedFolder;
    /// <summary>
    /// Null until LoadFolders runs; keys are folders and each value is the user list for that
    /// folder.
    /// </summary>
    private UserFolderMap folderUsers;
    private bool includeCurrentUser;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public RemoteFolderPicker(IIocContainer container)
    {
      this.envContainer = container;
      this.folders = new List<string>(10);
      this.users = new List<string>(10);
      this.SetIncludeCurrentUser(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetSelectedFolder()
    {
      return this.selectedFolder;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetSelectedFolder(string folder)
    {
      // Exact, case-sensitive match. If the folder is not a key, the user list keeps its old
      // contents while the selection still changes.
      string key = this.folderUsers.Keys().FirstOrDefault(u => u == folder);
      if (key != null)
      {
        this.users.Clear();
        this.folderUsers[key].ForEach(this.AddUser);
      }

      this.selectedFolder = folder;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ICollection<string> GetUsers()
    {
      return this.users;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ICollection<string> GetFolders()
    {
      return this.folders;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GetIncludeCurrentUser()
    {
      return this.includeCurrentUser;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetIncludeCurrentUser(bool include)
    {
      this.includeCurrentUser = include;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LoadFolders(IRepositoryInfo repInfo)
    {
      this.folderUsers = UserFolderMap.InitHistoryUsers(repInfo.VersionControl);

      this.GetFolders().Clear();
      this.folderUsers.Keys().ForEach(this.AddFolder);

      // Picks the first folder only when nothing is selected yet, so an earlier choice survives a
      // reload.
      if (this.GetFolders().Count > 0 && this.GetSelectedFolder() == null)
      {
        this.SetSelectedFolder(this.GetFolders().ElementAt(0));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddFolderForUser(string folder, string user, IRepositoryInfo repInfo)
    {
      string remoteFolder = repInfo.RemoteFolder;

      try
      {
        if (repInfo.VersionControl == VersionControlType.Mercurial ||
          repInfo.VersionControl == VersionControlType.Git)
        {
          // For Mercurial and Git the path is built with the remote folder cleared; the finally
          // block restores it even if a later step throws.
          repInfo.RemoteFolder = null;
        }

        var path = VersionControlFactory.CreatePath(repInfo, null);

        // The server URL in two spellings, with no parts and with one empty part, so keys saved in
        // either form are matched case-insensitively.
        var cleanServerUrl = path.CombinePaths(new string[0], RepositoryPathType.Server);
        var serverUrlWithSeparator = path.CombinePaths(new[] { string.Empty }, RepositoryPathType.Server);

        var folderUserList = new List<string>();
        foreach (var item in this.folderUsers.Keys())
        {
          if (string.Equals(item, cleanServerUrl, System.StringComparison.InvariantCultureIgnoreCase)
            || string.Equals(item, serverUrlWithSeparator, System.StringComparison.InvariantCultureIgnoreCase))
          {
            // Example: keys matching the two spellings with [a, b] and [c] give [a, b, c]; with
            // current user b included this becomes [b, a, c].
            folderUserList.AddRange(this.folderUsers[item]);
          }
        }

        this.folderUsers.RemoveAll(item => string.Equals(cleanServerUrl, item.Key, System.StringComparison.InvariantCultureIgnoreCase) ||
          string.Equals(serverUrlWithSeparator, item.Key, System.StringComparison.InvariantCultureIgnoreCase));
        if (this.GetIncludeCurrentUser())
        {
          folderUserList.RemoveAll(item => string.Equals(item, user));

          folderUserList.Insert(0, user);
        }

        // Inserted first, so the rebuilt folder list starts with it and the selection below finds
        // this entry before any other with the same key.
        this.folderUsers.Insert(0, new KeyValuePair<string, List<string>>(folder, folderUserList));
        this.folderUsers.Save(repInfo.VersionControl);

        this.GetFolders().Clear();
        this.folderUsers.Keys().ForEach(this.AddFolder);

        this.SetSelectedFolder(folder);
      }
      finally
      {
        repInfo.RemoteFolder = remoteFolder;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddUser(string user)
    {
      this.users.Add(user);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddFolder(string folder)
    {
      this.folders.Add(folder);
    }
  }
}
