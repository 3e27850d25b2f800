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

    /// <summary>Whether the product is the 32-bit build (its cache and update files differ).</summary>
    bool IsX86 { get; }

    Image GetImage(ProductImage imageType);

    string GetString(ProductInfoString type);
  }
}
