namespace Devart.Shell.Studio
{
  /// <summary>
  /// Ids of the studio windows' images in the image repository, by name (IImageRepository takes
  /// them as int). Properties_Description is the id the other property browser copies (069, 070,
  /// 071 PropertyBrowserControl) give as a number for the description button, the information
  /// sign of the shell's strip 1 (Devart.Shell.Resources.ShellImages.InfoST).
  /// </summary>
  public static class StudioImages
  {
    public const int Properties_Description = 102;
  }
}
