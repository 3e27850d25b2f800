/*
 * Builds the startup analytics record about the product: two-letter UI language, product name,
 * build type, version, IDE type and the x86 flag, all read from ServiceManager.Shell each time
 * GetData is called.
 */
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Analytics {

  [AnalyticsStartupDataSource]
  public class ProductAnalyticsDataSource : IAnalyticsDataSource {

    public object GetData() {
      IShell shell = ServiceManager.Shell;
      IProductInfo product = shell.ProductInfo;
      return new {
        Language = shell.LocaleInfo.TwoLetterISOLanguageName,
        Product = product.GetString(ProductInfoString.Name),
        BuildType = product.BuildType.ToString(),
        ProductVersion = product.Version.ToString(),
        Ide = shell.IdeType.ToString(),
        IsX86 = shell.IsX86
      };
    }
  }
}
