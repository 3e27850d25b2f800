using System;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// What the shell shows about the product it runs: its texts, images, build type and version.
  /// </summary>
  public interface IProductInfo
  {
    BuildType BuildType { get; }

    Icon Icon { get; }

    Version Version { get; }

    Image GetImage(ProductImage imageType);

    string GetString(ProductInfoString type);
  }
}
