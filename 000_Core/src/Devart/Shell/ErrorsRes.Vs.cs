namespace Devart.Shell
{
  /// <summary>The message 078's VsShell gives when no configuration file stands beside the product, from the same resource set.</summary>
  public partial class ErrorsRes
  {
    public static string ConfigurationFileNotFoundError
    {
      get { return ResourceManager.GetString("ConfigurationFileNotFoundError", resourceCulture); }
    }
  }
}
