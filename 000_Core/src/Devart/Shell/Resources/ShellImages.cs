namespace Devart.Shell.Resources
{
  /// <summary>
  /// Ids of the shell's own images in the image repository (IImageRepository.GetImage/GetImageIndex
  /// take them as int). The repository's id is the strip id times 100 plus the position in the
  /// strip; these are the images of the shell's strip 1, in this order.
  /// </summary>
  public enum ShellImages
  {
    /// <summary>Error sign of the error list (small).</summary>
    ErrorST = 100,
    /// <summary>Warning sign of the error list (small).</summary>
    WarningST = 101,
    /// <summary>Information sign of the error list (small).</summary>
    InfoST = 102,
    /// <summary>The error list's filter "active document only".</summary>
    ActiveDocument = 103,
    Copy = 104
  }
}
