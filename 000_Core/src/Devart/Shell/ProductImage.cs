namespace Devart.Shell
{
  /// <summary>
  /// The images of a product that <see cref="IProductInfo.GetImage"/> answers.
  /// </summary>
  public enum ProductImage
  {
    Icon,
    Logo,
    ProductLogo,
    FirmLogo,
    ToolbarImage,
    AboutImage,
    AboutBackground,
    AboutBox,
    AboutLogo,
    AboutWindow,
    Banner115x48x24,
    ImageUpdate,
    ProductUpdateForm
  }
}
