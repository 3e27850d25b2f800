namespace Devart.Shell
{
  /// <summary>
  /// Where a small image (a category's color mark) is put on a base image when the two are
  /// joined into one.
  /// </summary>
  public enum ImageLocationType
  {
    Default,
    Right,
    Left,
    Corner,
    CornerLeft,
    CornerRight,
    Overlay,
    Overlapped,
    Icon,
    IDE,
    WindowList,
    ReferenceLocation
  }
}
