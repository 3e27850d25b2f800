namespace Devart.SytaTor.Vs
{
  /// <summary>
  /// The Visual Studio package's start-up hook (SytaTorPackage.LoadPackage calls it once the shell
  /// has started and the text marker service is proffered, before the package's module loads). No
  /// file of the tree holds work for it, so, as CommonInitializer does, it only records that it ran.
  /// </summary>
  internal static class ShellBootstrap
  {
    private static bool initialized;

    public static bool Initialized
    {
      get { return initialized; }
    }

    public static void Initialize()
    {
      initialized = true;
    }
  }
}
