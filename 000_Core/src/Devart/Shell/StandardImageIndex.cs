namespace Devart.Shell
{
  /// <summary>
  /// Ids of the shell's standard images in the image repository, as the snippet windows' buttons name them; the
  /// values are the ids the other copies of those windows pass (the image strip was not shipped).
  /// </summary>
  public static class StandardImageIndex
  {
    public const int Delete = 9;
    public const int NewFolder = 41;
    public const int Refresh = 53;
    public const int SnippetsManager = 800;
    public const int PreviewCodeSnippet = 803;
  }
}
