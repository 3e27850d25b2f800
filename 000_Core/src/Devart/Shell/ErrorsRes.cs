namespace Devart.Shell
{
  /// <summary>
  /// The messages of Devart.Shell.ErrorsRes (022_Devart/src/Devart/Shell/ErrorsRes.cs) that the
  /// shell reads and that file does not hold, looked up in the same resource set.
  /// </summary>
  public partial class ErrorsRes
  {
    public static string EmptyFolderSet
    {
      get { return ResourceManager.GetString("EmptyFolderSet", resourceCulture); }
    }

    public static string SettingsFileCannotLoad
    {
      get { return ResourceManager.GetString("SettingsFileCannotLoad", resourceCulture); }
    }
  }
}
