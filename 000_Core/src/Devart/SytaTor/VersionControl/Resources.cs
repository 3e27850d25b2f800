namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// Image ids of the version control systems' icons in the image repository (strip id times 100
  /// plus the position). The image strips were not shipped with the project: the ids are chosen
  /// here, one strip (52, the part's number) with one position for each kind that the
  /// repository editor offers, as 000_Core's ImageID chooses its ids.
  /// </summary>
  public static class Resources
  {
    public const int Folder = 5200;
    public const int SVN = 5201;
    public const int TFS = 5202;
    public const int Vault = 5203;
    public const int Perforce = 5204;
    public const int GIT = 5205;
    public const int Mercurial = 5206;
    public const int CommandLine = 5207;
  }
}
