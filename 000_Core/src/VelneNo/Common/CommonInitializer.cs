namespace VelneNo.Common
{
  /// <summary>
  /// The editor library's start-up hook that each new source (SourceEditor) calls. No file of the
  /// tree holds work for it or reads anything it would set up, so it only records that it ran.
  /// </summary>
  internal static class CommonInitializer
  {
    private static bool initialized;

    public static void Initialize()
    {
      if (initialized)
        return;
      initialized = true;
    }
  }
}
