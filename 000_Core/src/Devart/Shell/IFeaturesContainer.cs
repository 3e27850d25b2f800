namespace Devart.Shell
{
  /// <summary>The set of available features, as the product fills it when it starts.</summary>
  public interface IFeaturesContainer
  {
    void AddFeature(string feature);

    void Clear();
  }
}
