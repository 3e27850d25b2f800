using System;
using System.Resources;
using Devart.Common;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Represents a version of provider.
  /// </summary>
  public class ProductInfo {
    /// <summary>
    /// Represents a base version of provider.
    /// </summary>
    public const string VersionBase = "1.0.0";
    /// <summary>
    /// Represents a version of provider.
    /// </summary>
    public const string Version = "1.0.0.0";
  }
}
