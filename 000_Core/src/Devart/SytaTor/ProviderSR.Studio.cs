namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of the studio that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  internal partial class ProviderSR
  {
    public static string AdditionalConnectionParameters
    {
      get { return "AdditionalConnectionParameters"; }
    }

    public static string ConnectionErrorOccurred
    {
      get { return "ConnectionErrorOccurred"; }
    }

    public static string ProcessError
    {
      get { return "ProcessError"; }
    }

    public static string ProcessIsRunning
    {
      get { return "ProcessIsRunning"; }
    }

    public static string ServerVersionIsNotSupported
    {
      get { return "ServerVersionIsNotSupported"; }
    }
  }
}
