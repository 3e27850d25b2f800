namespace Devart.Shell.Compare
{
  /// <summary>What a BrowseControl lets the user choose: files or folders.</summary>
  public enum BrowseControlMode
  {
    BrowseFiles,
    BrowseFolders
  }
}
