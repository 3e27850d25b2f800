namespace Devart.Shell
{
  /// <summary>
  /// Ids of the shell's flat images in the image repository, by name (IImageRepository takes them as int).
  /// DBDiagramDiagramOverview is the id that the other version of the diagram overview (004's QueryBuilderSupport.SkinnedOverviewAddIn)
  /// gives as a number for the same icon.
  /// </summary>
  public static class FlatShellImages
  {
    public const int DBDiagramDiagramOverview = 3600;
  }
}
