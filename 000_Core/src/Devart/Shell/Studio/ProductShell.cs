namespace Devart.Shell.Studio
{
  /// <summary>
  /// The studio product's shell (Program starts it): the shell's own features, then the product's,
  /// as a product's shell adds them in InitializeFeatures. Of those, the built parts ask for
  /// "VersionControl": 052's registration of the version control dialogs, which 051's module
  /// (registered by the installer) opens.
  /// </summary>
  internal sealed class ProductShell : StudioShell
  {
    public ProductShell(StudioInitParameters parameters) : base(parameters)
    {
    }

    protected override void InitializeFeatures(IFeaturesContainer features)
    {
      base.InitializeFeatures(features);
      features.AddFeature("VersionControl");
    }
  }
}
