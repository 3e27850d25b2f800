namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// The form a joined path takes: relative in the repository (Server), under the system's root
  /// mark, under the server address, or under the local working folder. The later names are the
  /// ones that single clients use for these forms.
  /// </summary>
  public enum RepositoryPathType
  {
    Server,
    ServerSpecificCharacter,
    ServerDevart,
    ServerAbsolute,
    Local,
    Depot,
    Client,
    Remote = Server,
    Repository = Server,
    ServerPath = Server,
    ServerSide = Server,
    Git = Server,
    VaultItem = ServerSpecificCharacter,
    Absolute = ServerAbsolute,
    BackSlash = Local,
    MixedForwardSlash = Local,
    OSPath = Local,
    Relative = Server,
    Versioned = ServerSpecificCharacter,
    DepotRemote = Depot,
    Name = Server,
    LocalOrRepository = Server,
    File = Server,
    ServerRelative = Server,
    DataSource = ServerAbsolute
  }
}
