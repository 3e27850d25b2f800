using System.Collections.Generic;
using App.VersionControl;
using Devart.Shell;
using Devart.SytaTor.VersionControl;

namespace ServerModels
{
  /// <summary>
  /// The server address of a repository editor and the servers and users used before with its version control system
  /// (the recent repository list kept in the registry). The Git and Perforce editors call the same members under two
  /// sets of names.
  /// </summary>
  internal class ConnectionSettings
  {
    private readonly IIocContainer container;
    private VersionControlType versionControl;
    private RecentRepositoryList recent;
    private string serverUri;

    public ConnectionSettings(IIocContainer container)
    {
      this.container = container;
    }

    public void SetInfo(IRepositoryInfo info)
    {
      versionControl = info.VersionControl;
      recent = RecentRepositoryList.LoadFromRegistry(versionControl);
      // The Git and Perforce infos hold the address as text, the Svn, Tfs and Vault infos as a Uri.
      object uri = info.GetType().GetProperty("ServerUri")?.GetValue(info, null);
      serverUri = uri == null ? null : uri.ToString();
    }

    public void SetRepositoryInfo(IRepositoryInfo info) { SetInfo(info); }

    public string GetServerUri() { return serverUri; }

    public void SetServerUri(string value) { serverUri = value; }

    public string GetSelectedServerUri() { return GetServerUri(); }

    public void SetSelectedServerUri(string value) { SetServerUri(value); }

    /// <summary>The servers used before, the latest first.</summary>
    public ICollection<string> GetKnownServers()
    {
      return recent == null ? new List<string>() : recent.GetUrls();
    }

    public ICollection<string> GetServerUris() { return GetKnownServers(); }

    /// <summary>The users used before with the current server.</summary>
    public ICollection<string> GetKnownUsers()
    {
      if (recent == null || string.IsNullOrEmpty(serverUri) || !recent.ContainsUrl(serverUri))
        return new List<string>();
      return recent[serverUri];
    }

    public ICollection<string> GetUserNames() { return GetKnownUsers(); }

    /// <summary>Puts the server with the user first in the list of the repository's version control system and saves it.</summary>
    public void AddToKnownConnections(string uri, string user, IRepositoryInfo info)
    {
      if (recent == null || versionControl != info.VersionControl)
        SetInfo(info);
      if (string.IsNullOrEmpty(user))
        recent.PushUrl(uri);
      else
        recent.PushUrlWithUser(uri, user);
      recent.SaveToRegistry(versionControl);
    }

    public void AddSettings(string uri, string user, IRepositoryInfo info) { AddToKnownConnections(uri, user, info); }

    // The names that the Svn, Tfs and Vault editors call the same members by.
    public void Load(IRepositoryInfo info) { SetInfo(info); }

    public void SyncWith(IRepositoryInfo info) { SetInfo(info); }

    public string ServerUri
    {
      get { return GetServerUri(); }
      set { SetServerUri(value); }
    }

    public string LastServer
    {
      get { return GetServerUri(); }
      set { SetServerUri(value); }
    }

    public ICollection<string> Items
    {
      get { return GetKnownServers(); }
    }

    public ICollection<string> UsersCollection
    {
      get { return GetKnownUsers(); }
    }

    public ICollection<string> GetUsernames() { return GetKnownUsers(); }

    /// <summary>Whether the server is signed in to with the Windows account (Tfs); kept for the editor.</summary>
    public bool IsWindowsAuthenticationUsed { get; set; }

    public void Add(string uri, string user, IRepositoryInfo info) { AddToKnownConnections(uri, user, info); }

    public void AddServerUriAndUsername(string uri, string user, IRepositoryInfo info) { AddToKnownConnections(uri, user, info); }
  }
}
