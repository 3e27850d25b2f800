namespace Devart.Shell
{
  /// <summary>The message the studio's command line connection reader gives for a switch given twice, from the same resource set.</summary>
  public partial class ErrorsRes
  {
    public static string CmdLineSwitchAlreadyAvailable
    {
      get { return ResourceManager.GetString("CmdLineSwitchAlreadyAvailable", resourceCulture); }
    }

    public static string InvalidParameterValue
    {
      get { return ResourceManager.GetString("InvalidParameterValue", resourceCulture); }
    }
  }
}
