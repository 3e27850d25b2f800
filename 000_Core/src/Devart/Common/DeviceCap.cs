namespace Devart.Common
{
  /// <summary>
  /// Indexes of GetDeviceCaps.
  /// </summary>
  public enum DeviceCap
  {
    VERTRES = 10,
    LOGPIXELSX = 88,
    LOGPIXELSY = 90,
    DESKTOPVERTRES = 117
  }
}
