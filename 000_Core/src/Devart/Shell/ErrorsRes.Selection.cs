namespace Devart.Shell
{
  /// <summary>The message 077's CustomSelection shows when a large selection does not fit in memory, from the same resource set.</summary>
  public partial class ErrorsRes
  {
    public static string InsufficientMemory
    {
      get { return ResourceManager.GetString("InsufficientMemory", resourceCulture); }
    }
  }
}
