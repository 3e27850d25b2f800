using System;

namespace Devart.Shell
{
  /// <summary>
  /// A newer release of a product: the product and the version available.
  /// </summary>
  public class UpdateInfo
  {
    private readonly IProductInfo productInfo;
    private readonly Version version;

    public UpdateInfo(IProductInfo productInfo, Version version)
    {
      this.productInfo = productInfo;
      this.version = version;
    }

    public IProductInfo GetProductInfo()
    {
      return productInfo;
    }

    public Version GetVersion()
    {
      return version;
    }
  }
}
