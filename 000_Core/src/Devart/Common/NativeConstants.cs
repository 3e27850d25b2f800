namespace Devart.Common
{
  /// <summary>
  /// Constants of the Windows API under the name some of the shell's windows use; the values are
  /// those of NativeMethods.
  /// </summary>
  public static class NativeConstants
  {
    public const uint SWP_NOSIZE = NativeMethods.SWP_NOSIZE;
    public const uint SWP_NOMOVE = NativeMethods.SWP_NOMOVE;
    public const int SC_CLOSE = NativeMethods.SC_CLOSE;
  }
}
