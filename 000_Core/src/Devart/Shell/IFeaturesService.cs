namespace Devart.Shell
{
  /// <summary>The features the product's edition and license turn on, by name.</summary>
  public interface IFeaturesService
  {
    bool IsAvailable(string feature);
  }
}
