namespace Devart.Shell
{
  /// <summary>
  /// Ids of the shell's images of parameter directions in the image repository; the strip that held them was not
  /// shipped, so the ids are the studio's own, one an image.
  /// </summary>
  public enum ShellImageIndex
  {
    impInput = 1101,
    impInputOutput = 1102,
    impOutput = 1103,
    impResultCheckboxChecked = 1104
  }
}
