using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>The features the product's edition and license turn on, by name.</summary>
  [Guid("2A27EEBC-490B-4DE3-A770-21A129AF3AE4")]
  public interface IFeaturesService
  {
    bool IsAvailable(string feature);
  }
}
