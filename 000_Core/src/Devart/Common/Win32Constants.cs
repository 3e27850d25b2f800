namespace Devart.Common
{
  /// <summary>Window message numbers of the Windows API that the controls send themselves.</summary>
  public static class Win32Constants
  {
    public const int WM_PAINT = 0x000F;
  }
}
