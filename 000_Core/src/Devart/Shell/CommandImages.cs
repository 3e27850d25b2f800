namespace Devart.Shell
{
  /// <summary>
  /// Ids of command and pane images in the image repository, by name (IImageRepository takes
  /// them as int). OutputGeneralPanelImage is the id the other copy of the General output pane
  /// (070 GeneralOutputPane) gives as a number.
  /// </summary>
  public static class CommandImages
  {
    public const int OutputGeneralPanelImage = 24;
  }
}
