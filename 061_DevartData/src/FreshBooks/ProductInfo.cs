namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// Provides information about product, version, etc. 
  /// </summary>
  public class ProductInfo
  {
    /// <summary>
    /// Constant that stores the base product version.
    /// </summary>
    public const string VersionBase = "1.0.0";

    /// <summary>
    /// Constant that stores the full product version.
    /// </summary>
    public const string Version = "1.0.0.0";
  }
}
